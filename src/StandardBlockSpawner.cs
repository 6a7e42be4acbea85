/// <summary>
/// Drops blocks into columns picked by weight: a column inside the border weighs as many free cells
/// as it has above its top block, so fuller columns are picked less often and full ones never.
/// </summary>
public abstract class StandardBlockSpawner : BlockSpawner {
    WeightedPicker<int> _columns;

    /// <summary>
    /// fromBoard true reads each column's free cells from the board (after a load); false starts
    /// every column at the playable height (a fresh board).
    /// </summary>
    protected void ResetColumnWeights(bool fromBoard) {
        var border = Board.Border;
        var weights = new WeightedData<int>[Board.Width - 2 * border.XBorder];
        for (var i = 0; i < weights.Length; i++) {
            weights[i] = new WeightedData<int>(border.XBorder + i, Board.Height - border.BottomBorder);
            if (fromBoard) {
                weights[i].Weight = GetFreeCells(border.XBorder + i);
            }
        }
        _columns = new WeightedPicker<int>(weights);
    }

    /// <summary>
    /// Returns -1 when no column has room.
    /// </summary>
    protected int GetRandomValidColumn() {
        var column = _columns.GetRandomWeightedData();
        return column == null ? -1 : column.Data;
    }

    protected override void OnCellChange(Vector2i cell, Block block) {
        var index = cell.X - Board.Border.XBorder;
        if (_columns != null && index >= 0 && index < _columns.Data.Length) {
            _columns.Data[index].Weight = GetFreeCells(cell.X);
        }
    }

    int GetFreeCells(int column) {
        var row = Board.GetAvailableRow(column);
        return row == -1 ? 0 : Board.Height - row;
    }
}
