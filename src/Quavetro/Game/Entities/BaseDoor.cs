/*
 * A clickable door that opens and then sends the player up, down or to a choice of both, depending
 * on which move handlers are subscribed. OnPostAction is installed as the base element's
 * PostAction. It raises BeforeEvent, checks Enabled, opens the door, and then either shows the
 * arrow buttons or calls MoveUp or MoveDown directly. Those two methods pass the matching callback
 * to the player's DoorBehaviour.EnterToDoor. Arrow buttons are refreshed lazily: the visibility
 * setter and Open/Close mark the arrows invalid, and UpdateArrows applies the change only while
 * that mark is set. In the two-way case the door closes once the player's animator starts any
 * animation other than enter.
 */
using System;
using UnityEngine;
using Engine.Attributes;
using Quavetro.Game.Base;
using Quavetro.Game.Utils;
using Quavetro.Game.Actors;
using Quavetro.Game.Players;
using Quavetro.Game.Session;

namespace Quavetro.Game.Entities
{
	public class BaseDoor : InteractiveElement
	{
        /// <summary>
        /// Signature shared by every door event; the handler receives the door that raised it.
        /// </summary>
        public delegate void EventHandler(BaseDoor theDoor);

        [SerializeField, FieldName("Buttons")]
        protected GameObject                        mButtons                = null;
        [SerializeField, FieldName("Up Button")]
        protected InteractiveElement                mUpButton               = null;
        [SerializeField, FieldName("Down Button")]
        protected InteractiveElement                mDownButton             = null;

        /// <summary>
        /// Whether these two fields are null decides AvailableUp and AvailableDown, and so which
        /// branch OnPostAction takes and which arrows are shown.
        /// </summary>
        protected EventHandler                      mMoveUpEvent            = null;
        protected EventHandler                      mMoveDownEvent          = null;
        protected EventHandler                      mSelectorEvent          = null;
        protected EventHandler                      mOpenEvent              = null;
        protected EventHandler                      mCloseEvent             = null;
        protected EventHandler                      mBeforeEvent            = null;

        protected bool                              mOpened                 = false;
        protected bool                              mArrowsVisibility       = false;
        /// <summary>
        /// Dirty mark for the arrow buttons; UpdateArrows does nothing unless it is set.
        /// </summary>
        protected bool                              mInvalidArrows          = false;
        /// <summary>
        /// When false, OnPostAction still raises BeforeEvent but then returns false without opening
        /// or moving.
        /// </summary>
        protected bool                              mEnabled                = true;

        public bool ArrowsVisibility
        {
            get { return mArrowsVisibility; }
            // Only marks the arrows invalid on an actual change; the buttons themselves change on
            // the next UpdateArrows call.
            set { if (mArrowsVisibility != value) { mArrowsVisibility = value; mInvalidArrows = true; } }
        }
        public bool Enabled
        {
            get { return mEnabled; }
            set { mEnabled = value; }
        }

        public bool                                 AvailableUp             { get { return mMoveUpEvent != null; } }
        public bool                                 AvailableDown           { get { return mMoveDownEvent != null; } }

        public bool                                 Opened                  { get { return mOpened; } }

        public event EventHandler MoveUpEvent
        {
            // Removing before adding means a handler subscribed twice is still called once;
            // removing one that is not present is a no-op for C# delegates.
            add { mMoveUpEvent -= value; ; mMoveUpEvent += value; }
            remove { mMoveUpEvent -= value; }
        }

        public event EventHandler MoveDownEvent
        {
            add { mMoveDownEvent -= value; ; mMoveDownEvent += value; }
            remove { mMoveDownEvent -= value; }
        }

        public event EventHandler SelectorEvent
        {
            add { mSelectorEvent -= value; ; mSelectorEvent += value; }
            remove { mSelectorEvent -= value; }
        }

        public event EventHandler OpenEvent
        {
            add { mOpenEvent -= value; ; mOpenEvent += value; }
            remove { mOpenEvent -= value; }
        }

        public event EventHandler CloseEvent
        {
            add { mCloseEvent -= value; ; mCloseEvent += value; }
            remove { mCloseEvent -= value; }
        }

        public event EventHandler BeforeEvent
        {
            add { mBeforeEvent -= value; ; mBeforeEvent += value; }
            remove { mBeforeEvent -= value; }
        }

		protected override void Awake()
		{
            base.Awake();

            // Routes the base class's post-action step to this door's open-and-move logic.
            PostAction = OnPostAction;

			// Subscribes the arrow buttons and starts with the arrow container hidden.
			InitializeArrows();
		}

		protected override void OnDestroy()
		{
			if (mUpButton != null)
			{
				// A new delegate for the same target and method compares equal, so this removes
				// the one added in InitializeArrows.
				mUpButton.ButtonUpEvent -= new InteractiveElement.EventHandler(OnUpButtonPress);
			}

			if (mDownButton != null)
			{
				mDownButton.ButtonUpEvent -= new InteractiveElement.EventHandler(OnDownButtonPress);
			}

			base.OnDestroy();

            // Dropping all handlers after base teardown leaves nothing that later calls on this
            // object could invoke.
            mMoveUpEvent = null;
            mMoveDownEvent = null;
            mSelectorEvent = null;
            mOpenEvent = null;
            mCloseEvent = null;
            mBeforeEvent = null;
        }

        protected override void OnAction()
        {
            // When PlayerController is non-null, only an object tagged "door" acts, and it does so
            // through the player's DoorBehaviour rather than the base action.
            PlayerController player = PlayerController;
            if (player != null)
            {
                if (tag == "door")
                {
                    player.GetBehaviour<DoorBehaviour>().Interact(gameObject, null);
                }
            }
            else
            {
                base.OnAction();
            }
        }

