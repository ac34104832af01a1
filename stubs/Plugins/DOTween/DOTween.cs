// Stand-in for DOTween (DG.Tweening): the tween engine. Tweens live in one list that a MonoBehaviour
// on the hidden "[DOTween]" object (DontDestroyOnLoad) advances each frame by Time.deltaTime, so all
// setters and callbacks run on the main thread.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public delegate void TweenCallback();
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);

	public enum Ease { Linear, OutQuad, InOutQuad, InBounce }
	public enum LogBehaviour { Default, Verbose, ErrorsOnly }

	public interface IDOTweenInit
	{
		IDOTweenInit SetCapacity(int tweenersCapacity, int sequencesCapacity);
	}

	public static class DOTween
	{
		/// <summary>
		/// DOTween's Init applies its recycle, safe-mode and log settings; this stub ignores all
		/// three arguments and only creates the "[DOTween]" object on first use.
		/// </summary>
		public static IDOTweenInit Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null)
			=> DOTweenComponent.Instance;

		public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
			=> Tweener.Create(null, getter, setter, endValue, duration, Tweener.Lerp);

		public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
			=> Tweener.Create(null, getter, setter, endValue, duration, Tweener.Lerp);
	}

	public abstract class Tween
	{
		public TweenCallback onComplete;
		public TweenCallback onUpdate;
		internal object target;
		internal Ease ease = Ease.OutQuad;
		internal float duration, elapsed;
		internal bool killed;
		internal Func<Action<float>> startup;
		Action<float> apply;

		internal void Begin()
		{
			apply = startup();
			if (duration <= 0) apply(1);
		}

		internal void Step(float dt)
		{
			if (killed) return;
			try
			{
				if (target is UnityEngine.Object o && o == null) { killed = true; return; }
				if (apply == null) Begin();
				elapsed += dt;
				float p = elapsed >= duration ? 1 : elapsed / duration;
				if (duration > 0) apply(Evaluate(ease, p));
				onUpdate?.Invoke();
				if (p >= 1) { killed = true; onComplete?.Invoke(); }
			}
			catch (Exception e)
			{
				killed = true;
				Debug.LogWarning("DOTween safe mode caught: " + e);
			}
		}

		internal void Complete()
		{
			if (apply == null) Begin();
			apply(1);
			killed = true;
			onComplete?.Invoke();
		}

		static float Evaluate(Ease ease, float p)
		{
			switch (ease)
			{
				case Ease.Linear: return p;
				case Ease.InOutQuad: return p < 0.5f ? 2 * p * p : 1 - 2 * (1 - p) * (1 - p);
				case Ease.InBounce: return 1 - OutBounce(1 - p);
				default: return p * (2 - p);
			}
		}

		static float OutBounce(float p)
		{
			if (p < 1 / 2.75f) return 7.5625f * p * p;
			if (p < 2 / 2.75f) { p -= 1.5f / 2.75f; return 7.5625f * p * p + 0.75f; }
			if (p < 2.5f / 2.75f) { p -= 2.25f / 2.75f; return 7.5625f * p * p + 0.9375f; }
			p -= 2.625f / 2.75f;
			return 7.5625f * p * p + 0.984375f;
		}
	}

	public sealed class Tweener : Tween
	{
		/// <summary>Registers a tween from the getter's value at its first step to endValue; duration 0 applies at once.</summary>
		internal static Tweener Create<T>(object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
		{
			var t = new Tweener { target = target, duration = duration };
			t.startup = () => { T from = getter(); return p => setter(lerp(from, endValue, p)); };
			if (duration <= 0) t.Begin();
			DOTweenComponent.Add(t);
			return t;
		}

		internal static float Lerp(float a, float b, float t) => a + (b - a) * t;
		internal static Vector2 Lerp(Vector2 a, Vector2 b, float t) => new Vector2(Lerp(a.x, b.x, t), Lerp(a.y, b.y, t));
		internal static Vector3 Lerp(Vector3 a, Vector3 b, float t) => new Vector3(Lerp(a.x, b.x, t), Lerp(a.y, b.y, t), Lerp(a.z, b.z, t));
		internal static Color Lerp(Color a, Color b, float t) => new Color(Lerp(a.r, b.r, t), Lerp(a.g, b.g, t), Lerp(a.b, b.b, t), Lerp(a.a, b.a, t));
		internal static DOSetter<float> Snap(DOSetter<float> setter, bool snapping) => snapping ? x => setter((float)Math.Round(x)) : setter;

		public Tweener SetEase(Ease ease) { this.ease = ease; return this; }
		public Tweener SetTarget(object target) { this.target = target; return this; }
		public Tweener OnComplete(TweenCallback action) { onComplete = action; return this; }
		public Tweener OnUpdate(TweenCallback action) { onUpdate = action; return this; }
	}

	/// <summary>The MonoBehaviour on "[DOTween]" that advances every live tween each frame.</summary>
	public sealed class DOTweenComponent : MonoBehaviour, IDOTweenInit
	{
		static DOTweenComponent instance;
		static readonly List<Tween> tweens = new List<Tween>();

		internal static DOTweenComponent Instance
		{
			get
			{
				if (instance == null)
				{
					tweens.Clear();
					var go = new GameObject("[DOTween]");
					DontDestroyOnLoad(go);
					instance = go.AddComponent<DOTweenComponent>();
				}
				return instance;
			}
		}

		internal static void Add(Tween t)
		{
			_ = Instance;
			tweens.Add(t);
		}

		internal static int Kill(object target, bool complete)
		{
			int killed = 0;
			for (int i = 0, n = tweens.Count; i < n; i++)
			{
				var t = tweens[i];
				if (t.killed || t.target != target) continue;
				if (complete) t.Complete();
				t.killed = true;
				killed++;
			}
			return killed;
		}

		public IDOTweenInit SetCapacity(int tweenersCapacity, int sequencesCapacity)
		{
			// Only the tweener capacity is applied here; sequencesCapacity is ignored, whereas
			// DOTween reserves room for sequences too.
			if (tweens.Capacity < tweenersCapacity) tweens.Capacity = tweenersCapacity;
			return this;
		}

		void Update()
		{
			float dt = Time.deltaTime;
			for (int i = 0, n = tweens.Count; i < n; i++) tweens[i].Step(dt);
			tweens.RemoveAll(t => t.killed);
		}
	}
}
