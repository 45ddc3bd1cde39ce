/*
 * Shows the Rewired "Game" bindings for the keyboard or the joystick and lets the player rebind
 * them one row at a time. OnExpose resolves the InputManager, fetches both controller maps, builds
 * up to 55 chained control rows and registers the form actions handled by OnInput. InitControls
 * fills the rows from the map for the current mode. OnStartInput begins a capture, and Update
 * polls for it each frame, writing the first pressed element into the map and refreshing the rows.
 * CancelInput restores an unfinished capture's label, and every command that changes mode, maps or
 * capture calls it first.
 */
using System.Collections.Generic;
using Engine;
using Engine.Common;
using Engine.UI.Forms;
using Engine.UI;
using Engine.UI.Components;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Quavetro.Game.UI.Forms
{
    public class ControlsForm : Form
    {
        public const string PrefabName = "Controls";

        /// <summary>
        /// Name passed to ReInput.players.GetPlayer to find the player whose maps this form edits.
        /// </summary>
        private const string RewiredPlayerID = "Player0";

        private Rewired.Player player;

        /// <summary>
        /// Both maps come from the "Game" category, layout 0. They are fetched again after defaults
        /// load, and the joystick map is also fetched again when a gamepad becomes active.
        /// </summary>
        private Rewired.ControllerMap keyboardMap;
        private Rewired.ControllerMap joystickMap;

        private Quavetro.Game.Input.InputManager input = null;

        private List<ControlField> controlFields = new List<ControlField>();

        /// <summary>
        /// True from OnStartInput until an element is captured or CancelInput runs. While it is
        /// true, OnInput ignores every action.
        /// </summary>
        private bool waitingInput;
        private ControlField currentControl;
        /// <summary>
        /// Label text from before the capture, put back by CancelInput.
        /// </summary>
        private string currentControlValue;

        /// <summary>
        /// Counts down in unscaled time. While it is positive, OnInput is ignored. During a capture
        /// it also times the blinking cursor.
        /// </summary>
        private float waitingCursorTimer;
        private const float waitingCursorDelay = 0.3f;

        [SerializeField]
        private TextSelector controllerSelector;

        private ControllerType currentMode;

        [SerializeField]
        private ScrollRectAssistant controlsScroller;

        [SerializeField]
        private GameObject inputLine;

        protected override void OnExpose()
        {
            base.OnExpose();

            this.input = Engine.DContainer.Resolve<Quavetro.Game.Input.InputManager>();

            player = ReInput.players.GetPlayer(RewiredPlayerID);
            keyboardMap = player.controllers.maps.GetFirstMapInCategory(ControllerType.Keyboard, 0, "Game");
            joystickMap = player.controllers.maps.GetFirstMapInCategory(ControllerType.Joystick, 0, "Game");

            // The pool is built only while the list is empty, so on the first expose or after
            // OnDispose has cleared it.
            if (controlFields.Count == 0 && inputLine != null)
            {
                controlFields.Add(inputLine.GetComponent<ControlField>());

                GameObject previousInputLine = inputLine;
                // The template plus 54 clones gives up to 55 rows. InitControls hands them out in
                // list order, one per mapped action.
                for (int i = 0; i < 54; i++)
                {
                    GameObject lineObject = GameObject.Instantiate(inputLine, inputLine.transform.parent);
                    ControlField field = lineObject.GetComponent<ControlField>();
                    if (field != null)
                    {
                        controlFields.Add(field);
                    }
                    if (previousInputLine != null)
                    {
                        // Navigation is a struct, so each link is copied, changed and assigned
                        // back. Every pair gets an explicit down link and up link, so rows chain
                        // top to bottom.
                        previousInputLine.SetActive(true);
                        Selectable prevLine = previousInputLine.GetComponent<Selectable>();
                        Selectable line = lineObject.GetComponent<Selectable>();
                        if (prevLine != null && line != null)
                        {
                            Navigation prevLineNavigation = prevLine.navigation;
                            prevLineNavigation.selectOnDown = line;
                            prevLine.navigation = prevLineNavigation;

                            Navigation lineNavigation = line.navigation;
                            lineNavigation.selectOnUp = prevLine;
                            line.navigation = lineNavigation;
                        }
                        previousInputLine.SetActive(false);
                    }
                    previousInputLine = lineObject;
                    lineObject.SetActive(false);
                }

                // The template starts hidden like the clones. Only rows that InitControls fills
                // become visible.
                inputLine.SetActive(false);
            }

            currentMode = ControllerType.Keyboard;
            InitControls();

            // All four actions go to OnInput, which picks the command by action id.
            FormInputAction.AddAction(this.gameObject, (int)CommonActions.UI_PREV, OnInput, false, false, waitingCursorDelay);
            FormInputAction.AddAction(this.gameObject, (int)CommonActions.UI_NEXT, OnInput, false, false, waitingCursorDelay);
            FormInputAction.AddAction(this.gameObject, (int)CommonActions.UI_DEFAULT, OnInput, false, false, waitingCursorDelay);
            FormInputAction.AddAction(this.gameObject, (int)CommonActions.UI_SUBMIT, OnInput, false, false, waitingCursorDelay);
        }

        protected override void OnActivate()
        {
            base.OnActivate();

            // The flag is cleared without restoring the label, because InitControls rewrites every
            // label straight after.
            waitingInput = false;
            InitControls();
            // Selects the first visible row so that navigation starts at the top of the list.
            foreach (var field in controlFields)
            {
                if (field.gameObject.activeSelf)
                {
                    GameObject firstControlObject = field.gameObject;
                    EventSystem.current.SetSelectedGameObject(firstControlObject);
                    break;
                }
            }

            UpdateJoystickState();
        }

        /// <summary>
        /// Runs on activate and on every frame. When the InputManager reports no gamepad, the
        /// selector is locked, and a joystick selection is stepped back with SelectPrev. When a
        /// gamepad returns, the selector unlocks and the joystick map is fetched again.
        /// </summary>
        private void UpdateJoystickState()
        {
            if (input == null)
            {
                return;
            }

            if (input.GetControllerType() != Input.InputManager.ControllerType.Gamepad)
            {
                if (currentMode == ControllerType.Joystick)
                {
                    controllerSelector.SelectPrev();
                }
                controllerSelector.IsReadOnly = true;
            }
            else
            {
                if (controllerSelector.IsReadOnly)
                {
                    controllerSelector.IsReadOnly = false;
                    joystickMap = player.controllers.maps.GetFirstMapInCategory(ControllerType.Joystick, 0, "Game");
                }
            }
        }

        protected override void OnDispose()
        {
            base.OnDispose();

            input = null;

            controlFields.Clear();
        }

        /// <summary>
        /// Ignoring actions during a capture and for 0.3 s after it keeps the press that finishes a
        /// binding from also firing a form command.
        /// </summary>
        private void OnInput(int action, GameObject selectedObject)
        {
            if (waitingInput || waitingCursorTimer > 0)
            {
                return;
            }

            if (action == (int)Quavetro.Game.Input.InputManager.Action.UI_PREV)
            {
                controllerSelector.SelectPrev();
            }
            else if (action == (int)Quavetro.Game.Input.InputManager.Action.UI_NEXT)
            {
                controllerSelector.SelectNext();
            }
            else if (action == (int)Quavetro.Game.Input.InputManager.Action.UI_SCROLL_DOWN)
            {
                if (controlsScroller != null)
                {
                    controlsScroller.ScrollDown();
                }
            }
            else if (action == (int)Quavetro.Game.Input.InputManager.Action.UI_SCROLL_UP)
            {
                if (controlsScroller != null)
                {
                    controlsScroller.ScrollUp();
                }
            }
            else if (action == (int)Quavetro.Game.Input.InputManager.Action.UI_DEFAULT)
            {
                LoadDefaultSettings();
            }
            else if (action == (int)Quavetro.Game.Input.InputManager.Action.UI_SUBMIT)
            {
                SaveSettings();
            }
        }

        public void Update()
        {
            if (waitingCursorTimer > 0)
            {
                // Unscaled time, so the countdown keeps running when the game's time scale is
                // zero.
                waitingCursorTimer -= Time.unscaledDeltaTime;
            }

            if (waitingInput)
            {
                // The check uses less than zero, so the cursor flips once the timer passes zero.
                // For example, at 0.3 it takes about 0.3 s to drop below zero. Then it resets to
                // 0.3 and "_" becomes empty, or empty becomes "_".
                if (waitingCursorTimer < 0)
                {
                    waitingCursorTimer = waitingCursorDelay;
                    if (currentControl.mappingLabel.text == string.Empty)
                    {
                        currentControl.mappingLabel.SetText("_");
                    }
                    else
                    {
                        currentControl.mappingLabel.SetText(string.Empty);
                    }
                }

                // Asks the current mode's controller at index 0 for the first element pressed this
                // frame. It succeeds only when something is down.
                ControllerPollingInfo elementInfo = player.controllers.polling.PollControllerForFirstElementDown(currentMode, 0);
                if (elementInfo.success)
                {
                    Debug.Log("Poll success " + elementInfo.elementIndex + " " + elementInfo.elementType);

                    if (currentMode == ControllerType.Keyboard)
                    {
                        // Replaces the element map by its id with the captured key and no modifier
                        // keys, so the row stays bound to the same action.
                        keyboardMap.ReplaceElementMap(currentControl.MapID, currentControl.ActionID, elementInfo.axisPole, elementInfo.keyboardKey, ModifierKeyFlags.None);
                    }
                    else
                    {
                        // Joystick bindings are stored with the positive axis range and without
                        // inversion.
                        joystickMap.ReplaceElementMap(currentControl.MapID, currentControl.ActionID, elementInfo.axisPole, elementInfo.elementIdentifierId, elementInfo.elementType, AxisRange.Positive, false);
                    }

                    waitingInput = false;
                    // Starts the cooldown that blocks OnInput. InitControls then replaces the
                    // blinking text with the new element name.
                    waitingCursorTimer = waitingCursorDelay;

                    InitControls();
                }
            }

            UpdateJoystickState();
        }

        public void ChangeInputMode()
        {
            CancelInput();

            ControllerType prevType = currentMode;
            // Selector index 0 means keyboard, and any other index means joystick. The rows are
            // rebuilt only if the mode actually changed.
            currentMode = controllerSelector.SelectedIndex == 0 ? ControllerType.Keyboard : ControllerType.Joystick;
            if (currentMode != prevType)
            {
                InitControls();
            }
        }

        public void LoadDefaultSettings()
        {
            CancelInput();

            // Defaults are loaded only for the current mode's controller type. Both references are
            // then fetched again, so InitControls reads the maps the player now holds.
            player.controllers.maps.LoadDefaultMaps(currentMode);
            keyboardMap = player.controllers.maps.GetFirstMapInCategory(ControllerType.Keyboard, 0, "Game");
            joystickMap = player.controllers.maps.GetFirstMapInCategory(ControllerType.Joystick, 0, "Game");

            InitControls();
        }

        public void SaveSettings()
        {
            CancelInput();
            // Any unfinished capture is cancelled first, so the blinking label is restored before
            // the maps are stored through Rewired's user data store.
            ReInput.userDataStore.Save();
        }

        public void OnStartInput(ControlField controlField)
        {
            Debug.Log("OnStartInput");

            // Restores the label of any row that is still capturing before this row takes over.
            CancelInput();

            waitingCursorTimer = waitingCursorDelay;
            waitingInput = true;
            currentControl = controlField;
            currentControlValue = controlField.mappingLabel.text;
            // Update toggles this "_" with empty text until an element is pressed.
            controlField.mappingLabel.SetText("_");

            Debug.Log("OnStartInput end");
        }

        private void CancelInput()
        {
            // Does nothing unless a capture is running. A cancelled capture leaves the map
            // unchanged and only restores the label.
            if (waitingInput)
            {
                waitingInput = false;
                if (currentControl != null)
                {
                    currentControl.mappingLabel.SetText(currentControlValue);
                    currentControl = null;
                }
            }
        }

        private void InitControls()
        {
            ControllerMap controllerMap = currentMode == ControllerType.Keyboard ? keyboardMap : joystickMap;

            // Every row is hidden first, so rows left from a longer map do not stay visible.
            foreach (var field in controlFields)
            {
                field.gameObject.SetActive(false);
            }

            // One enumerator moves forward only for element maps whose action resolves, so rows
            // fill without gaps. For example, with three element maps where the second action is
            // missing, rows 1 and 2 show the first and third.
            List<ControlField>.Enumerator fieldEnumerator = controlFields.GetEnumerator();

            foreach (ActionElementMap emap in controllerMap.AllMaps)
            {
                InputAction action = Rewired.ReInput.mapping.GetAction(emap.actionId);
                if (action != null)
                {
                    fieldEnumerator.MoveNext();
                    ControlField field = fieldEnumerator.Current;

                    field.MapID = emap.id;
                    field.ActionID = emap.actionId;

                    // The localization key is "Button" plus the action name, so an action named
                    // Jump looks up "ButtonJump".
                    field.actionLabel.text = Kernel.Localization.Get("Button" + action.name);
                    // The row shows the bound element's name, which is the text that CancelInput
                    // and the capture cursor replace.
                    field.mappingLabel.text = emap.elementIdentifierName;
                    field.gameObject.SetActive(true);
                }
            }
        }
    }
}
