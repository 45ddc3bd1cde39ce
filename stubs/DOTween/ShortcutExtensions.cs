// Stand-in for DOTween's shortcut extensions (DOTween): tweens of transforms, UI, renderers, materials and cameras.
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		// Transform

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return Create(target, new Vector3Tweener(
				delegate() { return target.localScale; },
				delegate(Vector3 theValue) { target.localScale = theValue; },
				endValue, duration));
		}

		/// <summary>Tweens the x of the local scale only.</summary>
		public static Tweener DOScaleX(this Transform target, float endValue, float duration)
		{
			return Create(target, new FloatTweener(
				delegate() { return target.localScale.x; },
				delegate(float theValue)
				{
					Vector3 aScale = target.localScale;
					target.localScale = new Vector3(theValue, aScale.y, aScale.z);
				},
				endValue, duration));
		}

		/// <summary>Tweens the y of the world position only.</summary>
		public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return Create(target, new FloatTweener(
				delegate() { return target.position.y; },
				delegate(float theValue)
				{
					Vector3 aPosition = target.position;
					target.position = new Vector3(aPosition.x, Snap(theValue, snapping), aPosition.z);
				},
				endValue, duration));
		}

		// RectTransform

		public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
		{
			return Create(target, new Vector2Tweener(
				delegate() { return target.anchoredPosition; },
				delegate(Vector2 theValue) { target.anchoredPosition = new Vector2(Snap(theValue.x, snapping), Snap(theValue.y, snapping)); },
				endValue, duration));
		}

		/// <summary>Tweens the x of the anchored position only.</summary>
		public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
		{
			return Create(target, new FloatTweener(
				delegate() { return target.anchoredPosition.x; },
				delegate(float theValue)
				{
					Vector2 aPosition = target.anchoredPosition;
					target.anchoredPosition = new Vector2(Snap(theValue, snapping), aPosition.y);
				},
				endValue, duration));
		}

		public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
		{
			return Create(target, new Vector2Tweener(
				delegate() { return target.sizeDelta; },
				delegate(Vector2 theValue) { target.sizeDelta = new Vector2(Snap(theValue.x, snapping), Snap(theValue.y, snapping)); },
				endValue, duration));
		}

		// UI

		public static Tweener DOFillAmount(this Image target, float endValue, float duration)
		{
			return Create(target, new FloatTweener(
				delegate() { return target.fillAmount; },
				delegate(float theValue) { target.fillAmount = theValue; },
				endValue, duration));
		}

		/// <summary>Tweens the alpha of the color only.</summary>
		public static Tweener DOFade(this Image target, float endValue, float duration)
		{
			return Create(target, new FloatTweener(
				delegate() { return target.color.a; },
				delegate(float theValue) { target.color = WithAlpha(target.color, theValue); },
				endValue, duration));
		}

		public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
		{
			return Create(target, new FloatTweener(
				delegate() { return target.alpha; },
				delegate(float theValue) { target.alpha = theValue; },
				endValue, duration));
		}

		// TextMesh Pro

		/// <summary>Tweens the alpha of the text color only.</summary>
		public static Tweener DOFade(this TMP_Text target, float endValue, float duration)
		{
			return Create(target, new FloatTweener(
				delegate() { return target.color.a; },
				delegate(float theValue) { target.color = WithAlpha(target.color, theValue); },
				endValue, duration));
		}

		public static Tweener DOColor(this TMP_Text target, Color endValue, float duration)
		{
			return Create(target, new ColorTweener(
				delegate() { return target.color; },
				delegate(Color theValue) { target.color = theValue; },
				endValue, duration));
		}

		// Renderers and materials

		/// <summary>Tweens the alpha of the sprite color only.</summary>
		public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
		{
			return Create(target, new FloatTweener(
				delegate() { return target.color.a; },
				delegate(float theValue) { target.color = WithAlpha(target.color, theValue); },
				endValue, duration));
		}

		/// <summary>Tweens the named color property of the material.</summary>
		public static Tweener DOColor(this Material target, Color endValue, string property, float duration)
		{
			return Create(target, new ColorTweener(
				delegate() { return target.GetColor(property); },
				delegate(Color theValue) { target.SetColor(property, theValue); },
				endValue, duration));
		}

		/// <summary>Tweens the named float property of the material.</summary>
		public static Tweener DOFloat(this Material target, float endValue, string property, float duration)
		{
			return Create(target, new FloatTweener(
				delegate() { return target.GetFloat(property); },
				delegate(float theValue) { target.SetFloat(property, theValue); },
				endValue, duration));
		}

		// Camera

		/// <summary>Shakes the camera's local position and puts it back at the end.</summary>
		public static Tweener DOShakePosition(this Camera target, float duration, float strength = 3f, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
		{
			Transform aTransform = target.transform;
			return Create(target, new ShakeTweener(
				delegate() { return aTransform.localPosition; },
				delegate(Vector3 theValue) { aTransform.localPosition = theValue; },
				duration, new Vector3(strength, strength, strength), vibrato, randomness, fadeOut));
		}

		/// <summary>Shakes the camera's local rotation (Euler angles, in degrees) and puts it back at the end.</summary>
		public static Tweener DOShakeRotation(this Camera target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
		{
			Transform aTransform = target.transform;
			return Create(target, new ShakeTweener(
				delegate() { return aTransform.localEulerAngles; },
				delegate(Vector3 theValue) { aTransform.localEulerAngles = theValue; },
				duration, strength, vibrato, randomness, fadeOut));
		}

		private static Tweener Create(object theTarget, Tweener theTweener)
		{
			theTweener.mTarget = theTarget;
			return TweenManager.Register(theTweener);
		}

		private static Color WithAlpha(Color theColor, float theAlpha)
		{
			return new Color(theColor.r, theColor.g, theColor.b, theAlpha);
		}

		private static float Snap(float theValue, bool theSnapping)
		{
			return theSnapping ? (float)System.Math.Round(theValue) : theValue;
		}
	}
}
