/*
 * Builds a one-line hint that pairs each enabled input action with the gamepad button bound to it.
 * Actions are gathered in a list through SetActions or AddAction, RemoveAction and ClearActions,
 * and UpdateState turns that list into text using each action's first joystick mapping for the
 * player fetched in OnExpose. GetButtonSpriteId runs the first joystick's hardware GUID and the
 * mapped element name through two static tables to get a sprite name, so the label can show a
 * button icon; unknown hardware or buttons fall back to the element's plain name. The tables are
 * filled once, on the first lookup, and shared by every instance.
 */
using System.Collections.Generic;
using Engine;
using Engine.Attributes;
using Engine.UI;
using Engine.UI.Forms;
using Rewired;
using UnityEngine;

namespace Quavetro.Game.UI.Forms
{
    public class ContextTipForm : Form
    {
        public const string PrefabName = "ContextTip";

        [FieldName("Text Label")]
        [SerializeField]
        private TextLabel tipText;

        /// <summary>
        /// Player name used by OnExpose and by the static sprite lookup, which fetches the player
        /// again because it cannot read the instance field.
        /// </summary>
        private const string RewiredPlayerID = "Player0";

        /// <summary>
        /// Hardware type GUIDs compared as strings with the first joystick's hardwareTypeGuid; each
        /// maps to a controller prefix in controllerGuids.
        /// </summary>
        private const string GUID_XBOX360 = "d74a350e-fe8b-4e9e-bbcd-efff16d34115";
        private const string GUID_XBOX_ONE = "19002688-7406-4f4a-8340-8d25335406c8";
        private const string GUID_SONY_DUALSHOCK3 = "71dfe6c8-9e81-428f-a58e-c7e664b7fbed";
        private const string GUID_SONY_DUALSHOCK4 = "cd9718bf-a87a-44bc-8716-60a0def28a9f";

        /// <summary>
        /// GUID string to controller prefix; empty until the first GetButtonSpriteId call.
        /// </summary>
        private static Dictionary<string, string> controllerGuids = new Dictionary<string, string>();
        /// <summary>
        /// Keyed by prefix, a space and the element name; the value is the button part of the
        /// sprite name.
        /// </summary>
        private static Dictionary<string, string> controllerButtons = new Dictionary<string, string>();

        private Player player;
        /// <summary>
        /// Kept and shown in insertion order; duplicates are allowed, and RemoveAction removes only
        /// the first match.
        /// </summary>
        private List<string> actions = new List<string>();

        protected override void OnExpose()
        {
            base.OnExpose();

            // UpdateState reads this player, so the form must be exposed before any text is built.
            this.player = ReInput.players.GetPlayer(RewiredPlayerID);
        }
        protected override void OnDispose()
        {
            base.OnDispose();
        }
        
        public void SetActions(Dictionary<string, bool> actionsContainer)
        {
            // Replaces the whole list: only entries whose value is true are kept, in the
            // dictionary's enumeration order, and the label is rebuilt at once.
            actions.Clear();

            foreach (var action in actionsContainer)
            {
                if (action.Value)
                {
                    AddAction(action.Key);
                }
            }

            UpdateState();
        }

        public void AddAction(string actionId)
        {
            // Only changes the list, as do RemoveAction and ClearActions; the label shows the
            // change after the next UpdateState.
            actions.Add(actionId);
        }

        public void RemoveAction(string actionId)
        {
            actions.Remove(actionId);
        }

        public void ClearActions()
        {
            actions.Clear();
        }

