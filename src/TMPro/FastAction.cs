/*
 * Keeps an ordered, duplicate-free list of callbacks taking zero to three arguments. Each variant
 * pairs a linked list, which fixes the call order, with a dictionary from delegate to its list
 * node, so Add and Remove find an entry without scanning the list. Add ignores a delegate that is
 * already present, and Remove ignores one that is not. Call walks the list from first to last, so
 * callbacks run in the order they were added.
 */
using System;
using System.Collections.Generic;

namespace TMPro
{
    public class FastAction
    {
        /// <summary>
        /// Holds the callbacks in the order they were added, which is the order Call invokes them.
        /// </summary>
        private LinkedList<System.Action> delegates = new LinkedList<Action>();
        /// <summary>
        /// Maps each delegate to its node so Remove can unlink it directly; both collections must
        /// always hold the same delegates.
        /// </summary>
        private Dictionary<System.Action, LinkedListNode<System.Action>> lookup = new Dictionary<Action, LinkedListNode<Action>>();

        public void Add(System.Action rhs)
        {
            // Delegate equality compares target and method, so adding the same method on the same
            // instance twice keeps one entry. A null delegate throws from the dictionary lookup.
            if (lookup.ContainsKey(rhs))
                return;
            // AddLast returns the new node, which is stored so Remove can unlink it without
            // searching.
            lookup[rhs] = delegates.AddLast(rhs);
        }

        public void Remove(System.Action rhs)
        {
            LinkedListNode<System.Action> node;
            if (lookup.TryGetValue(rhs, out node))
            {
                // Both collections are updated together so they stay in step.
                lookup.Remove(rhs);
                delegates.Remove(node);
            }
        }

        public void Call()
        {
            var node = delegates.First;
            while (node != null)
            {
                node.Value();
                // Next is read after the callback has run; a callback that removes its own entry
                // ends the walk, because a removed node's Next is null.
                node = node.Next;
            }
        }
    }
    /// <summary>
    /// Same scheme as the parameterless version, passing one argument to every callback.
    /// </summary>
    public class FastAction<A>
    {
        private LinkedList<System.Action<A>> delegates = new LinkedList<Action<A>>();
        private Dictionary<System.Action<A>, LinkedListNode<System.Action<A>>> lookup = new Dictionary<Action<A>, LinkedListNode<Action<A>>>();

        public void Add(System.Action<A> rhs)
        {
            if (lookup.ContainsKey(rhs))
                return;
            lookup[rhs] = delegates.AddLast(rhs);
        }

        public void Remove(System.Action<A> rhs)
        {
            LinkedListNode<System.Action<A>> node;
            if (lookup.TryGetValue(rhs, out node))
            {
                lookup.Remove(rhs);
                delegates.Remove(node);
            }
        }

        public void Call(A a)
        {
            var node = delegates.First;
            while (node != null)
            {
                node.Value(a);
                node = node.Next;
            }
        }
    }
    /// <summary>
    /// Same scheme, passing two arguments to every callback.
    /// </summary>
    public class FastAction<A,B>
    {
        private LinkedList<System.Action<A,B>> delegates = new LinkedList<Action<A,B>>();
        private Dictionary<System.Action<A,B>, LinkedListNode<System.Action<A,B>>> lookup = new Dictionary<Action<A,B>, LinkedListNode<Action<A,B>>>();

        public void Add(System.Action<A,B> rhs)
        {
            if (lookup.ContainsKey(rhs))
                return;
            lookup[rhs] = delegates.AddLast(rhs);
        }

        public void Remove(System.Action<A,B> rhs)
        {
            LinkedListNode<System.Action<A,B>> node;
            if (lookup.TryGetValue(rhs, out node))
            {
                lookup.Remove(rhs);
                delegates.Remove(node);
            }
        }

        public void Call(A a, B b)
        {
            var node = delegates.First;
            while (node != null)
            {
                node.Value(a, b);
                node = node.Next;
            }
        }
    }
    /// <summary>
    /// Same scheme, passing three arguments to every callback.
    /// </summary>
    public class FastAction<A, B, C>
    {
        private LinkedList<System.Action<A, B, C>> delegates = new LinkedList<Action<A, B, C>>();
        private Dictionary<System.Action<A, B, C>, LinkedListNode<System.Action<A, B, C>>> lookup = new Dictionary<Action<A, B, C>, LinkedListNode<Action<A, B, C>>>();

        public void Add(System.Action<A, B, C> rhs)
        {
            if (lookup.ContainsKey(rhs))
                return;
            lookup[rhs] = delegates.AddLast(rhs);
        }

        public void Remove(System.Action<A, B, C> rhs)
        {
            LinkedListNode<System.Action<A, B, C>> node;
            if (lookup.TryGetValue(rhs, out node))
            {
                lookup.Remove(rhs);
                delegates.Remove(node);
            }
        }

        public void Call(A a, B b, C c)
        {
            var node = delegates.First;
            while (node != null)
            {
                node.Value(a, b, c);
                node = node.Next;
            }
        }
    }
}
