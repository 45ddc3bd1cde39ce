/*
 * Edits the settings offered for a multiplayer server: world name, server type, player count and
 * password, each backed by a serialized widget. The properties convert between widget state and
 * values and return defaults when a widget is not wired. When a selection is set from code, they
 * also refresh the selector's ButtonLabel. Reset fills in defaults, the Change methods cycle the
 * selectors with wrap-around, and the password edit callbacks turn UI input off while the user
 * types.
 */
using Assets.Scripts.Quavetro.Game.ContexTip;
using Quavetro.Game.UI.Forms;
using TMPro;
using UnityEngine;
using Engine.UI;

namespace Quavetro.Game.UI
{
    public class ServerSettingsPanel : MonoBehaviour
    {
        [SerializeField]
        private TextLabel mWorldName;

        [SerializeField]
        private TextSelector mServerMode;

        [SerializeField]
        private TextSelector mPlayerCount;

        [SerializeField]
        private TMP_InputField mPassword;

        [SerializeField]
        private GameObject mPasswordPlaceholder;

        public string WorldName
        {
            get
            {
                return mWorldName != null ? mWorldName.Text : string.Empty;
            }
            set
            {
                if (mWorldName != null)
                {
                    mWorldName.Text = value;
                }
            }
        }

        public ServerType ServerType
        {
            get
            {
                // The selector index is cast straight to the enum, so the item order must match
                // ServerType's values; with no selector, Public is reported.
                return mServerMode != null ? (ServerType)mServerMode.SelectedIndex : ServerType.Public;
            }
            set
            {
                if (mServerMode != null)
                {
                    // After selecting, the attached ButtonLabel is refreshed so that the shown
                    // text follows the new index.
                    mServerMode.Select((int)value, true);
                    var component = mServerMode.GetComponent<ButtonLabel>();
                    if (component != null)
                    {
                        component.UpdateLabel();
                    }
                }
            }
        }

        public int PlayerCount
        {
            get
            {
                // The index is zero-based while counts start at one, so index 3 reads as 4
                // players; with no selector the count is 0.
                return mPlayerCount != null ? mPlayerCount.SelectedIndex + 1 : 0;
            }
            set
            {
                if (mPlayerCount != null)
                {
                    // This is the inverse of the getter: a count of 4 selects index 3.
                    mPlayerCount.Select(value - 1, true);
                    var component = mPlayerCount.GetComponent<ButtonLabel>();
                    if (component != null)
                    {
                        component.UpdateLabel();
                    }
                }
            }
        }

        public string Password
        {
            get
            {
                return mPassword != null ? mPassword.text : string.Empty;
            }
            set
            {
                if (mPassword != null)
                {
                    mPassword.text = value;
                }
            }
        }

        private void Awake()
        {
        }

        public void Reset()
        {
            // The defaults are a generated lobby name, 4 players (index 3, so the selector needs
            // at least four items), no password and a public server.
            WorldName = Kernel.Multiplayers.CreateLobbyName();
            PlayerCount = 4;
            Password = string.Empty;
            ServerType = ServerType.Public;
            if (mPasswordPlaceholder != null)
            {
                // The password was just cleared, so the placeholder is shown again.
                mPasswordPlaceholder.SetActive(true);
            }
        }

        public void ChangeServerMode()
        {
            if (mServerMode != null)
            {
                // At the last item the selection wraps to the first: with three items, index 2
                // goes to 0. Otherwise SelectNext moves one step.
                if (mServerMode.SelectedIndex == mServerMode.Items.Count - 1)
                {
                    mServerMode.Select(0, true);
                }
                else
                {
                    mServerMode.SelectNext();
                }
            }
        }

        public void OnChangeServerMode()
        {
            if (mServerMode != null)
            {
                var component = mServerMode.GetComponent<ButtonLabel>();
                if (component != null)
                {
                    component.UpdateLabel();
                }
            }
        }

        public void ChangePlayerCount()
        {
            if (mPlayerCount != null)
            {
                // This uses the same wrap-around as the server mode: with 4 items, index 3 returns
                // to 0, which takes the count from 4 players back to 1.
                if (mPlayerCount.SelectedIndex == mPlayerCount.Items.Count - 1)
                {
                    mPlayerCount.Select(0, true);
                }
                else
                {
                    mPlayerCount.SelectNext();
                }
            }
        }

        public void OnChangePlayerCount()
        {
            if (mPlayerCount != null)
            {
                var component = mPlayerCount.GetComponent<ButtonLabel>();
                if (component != null)
                {
                    component.UpdateLabel();
                }
            }
        }

        public bool IsPasswordInputActive()
        {
            return null != mPassword && mPassword.isFocused;
        }

        public void OnPasswordEditStart()
        {
            // Turns off the UI input category while the password field is being edited, so keys
            // typed into it are not also taken as UI commands. OnPasswordEditEnd must follow to
            // turn the category back on.
            Kernel.InputModule.DisableCategory("UI");
        }

        public void OnPasswordEditEnd()
        {
            Kernel.InputModule.EnableCategory("UI");
        }
    }
}
