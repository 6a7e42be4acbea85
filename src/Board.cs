/*
 * Owns the block grid and its geometry. OnGameStarted sizes the cells, returns the previous game's
 * blocks to the pool, builds the border and posts 3 so the spawner can fill the board. Every
 * placement goes through SetCell, which sets Pos, updates EmptyCells and posts message 2. Removed
 * or reopened blocks mark their column dirty, and LateUpdate compacts dirty columns once per
 * frame.
 */
using System.Collections.Generic;
using Prime31.MessageKit;
using UnityEngine;
public class Board : MonoBehaviour {
    public Block BlockPrefab;

    public BoardBorder Border;
    public int Width;
    public int Height;
    public bool KeepBlockAspectRatio;
    Block[,] _blocks;

    bool[] _dirtyColumns = new bool[0];
    RectTransform _trans;

    Vector2 _boardBottomLeft;

    readonly Vector2i[] _neighborDirs = {
        new Vector2i(-1, 0),
        new Vector2i(-1, 1),
        new Vector2i(0, 1),
        new Vector2i(1, 1),
        new Vector2i(1, 0),
        new Vector2i(1, -1),
        new Vector2i(0, -1),
        new Vector2i(-1, -1)
    };
    public static Board Instance { get; private set; }
    public bool Initialized => _blocks != null;
    public Vector3 CellSize { get; private set; }

    public int MaxCells { get; private set; }

    public int EmptyCells { get; private set; }

    void Awake() {
        Instance = this;
        _trans = GetComponent<RectTransform>();
        MaxCells = Width * Height - 2;
        MessageKit.AddObserver(NotificationId.StartGame, OnGameStarted);
        MessageKit<Block>.AddObserver(MessageType.BlockRemoving, OnBlockRemoved);
        MessageKit<Block>.AddObserver(11, OnBlockOpened);
    }

    void OnGameStarted() {
        CellSize = new Vector3(_trans.rect.width / Width, _trans.rect.height / Height, 0f);
        EmptyCells = MaxCells;
        var corners = new Vector3[4];
        _trans.GetLocalCorners(corners);
        // Corner 0 is the bottom-left corner, and adding half a cell makes GetCoordPos return cell
        // centres. A centred 800×1000 rect with Width 8 and Height 10 gives 100×100 cells, the
        // first centre at (-350,-450) and cell (2,3) at (-150,-150).
        _boardBottomLeft = corners[0] + CellSize / 2;
        if (_blocks != null) {
            for (var i = 0; i < Width; i++) {
                for (var j = 0; j < Height; j++) {
                    var block = _blocks[i, j];
                    if (block != null) {
                        ObjectPool.Instance.Despawn(block.gameObject);
                    }
                }
            }
        }
        _blocks = new Block[Width, Height];
        _dirtyColumns = new bool[Width];
        Border.Init(this);
        // Observed after the mode's spawner, so the spawner stops queueing blocks before the board clears.
        MessageKit.RemoveObserver(NotificationId.ClearBoard, ClearNonStaticBlocks);
        MessageKit.AddObserver(NotificationId.ClearBoard, ClearNonStaticBlocks);
        MessageKit.Post(3);
    }
    void LateUpdate() {
        for (var i = 0; i < _dirtyColumns.Length; i++) {
            if (!_dirtyColumns[i]) {
                continue;
            }
            UpdateColumn(i);
            _dirtyColumns[i] = false;
        }
    }

    public Vector3 GetCoordPos(int column, int row) {
        return _boardBottomLeft + new Vector2(column * CellSize.x, row * CellSize.y);
    }

    public Vector3 GetLocalCoordPos(int column, int row) {
        // Returns only the offset, without the board origin. Spawners add it to stack several
        // drops in one column.
        return new Vector2(column * CellSize.x, row * CellSize.y);
    }

