// Stand-in for the Unity engine core (UnityEngine): objects, game objects, components, the behaviour
// lifecycle, coroutines and transforms, with only the members that the game and its host call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		public string name;

		/// <summary>
		/// Clones the whole game object behind the original with its children and components;
		/// references inside the clone point at the clone's own parts.
		/// </summary>
		public static T Instantiate<T>(T original) where T : Object
		{
			var source = original as GameObject ?? ((Component) (Object) original).gameObject;
			var map = new Dictionary<Object, Object>();
			var clone = source.Clone(map);
			clone.name = source.name + "(Clone)";
			foreach (var component in map.Values.OfType<Component>())
				Remap(component, map);
			clone.Refresh();
			return (T) map[original];
		}

		static void Remap(Component component, Dictionary<Object, Object> map)
		{
			for (var type = component.GetType(); type != typeof(Object); type = type.BaseType)
			{
				foreach (var field in type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public |
				                                      System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
				{
					var value = field.GetValue(component);
					if (value is Object && map.ContainsKey((Object) value))
						field.SetValue(component, map[(Object) value]);
					else if (value is Array)
					{
						var array = (Array) ((Array) value).Clone();
						for (var i = 0; i < array.Length; i++)
							if (array.GetValue(i) is Object && map.ContainsKey((Object) array.GetValue(i)))
								array.SetValue(map[(Object) array.GetValue(i)], i);
						field.SetValue(component, array);
					}
				}
			}
		}
	}

	public sealed class GameObject : Object
	{
		List<Component> _components = new List<Component>();

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			transform = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
			transform.gameObject = this;
			_components.Add(transform);
		}

		public Transform transform { get; private set; }
		public bool activeSelf { get; private set; } = true;
		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			activeSelf = value;
			Refresh();
		}

		public T AddComponent<T>() where T : Component, new()
		{
			var component = new T { gameObject = this };
			_components.Add(component);
			Refresh();
			return component;
		}

		/// <summary>
		/// The first component that is a T, derived types included.
		/// </summary>
		public T GetComponent<T>()
		{
			return _components.OfType<T>().FirstOrDefault();
		}

		/// <summary>
		/// Brings every behaviour below this object in line with its activation: Awake once when
		/// first active, then OnEnable or OnDisable; parent first, components in the order added.
		/// </summary>
		internal void Refresh()
		{
			foreach (var behaviour in _components.OfType<Behaviour>().ToArray())
				behaviour.UpdateState();
			foreach (var child in transform.children.ToArray())
				child.gameObject.Refresh();
		}

		internal GameObject Clone(Dictionary<Object, Object> map)
		{
			var copy = (GameObject) MemberwiseClone();
			map[this] = copy;
			copy._components = new List<Component>();
			foreach (var component in _components)
			{
				var clone = component.CloneFor(copy);
				map[component] = clone;
				copy._components.Add(clone);
			}
			copy.transform = (Transform) map[transform];
			foreach (var child in transform.children)
			{
				var childCopy = child.gameObject.Clone(map);
				childCopy.transform.parent = copy.transform;
				copy.transform.children.Add(childCopy.transform);
			}
			return copy;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;

		public T GetComponent<T>()
		{
			return gameObject.GetComponent<T>();
		}

		internal virtual Component CloneFor(GameObject owner)
		{
			var clone = (Component) MemberwiseClone();
			clone.gameObject = owner;
			return clone;
		}
	}

	/// <summary>
	/// Position is the parent's position plus the local one; rotation is the object's own and is not
	/// composed with the parent's.
	/// </summary>
	public class Transform : Component
	{
		internal List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Quaternion rotation { get; set; } = Quaternion.identity;
		public Transform parent { get; internal set; }
		public Transform root => parent == null ? this : parent.root;

		public Vector3 position
		{
			get { return parent == null ? localPosition : parent.position + localPosition; }
			set { localPosition = parent == null ? value : value - parent.position; }
		}

		public void SetParent(Transform newParent, bool worldPositionStays = true)
		{
			var world = position;
			parent?.children.Remove(this);
			parent = newParent;
			newParent?.children.Add(this);
			if (worldPositionStays)
				position = world;
			gameObject.Refresh();
		}

		internal override Component CloneFor(GameObject owner)
		{
			var clone = (Transform) base.CloneFor(owner);
			clone.children = new List<Transform>();
			clone.parent = null;
			return clone;
		}
	}

	/// <summary>
	/// A transform with a size; its pivot is at the centre.
	/// </summary>
	public class RectTransform : Transform
	{
		public Rect rect { get; set; }

		public Vector2 anchoredPosition
		{
			get { return localPosition; }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}

		public void GetLocalCorners(Vector3[] corners)
		{
			float w = rect.width / 2, h = rect.height / 2;
			corners[0] = new Vector3(-w, -h);
			corners[1] = new Vector3(-w, h);
			corners[2] = new Vector3(w, h);
			corners[3] = new Vector3(w, -h);
		}
	}

	public class Behaviour : Component
	{
		bool _enabled = true;
		bool _awoken;
		bool _live;
		internal bool started;

		public bool enabled
		{
			get { return _enabled; }
			set
			{
				_enabled = value;
				UpdateState();
			}
		}

		public bool isActiveAndEnabled => _live;

		internal void UpdateState()
		{
			if (gameObject.activeInHierarchy && !_awoken)
			{
				_awoken = true;
				EngineLoop.Register(this);
				EngineLoop.Invoke(this, "Awake");
			}
			var live = _enabled && gameObject.activeInHierarchy;
			if (live != _live)
			{
				_live = live;
				EngineLoop.Invoke(this, live ? "OnEnable" : "OnDisable");
			}
			if (!gameObject.activeInHierarchy)
				OnDeactivated();
		}

		internal virtual void OnDeactivated() { }

		internal override Component CloneFor(GameObject owner)
		{
			var clone = (Behaviour) base.CloneFor(owner);
			clone._awoken = clone._live = clone.started = false;
			return clone;
		}
	}

	public class MonoBehaviour : Behaviour
	{
		List<Coroutine> _routines = new List<Coroutine>();

		/// <summary>
		/// Runs the routine at once up to its first yield; the frame loop resumes it later.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var coroutine = new Coroutine(routine);
			_routines.Add(coroutine);
			coroutine.Step();
			return coroutine;
		}

		/// <summary>
		/// Stops the running coroutine that was started with this very enumerator.
		/// </summary>
		public void StopCoroutine(IEnumerator routine)
		{
			foreach (var coroutine in _routines.Where(c => c.Routine == routine))
				coroutine.Done = true;
		}

		public void StopAllCoroutines()
		{
			foreach (var coroutine in _routines)
				coroutine.Done = true;
		}

		internal void RunCoroutines()
		{
			foreach (var coroutine in _routines.ToArray())
				coroutine.Step();
			_routines.RemoveAll(c => c.Done);
		}

		internal override void OnDeactivated()
		{
			StopAllCoroutines();
		}

		internal override Component CloneFor(GameObject owner)
		{
			var clone = (MonoBehaviour) base.CloneFor(owner);
			clone._routines = new List<Coroutine>();
			return clone;
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float Seconds;

		public WaitForSeconds(float seconds)
		{
			Seconds = seconds;
		}
	}

	/// <summary>
	/// Yielding null waits a frame, a WaitForSeconds that many seconds of scaled time, and another
	/// Coroutine until it has finished.
	/// </summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly IEnumerator Routine;
		internal bool Done;
		int _frame = -1;
		float _resumeAt;
		Coroutine _waitFor;

		internal Coroutine(IEnumerator routine)
		{
			Routine = routine;
		}

		internal void Step()
		{
			if (Done || _frame == EngineLoop.frameCount || Time.time < _resumeAt || _waitFor != null && !_waitFor.Done)
				return;
			_frame = EngineLoop.frameCount;
			if (!Routine.MoveNext())
			{
				Done = true;
				return;
			}
			_waitFor = Routine.Current as Coroutine;
			var wait = Routine.Current as WaitForSeconds;
			_resumeAt = wait == null ? 0f : Time.time + wait.Seconds;
		}
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject, new()
		{
			return new T();
		}
	}

	public class Sprite : Object { }

	public class Canvas : Behaviour
	{
		public Rect pixelRect { get; set; }
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
		public bool interactable { get; set; } = true;
	}

	public struct Rect
	{
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public float xMin => x;
		public float xMax => x + width;
		public float yMin => y;
		public float yMax => y + height;
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class CreateAssetMenuAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }
}
