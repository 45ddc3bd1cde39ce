/*
 * Lets the player view and rebind the actions of one Rewired controller type in the "Game" map
 * category, and save them. When a template is set, Awake builds a pool of 54 rows from it and
 * links their up/down navigation. InitControls fills one row per mapped action from the cached
 * ControllerMap. OnStartInput starts a capture that disables the "UI" input category. Update then
 * blinks a cursor, polls for the first pressed element, writes it into the map and calls
 * InitControls again. SaveSettings and LoadDefaultSettings cancel any pending capture first.
 */
using System.Collections.Generic;
using Engine;
using Rewired;
using Quavetro.Game.UI.Forms;
using Quavetro.Game.Input;
using InputManager = Quavetro.Game.Input.InputManager;
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
using UnityEngine.UI;

namespace Quavetro.Game.UI
{
    public class ControlsPanel : MonoBehaviour
    {
        const string RewiredPlayerID = "Player0";
        private InputManager mInput;

        /// <summary>
        /// Which controller's maps are listed and polled; a Joystick panel can also be hidden by
        /// GamepadUpdate.
        /// </summary>
        [SerializeField]
        ControllerType mControllerType;
        private Player mPlayer;
        private ControllerMap mControllerMap;

        [SerializeField]
        private GameObject mInputLine;

        [SerializeField]
        private bool mReadonly;

        private List<ControlField> mControlFields = new List<ControlField>();

        private bool mWaitingInput; // Waiting player to input new value?
        /// <summary>
        /// Countdown in unscaled seconds, set to 0.1 by OnStartInput; polling for a new element
        /// only begins once it drops below zero.
        /// </summary>
        private float mWaitingInputBlocked;

        private float mWaitingCursorTimer;
        private const float mWaitingCursorDelay = 0.3f;

        private ControlField mCurrentControl;
        private string mCurrentControlValue;

        /// <summary>
        /// Set once InitControls finds a map; SaveSettings and OnDeactivate do nothing until then.
        /// </summary>
        private bool mIsInitialized;

        public ControllerType ControllerType
        {
            get { return mControllerType; }
        }

        void Awake()
        {
            mInput = DContainer.Resolve<InputManager>();
            mPlayer = ReInput.players.GetPlayer(RewiredPlayerID);
            mControllerMap = mPlayer.controllers.maps.GetFirstMapInCategory(mControllerType, 0, "Game");

            if (mControlFields.Count == 0 && mInputLine != null)
            {
                // Create fields
                const int maxLength = 54;
                GameObject lastField = null;
                // 54 clones are made under the template's parent; that is how many rows exist to
                // hold mapped actions.
                for (int i = 0; i < maxLength; i++)
                {
                    GameObject go = Instantiate(mInputLine, mInputLine.transform.parent);
                    go.name = "Line" + i;

                    ControlField controlField = go.GetComponent<ControlField>();
                    if (controlField != null)
                    {
                        mControlFields.Add(controlField);
                    }

                    // Consecutive clones are linked: Down from the previous row reaches this one,
                    // and Up from this row goes back. The previous row is briefly reactivated
                    // while its navigation is written, then hidden again.
                    if (lastField != null)
                    {
                        lastField.SetActive(true);
                        Selectable lastSelectable = lastField.GetComponent<Selectable>();
                        Selectable currentSelectable = go.GetComponent<Selectable>();

                        if (lastSelectable != null && currentSelectable != null)
                        {
                            Navigation n = lastSelectable.navigation;
                            n.selectOnDown = currentSelectable;
                            lastSelectable.navigation = n;

                            n = currentSelectable.navigation;
                            n.selectOnUp = lastSelectable;
                            currentSelectable.navigation = n;
                        }

                        lastField.SetActive(false);
                    }
                    lastField = go;

                    go.SetActive(false);
                }

                mInputLine.SetActive(false);
            }

            InitControls();
        }

        void OnDestroy()
        {
            if (mIsInitialized)
            {
                mIsInitialized = false;
            }

            mInput = null;
            mPlayer = null;
            mControllerMap = null;
            mControlFields.Clear();
        }