        public void UpdateState()
        {
            // Without a bound label there is nothing to render, and the list is left as it is.
            if (tipText == null)
                return;

            string actionListMsg = string.Empty;

            foreach (var action in actions)
            {
                // The description comes from the localization key "Button" plus the action name,
                // so action "Jump" reads key "ButtonJump".
                string actionDescription = Kernel.Localization.Get("Button" + action);
                // Only joystick mappings are searched, so keyboard and mouse bindings never appear
                // in the tip.
                ActionElementMap map = player.controllers.maps.GetFirstElementMapWithAction(ControllerType.Joystick, action, true);

                if (map != null)
                {
                    string buttonSpriteId = GetButtonSpriteId(map.elementIdentifierName);
                    if (buttonSpriteId != null)
                    {
                        // The icon is drawn 4 points larger than the text and followed by the
                        // description.
                        actionListMsg += "<size=+4><sprite name=\"" + buttonSpriteId + "\"></size> " + actionDescription;
                    }
                    else
                    {
                        // Unknown hardware or an unlisted element shows the raw element name
                        // instead of an icon.
                        actionListMsg += map.elementIdentifierName + " " + actionDescription;
                    }
                }
                else
                {
                    // Actions with no joystick mapping are logged and left out of the text.
                    Debug.Log("action " + action + " not found!");
                }
            }

            tipText.Text = actionListMsg.TrimEnd();
        }

        private static string GetButtonSpriteId(string buttonName)
        {
            // Lazily fills the shared tables on the first lookup.
            if (controllerGuids.Count == 0)
            {
                InitializeSpriteIds();
            }

            Player player = ReInput.players.GetPlayer(RewiredPlayerID);
            if (player != null && player.controllers.joystickCount > 0)
            {
                // Always the first attached joystick is used for the GUID match, whichever
                // controller the mapping came from.
                Joystick joystick = player.controllers.Joysticks[0];

                string controllerId;
                if (controllerGuids.TryGetValue(joystick.hardwareTypeGuid.ToString(), out controllerId))
                {
                    string buttonId;
                    // Example: prefix "PS4" and element "D-Pad Up" form the key "PS4 D-Pad Up",
                    // which yields "Dpad Up".
                    if (controllerButtons.TryGetValue(controllerId + " " + buttonName, out buttonId))
                    {
                        // Spaces become underscores, so the example gives the sprite
                        // "PS4_Dpad_Up".
                        string spriteId = controllerId + "_" + buttonId.Replace(' ', '_');
                        return spriteId;
                    }
                }
            }

            // Null when there is no player, no joystick, unknown hardware or an unlisted element.
            return null;
        }

