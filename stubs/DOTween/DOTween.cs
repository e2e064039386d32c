// A small working replacement for the DOTween tween plug-in (namespace DG.Tweening): tweens that
// animate scale, local y and alpha over their duration with the named eases, and sequences that run
// their parts in turn with intervals and loops. The engine stand-in ticks them each frame, in scaled
// time or, after SetUpdate(true), in real time.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

namespace DG.Tweening
{
	public enum Ease { Linear, InBack, InSine, OutQuad, OutSine }

	public enum LoopType { Restart, Yoyo }

	public delegate void TweenCallback();

	public class Tween
	{
		internal float duration;
		internal Ease ease = Ease.OutQuad;
		int loops = 1;
		LoopType loopType;
		bool independentUpdate;
		float elapsed;
		TweenCallback onComplete;
		// Reads the start value when the tween first runs, and gives what sets the value at a point.
		readonly Func<Action<float>> setup;
		Action<float> apply;

		internal Tween(float duration, Func<Action<float>> setup)
		{
			this.duration = duration;
			this.setup = setup;
			DOTween.active.Add(this);
		}

		internal bool started => apply != null;

		/// <summary>Sets the animated value at a position from 0 to the duration.</summary>
		internal virtual void Goto(float position)
		{
			apply ??= setup();
			float t = duration > 0f ? position / duration : 1f;
			apply(ease switch
			{
				Ease.InBack => 2.70158f * t * t * t - 1.70158f * t * t,
				Ease.InSine => 1f - Mathf.Cos(t * Mathf.PI / 2f),
				Ease.OutQuad => 1f - (1f - t) * (1f - t),
				Ease.OutSine => Mathf.Sin(t * Mathf.PI / 2f),
				_ => t,
			});
		}

		internal void Tick()
		{
			elapsed += independentUpdate ? Time.unscaledDeltaTime : Time.deltaTime;
			if (duration <= 0f || (loops >= 0 && elapsed >= duration * loops))
			{
				Goto(loopType == LoopType.Yoyo && loops % 2 == 0 ? 0f : duration);
				this.Kill();
				onComplete?.Invoke();
				return;
			}
			int loop = (int)(elapsed / duration);
			float position = elapsed - loop * duration;
			Goto(loopType == LoopType.Yoyo && loop % 2 == 1 ? duration - position : position);
		}

		public Tween SetEase(Ease ease)
		{
			this.ease = ease;
			return this;
		}

		/// <summary>-1 loops for ever.</summary>
		public Tween SetLoops(int loops, LoopType loopType)
		{
			this.loops = loops;
			this.loopType = loopType;
			return this;
		}

		public Tween SetUpdate(bool isIndependentUpdate)
		{
			independentUpdate = isIndependentUpdate;
			return this;
		}

		public Tween OnComplete(TweenCallback action)
		{
			onComplete = action;
			return this;
		}

		/// <summary>Tweens play from their creation; this only states it.</summary>
		public Tween Play() => this;
	}

	public sealed class Sequence : Tween
	{
		readonly List<(float start, Tween tween)> parts = new List<(float, Tween)>();

		internal Sequence() : base(0f, null)
		{
			ease = Ease.Linear;
		}

		public Sequence Append(Tween tween)
		{
			DOTween.active.Remove(tween);
			parts.Add((duration, tween));
			duration += tween.duration;
			return this;
		}

		public Sequence AppendInterval(float interval)
		{
			duration += interval;
			return this;
		}

		/// <summary>Parts not reached yet go back to their start, the last first; then the parts
		/// reached go to their place in order.</summary>
		internal override void Goto(float position)
		{
			for (int i = parts.Count - 1; i >= 0; i--)
				if (parts[i].start > position && parts[i].tween.started)
					parts[i].tween.Goto(0f);
			foreach ((float start, Tween tween) in parts)
				if (start <= position)
					tween.Goto(Math.Min(position - start, tween.duration));
		}
	}

	public static class DOTween
	{
		internal static readonly List<Tween> active = new List<Tween>();

		static DOTween()
		{
			Engine.Ticked += () =>
			{
				foreach (Tween t in active.ToList())
					if (active.Contains(t))
						t.Tick();
			};
			Engine.Cleared += active.Clear;
		}

		public static Sequence Sequence() => new Sequence();
	}

	public static class TweenExtensions
	{
		/// <summary>Stops the tween where it is; a null tween is let be.</summary>
		public static void Kill(this Tween tween)
		{
			if (tween != null)
				DOTween.active.Remove(tween);
		}
	}

	public static class ShortcutExtensions
	{
		public static Tween DOScale(this Transform target, Vector3 endValue, float duration) => new Tween(duration, () =>
		{
			Vector3 from = target.localScale;
			return t => target.localScale = from + (endValue - from) * t;
		});

		public static Tween DOLocalMoveY(this Transform target, float endValue, float duration) => new Tween(duration, () =>
		{
			float from = target.localPosition.y;
			return t => target.localPosition = new Vector3(target.localPosition.x, from + (endValue - from) * t, target.localPosition.z);
		});

		public static Tween DOFade(this TextMeshProUGUI target, float endValue, float duration) => new Tween(duration, () =>
		{
			float from = target.alpha;
			return t => target.alpha = from + (endValue - from) * t;
		});
	}
}
