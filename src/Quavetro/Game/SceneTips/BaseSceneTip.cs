/*
 * Drives a fading bubble tip that shows while its conditions hold and hides otherwise. On expose
 * it builds two paused, reusable DOTween sequences: one fades the backdrop sprite and text to full
 * alpha, the other fades them to zero. A periodic check invalidates state, and OnUpdateState then
 * asks the overridable CheckConditions and calls Show or Hide. Show and Hide each pause one
 * sequence and restart the other. Tween callbacks keep the Shown and Hidden flags, so both are
 * false while either fade runs.
 */
using Engine;
using Engine.Attributes;
using Engine.Common;
using Engine.Components;
using Engine.UI;
using DG.Tweening;
using Quavetro.Game.Utils;
using TMPro;
using UnityEngine;

namespace Quavetro.Game.SceneTips
{
    /// <summary>
    /// Base class for bubbles tips for scene.
    /// </summary>
	public class BaseSceneTip : StateComponent
    {
        /// <summary>
        /// This is the length of each fade in seconds. With both a backdrop and text the fades run
        /// side by side, so a value of 1 gives a one-second show or hide.
        /// </summary>
        [UnityEngine.SerializeField]
        [FieldName("Fade Duration")]
        protected float mFadeDuration = 1f;

        [UnityEngine.SerializeField]
        [FieldName("Back Sprite Renderer")]
        protected SpriteRenderer mBackSpriteRenderer;
        [UnityEngine.SerializeField]
        [FieldName("Text Mesh")]
        protected TextMeshPro mTextMesh;
        [UnityEngine.SerializeField]
        [FieldName("Text Label")]
        protected TextLabel mTextLabel;

        /// <summary>
        /// When false, the check timer is exposed but not started here. Conditions are then
        /// re-evaluated only when something else invalidates the state.
        /// </summary>
        [UnityEngine.SerializeField]
        [FieldName("Check Auto Start")]
        protected bool mCheckAutoStart = false;
        [UnityEngine.SerializeField]
        [FieldName("Check Period")]
        protected float mCheckPeriod = 1f;
        /// <summary>
        /// When set, the tip stays hidden while a dialog form is on top or when no form manager is
        /// available.
        /// </summary>
        [FieldName("No Dialog Opened Condition")]
        [UnityEngine.SerializeField]
        protected bool mNoDialogOpenedCondition = true;

        protected TimeQuant mCheckQuant = new TimeQuant();
        /// <summary>
        /// The tip starts hidden and not shown, matching the zero alpha the renderers get in
        /// OnExpose.
        /// </summary>
        protected bool mHidden = true;
        protected bool mShown = false;
        protected Sequence mShowTween = null;
        protected Sequence mHideTween = null;
        protected FormManager mFormManager = null;
        protected GameSettings gameSetting = null;

        // === Public methods.

        /// <summary>
        /// Returns "true" if tip bubble has completed it's SHOW animation and shown now. Otherwise returns "false".
        /// </summary>
        public bool Shown
        {
            get { return mShown; }
        }

        /// <summary>
        /// Returns "true" if tip bubble has completed it's HIDE animation and hidden now. Otherwise returns "false".
        /// </summary>
        public bool Hidden
        {
            get { return mHidden; }
        }

        // === Component overrides.

        protected override void OnExpose()
        {
            base.OnExpose();

            DContainer.TryResolve<FormManager>(out mFormManager);
            DContainer.TryResolve<GameSettings>(out gameSetting);

            // The period is copied once here, so later changes to mCheckPeriod do not reach the
            // timer.
            mCheckQuant.Expose();
            mCheckQuant.Period = mCheckPeriod;
            mCheckQuant.QuantEvent += OnCheckQuant;
            if (mCheckAutoStart)
            {
                mCheckQuant.Start();
            }

            // === SHOW Tween

            mShowTween = DOTween.Sequence();

            // Backgorund sprite
            if (mBackSpriteRenderer != null)
            {
                // Renderers start transparent, so the first show fades in from zero instead of
                // appearing at full alpha.
                Color col = mBackSpriteRenderer.color;
                col.a = 0f;
                mBackSpriteRenderer.color = col;
                mShowTween.Append(mBackSpriteRenderer.DOFade(1f, mFadeDuration));
            }

            // Text Label
            if (mTextMesh != null)
            {
                Color col = mTextMesh.color;
                col.a = 0f;
                mTextMesh.color = col;
                // Join makes the text fade run alongside the backdrop fade. Without a backdrop,
                // the text fade is appended as the sequence's only step.
                if (mBackSpriteRenderer != null)
                {
                    mShowTween.Join(mTextMesh.DOFade(1f, mFadeDuration));
                }
                else
                {
                    mShowTween.Append(mTextMesh.DOFade(1f, mFadeDuration));
                }
            }

            mShowTween.OnPlay(OnShowTweenPlay);
            mShowTween.OnComplete(OnShowTweenComplete);
            // Keeping the sequence alive and paused lets Show and Hide restart it any number of
            // times without rebuilding it.
            mShowTween.SetAutoKill(false).Pause();

            // === HIDE Tween

            mHideTween = DOTween.Sequence();

            // Backgorund sprite
            if (mBackSpriteRenderer != null)
            {
                Color col = mBackSpriteRenderer.color;
                col.a = 0f;
                mBackSpriteRenderer.color = col;
                mHideTween.Append(mBackSpriteRenderer.DOFade(0f, mFadeDuration));
            }

            // Text Label
            if (mTextMesh != null)
            {
                Color col = mTextMesh.color;
                col.a = 0f;
                mTextMesh.color = col;
                if (mBackSpriteRenderer != null)
                {
                    mHideTween.Join(mTextMesh.DOFade(0f, mFadeDuration));
                }
                else
                {
                    mHideTween.Append(mTextMesh.DOFade(0f, mFadeDuration));
                }
            }

            mHideTween.OnPlay(OnHideTweenPlay);
            mHideTween.OnComplete(OnHideTweenComplete);
            mHideTween.SetAutoKill(false).Pause();
        }

