/*
 * Watches which form and focused object the form manager reports, pulls context tip and action
 * components from them, runs the actions whose input fires, and writes a rich-text hint line into
 * the form's tip panel. Manager.Update compares the top normal form and focus object with cached
 * copies and, on a change, re-reads the components and rebuilds the tips. Platform detection is
 * sticky: it moves to XBOX on joystick activity and back to PC on keyboard or mouse input or when
 * no joystick is connected. A platform change rebuilds the tips, so key glyphs switch between
 * bracketed key names and button sprites.
 */
using Quavetro.Game.Develop;
using Engine.Components;
using Rewired;
using System;
using TMPro;
using UnityEngine.Events;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

namespace Quavetro.Game.ContextTip
{
    public class Manager
    {
        /// <summary>
        /// Rewired player looked up by the name "Player0" in the constructor; every binding and
        /// input lookup below goes through it.
        /// </summary>
        private Player player;
        private readonly Engine.UI.FormManager mForms;
        private UnityEngine.GameObject mContextObject;
        private Assets.Scripts.Quavetro.Game.ContexTip.ContextTips mTips;
        private Assets.Scripts.Quavetro.Game.ContexTip.ContextActions mActions;
        private UnityEngine.GameObject mFormObject;
        private Engine.UI.Forms.Form mForm;
        private Assets.Scripts.Quavetro.Game.ContexTip.ContextTips mFormTips;
        private Assets.Scripts.Quavetro.Game.ContexTip.ContextActions mFormActions;
        private Assets.Scripts.Quavetro.Game.ContexTip.ContextTipPanel mTipPanel;
        private ActionSprites mSprites;
        /// <summary>
        /// Platform the current tip text was built for; Update rebuilds the tips only when the
        /// detected platform differs from this.
        /// </summary>
        private PlatformType mControllerType = PlatformType.PC;
        /// <summary>
        /// Sticky state of CheckCurrentActivePlatform; it stays put until the opposite kind of
        /// input is seen.
        /// </summary>
        private PlatformType _lastStoredPlatform = PlatformType.PC;
        /// <summary>
        /// Last value read from the joystick's last-axis-active time; a different value on the next
        /// check means the stick moved in between.
        /// </summary>
        private double _lastJoystickAxisActive;

        /// <summary>
        /// Colour of bracketed key names in PC mode, used by the overloads that take no colour.
        /// </summary>
        public static UnityEngine.Color DefaultKeyColor = new UnityEngine.Color(1f, 0.84f, 0.36f, 1f);

        public Manager(Engine.UI.FormManager theForms)
        {
            mForms = theForms;
            player = ReInput.players.GetPlayer("Player0");
        }

        public UnityEngine.GameObject ContextObject
        {
            get { return mContextObject; }
        }
        public Engine.UI.Forms.Form Form
        {
            get { return mForm; }
        }
        public Player Player
        {
            get { return player; }
        }

        /// <summary>
        /// Not a pure query, because it rewrites the stored platform, and every glyph builder calls
        /// it. Example: stored PC, one joystick, a button pressed, so XBOX is stored and returned.
        /// Later, while XBOX is stored, any keyboard key, any mouse button or an unplugged joystick
        /// stores and returns PC. Without such input the stored value is returned unchanged. Only
        /// joystick 0 is inspected.
        /// </summary>
        public PlatformType CheckCurrentActivePlatform()
        {
            if (this._lastStoredPlatform == PlatformType.PC)
            {
                if (player.controllers.joystickCount > 0)
                {
                    Joystick joystick = this.player.controllers.Joysticks[0];

                    if (joystick.GetAnyButton() ||
                        joystick.GetLastTimeAnyAxisActive() != this._lastJoystickAxisActive)
                    {
                        this._lastStoredPlatform = PlatformType.XBOX;
                        this._lastJoystickAxisActive = joystick.GetLastTimeAnyAxisActive();

                        return PlatformType.XBOX;
                    }
                }
            }
            else
            {
                //there was last or active PlatformType.XBox
                Player.ControllerHelper controllers = this.player.controllers;

                if (controllers.Keyboard.GetAnyButton() ||
                    controllers.Mouse.GetAnyButton() ||
                    controllers.joystickCount == 0)
                {
                    this._lastStoredPlatform = PlatformType.PC;
                    return PlatformType.PC;
                }
            }

            return _lastStoredPlatform;
        }

