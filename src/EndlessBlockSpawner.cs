/*
 * Keeps the board full. After message 3 it fills every empty interior cell. While spawning, each
 * removed block queues one replacement in its own column, and LateUpdate drops it. Removed shapes
 * add score.
 */
using System;
using Prime31.MessageKit;
using UnityEngine;

public class EndlessBlockSpawner : BlockSpawner {
    int[] _toSpawn;
    bool _isSpawning;

    public override void Initialize() {
        MessageKit<Shape>.AddObserver(MessageType.ShapeRemoved, OnShapeRemoved);
        MessageKit<Block>.AddObserver(MessageType.BlockRemoving, OnBlockRemoving);
        base.Initialize();
    }

    public override void Cleanup() {
        MessageKit<Shape>.RemoveObserver(MessageType.ShapeRemoved, OnShapeRemoved);
        MessageKit<Block>.RemoveObserver(MessageType.BlockRemoving, OnBlockRemoving);
        base.Cleanup();
    }

    void OnShapeRemoved(Shape shape) {
        Score.Instance.AddScoreFromShape(shape);
    }

    protected override void OnGameOver() {
        _isSpawning = false;
    }

    protected override void OnBoardInitialized() {
        _toSpawn = new int[Board.Width];
        GameMode.Instance.Load();
        var boardBorder = Board.Border;
        // The interior covers columns XBorder to Width-XBorder-1 and rows from BottomBorder to the
        // top.
        for (var i = boardBorder.XBorder; i < Board.Width - boardBorder.XBorder; i++) {
            for (var j = boardBorder.BottomBorder; j < Board.Height; j++) {
                var cell = Board.GetCell(i, j);
                if (cell != null) {
                    continue; // There is still a block here, this should happen at initialization only
                }
                var block = Board.CreateBlock(BlockPrefab, BlockTypePicker.GetRandomWeightedData(), i, j);
                // Starts the block one board height above its cell, so BlockMover, told through
                // CreateBlock's cell-change message, drops it into place.
                block.transform.localPosition += Vector3.up * Board.CellSize.y * Board.Height;
                block.Rotate(0, false);
            }
        }
        _isSpawning = true;
    }

    void LateUpdate() {
        if (!_isSpawning) {
            return;
        }
        for (var i = 0; i < _toSpawn.Length; i++) {
            // Check if we need to add a additional thing
            for (int j = 0, count = _toSpawn[i]; j < count; j++) {
                var createdBlock = Board.DropBlock(BlockPrefab, BlockTypePicker.GetRandomWeightedData(), i);
                if (createdBlock != null) {
                    createdBlock.transform.localPosition += Board.GetLocalCoordPos(0, j);
                    _toSpawn[i]--;
                }
            }
        }
    }

    public override Type GetSaveDataType() {
        return typeof(EndlessSaveData);
    }

    void OnBlockRemoving(Block block) {
        // Removals made while spawning is off, such as after ClearBoard, queue nothing.
        if (!_isSpawning) {
            return;
        }
        _toSpawn[block.Pos.X]++;
    }
}
