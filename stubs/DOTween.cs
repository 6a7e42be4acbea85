// Stand-in for DOTween (DG.Tweening): float, colour, alpha and position tweens that a behaviour of
// its own advances every frame, in scaled time unless SetUpdate(true) asks for unscaled time.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
	public enum Ease
	{
		OutQuad,
		OutSine
	}

	public enum LoopType
	{
		Restart,
		Yoyo
	}

	public class Tweener
	{
		readonly Action _capture;
		readonly Action<float> _apply;
		readonly float _duration;
		float _elapsed;
		bool _started;
		Ease _ease;
		int _loops = 1;
		LoopType _loopType;
		internal bool Unscaled;
		internal object Id;
		internal Action Completed;
		internal Action Killed;

		internal Tweener(Action capture, Action<float> apply, float duration)
		{
			_capture = capture;
			_apply = apply;
			_duration = duration;
		}

		public Tweener OnComplete(Action action)
		{
			Completed = action;
			return this;
		}

		/// <summary>
		/// Called when the tween is killed, and also when it completes and is removed.
		/// </summary>
		public Tweener OnKill(Action action)
		{
			Killed = action;
			return this;
		}

		public Tweener SetEase(Ease ease)
		{
			_ease = ease;
			return this;
		}

		public Tweener SetUpdate(bool isIndependentUpdate)
		{
			Unscaled = isIndependentUpdate;
			return this;
		}

		public Tweener SetId(object id)
		{
			Id = id;
			return this;
		}

		/// <summary>
		/// loops -1 repeats forever; Yoyo runs every second cycle backwards.
		/// </summary>
		public Tweener SetLoops(int loops, LoopType loopType)
		{
			_loops = loops;
			_loopType = loopType;
			return this;
		}

		/// <summary>
		/// Moves the tween on and returns true once it has completed.
		/// </summary>
		internal bool Advance(float deltaTime)
		{
			if (!_started)
			{
				_started = true;
				_capture();
			}
			_elapsed += deltaTime;
			var cycles = _duration > 0f ? _elapsed / _duration : float.PositiveInfinity;
			var done = _loops >= 0 && cycles >= _loops || float.IsInfinity(cycles);
			var cycle = done ? Math.Max(_loops, 1) - 1 : (int) cycles;
			var t = done ? 1f : cycles - cycle;
			if (_loopType == LoopType.Yoyo && cycle % 2 == 1)
				t = 1f - t;
			_apply(_ease == Ease.OutSine ? (float) Math.Sin(t * Math.PI / 2) : t * (2f - t));
			return done;
		}
	}

	public static class DOTween
	{
		static readonly List<Tweener> Tweens = new List<Tweener>();
		static GameObject _runner;

		static DOTween()
		{
			EngineLoop.Resetting += () =>
			{
				Tweens.Clear();
				_runner = null;
			};
		}

		/// <summary>
		/// This stub ignores all three arguments and only creates the runner object with its
		/// component; DOTween's own Init applies recycling, safe mode and log settings.
		/// </summary>
		public static void Init(bool? recycleAllByDefault, bool? useSafeMode, object logBehaviour)
		{
			if (_runner == null)
				_runner = new GameObject("[DOTween]");
			if (_runner.GetComponent<DOTweenComponent>() == null)
				_runner.AddComponent<DOTweenComponent>();
		}

		public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration)
		{
			var from = 0f;
			return Add(new Tweener(() => from = getter(), t => setter(from + (endValue - from) * t), duration));
		}

		public static Tweener To(Func<Color> getter, Action<Color> setter, Color endValue, float duration)
		{
			var from = default(Color);
			return Add(new Tweener(() => from = getter(), t => setter(new Color(
				from.r + (endValue.r - from.r) * t, from.g + (endValue.g - from.g) * t,
				from.b + (endValue.b - from.b) * t, from.a + (endValue.a - from.a) * t)), duration));
		}

		public static Tweener ToAlpha(Func<Color> getter, Action<Color> setter, float endValue, float duration)
		{
			var from = 0f;
			return Add(new Tweener(() => from = getter().a, t =>
			{
				var color = getter();
				color.a = from + (endValue - from) * t;
				setter(color);
			}, duration));
		}

		/// <summary>
		/// Kills the tweens with this id; returns how many.
		/// </summary>
		public static int Kill(object id)
		{
			// Only ids set with SetId match here; DOTween's Kill also matches tweens by their
			// target.
			return KillWhere(t => Equals(t.Id, id), false);
		}

		public static int KillAll(bool complete)
		{
			return KillWhere(t => true, complete);
		}

		internal static Tweener Add(Tweener tween)
		{
			Init(null, null, null);
			Tweens.Add(tween);
			return tween;
		}

		internal static int KillWhere(Func<Tweener, bool> match, bool complete)
		{
			var killed = Tweens.Where(match).ToArray();
			Tweens.RemoveAll(t => killed.Contains(t));
			foreach (var tween in killed)
			{
				if (complete)
					tween.Completed?.Invoke();
				tween.Killed?.Invoke();
			}
			return killed.Length;
		}

		internal static void Update()
		{
			foreach (var tween in Tweens.ToArray())
			{
				if (Tweens.Contains(tween) && tween.Advance(tween.Unscaled ? Time.unscaledDeltaTime : Time.deltaTime))
					KillWhere(t => t == tween, true);
			}
		}
	}

	/// <summary>
	/// The behaviour that moves every tween on once a frame.
	/// </summary>
	public class DOTweenComponent : MonoBehaviour
	{
		void Update()
		{
			DOTween.Update();
		}
	}

	public static class TweenExtensions
	{
		/// <summary>
		/// Does nothing on null.
		/// </summary>
		public static void Kill(this Tweener tween, bool complete = false)
		{
			if (tween != null)
				DOTween.KillWhere(t => t == tween, complete);
		}
	}

	public static class ShortcutExtensions
	{
		public static Tweener DOMoveY(this Transform target, float endValue, float duration)
		{
			var from = 0f;
			return DOTween.Add(new Tweener(() => from = target.position.y, t =>
			{
				var position = target.position;
				position.y = from + (endValue - from) * t;
				target.position = position;
			}, duration));
		}
	}
}
