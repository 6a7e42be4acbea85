// Stand-in for Prime31's MessageKit: observers by int message id, with none, one or two arguments.
// A handler may add or remove observers while a post runs; a removed one is not called.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31.MessageKit
{
	class ObserverTable<THandler> where THandler : Delegate
	{
		readonly Dictionary<int, List<THandler>> _table = new Dictionary<int, List<THandler>>();

		internal ObserverTable()
		{
			EngineLoop.Resetting += _table.Clear;
		}

		internal void Add(int messageType, THandler handler)
		{
			List<THandler> handlers;
			if (!_table.TryGetValue(messageType, out handlers))
				_table[messageType] = handlers = new List<THandler>();
			handlers.Add(handler);
		}

		internal void Remove(int messageType, THandler handler)
		{
			List<THandler> handlers;
			if (_table.TryGetValue(messageType, out handlers))
				handlers.Remove(handler);
		}

		internal void Post(int messageType, Action<THandler> call)
		{
			List<THandler> handlers;
			if (!_table.TryGetValue(messageType, out handlers))
				return;
			foreach (var handler in handlers.ToArray())
				if (handlers.Contains(handler))
					call(handler);
		}
	}

	public static class MessageKit
	{
		static readonly ObserverTable<Action> Observers = new ObserverTable<Action>();

		public static void AddObserver(int messageType, Action handler) => Observers.Add(messageType, handler);
		public static void RemoveObserver(int messageType, Action handler) => Observers.Remove(messageType, handler);
		public static void Post(int messageType) => Observers.Post(messageType, handler => handler());
	}

	public static class MessageKit<T>
	{
		static readonly ObserverTable<Action<T>> Observers = new ObserverTable<Action<T>>();

		public static void AddObserver(int messageType, Action<T> handler) => Observers.Add(messageType, handler);
		public static void RemoveObserver(int messageType, Action<T> handler) => Observers.Remove(messageType, handler);
		public static void Post(int messageType, T arg) => Observers.Post(messageType, handler => handler(arg));
	}

	public static class MessageKit<T, U>
	{
		static readonly ObserverTable<Action<T, U>> Observers = new ObserverTable<Action<T, U>>();

		public static void AddObserver(int messageType, Action<T, U> handler) => Observers.Add(messageType, handler);
		public static void RemoveObserver(int messageType, Action<T, U> handler) => Observers.Remove(messageType, handler);
		public static void Post(int messageType, T arg1, U arg2) => Observers.Post(messageType, handler => handler(arg1, arg2));
	}
}
