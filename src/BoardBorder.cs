/*
 * Builds the static frame from a single BlockData and places it with fireEvent false. The side
 * columns run from BottomBorder up with rotations 1 and 3, and the bottom row between them uses
 * rotation 0. With Width 8 and XBorder 1, the sides are in columns 0 and 7.
 */
using UnityEngine;

public class BoardBorder : MonoBehaviour {
    public GameObject BlockPrefab;
    public BlockData BlockData;
    public int XBorder;
    public int BottomBorder;

    public void Init(Board board) {
        for (var j = BottomBorder; j < board.Height; j++) {
            var left = board.CreateBlock(BlockPrefab, BlockData, 0, j, false);
            left.Rotate(1, false);
            var right = board.CreateBlock(BlockPrefab, BlockData, board.Width - XBorder, j, false);
            right.Rotate(3, false);
        }
        for (var i = XBorder; i < board.Width - XBorder; i++) {
            var bottom = board.CreateBlock(BlockPrefab, BlockData, i, 0, false);
            bottom.Rotate(0, false);
        }
    }
}
