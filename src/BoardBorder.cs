using UnityEngine;

public class BoardBorder : MonoBehaviour {
    public GameObject BlockPrefab;
    public BlockData BlockData;
    public int XBorder;
    public int BottomBorder;

    public void Init(Board board) {
        var createBorders = BottomBorder;
        for (var j = createBorders; j < board.Height; j++) {
            // Border pieces skip the cell-change event so the mover and spawners ignore them.
            var left = board.CreateBlock(BlockPrefab, BlockData, 0, j, false);
            left.Rotate(1, false);
            var right = board.CreateBlock(BlockPrefab, BlockData, board.Width - XBorder, j, false);
            right.Rotate(3, false);
        }
        // Row 0 is the bottom of the board, despite the variable name.
        for (var i = XBorder; i < board.Width - XBorder; i++) {
            var top = board.CreateBlock(BlockPrefab, BlockData, i, 0, false);
            top.Rotate(0, false);
        }
    }
}