        /// <summary>
        /// Order per frame: refresh the context first so the newly focused object's actions are
        /// polled this same frame, then poll input, then rebuild the tips if the platform changed.
        /// </summary>
        public void Update(float theDelta)
        {
            if (mForms.TopNormalForm != mFormObject || mForms.FocusObject != mContextObject)
            {
                mContextObject = mForms.FocusObject;
                mFormObject = mForms.TopNormalForm;
                // mForm is null when there is no top form, or when that object has no Form
                // component.
                mForm = (mFormObject == null ? null : mFormObject.GetComponent<Engine.UI.Forms.Form>());
                OnContextObjectChanged();
            }

            UpdateInput(theDelta);

            PlatformType type = Kernel.ContextTips.CheckCurrentActivePlatform();
            if (type != mControllerType)
            {
                mControllerType = type;
                GenerateTips();
            }
        }

        /// <summary>
        /// Re-reads the components and rebuilds the tips without waiting for a change of focus or
        /// form.
        /// </summary>
        public void Refresh()
        {
            OnContextObjectChanged();
        }

        /// <summary>
        /// Actions on the focused object are polled before those on the form, and both sets can
        /// fire on the same frame. An action runs only when CheckInput and IsAllowed are both true;
        /// CheckInput is evaluated first.
        /// </summary>
        private void UpdateInput(float timeDelta)
        {
            if (mActions != null)
            {
                var actCount = mActions.Actions.Length;
                for (var actIdx = 0; actIdx < actCount; actIdx++)
                {
                    var act = mActions.Actions[actIdx];
                    if (act.CheckInput(player) && act.IsAllowed())
                        act.Invoke();
                }
            }
            if (mFormActions != null)
            {
                var actCount = mFormActions.Actions.Length;
                for (var actIdx = 0; actIdx < actCount; actIdx++)
                {
                    var act = mFormActions.Actions[actIdx];
                    if (act.CheckInput(player) && act.IsAllowed())
                        act.Invoke();
                }
            }
        }

        /// <summary>
        /// Form-level components come from the form's own object; the tip panel may still be null
        /// here, and GenerateTips then searches the form's children for one.
        /// </summary>
        private void OnContextObjectChanged()
        {
            if (mForm != null)
            {
                mFormActions = mForm.GetComponent<Assets.Scripts.Quavetro.Game.ContexTip.ContextActions>();
                mFormTips = mForm.GetComponent<Assets.Scripts.Quavetro.Game.ContexTip.ContextTips>();
                mTipPanel = mForm.GetComponent<Assets.Scripts.Quavetro.Game.ContexTip.ContextTipPanel>();
            }
            else
            {
                mFormActions = null;
                mFormTips = null;
                mTipPanel = null;
            }

            // Focus-level tips and actions are cleared whenever nothing is focused, so no stale
            // actions keep firing.
            mTips = (mContextObject != null ? mContextObject.GetComponent<Assets.Scripts.Quavetro.Game.ContexTip.ContextTips>() : null);
            mActions = (mContextObject != null ? mContextObject.GetComponent<Assets.Scripts.Quavetro.Game.ContexTip.ContextActions>() : null);

            GenerateTips();
        }

        /// <summary>
        /// Each allowed tip adds "glyph + text + two spaces", focused-object tips first and then
        /// form tips. A tip whose glyph is empty (no binding for the current platform, or no
        /// sprite) is left out entirely. Example: a PC tip bound to key E with text "Open" adds a
        /// colour tag around "[E]", then a space, "Open" and two spaces.
        /// </summary>
        public void GenerateTips()
        {
            // The panel is searched for again in the form's children when it is missing or
            // inactive; if nothing is found there, mTipPanel becomes null and the method returns
            // below.
            if (mTipPanel == null || !mTipPanel.gameObject.activeInHierarchy || !mTipPanel.gameObject.activeSelf)
                if (mForm != null)
                    mTipPanel = mForm.GetComponentInChildren<Assets.Scripts.Quavetro.Game.ContexTip.ContextTipPanel>();


            if (mTipPanel == null || mTipPanel.TipsText == null)
                return;

            // The builder is taken from the pool only after the early return, so every path that
            // allocates also reaches Free.
            var strBuilder = Engine.Common.StringBuilderPool.Singleton.Allocate();

            if (mTips != null)
            {
                foreach (Assets.Scripts.Quavetro.Game.ContexTip.ContextTip tip in mTips.Tips)
                {
                    if (!tip.IsAllowed())
                        continue;

                    var actionGlyph = SetupActionGlyph(tip.Action, mTipPanel.ButtonSpriteSize, mTipPanel.ButtonTextColor);
                    if (!string.IsNullOrEmpty(actionGlyph))
                        strBuilder.Append(actionGlyph).Append(tip.Text).Append("  ");
                }
            }
            if (mFormTips != null)
            {
                foreach (Assets.Scripts.Quavetro.Game.ContexTip.ContextTip tip in mFormTips.Tips)
                {
                    if (!tip.IsAllowed())
                        continue;
                    var actionGlyph = SetupActionGlyph(tip.Action, mTipPanel.ButtonSpriteSize, mTipPanel.ButtonTextColor);
                    if (!string.IsNullOrEmpty(actionGlyph))
                        strBuilder.Append(actionGlyph).Append(tip.Text).Append("  ");
                }
            }

            // Always assigned, even when empty, so the tips of the previous context are cleared.
            mTipPanel.TipsText.Text = (strBuilder.ToString());
            Engine.Common.StringBuilderPool.Singleton.Free(strBuilder);
        }

