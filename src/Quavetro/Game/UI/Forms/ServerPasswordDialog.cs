/*
 * Modal password prompt opened by ServerListForm. It clears its input each time it is activated
 * and closes on Yes or No, recording which button was pressed in Result so the caller's deactivate
 * callback can read Result and Password.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using Engine.UI;
using Engine.Attributes;
using Engine.UI.Forms;

namespace Quavetro.Game.UI.Forms
{
    public class ServerPasswordDialog : Form
    {
        public const string PrefabName = "ServerPasswordDialog";

        [SerializeField, FieldName("Yes Button")]
        private Button mYesButton;
        [SerializeField, FieldName("Password Field")]
        private TMP_InputField mPassword;

        private bool mResult;

        public bool Result { get { return mResult; } }
        public string Password
        {
            get
            {
                // Empty string when no input field is assigned.
                if (mPassword != null)
                    return mPassword.text;
                return string.Empty;
            }
        }
        public bool YesButtonEnable
        {
            get
            {
                // Reads as false when no button is assigned.
                return mYesButton != null && mYesButton.interactable;
            }
            set
            {
                if (mYesButton != null)
                    mYesButton.interactable = value;
            }
        }

        protected override void OnActivate()
        {
            base.OnActivate();
            // Cleared so a password typed during an earlier opening does not show again.
            if (mPassword != null)
                mPassword.text = string.Empty;
        }

        public void PressYes()
        {
            mResult = true;
            DeactivateSelf();
        }

        public void PressNo()
        {
            mResult = false;
            DeactivateSelf();
        }
    }
}
