/*
 * A board tile that holds its BlockData, rotation and grid position, and posts MessageKit messages
 * with itself that audio, tween, board and spawner components observe. Rotating turns the image
 * and recomputes RotatedConnections, which ConnectsWith compares between neighbours. Blocks are
 * spawned from and despawned to ObjectPool, so OnEnable clears any Shape left on a reused object.
 */
using DG.Tweening;
using Prime31.MessageKit;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Block : MonoBehaviour, IPointerClickHandler {
    /// <summary>
    /// Indexed by Rot. Each step subtracts 90 degrees, so going from 0 to 3 turns the image
    /// clockwise one quarter at a time.
    /// </summary>
    static readonly float[] _angles = { 0, 270, 180, 90 };
    public Vector3 TargetPos;
    public BlockData Data;
    public Image Background;
    public Image BlockImage;

    public bool IsHelper;
    public bool IsStatic;

    RectTransform _trans;
    /// <summary>
    /// Has four entries, so a BlockData may list at most four connections. Only the first
    /// ConnectionCount are used.
    /// </summary>
    public Vector2i[] RotatedConnections = new Vector2i[4];

    public int ConnectionCount { get; private set; }

    public bool IsClosed => Shape != null;

    public bool IsDirty { get; set; }

    public Shape Shape { get; private set; }

    public int Rot { get; set; }

    public Vector2i Pos { get; set; }

    public void OnReachedPos() {
        MessageKit<Block>.Post(9, this);
    }

    /// <summary>
    /// A shape posts 7 and null posts 11. Board and BlockTweener react to both.
    /// </summary>
    public void Close(Shape shape = null) {
        Shape = shape;
        if (shape != null) {
            MessageKit<Block>.Post(7, this);
        } else {
            MessageKit<Block>.Post(11, this);
        }
    }

    public void Rotate() {
        // Wraps from 3 back to 0 and fires the event, so message 8 reaches BlockAudio and
        // ClassicBlockSpawner.
        if (Rot >= _angles.Length - 1) {
            Rotate(0, true);
        } else {
            Rotate(Rot + 1, true);
        }
    }


    public void RandomRotation() {
        Rotate(Random.Range(0, _angles.Length), false);
    }

    public void Remove() {
        MessageKit<Block>.Post(MessageType.BlockRemoving, this);
        // Board clears the cell on BlockRemoving straight away. The block goes back to the pool
        // and posts 13 only when this half-second tween is killed.
        transform.DOMoveY(ScoreDisplay.Instance.transform.position.y, 0.5f).OnKill(OnRemoved);
    }

    void OnRemoved() {
        ObjectPool.Instance.Despawn(gameObject);
        MessageKit<Block>.Post(13, this);
    }

    public void Rotate(int rot, bool fireEvent) {
        Rot = rot;
        BlockImage.transform.rotation = Quaternion.Euler(0, 0, GetAngle(Rot));
        UpdateConnections();
        if (fireEvent) {
            MessageKit<Block>.Post(8, this);
        }
    }

    void UpdateConnections() {
        for (var i = 0; i < Data.Connections.Length; i++) {
            // At Rot 1 the image sits at 270 degrees, so connection (1,0) becomes (0,-1). Rounding
            // removes float error.
            var rotation = BlockImage.transform.rotation * Data.Connections[i].ToVector3();
            RotatedConnections[i].Set(Mathf.RoundToInt(rotation.x), Mathf.RoundToInt(rotation.y));
        }
    }

    public float GetAngle(int rot) {
        return _angles[rot];
    }

    /// <summary>
    /// Each block must point at the other. With this block at (2,3) and the other at (3,3), this
    /// one needs (1,0) and the other needs (-1,0).
    /// </summary>
    public bool ConnectsWith(Block other) {
        var connects = false;
        var otherPos = other.Pos - Pos;
        var pos = Pos - other.Pos;
        for (var i = 0; i < ConnectionCount; i++) {
            if (RotatedConnections[i] == otherPos) {
                connects = true;
                break;
            }
        }
        if (!connects) {
            return false;
        }
        for (var i = 0; i < other.ConnectionCount; i++) {
            if (other.RotatedConnections[i] == pos) {
                return true;
            }
        }
        return false;
    }

    public void OnPointerClick(PointerEventData eventData) {
        if (Game.IsGameOver || IsStatic || IsHelper) {
            return;
        }
        Rotate();
    }

    public void SetData(BlockData data) {
        Data = data;
        BlockImage.sprite = data.Sprite;
        ConnectionCount = Data.Connections.Length;
        UpdateConnections();
    }

    void Awake() {
        _trans = GetComponent<RectTransform>();
    }

    void OnEnable() {
        Shape = null;
        MessageKit<Block>.Post(10, this);
    }

    public static Block Create(GameObject prefab, BlockData data, Vector2 position, Transform container) {
        var block = ObjectPool.Instance.Spawn(prefab).GetComponent<Block>();
        block.SetData(data);
        block.transform.SetParent(container, false);
        block._trans.localPosition = position;
        return block;
    }
}
