/*
 * Animates non-static blocks whenever Board.SetCell posts message 2. The new cell's centre becomes
 * TargetPos and the block joins the move list. Update moves each listed block and, on arrival,
 * snaps it into place, clears IsDirty and calls OnReachedPos. ClearBoard empties the list.
 */
using System.Collections.Generic;
using Prime31.MessageKit;
using UnityEngine;

public class BlockMover : MonoBehaviour {
    public Board Board;
    public AnimationCurve MoveEase;
    public float MoveSpeed;
    readonly List<Block> _blocks = new List<Block>();

    void Awake() {
        MessageKit.AddObserver(NotificationId.ClearBoard, OnGameOver);
        MessageKit<Vector2i, Block>.AddObserver(2, OnCellChange);
    }

    public void Clear() {
        _blocks.Clear();
    }

    void Update() {
        // Iterating backwards lets RemoveAt drop arrived blocks without skipping the next one.
        for (var i = _blocks.Count - 1; i >= 0; i--) {
            var block = _blocks[i];
            var pos = Vector3.MoveTowards(block.transform.localPosition, block.TargetPos, MoveSpeed * Time.deltaTime);
            // The test uses the position from before this frame's step, so a block within one unit
            // snaps into place instead of moving.
            if ((block.transform.localPosition - block.TargetPos).sqrMagnitude < 1.0f) {
                block.transform.localPosition = block.TargetPos;
                block.IsDirty = false;
                block.OnReachedPos();
                _blocks.RemoveAt(i);
            } else {
                block.transform.localPosition = pos;
            }
        }
    }

    void OnGameOver() {
        _blocks.Clear();
    }

    void OnCellChange(Vector2i cell, Block block) {
        if (block == null || block.IsStatic) {
            return;
        }
        block.TargetPos = Board.GetCoordPos(cell.X, cell.Y);
        if (!_blocks.Contains(block)) {
            _blocks.Add(block);
        }
    }
}
