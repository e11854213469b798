// Stand-in for DOTween (DG.Tweening): a tween waits its delay and duration in frame time, then sets its end value and
// calls OnComplete; ease and loop type are taken, not computed.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public enum Ease { Linear, OutBack }
	public enum LoopType { Yoyo }
	public enum RotateMode { LocalAxisAdd }

	public class Tween
	{
		internal static List<Tween> Running = new List<Tween>();
		readonly Component target;
		readonly Action end;
		Action complete;
		float wait;
		bool endless;

		internal Tween(Component target, float duration, Action end)
		{
			this.target = target;
			this.end = end;
			wait = duration;
			Running.Add(this);
		}

		public Tween SetDelay(float delay) { wait += delay; return this; }
		public Tween SetEase(Ease ease) => this;
		/// <summary>
		/// Any positive loop count is ignored, so the tween ends once; DOTween repeats it that many
		/// times.
		/// </summary>
		public Tween SetLoops(int loops, LoopType loopType = default) { endless = loops < 0; return this; }
		public Tween OnComplete(Action action) { complete = action; return this; }

		internal static void Step(float deltaTime)
		{
			foreach (var t in Running.ToList())
				if (t.target.gameObject.ended) Running.Remove(t);
				else if (!t.endless && (t.wait -= deltaTime) <= 0.0001f)
				{
					Running.Remove(t);
					t.end();
					t.complete?.Invoke();
				}
		}
	}

	public static class ShortcutExtensions
	{
		public static Tween DOAnchorPosX(this RectTransform target, float endValue, float duration) =>
			new Tween(target, duration, () => target.localPosition.x = endValue);

		public static Tween DOAnchorPosY(this RectTransform target, float endValue, float duration) =>
			new Tween(target, duration, () => target.localPosition.y = endValue);

		public static Tween DOScale(this Transform target, Vector3 endValue, float duration) =>
			new Tween(target, duration, () => target.localScale = endValue);

		/// <summary>
		/// Ends with no turn, unlike DOTween, which rotates the target.
		/// </summary>
		public static Tween DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode) =>
			new Tween(target, duration, () => { });

		public static Tween DOShakeScale(this Transform target, float duration, float strength, int vibrato, float randomness, bool fadeOut) =>
			new Tween(target, duration, () => { });

		public static Tween DOColor(this Image target, Color endValue, float duration) =>
			new Tween(target, duration, () => target.color = endValue);
	}
}
