/*
 * Runs a fade-in and a fade-out tween that exclude each other: starting one pauses the other and
 * restarts its own tween from the beginning. Completed flags block repeating a fade that has
 * already finished. They are cleared on expose and by the start hooks, and set by the complete
 * hooks, which also raise the matching event. The empty InitBefore hooks run before each fade so
 * derived classes can extend them.
 */
using DG.Tweening;

namespace Quavetro.Game.UI.Components
{
    using Engine.Attributes;
    using Engine.Components;
    using UnityEngine;

    public class TweenFader : ResettableComponent
    {
        [SerializeField]
        [FieldName("Fade in duration")]
        public float mFadeInDuration = 0.3f;

        [SerializeField]
        [FieldName("Fade out duration")]
        public float mFadeOutDuration = 0.4f;

        /// <summary>
        /// Only paused, restarted and killed here; each may be null, in which case the fade methods
        /// skip it.
        /// </summary>
        protected Tween mFadeInTween;
        protected Tween mFadeOutTween;

        /// <summary>
        /// Set only by the complete hooks; while set, the matching fade method returns false
        /// without touching any tween.
        /// </summary>
        protected bool mFadeInCompleted;
        protected bool mFadeOutCompleted;

        public bool FadeInCompleted
        {
            get { return mFadeInCompleted; }
        }

        public bool FadeOutCompleted
        {
            get { return mFadeOutCompleted; }
        }

        protected override void OnExpose()
        {
            base.OnExpose();

            mFadeInCompleted = false;
            mFadeOutCompleted = false;
        }

        protected override void OnDispose()
        {
            if (mFadeInTween != null)
            {
                // Killing both tweens and clearing both handler lists on dispose stops the tweens
                // and releases every subscriber.
                mFadeInTween.Kill();
                mFadeInTween = null;
            }
            if (mFadeOutTween != null)
            {
                mFadeOutTween.Kill();
                mFadeOutTween = null;
            }

            mFadeInCompleteEvent = null;
            mFadeOutCompleteEvent = null;

            base.OnDispose();
        }

        protected virtual void OnFadeInStart()
        {
            mFadeInCompleted = false;
            mFadeOutCompleted = false;
        }

        protected virtual void OnFadeOutStart()
        {
            mFadeInCompleted = false;
            mFadeOutCompleted = false;
        }

        protected virtual void OnFadeInComplete()
        {
            mFadeInCompleted = true;

            if (mFadeInCompleteEvent != null)
            {
                mFadeInCompleteEvent(this);
            }
        }

        protected virtual void OnFadeOutComplete()
        {
            mFadeOutCompleted = true;

            if (mFadeOutCompleteEvent != null)
            {
                mFadeOutCompleteEvent(this);
            }
        }

        protected virtual void InitBeforeStartFadeIn()
        {
        }

        protected virtual void InitBeforeContinueFadeIn()
        {
        }

        protected virtual void InitBeforeStartFadeOut()
        {
        }

        protected virtual void InitBeforeContinueFadeOut()
        {
        }

        /// <summary>
        /// Returns false once fade-in has completed; otherwise pauses fade-out where it stands and
        /// replays fade-in from its start.
        /// </summary>
        public virtual bool FadeIn()
        {
            if (mFadeInCompleted)
            {
                return false;
            }

            InitBeforeStartFadeIn();

            if (mFadeOutTween != null)
            {
                mFadeOutTween.Pause();
            }

            if (mFadeInTween != null)
            {
                mFadeInTween.Restart();
            }

            return true;
        }

        /// <summary>
        /// Same as FadeIn except that it runs InitBeforeContinueFadeIn, so a derived class can
        /// prepare differently when resuming.
        /// </summary>
        public virtual bool ContinueFadeIn()
        {
            if (mFadeInCompleted)
            {
                return false;
            }

            InitBeforeContinueFadeIn();

            if (mFadeOutTween != null)
            {
                mFadeOutTween.Pause();
            }

            if (mFadeInTween != null)
            {
                mFadeInTween.Restart();
            }

            return true;
        }

        /// <summary>
        /// Mirror of FadeIn: refused once fade-out has completed, otherwise pauses fade-in and
        /// restarts fade-out from its beginning.
        /// </summary>
        public virtual bool FadeOut()
        {
            if (mFadeOutCompleted)
            {
                return false;
            }

            InitBeforeStartFadeOut();

            if (mFadeInTween != null)
            {
                mFadeInTween.Pause();
            }

            if (mFadeOutTween != null)
            {
                mFadeOutTween.Restart();
            }


            return true;
        }

        /// <summary>
        /// Same as FadeOut but runs InitBeforeContinueFadeOut first.
        /// </summary>
        public virtual bool ContinueFadeOut()
        {
            if (mFadeOutCompleted)
            {
                return false;
            }

            InitBeforeContinueFadeOut();

            if (mFadeInTween != null)
            {
                mFadeInTween.Pause();
            }

            if (mFadeOutTween != null)
            {
                mFadeOutTween.Restart();
            }

            return true;
        }

        public delegate void EventHandler(TweenFader theTweenFader);

        public event EventHandler FadeInCompleteEvent
        {
            add
            {
                // Removing before adding keeps a handler from being registered twice, so
                // subscribing the same handler again still calls it only once per completion.
                mFadeInCompleteEvent -= value;
                mFadeInCompleteEvent += value;
            }

            remove { mFadeInCompleteEvent -= value; }
        }

        protected EventHandler mFadeInCompleteEvent;

        public event EventHandler FadeOutCompleteEvent
        {
            add
            {
                mFadeOutCompleteEvent -= value;
                mFadeOutCompleteEvent += value;
            }

            remove { mFadeOutCompleteEvent -= value; }
        }

        protected EventHandler mFadeOutCompleteEvent;
    }
}
