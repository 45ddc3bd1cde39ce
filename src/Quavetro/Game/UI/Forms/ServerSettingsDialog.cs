/*
 * Dialog that collects server settings: server and world names, a password, a player count and a
 * server mode, plus a description label. OnExpose wires controller input: accept runs PressOk, and
 * left or right on either selector steps its selection. The chosen values are cached in fields by
 * UpdateData, which runs when PressOk is called and through the public change handlers. Callers
 * read Result, PlayerNumber and ServerType, which hold only what the last UpdateData call
 * captured.
 */
using TMPro;
using UnityEngine;
using Engine.Attributes;
using Engine.UI;
using Engine.UI.Forms;

namespace Quavetro.Game.UI.Forms
{
    public class ServerSettingsDialog : global::Engine.UI.Forms.Form
    {
        public const string PrefabName = "ServerSettings";

        [SerializeField, FieldName("Password Input")] TMP_InputField mPasswordInput;
        [FieldName("Server Name Text"), SerializeField] TextMeshProUGUI mServerNameText;
        [FieldName("World Name Text"), SerializeField] TextMeshProUGUI mWorldNameText;
        [FieldName("Player Number Selector"), SerializeField] TextSelector mPlayerNumberSelector;
        [SerializeField, FieldName("Player Mode Selector")] TextSelector mServerModeSelector;
        [SerializeField, FieldName("Description Label")] TextLabel mDescriptionLabel;

        /// <summary>
        /// Stays false unless PressOk runs, so it tells a confirmed dialog apart from one closed
        /// another way.
        /// </summary>
        bool mResult;
        /// <summary>
        /// Holds a one-based player count. It stays 0 until UpdateData first runs.
        /// </summary>
        int mPlayerNumber;
        ServerType mServerType;

        public bool Result { get { return mResult; } }
        public string ServerName
        {
            // These accessors check for null, so a missing component yields an empty string
            // instead of throwing, including after OnDispose clears the reference.
            get { return mServerNameText != null ? mServerNameText.text : string.Empty; }
            set { if (mServerNameText != null) mServerNameText.text = value; }
        }
        public string WorldName
        {
            get { return mWorldNameText != null ? mWorldNameText.text : string.Empty; }
            set { if (mWorldNameText != null) mWorldNameText.text = value; }
        }
        public string Password
        {
            get { return mPasswordInput != null ? mPasswordInput.text : string.Empty; }
        }
        public string DescriptionTextId
        {
            get { return mDescriptionLabel != null ? mDescriptionLabel.TextId : string.Empty; }
            set { if (mDescriptionLabel != null) mDescriptionLabel.TextId = value; }
        }
        public string Description
        {
            get { return mDescriptionLabel != null ? mDescriptionLabel.Text : string.Empty; }
            set { if (mDescriptionLabel != null) mDescriptionLabel.Text = value; }
        }
        public ServerType ServerType
        {
            get { return mServerType; }
        }
        public int PlayerNumber { get { return mPlayerNumber; } }

        protected override void OnExpose()
        {
            base.OnExpose();
            // Accept is bound on the form's own object. Left and right are bound on each
            // selector's own object, so each pair steers only that selector.
            FormInputAction.AddAction(gameObject, (int)GRInputAction.UI_ACCEPT, OnInput, false, true, 0.3f);
            FormInputAction.AddAction(mPlayerNumberSelector.gameObject, (int)GRInputAction.UI_LEFT, OnPlayerNumberInput, true, true, 0.5f);
            FormInputAction.AddAction(mPlayerNumberSelector.gameObject, (int)GRInputAction.UI_RIGHT, OnPlayerNumberInput, true, true, 0.5f);
            FormInputAction.AddAction(mServerModeSelector.gameObject, (int)GRInputAction.UI_LEFT, OnServerModeInput, true, true, 0.3f);
            FormInputAction.AddAction(mServerModeSelector.gameObject, (int)GRInputAction.UI_RIGHT, OnServerModeInput, true, true, 0.3f);
        }

        protected override void OnDispose()
        {
            base.OnDispose();
            // Once these are cleared, the null-checked properties return empty strings and setters
            // do nothing.
            mPasswordInput = null;
            mServerNameText = null;
            mWorldNameText = null;
            mPlayerNumberSelector = null;
            mServerModeSelector = null;
        }

        public void PlayerNumberChanged(TextSelector theSelector)
        {
            // Refreshes the cached values so PlayerNumber and ServerType follow the selector
            // before OK is pressed.
            UpdateData();
        }

        public void ServerTypeChanged(TextSelector theSelector)
        {
            UpdateData();
        }

        protected override void OnActivate()
        {
            base.OnActivate();
        }

        private void OnInput(int action, GameObject selectedObject)
        {
            if (action == (int)GRInputAction.UI_ACCEPT)
                PressOk();
        }

        private void OnServerModeInput(int action, GameObject selectedObject)
        {
            if (action == (int)GRInputAction.UI_LEFT)
            {
                // Moving the selection here does not change the cached fields; only UpdateData
                // does.
                mServerModeSelector.SelectPrev();
            }
            else if (action == (int)GRInputAction.UI_RIGHT)
            {
                mServerModeSelector.SelectNext();
            }
        }

        private void OnPlayerNumberInput(int action, GameObject selectedObject)
        {
            if (action == (int)GRInputAction.UI_LEFT)
            {
                mPlayerNumberSelector.SelectPrev();
            }
            else if (action == (int)GRInputAction.UI_RIGHT)
            {
                mPlayerNumberSelector.SelectNext();
            }
        }

        public void PressOk()
        {
            // The flag and values are set before DeactivateSelf, so they are final by the time the
            // dialog closes.
            mResult = true;
            UpdateData();
            DeactivateSelf();
        }

        public void ShowDescription(string textId)
        {
            DescriptionTextId = textId;
        }

        public void ClearDescription()
        {
            // Clears through the literal Text property, while ShowDescription sets a TextId.
            Description = string.Empty;
        }

        private void UpdateData()
        {
            // The index is zero-based, so index 0 gives 1 player and index 3 gives 4. Without a
            // selector it falls back to 1.
            mPlayerNumber = mPlayerNumberSelector != null ? mPlayerNumberSelector.SelectedIndex + 1 : 1;
            // The selector index is cast straight to ServerType, so the entries must be listed in
            // enum order. Without a selector the value is 0.
            mServerType = (ServerType)(mServerModeSelector != null ? mServerModeSelector.SelectedIndex : 0);
        }
    }
}