        /// <summary>
        /// Fills a text label with the key-code name of the first binding found for the action.
        /// Font size is 32 for a one-character name and 18 for longer names. Returns without
        /// changes when no binding exists or the label is null or destroyed.
        /// </summary>
        public void SetupActionGlyph(Image actionImage, TextMeshProUGUI actionKeyLabel, int actionID)
        {
            ActionElementMap action = this.player.controllers.maps.GetFirstElementMapWithAction(actionID, false);
            if (action == null || !actionKeyLabel) return;
            string code = SetKeyCode(action.keyCode);
            SetTextSize(actionKeyLabel, code);
            actionKeyLabel.text = code;
        }

        /// <summary>
        /// Uses the default key colour.
        /// </summary>
        public string SetupActionGlyph(int actionID, int spriteSize = 24)
        {
            return SetupActionGlyph(actionID, spriteSize, DefaultKeyColor);
        }

        /// <summary>
        /// Chooses a sprite glyph or a bracketed key name by platform; any other platform value
        /// yields an empty string.
        /// </summary>
        public string SetupActionGlyph(int actionID, int spriteSize, UnityEngine.Color keyTextColor)
        {
            string result = string.Empty;

            switch (CheckCurrentActivePlatform())
            {
                case PlatformType.XBOX:
                    result = ReturnConsole(actionID, spriteSize);
                    break;
                case PlatformType.PC:
                    result = ReturnPC(actionID, keyTextColor);
                    break;
            }

            return result;
        }
        /// <summary>
        /// Same as the int overload, but looks the action up by name.
        /// </summary>
        public string SetupActionGlyph(string actionID, int spriteSize, UnityEngine.Color keyTextColor)
        {
            string result = string.Empty;

            switch (CheckCurrentActivePlatform())
            {
                case PlatformType.XBOX:
                    result = ReturnConsole(actionID, spriteSize);
                    break;
                case PlatformType.PC:
                    result = ReturnPC(actionID, keyTextColor);
                    break;
            }

            return result;
        }

