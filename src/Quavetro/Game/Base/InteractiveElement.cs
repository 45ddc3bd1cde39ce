/*
 * Base behaviour for scene objects the player can hover and click. Outside code calls
 * OnPointerEnter/Leave and OnPressDown/Up. These track hover and press state, push and pop a
 * cursor chosen from the object's tag, and raise the handler delegates. A press runs DoAction at
 * once, and Update repeats it while the button stays down over the object. DoAction hands the
 * object to the player's controller only when the object is connectable and ActionEnable holds:
 * not paused (unless isIgnorePause), on the player's dungeon floor, and the player has no Soul.
 */
using Quavetro.Game.Base;
using Quavetro.Game.Utils;
using System;
using UnityEngine;

namespace Quavetro.Game.Base
{
    public class InteractiveElement : MonoBehaviour
    {
        #region HelpersClasses

        [Serializable]
        public class ComponentEvent : UnityEngine.Events.UnityEvent {};
        public delegate void EventHandler();
        public delegate bool PostActionFunc();

        #endregion

        #region Fields

        /// <summary>
        /// Filled by UpdateCursor from the object's tag. An empty name means no cursor is pushed
        /// and SetActionRange never marks the object connectable.
        /// </summary>
        [HideInInspector]
        public string CursorName = string.Empty;
        [SerializeField, Engine.Attributes.FieldName("Action Range"), UnityEngine.Serialization.FormerlySerializedAs("playerConnectDistance")]

        private float mActionRange = 2f;

        /// <summary>
        /// Seconds between automatic repeats of DoAction while the button is held over the object.
        /// </summary>
        private const float ActionRepeatPeriod = 1f;

        public bool isIgnorePause = false;
        public EventHandler mButtonDownEvent = null;
        public EventHandler mButtonUpEvent = null;
        public EventHandler mPointerEnterEvent = null;
        public EventHandler mPointerLeaveEvent = null;
        public PostActionFunc mPostAction = null;
        public bool PlayerTurnIsRequired = false;

        [SerializeField, Engine.Attributes.EventName("Post Action Event"), UnityEngine.Serialization.FormerlySerializedAs("mActionEvent")]
        private ComponentEvent mPostActionEvent = new ComponentEvent();

        protected bool mIsConnectable = false;
        protected bool mIsMouseButtonDown = false;
        protected bool mIsMouseOver = false;

        /// <summary>
        /// Countdown to the next held-button repeat. It is reset to ActionRepeatPeriod on each
        /// press and on each repeat.
        /// </summary>
        protected float mPressRepeatTime = 0f;
        /// <summary>
        /// Countdown that throttles DoPostAction. It is set to mActionRepeatDelay when a post
        /// action runs and lowered in Update while positive.
        /// </summary>
        protected float mActionRepeatTime = 0f;
        protected float mActionRepeatDelay = 0.5f;

        protected GameSystem mGameSystem = null;
        protected Session.IGameSession mGameSession = null;
        protected SceneLoader mSceneLoader = null;
        protected Engine.Cursor.Manager mCursorManager = null;

        protected int mFloor = -1;

        /// <summary>
        /// Position at the last successful floor lookup. UpdateFloor skips the lookup while the y
        /// coordinate is unchanged.
        /// </summary>
        private Vector2 mPrevPosition = Vector2.zero;

        #endregion

        #region Properties

        public PostActionFunc PostAction
        {
            get { return mPostAction; }
            set { mPostAction = value; }
        }

        public float ActionRange { get { return this.mActionRange; } }

        /// <summary>
        /// Player, PlayerBehaviour and PlayerController each return null when any link before them
        /// is missing, so callers check only the end result.
        /// </summary>
        public Players.Player Player { get { return mGameSession != null ? mGameSession.Actors.Player : null; } }

        public Players.PlayerBehaviour PlayerBehaviour { get { var aPlayer = this.Player; return aPlayer != null ? aPlayer.Behaviour : null; } }

        public Players.PlayerController PlayerController { get { var aBehaviour = this.PlayerBehaviour; return aBehaviour != null ? aBehaviour.Controller : null; } }

        public int Floor
        {
            get
            {
                UpdateFloor();
                return mFloor;
            }
        }

        /// <summary>
        /// False on another dungeon floor. With a player present, true only while the player's Soul
        /// is null. True when there is no player.
        /// </summary>
        public bool IsPlayerClick
        {
            get
            {
                if (IsDifferentFloor()) return false;
                if (Player != null)
                    return mGameSession.Actors.Player.Soul == null;
                return true;
            }
        }