        void OnDeactivate()
        {
            if (!mIsInitialized)
            {
                return;
            }

            SaveSettings();
        }

        /// <summary>
        /// Rebuilds the visible list from mControllerMap. All rows are hidden first, so rows left
        /// over from a longer previous map disappear. If no map exists even after a fresh lookup,
        /// the method returns with every row hidden and mIsInitialized unchanged.
        /// </summary>
        public void InitControls()
        {

            foreach (ControlField controlField in mControlFields)
            {
                controlField.gameObject.SetActive(false);
            }

            if (mControllerMap == null)
            {
                mControllerMap = mPlayer.controllers.maps.GetFirstMapInCategory(mControllerType, 0, "Game");
                if (mControllerMap == null)
                {
                    return;
                }
            }


            mIsInitialized = true;
            ControllerMap controllerMap = mControllerMap;
            // Rows are handed out in list order through one enumerator, so the Nth mapping with a
            // known action lands in the Nth row.
            var mappingEnum = mControlFields.GetEnumerator();
            foreach (ActionElementMap actionElementMap in controllerMap.AllMaps)
            {
                InputAction action = ReInput.mapping.GetAction(actionElementMap.actionId);
                if (action == null) { continue; }

                mappingEnum.MoveNext();
                ControlField row = mappingEnum.Current;
                // Update passes MapID and ActionID to ReplaceElementMap when this row is rebound.
                // The action label uses the localization key "Button" plus the action name, so an
                // action named Jump reads key ButtonJump.
                row.MapID = actionElementMap.id;
                row.ActionID = actionElementMap.actionId;
                (row.actionLabel as TMP_Text).text = Kernel.Localization.Get("Button" + action.name);
                (row.mappingLabel as TMP_Text).text = actionElementMap.elementIdentifierName;
                row.gameObject.SetActive(true);
            }

            // Return focus to the first game object available
            mWaitingInput = false;
            // Clears the waiting state and focuses the first filled row, so after every rebind or
            // default load the selection returns to the top.
            foreach (var control in mControlFields)
            {
                if (control.gameObject.activeSelf)
                {
                    EventSystem.current.SetSelectedGameObject(control.gameObject);
                    break;
                }
            }
        }

        /// <summary>
        /// Runs the capture loop while mWaitingInput is set and calls GamepadUpdate every frame;
        /// timers use unscaled time, so they still run at a time scale of zero.
        /// </summary>
        public void Update()
        {
            if (mWaitingCursorTimer > 0f)
            {
                mWaitingCursorTimer -= Time.unscaledDeltaTime;
            }

            // Update input
            if (mWaitingInput)
            {
                // Each time the timer passes below zero it is reset to 0.3 s and the label toggles
                // between "_" and empty, giving 0.3 s on and 0.3 s off.
                if (mWaitingCursorTimer < 0f)
                {
                    mWaitingCursorTimer = mWaitingCursorDelay;

                    if ((mCurrentControl.mappingLabel as TMP_Text).text == string.Empty)
                    {
                        (mCurrentControl.mappingLabel as TMP_Text).SetText("_");
                    }
                    else
                    {
                        (mCurrentControl.mappingLabel as TMP_Text).SetText(string.Empty);
                    }
                }


                if (mWaitingInputBlocked < 0f)
                {
                    // Asks Rewired for the first element pressed on controller 0 of this type;
                    // when info.success is false nothing happens and polling repeats next frame.
                    ControllerPollingInfo info = mPlayer.controllers.polling.PollControllerForFirstElementDown(mControllerType, 0);
                    if (info.success)
                    {
                        // Escape, Return and keypad Enter are not bound on keyboard. They still
                        // end the wait below, and InitControls then redraws the row from the
                        // unchanged map, which restores the old label.
                        if (mControllerType == ControllerType.Keyboard)
                        {
                            // Check for cancel button
                            if (info.keyboardKey != KeyCode.Escape
                            && info.keyboardKey != KeyCode.Return
                            && info.keyboardKey != KeyCode.KeypadEnter)
                            {
                                mControllerMap.ReplaceElementMap(
                                    mCurrentControl.MapID,
                                    mCurrentControl.ActionID,
                                    info.axisPole,
                                    info.keyboardKey,
                                    ModifierKeyFlags.None);
                            }
                        }
                        else
                        {
                            mControllerMap.ReplaceElementMap(
                                mCurrentControl.MapID,
                                mCurrentControl.ActionID,
                                info.axisPole,
                                info.elementIdentifierId,
                                info.elementType,
                                AxisRange.Positive,
                                false
                            );
                        }

                        // We are done handling this
                        mWaitingInput = false;
                        // Any successful poll ends the wait; the UI category disabled by
                        // OnStartInput is re-enabled before the list is rebuilt.
                        mWaitingCursorTimer = mWaitingCursorDelay;
                        Kernel.InputModule.EnableCategory("UI");

                        // Refresh
                        InitControls();
                    }
                }
                else
                {
                    mWaitingInputBlocked -= Time.unscaledDeltaTime;
                }
            }

            GamepadUpdate();
        }

