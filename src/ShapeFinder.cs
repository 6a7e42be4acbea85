/*
 * Finds closed shapes and removes them after a delay. Block messages 9 and 8 start a breadth-first
 * walk from a block over neighbours whose connections meet. The walk stops as soon as a block is
 * dirty, already closed, or has a connection without a matching neighbour. A complete group of two
 * or more blocks becomes a Shape due at Time.time + RemovalDelay; its blocks are closed, and
 * Update later removes them and posts ShapeRemoved.
 */
using System.Collections.Generic;
using Prime31.MessageKit;
using UnityEngine;

/// <summary>
/// Closes a shape once every connection of a group of linked blocks meets another block, and
/// removes it when its RemovalTime has passed.
/// </summary>
public class ShapeFinder : MonoBehaviour
{
    public Board Board;
    public float RemovalDelay;

    readonly List<Shape> _pending = new List<Shape>();

    void Awake()
    {
        MessageKit<Block>.AddObserver(9, FindShape);
        MessageKit<Block>.AddObserver(8, OnBlockRotated);
        MessageKit.AddObserver(NotificationId.ClearBoard, _pending.Clear);
        MessageKit.AddObserver(3, _pending.Clear);
    }

    void OnBlockRotated(Block block)
    {
        // Turning a block of a closed shape opens the whole shape again.
        if (block.IsClosed)
        {
            // The shape is dropped from the queue before it is cancelled, so it can never be
            // removed afterwards; the new search may close it again.
            _pending.Remove(block.Shape);
            block.Shape.Cancel();
        }
        FindShape(block);
    }

    void FindShape(Block start)
    {
        var blocks = new List<Block> { start };
        // The list grows while it is walked, so each linked block is visited once.
        for (var i = 0; i < blocks.Count; i++)
        {
            var block = blocks[i];
            if (block.IsDirty || block.IsClosed)
                return;
            var links = 0;
            foreach (var neighbor in Board.GetNeighbors(block))
            {
                if (!block.ConnectsWith(neighbor))
                    continue;
                links++;
                if (!blocks.Contains(neighbor))
                    blocks.Add(neighbor);
            }
            if (links != block.ConnectionCount)
                return;
        }
        // A single block never forms a shape, even if it has no connections.
        if (blocks.Count < 2)
            return;
        var shape = new Shape(blocks, Time.time + RemovalDelay);
        foreach (var block in blocks)
            block.Close(shape);
        _pending.Add(shape);
    }

    void Update()
    {
        for (var i = _pending.Count - 1; i >= 0; i--)
        {
            var shape = _pending[i];
            if (Time.time < shape.RemovalTime)
                continue;
            _pending.RemoveAt(i);
            foreach (var block in shape.Blocks)
            {
                // Static border blocks stay on the board and are closed again; every other block
                // is removed.
                if (block.IsStatic)
                    block.Close();
                else
                    block.Remove();
            }
            MessageKit<Shape>.Post(MessageType.ShapeRemoved, shape);
        }
    }
}