        private static void InitializeSpriteIds()
        {
            // Checking Count again keeps the Add calls, which throw on duplicate keys, from
            // running on a filled table.
            if (controllerGuids.Count == 0)
            {
                controllerGuids.Add(GUID_XBOX360, "360");
                controllerGuids.Add(GUID_XBOX_ONE, "XboxOne");
                controllerGuids.Add(GUID_SONY_DUALSHOCK3, "PS3");
                controllerGuids.Add(GUID_SONY_DUALSHOCK4, "PS4");

                controllerButtons.Add("360 X", "X");
                controllerButtons.Add("360 Y", "Y");
                controllerButtons.Add("360 A", "A");
                controllerButtons.Add("360 B", "B");
                // Both axes of a stick share one sprite, so the X and Y elements map to the same
                // button name.
                controllerButtons.Add("360 Left Stick X", "Left Stick");
                controllerButtons.Add("360 Left Stick Y", "Left Stick");
                controllerButtons.Add("360 Right Stick X", "Right Stick");
                controllerButtons.Add("360 Right Stick Y", "Right Stick");
                controllerButtons.Add("360 Left Trigger", "LT");
                controllerButtons.Add("360 Right Trigger", "RT");
                controllerButtons.Add("360 Left Shoulder", "LB");
                controllerButtons.Add("360 Right Shoulder", "RB");
                controllerButtons.Add("360 Back", "Back Alt");
                controllerButtons.Add("360 Start", "Start Alt");
                controllerButtons.Add("360 D-Pad Up", "Dpad Up");
                controllerButtons.Add("360 D-Pad Right", "Dpad Right");
                controllerButtons.Add("360 D-Pad Down", "Dpad Down");
                controllerButtons.Add("360 D-Pad Left", "Dpad Left");

                controllerButtons.Add("XboxOne X", "X");
                controllerButtons.Add("XboxOne Y", "Y");
                controllerButtons.Add("XboxOne A", "A");
                controllerButtons.Add("XboxOne B", "B");
                controllerButtons.Add("XboxOne Left Stick X", "Left Stick");
                controllerButtons.Add("XboxOne Left Stick Y", "Left Stick");
                controllerButtons.Add("XboxOne Right Stick X", "Right Stick");
                controllerButtons.Add("XboxOne Right Stick Y", "Right Stick");
                controllerButtons.Add("XboxOne Left Trigger", "LT");
                controllerButtons.Add("XboxOne Right Trigger", "RT");
                controllerButtons.Add("XboxOne Left Shoulder", "LB");
                controllerButtons.Add("XboxOne Right Shoulder", "RB");
                controllerButtons.Add("XboxOne Menu", "Menu");
                controllerButtons.Add("XboxOne View", "Windows");
                controllerButtons.Add("XboxOne D-Pad Up", "Dpad Up");
                controllerButtons.Add("XboxOne D-Pad Right", "Dpad Right");
                controllerButtons.Add("XboxOne D-Pad Down", "Dpad Down");
                controllerButtons.Add("XboxOne D-Pad Left", "Dpad Left");

                controllerButtons.Add("PS3 Left Stick X", "Left Stick");
                controllerButtons.Add("PS3 Left Stick Y", "Left Stick");
                controllerButtons.Add("PS3 Right Stick X", "Right Stick");
                controllerButtons.Add("PS3 Right Stick Y", "Right Stick");
                controllerButtons.Add("PS3 Cross", "Cross");
                controllerButtons.Add("PS3 Circle", "Circle");
                controllerButtons.Add("PS3 Square", "Square");
                controllerButtons.Add("PS3 Triangle", "Triangle");
                controllerButtons.Add("PS3 L1", "L1");
                controllerButtons.Add("PS3 L2", "L2");
                controllerButtons.Add("PS3 R1", "R1");
                controllerButtons.Add("PS3 R2", "R2");
                controllerButtons.Add("PS3 Select", "Select");
                controllerButtons.Add("PS3 Start", "Start");
                controllerButtons.Add("PS3 D-Pad Up", "Dpad Up");
                controllerButtons.Add("PS3 D-Pad Right", "Dpad Right");
                controllerButtons.Add("PS3 D-Pad Down", "Dpad Down");
                controllerButtons.Add("PS3 D-Pad Left", "Dpad Left");

                controllerButtons.Add("PS4 Left Stick X", "Left Stick");
                controllerButtons.Add("PS4 Left Stick Y", "Left Stick");
                controllerButtons.Add("PS4 Right Stick X", "Right Stick");
                controllerButtons.Add("PS4 Right Stick Y", "Right Stick");
                controllerButtons.Add("PS4 Cross", "Cross");
                controllerButtons.Add("PS4 Circle", "Circle");
                controllerButtons.Add("PS4 Square", "Square");
                controllerButtons.Add("PS4 Triangle", "Triangle");
                controllerButtons.Add("PS4 L1", "L1");
                controllerButtons.Add("PS4 L2", "L2");
                controllerButtons.Add("PS4 R1", "R1");
                controllerButtons.Add("PS4 R2", "R2");
                controllerButtons.Add("PS4 Options", "Options");
                controllerButtons.Add("PS4 Share", "Share");
                controllerButtons.Add("PS4 D-Pad Up", "Dpad Up");
                controllerButtons.Add("PS4 D-Pad Right", "Dpad Right");
                controllerButtons.Add("PS4 D-Pad Down", "Dpad Down");
                controllerButtons.Add("PS4 D-Pad Left", "Dpad Left");
            }
        }
    }
}
