// Stand-in for DG.Tweening.TweenExtensions (DOTween): playing, pausing, rewinding and killing tweens.
namespace DG.Tweening
{
	public static class TweenExtensions
	{
		public static T Pause<T>(this T t) where T : Tween
		{
			if (IsControllable(t))
			{
				t.mIsPlaying = false;
			}
			return t;
		}

		/// <summary>Resumes the tween in its direction, unless it already reached that end.</summary>
		public static T Play<T>(this T t) where T : Tween
		{
			if (IsControllable(t) && !t.mIsPlaying && (t.mIsBackwards ? t.mElapsed > 0f : !t.mIsComplete))
			{
				t.mIsPlaying = true;
				if (t.mPlayedOnce && t.mDelayComplete && t.mOnPlay != null)
				{
					t.Fire(t.mOnPlay);
				}
			}
			return t;
		}

		/// <summary>Turns the tween round to run toward its start.</summary>
		public static void PlayBackwards(this Tween t)
		{
			if (!IsControllable(t) || t.mElapsed <= 0f)
			{
				return;
			}
			t.mIsBackwards = true;
			Play(t);
		}

		/// <summary>Rewinds the tween (its values back to the start ones) and plays it forward from the start.</summary>
		public static void Restart(this Tween t, bool includeDelay = true, float changeDelayTo = -1f)
		{
			if (!IsControllable(t))
			{
				return;
			}
			bool aWasPaused = !t.mIsPlaying;
			t.mIsBackwards = false;
			if (changeDelayTo >= 0f)
			{
				t.mDelay = changeDelayTo;
			}
			t.mIsPlaying = false;
			if (t.mDelay > 0f && includeDelay)
			{
				t.mElapsedDelay = 0f;
				t.mDelayComplete = false;
			}
			else
			{
				t.mElapsedDelay = t.mDelay;
				t.mDelayComplete = true;
			}
			if ((t.mElapsed > 0f || !t.mStartupDone) && t.GotoElapsed(0f, UpdateMode.Goto) && !t.mStartupDone)
			{
				TweenManager.Despawn(t);
				return;
			}
			t.mIsPlaying = true;
			if (aWasPaused && t.mPlayedOnce && t.mDelayComplete && t.mOnPlay != null)
			{
				t.Fire(t.mOnPlay);
			}
		}

		/// <summary>Jumps to the time (over all loops), paused unless andPlay; a tween jumped to its end is not killed.</summary>
		public static void Goto(this Tween t, float to, bool andPlay = false)
		{
			if (!IsControllable(t))
			{
				return;
			}
			if (!t.mStartupDone && !t.Startup())
			{
				TweenManager.Despawn(t);
				return;
			}
			t.mIsPlaying = andPlay;
			t.mElapsedDelay = t.mDelay;
			t.mDelayComplete = true;
			t.GotoElapsed(to < 0f ? 0f : to, UpdateMode.Goto);
		}

		public static bool IsPlaying(this Tween t)
		{
			return t != null && t.mActive && t.mIsPlaying;
		}

		/// <summary>Kills the tween (after sending it to its end with complete); OnKill fires.</summary>
		public static void Kill(this Tween t, bool complete = false)
		{
			if (!IsControllable(t))
			{
				return;
			}
			if (complete && t.mLoops >= 0 && !t.mIsComplete)
			{
				t.mIsPlaying = false;
				t.GotoElapsed(t.FullDuration, UpdateMode.Goto);
			}
			TweenManager.Despawn(t);
		}

		// Nested tweens follow their sequence and cannot be driven on their own
		private static bool IsControllable(Tween t)
		{
			return t != null && t.mActive && !t.mIsSequenced;
		}
	}
}