        protected override void OnDispose()
        {
            mFormManager = null;

            // Both sequences were created with auto-kill off, so they must be killed explicitly
            // before base disposal.
            mCheckQuant.Dispose();

            if (mShowTween != null)
            {
                mShowTween.Kill();
                mShowTween = null;
            }

            if (mHideTween != null)
            {
                mHideTween.Kill();
                mHideTween = null;
            }

            base.OnDispose();
        }

        protected override void Update()
        {
            base.Update();

            // Frame time feeds the check timer, which calls OnCheckQuant through its event.
            mCheckQuant.Update(Time.deltaTime);
        }

        protected virtual void OnCheckQuant(float theDelta)
        {
            InvalidateState();
        }

        /// <summary>
        /// Whatever the result, the label is invalidated too, so its text refreshes together with
        /// the visibility.
        /// </summary>
        protected override void OnUpdateState()
        {
            if (CheckConditions())
            {
                Show();
            }
            else
            {
                Hide();
            }

            if (mTextLabel != null)
            {
                mTextLabel.InvalidateState();
            }
        }

        protected virtual bool CheckConditions()
        {
            // With hints switched off in game settings, no tip passes.
            if (!gameSetting.ShowHints)
            {
                return false;
            }

            if (mNoDialogOpenedCondition)
            {
                // A missing form manager counts the same as an open dialog.
                if (mFormManager == null || mFormManager.TopDialogForm != null)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Reactivates the backdrop object that OnHideTweenComplete deactivated. It also clears
        /// mHidden as soon as the fade-in begins.
        /// </summary>
        protected virtual void OnShowTweenPlay()
        {
            // Make renderer visible for rendering
            if (mBackSpriteRenderer != null)
            {
                if (!mBackSpriteRenderer.gameObject.activeSelf)
                {
                    mBackSpriteRenderer.gameObject.SetActive(true);
                }
            }

            mHidden = false;
        }

        /// <summary>
        /// Shown becomes true only once the fade-in has fully finished.
        /// </summary>
        protected virtual void OnShowTweenComplete()
        {
            mShown = true;
        }

        /// <summary>
        /// Shown drops at the start of the fade-out, so a later Show call is not blocked by the
        /// early return.
        /// </summary>
        protected virtual void OnHideTweenPlay()
        {
            mShown = false;
        }

        /// <summary>
        /// The backdrop object is deactivated only after the fade-out completes, so it stays
        /// visible during the fade.
        /// </summary>
        protected virtual void OnHideTweenComplete()
        {
            // Make renderer hidden from rendering
            if (mBackSpriteRenderer != null)
            {
                if (mBackSpriteRenderer.gameObject.activeSelf)
                {
                    mBackSpriteRenderer.gameObject.SetActive(false);
                }
            }

            mHidden = true;
        }

        /// <summary>
        /// Calling to show bubble tip.
        /// </summary>
        public void Show()
        {
            // A fully shown tip needs nothing more. During either fade mShown is false, so the
            // call continues.
            if (mShown)
            {
                return;
            }

            if (mBackSpriteRenderer != null)
            {
                if (!mBackSpriteRenderer.gameObject.activeSelf)
                {
                    mBackSpriteRenderer.gameObject.SetActive(true);
                }
            }

            if (mHideTween != null)
            {
                mHideTween.Pause();
            }
            if (mShowTween != null)
            {
                // A fade-in that is already running is left alone, so repeated periodic checks do
                // not restart it from zero alpha.
                if (!mShowTween.IsPlaying())
                {
                    mShowTween.Restart();
                }
            }
        }

        /// <summary>
        /// Calling to hide bubble tip
        /// </summary>
        public void Hide()
        {
            if (mHidden)
            {
                return;
            }

            // If Hide is called halfway through a fade-in, the show sequence stops where it is and
            // the hide sequence plays from its start.
            if (mShowTween != null)
            {
                mShowTween.Pause();
            }
            if (mHideTween != null)
            {
                // As in Show, a running fade-out is not restarted by repeated checks.
                if (!mHideTween.IsPlaying())
                {
                    mHideTween.Restart();
                }
            }
        }

    }
}