        protected virtual void OnOpenDoor(bool theNotify = true)
        {
            // Open and Close set the invalid mark before calling here, so the arrows are
            // re-evaluated against the new opened state.
            UpdateArrows();

            if (mOpenEvent != null) mOpenEvent(this);
        }

        protected virtual void OnCloseDoor(bool theNotify = true)
        {
            UpdateArrows();

            if (mCloseEvent != null) mCloseEvent(this);
        }

        protected virtual void OnMoveUp()
        {
            if (mMoveUpEvent != null)
            {
                mMoveUpEvent(this);
            }
        }

        protected virtual void OnMoveDown()
        {
            if (mMoveDownEvent != null)
            {
                mMoveDownEvent(this);
            }
        }

        protected virtual void OnSelector()
        {
            // Hooks the player's animator so the door can close when the player starts animating
            // away from the selector.
            Player player = mGameSession.Actors.Player;
            if (player.Behaviour != null && player.Behaviour.Animator != null)
            {
                mGameSession.Actors.Player.Behaviour.Animator.StartEvent += OnAnimatorStart;
            }

            if (mSelectorEvent != null)
            {
                mSelectorEvent(this);
            }
        }

        /// <summary>
        /// Fires for only one animation start: the handler removes itself either way. If that first
        /// animation is enter, the door stays open.
        /// </summary>
        protected virtual void OnAnimatorStart(ActorAnimator theAnimator, ActorAnimator.AnimationId theAnimationId)
        {
            if (theAnimationId != ActorAnimator.AnimationId.enter)
            {
                Close();
            }
            theAnimator.StartEvent -= OnAnimatorStart;
        }

        protected virtual bool OnPostAction()
        {
            // Raised before the Enabled and availability checks, so a subscriber that changes
            // handlers or Enabled here affects the branch chosen below.
            if (mBeforeEvent != null)
            {
                mBeforeEvent(this);
            }

            if(!mEnabled)
            {
                return false;
            }

            // With both handlers present, ArrowsVisibility becomes true and marks the arrows
            // invalid. Open then calls UpdateArrows through OnOpenDoor, which shows the container
            // with both buttons.
            if (AvailableUp && AvailableDown)
            {
                ArrowsVisibility = true;
                Open();
                OnSelector();
            }
            else if (AvailableUp)
            {
                Open();
                MoveUp();
            }
            else if (AvailableDown)
            {
                Open();
                MoveDown();
            }

            // Also returns true when the door is enabled but has no move handler, in which case
            // nothing is opened.
            return true;
        }

		public void InitializeArrows()
		{
			if (mUpButton != null)
			{
				mUpButton.ButtonUpEvent += new InteractiveElement.EventHandler(OnUpButtonPress);
			}

			if (mDownButton != null)
			{
				mDownButton.ButtonUpEvent += new InteractiveElement.EventHandler(OnDownButtonPress);
			}

			HideArrows();
		}

		public void MoveUp()
		{
            // Hides the arrows before entering; if they were already hidden and nothing else
            // changed, UpdateArrows does nothing.
            ArrowsVisibility = false;
			UpdateArrows();

            // OnMoveUp is the callback, so MoveUpEvent fires only when DoorBehaviour invokes it.
            mGameSession.Actors.Player.Behaviour.Controller.GetBehaviour<DoorBehaviour>().EnterToDoor(OnMoveUp);
        }

		public void MoveDown()
		{
            ArrowsVisibility = false;
			UpdateArrows();

            mGameSession.Actors.Player.Behaviour.Controller.GetBehaviour<DoorBehaviour>().EnterToDoor(OnMoveDown);
        }

		private void OnDownButtonPress()
		{
			MoveDown();
		}

		private void OnUpButtonPress()
		{      
			MoveUp();
		}

        public void SetUpArrow(bool theVisibility)
        {
            if (mUpButton != null)
            {
                // Toggles the single button object; does nothing when no up button is assigned.
                mUpButton.gameObject.SetActive(theVisibility);
            }
        }

        public void SetDownArrow(bool theVisibility)
        {
			if (mDownButton != null) 
			{
                mDownButton.gameObject.SetActive(theVisibility);
			}
        }

        public void HideArrows()
        {
            if (mButtons != null)
            {
                mButtons.SetActive(false);
            }
        }

        public void ShowArrows()
        {
            if (mButtons != null)
            {
                mButtons.SetActive(true);
            }
        }

        public void UpdateArrows()
        {
            // Clearing the mark first means repeated calls do no work until a setter or Open/Close
            // marks the arrows invalid again.
            if (!mInvalidArrows) return;
            mInvalidArrows = false;

            // Example: visibility on, door open, only an up handler, so the container is shown, up
            // is active and down is inactive. If either flag is off, the whole container is
            // hidden.
            if (mArrowsVisibility && mOpened)
            {
                ShowArrows();
                SetUpArrow(mMoveUpEvent != null);
                SetDownArrow(mMoveDownEvent != null);
            }
            else
            {
                HideArrows();
            }
        }

        /// <summary>
        /// Returns false without raising OpenEvent if the door is already open; otherwise it
        /// returns true after notifying subscribers.
        /// </summary>
        public bool Open(bool theNotify = true)
        {
            if (mOpened) return false;
            mOpened = true;
            mInvalidArrows = true;

            OnOpenDoor(theNotify);

            return true;
        }

        public bool Close(bool theNotify = true)
        {
            // Symmetric with Open: closing an already closed door returns false and raises no
            // CloseEvent.
            if (!mOpened) return false;
            mOpened = false;
            mInvalidArrows = true;

            OnCloseDoor(theNotify);

            return true;
        }
	}
}
