/*
 * Asset types for block kinds. Each kind has an id, sprite, connection offsets and values.
 */
using System;
using UnityEngine;

[Serializable]
public class BlockConnections {
    public Vector2i[] Connections;
}

[CreateAssetMenu]
public class BlockData : ScriptableObject {
    public int Id;
    public Sprite Sprite;
    public Vector2i[] Connections;
    public int Value;
    public float TimeValue;
}
