/*
 * Drives a soul character's movement and Spine animation each frame. After Initialize finds the
 * SoulBehaviour on the same object and hooks its skeleton's animation events and its mover's start
 * event, Update turns keyboard buttons or a held cursor target into MoveLeft or MoveRight calls
 * for the session's own player. Other players only fall back to idle. The mover's start event
 * switches to the run animation, and SetAnimation remembers the current name so an animation is
 * started only when the name changes.
 */
using Quavetro.Game.Actors;
using Quavetro.Game.Entities;
using Engine;
using Spine;
using UnityEngine;

namespace Quavetro.Game.Players
{
    public class SoulController : MonoBehaviour
    {        
        private SoulBehaviour mBehaviour;
        private string mCurrentAnimation = string.Empty;
        private SceneCamera mSceneCamera;
        /// <summary>
        /// Update does nothing until Initialize has set this.
        /// </summary>
        private bool isInitialize = false;        

        public SoulBehaviour Behaviour
        {
            get { return mBehaviour; }
        }

        private void Awake()
        {
            // Resolved once here; the cursor-target branch in Update skips itself while this is
            // null.
            mSceneCamera = DContainer.Resolve<SceneCamera>();
        }

        private void OnDestroy()
        {
            mSceneCamera = null;
        }

        /// <summary>
        /// Must be called before Update does anything. It subscribes to the skeleton state and the
        /// mover only when each one exists, so a missing part just leaves that event unhooked.
        /// </summary>
        public void Initialize()
        {            
            mBehaviour = GetComponent<SoulBehaviour>();
            isInitialize = true;
            if (mBehaviour != null)
            {
                if (mBehaviour.SkeletonAnimation != null)
                {
                    mBehaviour.SkeletonAnimation.state.Start += OnAnimationStart;
                    mBehaviour.SkeletonAnimation.state.Complete += OnAnimationComplete;
                }
                if (mBehaviour.SoulMover != null)
                {
                    mBehaviour.SoulMover.StartEvent += OnMoverStart;
                }
            }            
        }

        private void OnMoverStart(ActorMover theMover)
        {
            SetAnimation(mBehaviour.nameRunAnimation);
        }

        /// <summary>
        /// Only for the session's own player: when an animation pass completes and the mover
        /// reports it is no longer running, the mover is told to stop.
        /// </summary>
        private void OnAnimationComplete(TrackEntry theTrackEntry)
        {
            if (mBehaviour.Player == Kernel.GameSession.Actors.Player)
            {
                if (!mBehaviour.SoulMover.IsRun)
                {
                    mBehaviour.SoulMover.Stop();
                }
            }
        }

        private void OnAnimationStart(TrackEntry theTrackEntry)
        {
        }

        private void Update()
        {
            if (isInitialize)
            {
                if (mBehaviour.Player == Kernel.GameSession.Actors.Player)
                {
                    if (!Kernel.GameSession.Actors.Pause)
                    {
                        bool isLeft = Kernel.InputModule.GetButton(GameInput.MoveLeft);
                        bool isRight = Kernel.InputModule.GetButton(GameInput.MoveRight);

                        // Holding the target button aims at the cursor unless the pointer is over
                        // a UI object; the screen position is converted to world space through the
                        // scene camera.
                        if (Kernel.InputModule.GetButton(GameInput.TargetMove) && mSceneCamera != null && !mSceneCamera.IsPointerOverUiObject())
                        {
                            Camera mainCamera = mSceneCamera.GetComponent<Camera>();
                            Vector3 cursorPos = mainCamera.ScreenToWorldPoint(UnityEngine.Input.mousePosition);
                            // Within 0.5 world units of the cursor no direction is added. For
                            // example, a soul at x 3 and a cursor at x 1.2 are 1.8 apart; the soul
                            // is to the right, so it moves left.
                            if (Mathf.Abs(transform.position.x - cursorPos.x) > 0.5f)
                            {
                                if (transform.position.x > cursorPos.x)
                                {
                                    isLeft = true;
                                }
                                else
                                {
                                    isRight = true;
                                }
                            }
                        }

                        if(isLeft || isRight)
                        {
                            // Right takes priority when both directions are set.
                            if (isRight)
                            {
                                mBehaviour.SoulMover.MoveRight();
                            }
                            else
                            {
                                mBehaviour.SoulMover.MoveLeft();
                            }
                        }
                        else
                        {
                            // Idle is shown only once the mover stops running, so the run
                            // animation is not cut off while the mover is still moving.
                            if (!mBehaviour.SoulMover.IsRun)
                            {
                                SetAnimation(mBehaviour.nameIdleAnimation);
                            }
                        }

                    }
                }
                else
                {
                    // Players other than the session's own get no input here; they only return to
                    // idle once their mover stops running.
                    if (!mBehaviour.SoulMover.IsRun)
                    {
                        SetAnimation(mBehaviour.nameIdleAnimation);
                    }
                }
            }
        }

        /// <summary>
        /// The animation is not set again when the name is unchanged, so calling this every frame
        /// from Update does not restart it. A new animation loops on track 0.
        /// </summary>
        private void SetAnimation(string nameAnimation)
        {
            if (mCurrentAnimation != nameAnimation)
            {
                mCurrentAnimation = nameAnimation;
                mBehaviour.SkeletonAnimation.state.SetAnimation(0, mCurrentAnimation, true);
            }
        }

        public void SetIdleAnimation()
        {
            if (mBehaviour != null)
            {
                SetAnimation(mBehaviour.nameIdleAnimation);
            }
        }
    }
}
