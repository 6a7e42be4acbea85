/*
 * Base class for the mode spawners. Initialize hooks the virtual handlers to ClearBoard, message 3
 * and cell-change message 2, and Cleanup removes the same handlers, so subclasses that add
 * observers call both base methods. Save and Load store the score and a row-major array of block
 * type ids and rotations, and rebuild the board from it.
 */
using System;
using Prime31.MessageKit;
using UnityEngine;
public abstract class BlockSpawner : MonoBehaviour {
    public Board Board;
    public GameObject BlockPrefab;
    public BlockTypePicker BlockTypePicker;

    public bool IsSpawning { get; protected set; }

    protected virtual void OnBoardInitialized() { }
    protected virtual void OnGameOver() { }

    public virtual void Initialize() {
        MessageKit.AddObserver(NotificationId.ClearBoard, OnGameOver);
        MessageKit.AddObserver(3, OnBoardInitialized);
        MessageKit<Vector2i, Block>.AddObserver(2, OnCellChange);
    }


    public virtual bool Save(SaveData saveData) {
        saveData.Score = Score.Instance.Value;
        for (var x = 0; x < global::Board.Instance.Width; x++) {
            for (var y = 0; y < global::Board.Instance.Height; y++) {
                var cell = global::Board.Instance.GetCell(x, y);
                // Row-major order: on a board 8 wide, cell (3,2) is stored at 2*8+3 = 19.
                // saveData.Blocks must already hold Width*Height entries.
                var index = y * global::Board.Instance.Width + x;
                // Empty cells and static cells are both stored as -1, so Load never recreates
                // static blocks.
                if (cell != null && cell.IsStatic == false) {
                    saveData.Blocks[index].Type = cell.Data.Id;
                    saveData.Blocks[index].Rot = cell.Rot;
                } else {
                    saveData.Blocks[index].Type = -1;
                }
            }
        }
        saveData.IsInvalid = false;
        return true;
    }

    public virtual bool Load(SaveData saveData) {
        if (saveData.IsInvalid) {
            Score.Instance.Initialize(0);
            return false;
        }
        Score.Instance.Initialize(saveData.Score);
        for (var idx = 0; idx < saveData.Blocks.Length; idx++) {
            var block = saveData.Blocks[idx];
            if (block.Type != -1) {
                var x = idx % Board.Width;
                var y = idx / Board.Width;
                // The saved Id is used as an index into BlockTypePicker.Data, so each BlockData's
                // Id must equal its position there. CreateBlock posts the cell-change message, so
                // BlockMover positions the block.
                var createBlock = Board.CreateBlock(BlockPrefab, BlockTypePicker.Data[saveData.Blocks[idx].Type].Data, x, y);
                createBlock.Rotate(saveData.Blocks[idx].Rot, false);
            }
        }
        return true;
    }
    public virtual void Cleanup() {
        MessageKit.RemoveObserver(NotificationId.ClearBoard, OnGameOver);
        MessageKit.RemoveObserver(3, OnBoardInitialized);
        MessageKit<Vector2i, Block>.RemoveObserver(2, OnCellChange);
    }
    public abstract Type GetSaveDataType();

    protected virtual void OnCellChange(Vector2i cell, Block block) { }
}
