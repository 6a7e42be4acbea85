/*
 * Keeps a queue of blocks owed to the board. It starts at InitialBlocks and grows by one for each
 * rotation message 8 and each removed shape, and removed shapes also score. Each LateUpdate, while
 * spawning, spreads the queue over columns with GetRandomValidColumn and drops that many blocks
 * into each column. ClassicSaveData saves and restores the queue size.
 */
using System;
using Prime31.MessageKit;
using UnityEngine;

public class ClassicBlockSpawner : StandardBlockSpawner {
    public int InitialBlocks;
    public ShapeFinder ShapeFinder;
    int _totalToSpawn;
    int[] _toSpawn;
    public override void Initialize() {
        MessageKit<Block>.AddObserver(8, OnBlockRotated);
        MessageKit<Shape>.AddObserver(MessageType.ShapeRemoved, OnShapeRemoved);
        base.Initialize();
    }

    public override void Cleanup() {
        MessageKit<Block>.RemoveObserver(8, OnBlockRotated);
        MessageKit<Shape>.RemoveObserver(MessageType.ShapeRemoved, OnShapeRemoved);
        base.Cleanup();
    }

    public override Type GetSaveDataType() {
        return typeof(ClassicSaveData);
    }

    public override bool Load(SaveData saveData) {
        if (base.Load(saveData)) {
            var classicSaveData = saveData as ClassicSaveData;
            if (classicSaveData != null) {
                _totalToSpawn = classicSaveData.TotalToSpawn;
            }
            ResetColumnWeights(true);
            return true;
        }
        // A failed base load means there is no valid save, so a fresh game starts with
        // InitialBlocks queued.
        _totalToSpawn = InitialBlocks;
        ResetColumnWeights(false);
        return false;
    }

    public override bool Save(SaveData saveData) {
        if (base.Save(saveData)) {
            var classicSaveData = saveData as ClassicSaveData;
            if (classicSaveData != null) {
                classicSaveData.TotalToSpawn = _totalToSpawn;
            }
            return true;
        }
        return false;
    }

    protected override void OnBoardInitialized() {
        GameMode.Instance.Load();
        _toSpawn = new int[Board.Width];
        // Spawning starts only after the board posts 3 and stops on ClearBoard.
        IsSpawning = true;
    }

    protected override void OnGameOver() {
        IsSpawning = false;
    }

    void OnShapeRemoved(Shape shape) {
        _totalToSpawn++;
        Score.Instance.AddScoreFromShape(shape);
    }

    void OnBlockRotated(Block block) {
        _totalToSpawn++;
    }

    

    void LateUpdate() {
        if (!IsSpawning) {
            return;
        }
        // Game over is posted when no column can take a block, and the queue is left pending.
        while (_totalToSpawn > 0) {
            var column = GetRandomValidColumn();
            if (column == -1) {
                MessageKit.Post(MessageType.GameOverUnchallenged);
                return;
            }
            _toSpawn[column]++;
            _totalToSpawn--;
        }
        for (var i = 0; i < _toSpawn.Length; i++) {
            // Check if we need to add a additional thing
            for (int j = 0, count = _toSpawn[i]; j < count; j++) {
                var createdBlock = Board.DropBlock(BlockPrefab, BlockTypePicker.GetRandomWeightedData(), i);
                if (createdBlock != null) {
                    // Moves drop j up by j cells, so three drops in one column start at rows
                    // Height, Height+1 and Height+2 instead of overlapping.
                    createdBlock.transform.localPosition += Board.GetLocalCoordPos(0, j);
                    // A drop that finds no room keeps its count, to be retried next frame.
                    _toSpawn[i]--;
                }
            }
        }
    }
}
