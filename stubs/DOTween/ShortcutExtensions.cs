// Stand-in for DOTween's shortcut extensions (DG.Tweening): DOMove, DOScale, DOAnchorPos, DOColor, DOFade, DOValue, DOShakePosition, DOKill.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		static readonly System.Random random = new System.Random();

		// setup runs when the tween starts: it reads the start value and returns the setter for an eased 0..1 progress.
		static Tweener To(object target, float duration, Func<Action<float>> setup) => DOTween.Add(new Tweener(target, duration, setup));
		static float Lerp(float a, float b, float p) => a + (b - a) * p;
		static Color Lerp(Color a, Color b, float p) => new Color(Lerp(a.r, b.r, p), Lerp(a.g, b.g, p), Lerp(a.b, b.b, p), Lerp(a.a, b.a, p));

		/// <summary>
		/// The snapping argument is ignored here and in DOLocalMove, DOLocalMoveX, DOLocalMoveY and
		/// DOAnchorPos, unlike DOTween, which rounds the values to whole numbers when it is true.
		/// </summary>
		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
			To(target, duration, () => { Vector3 a = target.position; return p => target.position = Vector3.LerpUnclamped(a, endValue, p); });
		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
			To(target, duration, () => { Vector3 a = target.localPosition; return p => target.localPosition = Vector3.LerpUnclamped(a, endValue, p); });
		public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false) =>
			To(target, duration, () => { float a = target.localPosition.x; return p => { Vector3 v = target.localPosition; v.x = Lerp(a, endValue, p); target.localPosition = v; }; });
		public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
			To(target, duration, () => { float a = target.localPosition.y; return p => { Vector3 v = target.localPosition; v.y = Lerp(a, endValue, p); target.localPosition = v; }; });
		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
			To(target, duration, () => { Vector3 a = target.localScale; return p => target.localScale = Vector3.LerpUnclamped(a, endValue, p); });
		public static Tweener DOScale(this Transform target, float endValue, float duration) => target.DOScale(new Vector3(endValue, endValue, endValue), duration);

		/// <summary>Shakes localPosition around where it was, fading out, and ends back there.</summary>
		public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true) =>
			To(target, duration, () =>
			{
				Vector3 a = target.localPosition;
				return p =>
				{
					// In this stub vibrato and randomness are ignored and each frame picks a new
					// random direction in the x/y plane, whereas DOTween uses vibrato for how much
					// the shake vibrates and randomness for how far its directions vary.
					double angle = random.NextDouble() * 2 * Math.PI;
					float s = p >= 1 ? 0 : strength * (fadeOut ? 1 - p : 1);
					target.localPosition = a + new Vector3((float)Math.Cos(angle) * s, (float)Math.Sin(angle) * s, 0);
				};
			}).SetEase(Ease.Linear);

		public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) =>
			To(target, duration, () => { Vector2 a = target.anchoredPosition; return p => target.anchoredPosition = Vector2.LerpUnclamped(a, endValue, p); });
		public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false) =>
			To(target, duration, () =>
			{
				float a = target.anchoredPosition.x;
				return p => { float x = Lerp(a, endValue, p); target.anchoredPosition = new Vector2(snapping ? (float)Math.Round(x) : x, target.anchoredPosition.y); };
			});

		public static Tweener DOColor(this Image target, Color endValue, float duration) =>
			To(target, duration, () => { Color a = target.color; return p => target.color = Lerp(a, endValue, p); });
		public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration) =>
			To(target, duration, () => { float a = target.color.a; return p => { Color c = target.color; c.a = Lerp(a, endValue, p); target.color = c; }; });
		public static Tweener DOValue(this Slider target, float endValue, float duration, bool snapping = false) =>
			To(target, duration, () => { float a = target.value; return p => target.value = snapping ? (float)Math.Round(Lerp(a, endValue, p)) : Lerp(a, endValue, p); });

		/// <summary>Kills every tween of this target (completing it first when asked); returns how many.</summary>
		public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
	}
}
