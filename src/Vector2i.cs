/*
 * An integer grid cell or offset with component-wise + and −. == and Equals both compare X and Y,
 * and GetHashCode combines them, so equal values behave alike as dictionary keys.
 */
using System;
using UnityEngine;

/// <summary>
/// Integer cell position or direction; X is the column, Y the row.
/// </summary>
[Serializable]
public struct Vector2i {
    public int X;
    public int Y;

    public Vector2i(int x, int y) {
        X = x;
        Y = y;
    }

    public void Set(int x, int y) {
        X = x;
        Y = y;
    }

    public Vector3 ToVector3() {
        return new Vector3(X, Y, 0f);
    }

    public static Vector2i operator +(Vector2i a, Vector2i b) {
        return new Vector2i(a.X + b.X, a.Y + b.Y);
    }

    public static Vector2i operator -(Vector2i a, Vector2i b) {
        return new Vector2i(a.X - b.X, a.Y - b.Y);
    }

    public static bool operator ==(Vector2i a, Vector2i b) {
        return a.X == b.X && a.Y == b.Y;
    }

    public static bool operator !=(Vector2i a, Vector2i b) {
        return !(a == b);
    }

    public override bool Equals(object obj) {
        return obj is Vector2i && this == (Vector2i) obj;
    }

    public override int GetHashCode() {
        // Multiplication binds tighter than ^, so (1,0) hashes to 397 and (0,1) to 1.
        return X * 397 ^ Y;
    }
}