    /// <summary>
    /// Scans down from the top and returns the row above the highest block: with Height 10 and a
    /// highest block at row 4 it returns 5. It returns -1 if the top row is full or the column is
    /// empty.
    /// </summary>
    public int GetAvailableRow(int column) {
        var row = -1;
        for (var j = Height - 1; j >= 0; j--) {
            if (GetCell(column, j) != null) {
                if (j < Height - 1) {
                    row = j + 1;
                }
                break;
            }
        }
        return row;
    }

    public void ClearNonStaticBlocks() {
        for (var i = 0; i < Width; i++) {
            for (var j = 0; j < Height; j++) {
                var block = GetCell(i, j);
                // Static and closed blocks stay. Each Remove posts BlockRemoving, which clears the
                // cell through OnBlockRemoved.
                if (block != null && !block.IsStatic && !block.IsClosed) {
                    block.Remove();
                }
            }
        }
    }

    public Block[] GetNeighbors(Block block) {
        var candidates = new List<Block>();
        foreach (var dir in _neighborDirs) {
            var blockPos = block.Pos + dir;
            var neighbor = GetCell(blockPos.X, blockPos.Y);
            if (neighbor != null) {
                candidates.Add(neighbor);
            }
        }
        return candidates.ToArray();
    }

    void OnBlockRemoved(Block block) {
        SetCell(block.Pos.X, block.Pos.Y, null);
        _dirtyColumns[block.Pos.X] = true;
    }


    /// <summary>
    /// Handles message 11 from Block.Close(null). A reopened block can fall again, so its column is
    /// compacted. Helper blocks are skipped.
    /// </summary>
    void OnBlockOpened(Block block) {
        if (block.IsHelper) {
            return;
        }
        _dirtyColumns[block.Pos.X] = true;
    }

    /// <summary>
    /// Counts empty cells from the bottom up. A static or closed block resets the count to zero,
    /// and any other block moves down by the count. Example: static at row 0, rows 1-2 empty,
    /// blocks at rows 3 and 4, which move to rows 1 and 2.
    /// </summary>
    public void UpdateColumn(int column) {
        var spaceAvailable = 0;
        for (var j = 0; j < Height; j++) {
            var block = GetCell(column, j);
            if (block == null) {
                spaceAvailable++;
                continue;
            }
            if (block.IsStatic) {
                spaceAvailable = 0;
                continue;
            }
            if (block.IsClosed) {
                spaceAvailable = 0;
                continue;
            }
            if (spaceAvailable > 0) {
                SetCell(column, j, null);
                SetCell(column, j - spaceAvailable, block);
                block.IsDirty = true;
            }
        }
    }

    public Block DropBlock(GameObject prefab, BlockData data, int column) {
        // The block is created visually at row Height, above the board, but its cell is nextRow,
        // so BlockMover animates the fall.
        var row = Height;
        var nextRow = GetAvailableRow(column);
        if (nextRow == -1) {
            return null; // No more room
        }
        var block = Block.Create(prefab, data, GetCoordPos(column, row), _trans);
        SetCell(column, nextRow, block);
        block.IsDirty = true;
        block.RandomRotation();
        return block;
    }

    public Block CreateBlock(GameObject prefab, BlockData data, int column, int row, bool fireEvent = true) {
        var block = Block.Create(prefab, data, GetCoordPos(column, row), _trans);
        SetCell(column, row, block, fireEvent);
        return block;
    }

    public Block GetCell(int x, int y) {
        if (x < 0 || y < 0 || x >= Width || y >= Height) {
            return null;
        }
        return _blocks[x, y];
    }

    /// <summary>
    /// Has no bounds check. EmptyCells changes by one per call, depending only on whether block is
    /// null, so a move (clear, then set) leaves it unchanged.
    /// </summary>
    public void SetCell(int x, int y, Block block, bool fireEvent = true) {
        _blocks[x, y] = block;
        if (block != null) {
            block.Pos = new Vector2i(x, y);
            EmptyCells--;
        }
        else {
            EmptyCells++;
        }
        if (fireEvent) {
            MessageKit<Vector2i, Block>.Post(2, new Vector2i(x, y), block);
        }
    }
}
