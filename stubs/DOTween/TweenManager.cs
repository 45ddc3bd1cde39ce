// Stand-in for DOTween's tween manager and its hidden updater object (DOTween): advances the playing tweens every frame.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	internal static class TweenManager
	{
		private static readonly List<Tween> sActiveTweens = new List<Tween>();
		private static DOTweenComponent sComponent;

		/// <summary>Adds a new tween to the update loop (creating the hidden updater on first use).</summary>
		internal static T Register<T>(T theTween) where T : Tween
		{
			if (sComponent == null)
			{
				GameObject aObject = new GameObject("[DOTween]");
				sComponent = aObject.AddComponent<DOTweenComponent>();
				Object.DontDestroyOnLoad(aObject);
			}
			sActiveTweens.Add(theTween);
			return theTween;
		}

		internal static void RemoveActive(Tween theTween)
		{
			sActiveTweens.Remove(theTween);
		}

		/// <summary>Kills the tween: it leaves the update loop and its OnKill fires (for a sequence, its nested tweens' too).</summary>
		internal static void Despawn(Tween theTween)
		{
			if (!theTween.mActive)
			{
				return;
			}
			theTween.mActive = false;
			theTween.mIsPlaying = false;
			sActiveTweens.Remove(theTween);
			if (theTween.mOnKill != null)
			{
				theTween.Fire(theTween.mOnKill);
			}
			Sequence aSequence = theTween as Sequence;
			if (aSequence != null)
			{
				foreach (Tween aNested in aSequence.NestedTweens())
				{
					Despawn(aNested);
				}
			}
		}

		/// <summary>One frame: every playing tween moves by the scaled (or, with SetUpdate(true), unscaled) frame time.</summary>
		internal static void Update(float theDeltaTime, float theUnscaledDeltaTime)
		{
			Tween[] aTweens = sActiveTweens.ToArray();
			foreach (Tween aTween in aTweens)
			{
				if (!aTween.mActive)
				{
					continue;
				}
				// Safe mode: a tween whose target was destroyed is killed, paused or not
				if (IsTargetDestroyed(aTween))
				{
					Despawn(aTween);
					continue;
				}
				if (!aTween.mIsPlaying)
				{
					continue;
				}
				float aDelta = aTween.mIsIndependentUpdate ? theUnscaledDeltaTime : theDeltaTime;
				if (!aTween.mDelayComplete)
				{
					aDelta = aTween.UpdateDelay(aTween.mElapsedDelay + aDelta);
					if (aDelta <= 0f)
					{
						continue;
					}
					// Delay over on a replay
					if (aTween.mPlayedOnce && aTween.mOnPlay != null)
					{
						aTween.Fire(aTween.mOnPlay);
						if (!aTween.mActive)
						{
							continue;
						}
					}
				}
				float aElapsed = aTween.mIsBackwards ? aTween.mElapsed - aDelta : aTween.mElapsed + aDelta;
				if (aTween.GotoElapsed(aElapsed, UpdateMode.Update))
				{
					Despawn(aTween);
				}
			}
		}

		/// <summary>Drops every tween without callbacks (the updater object is gone with its world).</summary>
		internal static void Clear()
		{
			foreach (Tween aTween in sActiveTweens)
			{
				aTween.mActive = false;
				aTween.mIsPlaying = false;
			}
			sActiveTweens.Clear();
		}

		private static bool IsTargetDestroyed(Tween theTween)
		{
			Object aTarget = theTween.mTarget as Object;
			return !ReferenceEquals(aTarget, null) && aTarget == null;
		}
	}

	/// <summary>The hidden object whose Update drives the tweens.</summary>
	internal sealed class DOTweenComponent : MonoBehaviour
	{
		private void Update()
		{
			TweenManager.Update(Time.deltaTime, Time.unscaledDeltaTime);
		}

		private void OnDestroy()
		{
			TweenManager.Clear();
		}
	}
}