        /// <summary>
        /// Picks the binding whose axis contribution matches the requested direction. For example,
        /// isNegativeButton true returns the glyph of the binding that drives the axis negative.
        /// Returns empty when there is no player or no matching binding.
        /// </summary>
        public string SetupActionGlyph(int actionId, int spriteSize, UnityEngine.Color keyTextColor, bool isNegativeButton)
        {
            if (this.player == null)
                return string.Empty;

            // Any platform other than PC searches joystick maps.
            ControllerType actionController = CheckCurrentActivePlatform() == PlatformType.PC
                ? ControllerType.Keyboard
                : ControllerType.Joystick;

            var actions = this.player.controllers.maps.ElementMapsWithAction(actionController, actionId, false);
            foreach (var action in actions)
            {
                if ((isNegativeButton && action.axisContribution == Pole.Negative) ||
                   (!isNegativeButton && action.axisContribution == Pole.Positive))
                {
                    return GetActionGlyph(action, spriteSize, keyTextColor);
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Reads the platform again, which can update the stored state. XBOX gives a sized sprite
        /// tag, or empty without a sprite; PC gives a coloured bracketed name.
        /// </summary>
        private string GetActionGlyph(ActionElementMap action, int spriteSize, UnityEngine.Color keyTextColor)
        {
            var platform = CheckCurrentActivePlatform();

            if (platform == PlatformType.XBOX)
            {
                string buttonSpriteId = GetButtonSpriteId(action.elementIdentifierName, this.player);
                if (buttonSpriteId != null)
                    return "<size="+ "+" + spriteSize +">" + @"<sprite name=""" + buttonSpriteId + "\"></size>" + " ";
            }
            else if (platform == PlatformType.PC)
            {
                // ToHtmlStringRGBA returns eight hex digits with no '#', so the '#' is added here.
                return "<color=#" + UnityEngine.ColorUtility.ToHtmlStringRGBA(keyTextColor) + ">" + '[' + action.elementIdentifierName + ']' + "</color>" + " ";
            }

            return string.Empty;
        }

        /// <summary>
        /// PageUp becomes "Page Up" because the space goes in after the four characters of "Page";
        /// all other keys keep their enum name.
        /// </summary>
        private string SetKeyCode(UnityEngine.KeyCode code)
        {
            string strKeyName = code.ToString();
            if (code == UnityEngine.KeyCode.PageUp || code == UnityEngine.KeyCode.PageDown)
            {
                strKeyName = strKeyName.Insert(4, " ");
            }
            return strKeyName;
        }

        private void SetTextSize(TextMeshProUGUI actionKeyLabel, String key)
        {
            if (key.Length > 1)
            {
                actionKeyLabel.fontSize = 18;
                return;
            }

            actionKeyLabel.fontSize = 32;
            return;
        }

        /// <summary>
        /// Uses the default key colour.
        /// </summary>
        private string ReturnPC(int key)
        {
            return ReturnPC(key, DefaultKeyColor);
        }

        /// <summary>
        /// Searches keyboard maps only; gives "[Name]" inside a colour tag plus a space, or empty
        /// when there is no player or no binding.
        /// </summary>
        private string ReturnPC(int key, UnityEngine.Color color)
        {
            if (this.player == null) return string.Empty;
            ActionElementMap action = this.player.controllers.maps.GetFirstElementMapWithAction(ControllerType.Keyboard, key, false);
            if (action == null) return string.Empty;
            return "<color=#" + UnityEngine.ColorUtility.ToHtmlStringRGBA(color) + ">" + '[' + action.elementIdentifierName + ']' + "</color>" + " ";
        }

        private string ReturnPC(string key, UnityEngine.Color color)
        {
            if (player == null) return string.Empty;
            ActionElementMap action = player.controllers.maps.GetFirstElementMapWithAction(ControllerType.Keyboard, key, false);
            if (action == null) return string.Empty;
            return "<color=#" + UnityEngine.ColorUtility.ToHtmlStringRGBA(color) + ">" + '[' + action.elementIdentifierName + ']' + "</color>" + " ";
        }

        /// <summary>
        /// Searches joystick maps only; empty when there is no player, no binding or no sprite for
        /// the button.
        /// </summary>
        private string ReturnConsole(int key, int spriteSize = 24)
        {
            if (this.player == null) return string.Empty;
            ActionElementMap action = this.player.controllers.maps.GetFirstElementMapWithAction(ControllerType.Joystick, key, false);
            if (action == null) return string.Empty;
            string buttonSpriteId = GetButtonSpriteId(action.elementIdentifierName, this.player);
            if (buttonSpriteId != null)
                return "<size=" + "+" + spriteSize + ">" + @"<sprite name=""" + buttonSpriteId + "\"></size>" + " ";
            else
                return string.Empty;
        }

        private string ReturnConsole(string key, int spriteSize = 24)
        {
            if (player == null) return string.Empty;
            ActionElementMap action = player.controllers.maps.GetFirstElementMapWithAction(ControllerType.Joystick, key, false);
            if (action == null) return string.Empty;
            string buttonSpriteId = GetButtonSpriteId(action.elementIdentifierName, player);
            if (buttonSpriteId != null)
                return "<size=" + "+" + spriteSize + ">" + @"<sprite name=""" + buttonSpriteId + "\"></size>" + " ";
            else
                return string.Empty;
        }

        /// <summary>
        /// The sprite asset is loaded from Resources on first use and cached; when the load fails,
        /// null is returned and the load is tried again on the next call. Returns null when no
        /// joystick is connected.
        /// </summary>
        private string GetButtonSpriteId(string buttonName, Player pl)
        {
            if (mSprites == null)
            {
                mSprites = UnityEngine.Resources.Load("Objects/ActionSprites") as ActionSprites;
                if (mSprites == null)
                    return null;
            }

            // Only joystick #0
            if (pl.controllers.Joysticks.Count > 0)
            {
                Joystick controllerJoystick = pl.controllers.Joysticks[0];
                return mSprites.GetActionSprite(buttonName, controllerJoystick);
            }

            return null;
        }
    }
}
