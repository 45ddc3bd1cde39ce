// Stand-in for DG.Tweening.TweenSettingsExtensions (DOTween): the chained settings of tweens and the building of sequences.
namespace DG.Tweening
{
	public static class TweenSettingsExtensions
	{
		public static T SetAutoKill<T>(this T t) where T : Tween
		{
			return SetAutoKill(t, true);
		}

		/// <summary>Whether the tween is killed when it completes.</summary>
		public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween
		{
			if (t != null && t.mActive && !t.mIsSequenced)
			{
				t.mAutoKill = autoKillOnCompletion;
			}
			return t;
		}

		/// <summary>With true the tween runs on unscaled time (it ignores Time.timeScale).</summary>
		public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
		{
			if (t != null && t.mActive)
			{
				t.mIsIndependentUpdate = isIndependentUpdate;
			}
			return t;
		}

		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			if (t != null && t.mActive)
			{
				t.mEaseType = ease;
			}
			return t;
		}

		/// <summary>Number of loops (-1: for ever) and how each loop runs.</summary>
		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
		{
			if (t != null && t.mActive && !t.mIsSequenced && !t.mStartupDone)
			{
				t.mLoops = loops < -1 ? -1 : (loops == 0 ? 1 : loops);
				t.mLoopType = loopType;
			}
			return t;
		}

		/// <summary>Waiting time before the tween starts (counted again by Restart).</summary>
		public static T SetDelay<T>(this T t, float delay) where T : Tween
		{
			if (t != null && t.mActive && !t.mIsSequenced)
			{
				t.mDelay = delay > 0f ? delay : 0f;
				t.mElapsedDelay = 0f;
				t.mDelayComplete = t.mDelay <= 0f;
			}
			return t;
		}

		/// <summary>With true the end value is added to the start value read when the tween starts.</summary>
		public static T SetRelative<T>(this T t, bool isRelative) where T : Tween
		{
			if (t != null && t.mActive && !t.mStartupDone)
			{
				t.mIsRelative = isRelative;
			}
			return t;
		}

		/// <summary>Fires when the tween starts playing, and again when it resumes or restarts.</summary>
		public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween
		{
			if (t != null && t.mActive)
			{
				t.mOnPlay = action;
			}
			return t;
		}

		/// <summary>Fires every time the tween renders its values.</summary>
		public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
		{
			if (t != null && t.mActive)
			{
				t.mOnUpdate = action;
			}
			return t;
		}

		/// <summary>Fires when the tween reaches the end of its last loop.</summary>
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			if (t != null && t.mActive)
			{
				t.mOnComplete = action;
			}
			return t;
		}

		/// <summary>Fires when the tween is killed.</summary>
		public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
		{
			if (t != null && t.mActive)
			{
				t.mOnKill = action;
			}
			return t;
		}

		/// <summary>The tween goes from the given value to the target's current one; the target jumps to the given value now.</summary>
		public static T From<T>(this T t) where T : Tweener
		{
			if (t != null && t.mActive && !t.mStartupDone && !t.mIsFrom)
			{
				t.SetFrom();
			}
			return t;
		}

		/// <summary>Places the tween at the end of the sequence.</summary>
		public static Sequence Append(this Sequence s, Tween t)
		{
			if (CanInsert(s, t))
			{
				s.Insert(t, s.mDuration);
			}
			return s;
		}

		/// <summary>Places the tween at the same time as the last tween placed.</summary>
		public static Sequence Join(this Sequence s, Tween t)
		{
			if (CanInsert(s, t))
			{
				s.Insert(t, s.LastTweenInsertTime);
			}
			return s;
		}

		public static Sequence AppendInterval(this Sequence s, float interval)
		{
			if (s != null && s.mActive && !s.mStartupDone)
			{
				s.AppendInterval(interval);
			}
			return s;
		}

		/// <summary>Adds a wait at the start, moving everything placed so far.</summary>
		public static Sequence PrependInterval(this Sequence s, float interval)
		{
			if (s != null && s.mActive && !s.mStartupDone)
			{
				s.PrependInterval(interval);
			}
			return s;
		}

		public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
		{
			if (s != null && s.mActive && !s.mStartupDone && callback != null)
			{
				s.InsertCallback(callback, s.mDuration);
			}
			return s;
		}

		private static bool CanInsert(Sequence s, Tween t)
		{
			return s != null && s.mActive && !s.mStartupDone && t != null && t.mActive && !t.mIsSequenced && t != s;
		}
	}
}
