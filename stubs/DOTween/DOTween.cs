// Stand-in for DG.Tweening.DOTween, its delegates and enums (DOTween tweening library).
using UnityEngine;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	public delegate T DOGetter<out T>();

	public delegate void DOSetter<in T>(T pNewValue);

	/// <summary>Easing of a tween's progress (the names the game uses).</summary>
	public enum Ease
	{
		Linear,
		InSine,
		OutSine,
		InOutSine,
		InQuad,
		OutQuad,
		InCubic,
		OutCubic,
		InOutCubic,
		InBack,
		OutBack,
		InFlash
	}

	public enum LoopType
	{
		Restart,
		Yoyo
	}

	/// <summary>Creates tweens; they play at once (unless paused) and advance every frame.</summary>
	public static class DOTween
	{
		public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			return TweenManager.Register(new FloatTweener(getter, setter, endValue, duration));
		}

		public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
		{
			return TweenManager.Register(new ColorTweener(getter, setter, endValue, duration));
		}

		public static Sequence Sequence()
		{
			return TweenManager.Register(new Sequence());
		}
	}
}