        /// <summary>
        /// Combines the pause check, the floor check and IsPlayerClick. It requires a resolved
        /// GameSystem.
        /// </summary>
        public bool ActionEnable
        {
            get
            {
                return (!mGameSystem.IsSystemPause || isIgnorePause) && !IsDifferentFloor() && IsPlayerClick;
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Each add removes the handler before adding it, so subscribing the same handler twice
        /// still leaves one call per event. The other three events follow the same pattern.
        /// </summary>
        public event EventHandler ButtonDownEvent
        {
            add
            {
                mButtonDownEvent -= value;
                mButtonDownEvent += value;
            }
            remove
            {
                mButtonDownEvent -= value;
            }
        }

        public event EventHandler ButtonUpEvent
        {
            add
            {
                mButtonUpEvent -= value;
                mButtonUpEvent += value;
            }
            remove
            {
                mButtonUpEvent -= value;
            }
        }

        public event EventHandler PointerEnterEvent
        {
            add
            {
                mPointerEnterEvent -= value;
                mPointerEnterEvent += value;
            }
            remove
            {
                mPointerEnterEvent -= value;
            }
        }

        public event EventHandler PointerLeaveEvent
        {
            add
            {
                mPointerLeaveEvent -= value;
                mPointerLeaveEvent += value;
            }
            remove
            {
                mPointerLeaveEvent -= value;
            }
        }

        #endregion


        #region Methods

        /// <summary>
        /// Dependencies are looked up when the component is constructed, so the container must hold
        /// them before the object is created or loaded.
        /// </summary>
        public InteractiveElement()
        {
            Engine.DContainer.TryResolve<GameSystem>(out mGameSystem);
            Engine.DContainer.TryResolve<Session.IGameSession>(out mGameSession);
            Engine.DContainer.TryResolve<SceneLoader>(out mSceneLoader);
            Engine.DContainer.TryResolve<Engine.Cursor.Manager>(out mCursorManager);
        }

        // Use this for initialization
        protected virtual void Awake ()
        {
            // Inspector listeners on mPostActionEvent become the post action only when there is at
            // least one; otherwise mPostAction keeps what it already holds. UpdateCursor runs
            // before SetActionRange because connectability depends on CursorName.
            if( mPostActionEvent.GetPersistentEventCount() > 0 )
                mPostAction = new PostActionFunc(PostActionEvent);

            UpdateCursor();
            UpdateFloor();
            SetActionRange();
        }
		
        // Update is called once per frame
        protected virtual void Update ()
        {
            // Example: a press at t=0 runs DoAction and sets the timer to 1, and holding over the
            // object runs it again near t=1, t=2 and so on. Moving off the object pauses the
            // countdown without resetting it.
            if (mIsMouseOver && mIsMouseButtonDown)
            {
                mPressRepeatTime -= Time.deltaTime;

                // check if we press repeat
                if (mPressRepeatTime <= 0f)
                {
                    mPressRepeatTime = ActionRepeatPeriod;

                    // auto action
                    DoAction();
                }
            }
            if (mActionRepeatTime > 0f)
            {
                mActionRepeatTime-=Time.deltaTime;
            }
        }

        protected virtual void OnDestroy()
        {
            mPostAction = null;
            mButtonDownEvent = null;
            mButtonUpEvent = null;
            mPointerEnterEvent = null;
            mPointerLeaveEvent = null;
        }
		
        protected virtual void OnEnable()
        {
            mIsMouseOver = false;
        }

        /// <summary>
        /// Pops the cursor pushed in OnPointerEnter, so the cursor manager's stack stays balanced
        /// when the object is disabled while hovered.
        /// </summary>
        protected virtual void OnDisable()
        {
            if (mIsMouseOver && !string.IsNullOrEmpty(CursorName))
                mCursorManager.Pop();

            mIsMouseOver = false;
		}

        public virtual void OnPointerEnter()
        {
            // The cursor is pushed only on the change from not hovered to hovered, matching the
            // single Pop in OnPointerLeave or OnDisable.
            if (!mIsMouseOver && !string.IsNullOrEmpty(CursorName))
                mCursorManager.Push(CursorName);

            mIsMouseOver = true;
            if (ActionEnable && mPointerEnterEvent != null)
                mPointerEnterEvent();
        }

        public virtual void OnPointerLeave()
        {
            if (mIsMouseOver && !string.IsNullOrEmpty(CursorName))
                mCursorManager.Pop();

            mIsMouseOver = false;
            if (ActionEnable && mPointerLeaveEvent != null)
                mPointerLeaveEvent();
        }

        /// <summary>
        /// Marks the object hovered without pushing a cursor and restarts the repeat timer. The
        /// first automatic repeat therefore comes one full period after this immediate action.
        /// </summary>
        public virtual void OnPressDown()
        {
            mIsMouseOver = true;
            mIsMouseButtonDown = true;

            mPressRepeatTime = ActionRepeatPeriod;

            if (ActionEnable)
            {
                if (mButtonDownEvent != null)

                    mButtonDownEvent();
                DoAction();
            }
        }

        public virtual void OnPressUp()
        {

            mIsMouseButtonDown = false;
            if (ActionEnable && mButtonUpEvent != null)

                mButtonUpEvent();
        }

        public virtual void OnPressDownR()
        {
            mIsMouseOver = true;
        }

        public virtual void OnPressUpR()
        {
        }

        /// <summary>
        /// Default action: passes this GameObject to the player controller's Interact, or does
        /// nothing when no controller is reachable.
        /// </summary>
        protected virtual void OnAction()
        {

            var aPlayer = PlayerController;
            if (aPlayer == null)
                return;

            aPlayer.Interact(this.gameObject);
        }

        public void SetActionRange()
        {
            SetActionRange(this.mActionRange);
        }

        /// <summary>
        /// Stores the range, then sets mIsConnectable when the object has a cursor name and is on
        /// one of four listed layers. This method never sets it back to false.
        /// </summary>
        public void SetActionRange(float theRange)
        {
            mActionRange = theRange;

            var aLayer = gameObject.layer;

            if (!string.IsNullOrEmpty(CursorName))
            {
                if (aLayer == 9 ||
                    aLayer == 13 ||
                    aLayer == 18 ||
                    aLayer == 16)

                {
                    mIsConnectable = true;
                }
            }
        }

        /// <summary>
        /// Maps tags to cursor names: attack or Buildings give Attack; use, make, pickup or door
        /// give Use; anything else gives an empty name.
        /// </summary>
        protected void UpdateCursor()
        {
            if (gameObject.CompareTag("attack")||gameObject.CompareTag("Buildings"))
            {
                CursorName = "Attack";
            }
            else if (gameObject.CompareTag("use")
                || gameObject.CompareTag("make")
                || gameObject.CompareTag("pickup")
                || gameObject.CompareTag("door"))
            {
                CursorName = "Use";
            }
            else
            {
                CursorName = string.Empty;
            }
        }

        #region Action methods

        /// <summary>
        /// Needs a PlayerBehaviour, a connectable object and ActionEnable. Update also calls it, so
        /// these are rechecked on every repeat.
        /// </summary>
        public void DoAction()
        {
			var aPlayer = PlayerBehaviour;
            if( aPlayer == null )
                return;

			if( mIsConnectable && ActionEnable )
			{
				OnAction();
			}
		}

        /// <summary>
        /// Returns false when there is no post action. Otherwise it runs it at most once per
        /// mActionRepeatDelay: called at t=0 it runs and sets the timer to 0.5, at t=0.3 it returns
        /// true without running, and at t=0.6 it runs again.
        /// </summary>
        public virtual bool DoPostAction()
        {
            if (mPostAction == null)
                return false;

            if (mActionRepeatTime <= 0.0f)
            {
                mActionRepeatTime = mActionRepeatDelay;
                return PostAction();
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Lets the inspector event act as a PostActionFunc, and always reports success.
        /// </summary>
        protected bool PostActionEvent()
        {
            mPostActionEvent.Invoke();
            return true;
        }


        #endregion

        #region LOCATION

        /// <summary>
        /// Only dungeon locations with a player can differ; elsewhere the floor check always
        /// passes.
        /// </summary>
        protected bool IsDifferentFloor()
        {
            if (!Locations.IsDungeon(mSceneLoader.location))
                return false;

            var aPlayer = this.Player;
            if( aPlayer == null )
                return false;

            return !(aPlayer.Floor == Floor);
        }

        protected void UpdateFloor()
        {
            // Skips the lookup when a floor is known and y is unchanged. After the reset to -1, a
            // non-dungeon location or a missing dungeon leaves -1, so the lookup is retried on
            // each call there.
            if (mFloor != -1 && mPrevPosition.y.Equals(transform.position.y))
                return;

            mFloor = -1;

            if (!Locations.IsDungeon(mSceneLoader.location))
                return;

            var aDungeon = mGameSession.Dungeons[mSceneLoader.location];
            if (aDungeon == null)
                return;

            mFloor = aDungeon.GetFloor(transform.position);
            mPrevPosition = transform.position;
        }

        #endregion

        #endregion
    }
}