        /// <summary>
        /// Set the panel in waiting input mode for a mapping
        /// </summary>
        /// <param name="controlField"></param>
        public void OnStartInput(ControlField controlField)
        {
            if (mReadonly)
            {
                return;
            }

            // Ends any other row's capture first and restores its label, so only one row waits at
            // a time.
            CancelInput();

            // Block UI from getting any input
            Kernel.InputModule.DisableCategory("UI");

            mWaitingCursorTimer = mWaitingCursorDelay;
            mWaitingInputBlocked = 0.1f;
            mWaitingInput = true;
            mCurrentControl = controlField;
            mCurrentControlValue = (controlField.mappingLabel as TMP_Text).text;

            (controlField.mappingLabel as TMP_Text).SetText("_");
        }

        /// <summary>
        /// Resets this controller type's maps to Rewired defaults and redraws. The map is fetched
        /// again so mControllerMap refers to the player's current first "Game" map once the
        /// defaults are loaded.
        /// </summary>
        public void LoadDefaultSettings()
        {
            CancelInput();
            mPlayer.controllers.maps.LoadDefaultMaps(mControllerType);
            mControllerMap = mPlayer.controllers.maps.GetFirstMapInCategory(mControllerType, 0, "Game");
            InitControls();
        }

        /// <summary>
        /// Re-enables the "UI" category on every call, even when nothing was waiting; the saved
        /// label is only restored if a capture was in progress.
        /// </summary>
        private void CancelInput()
        {
            // All good, activate UI back again
            Kernel.InputModule.EnableCategory("UI");
            if (mWaitingInput)
            {
                mWaitingInput = false;

                if (mCurrentControl != null)
                {
                    (mCurrentControl.mappingLabel as TMP_Text).SetText(mCurrentControlValue);
                    mCurrentControl = null;
                }
            }
            return;
        }

        /// <summary>
        /// Special case when gamepad is activated
        /// </summary>
        void GamepadUpdate()
        {
            if (this.mControllerType != ControllerType.Joystick
             || this.mInput == null)
            {
                return;
            }

            // Every frame in which InputManager reports a controller type other than Gamepad, this
            // object's MainMenuAnimation, if present, is told to hide.
            if (mInput.GetControllerType() != InputManager.ControllerType.Gamepad)
            {
                MainMenuAnimation ani = this.GetComponent<MainMenuAnimation>();
                if (ani != null)
                {
                    ani.Show(false);
                }
            }
        }

        /// <summary>
        /// A pending capture is cancelled first, so its row label is restored and the "UI" category
        /// re-enabled before Rewired's user data store saves the bindings.
        /// </summary>
        public void SaveSettings()
        {
            if (!mIsInitialized)
            {
                return;
            }

            CancelInput();
            ReInput.userDataStore.Save();
        }
    }
}
