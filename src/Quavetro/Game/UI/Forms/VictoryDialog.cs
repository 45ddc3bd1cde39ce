/*
 * Victory message dialog with localized or raw text, a button and a flag telling whether the
 * button was pressed. The static ShowTextId and ShowText helpers resolve the FormManager from
 * DContainer, activate the Victory prefab with the given callbacks, and fill in the text only
 * after activation returns a dialog. The properties tolerate unassigned references: getters return
 * empty strings or false, and setters do nothing.
 */
namespace Quavetro.Game.UI.Forms
{
    using Engine;
    using Engine.Attributes;
    using Engine.UI;
    using Engine.UI.Forms;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;

    public class VictoryDialog : Form
    {
        #region Constants

        public const string PrefabName = "Victory";

        #endregion

        #region Fields

        [SerializeField]
        [FieldName("Text Mesh")]
        private TextMeshProUGUI mTextMesh;
        [SerializeField]
        [FieldName("Text Labels")]
        private TextLabel mTextLabel;
        [FieldName("Button")]
        [SerializeField]
        private Button mButton;

        private bool mResult;

        #endregion

        #region Properties

        public string Text
        {
            get
            {
                // Returns an empty string instead of failing when no text mesh is assigned; the
                // setter likewise does nothing in that case.
                return mTextMesh != null ? mTextMesh.text : string.Empty;
            }
            set
            {
                if (mTextMesh != null)
                {
                    mTextMesh.SetText(value);
                }
            }
        }

        public string TextId
        {
            get
            {
                return mTextLabel != null ? mTextLabel.TextId : string.Empty;
            }
            set
            {
                if (mTextLabel != null)
                {
                    mTextLabel.TextId = value;
                }
            }
        }

        /// <summary>
        /// Looks up the TextLabel among the button's children on every get and set, so it follows
        /// whichever label the button holds at that moment. Without a button or label, the getter
        /// returns an empty string and the setter has no effect.
        /// </summary>
        public string ButtonTextId
        {
            get
            {
                if (mButton != null)
                {
                    var textLabel = mButton.GetComponentInChildren<TextLabel>();
                    if (textLabel != null)
                    {
                        return textLabel.TextId;
                    }
                }
                return string.Empty;
            }
            set
            {
                if (mButton != null)
                {
                    var textLabel = mButton.GetComponentInChildren<TextLabel>();
                    if (textLabel != null)
                    {
                        textLabel.TextId = value;
                    }
                }
            }
        }

        public bool Result
        {
            get
            {
                return mResult;
            }
        }

        public bool ButtonEnable
        {
            get
            {
                // False when no button is assigned, so a missing button reads as disabled.
                return mButton != null && mButton.interactable;
            }
            set
            {
                if (mButton != null)
                {
                    mButton.interactable = value;
                }
            }
        }

        #endregion

        #region Public and override methods

        public void PressButton()
        {
            // Set before closing so that anything reading Result once the dialog has closed sees
            // true.
            mResult = true;

            DeactivateSelf();
        }

        /// <summary>
        /// Reports success as a bool rather than returning the dialog: false when no FormManager is
        /// registered or activation yields no dialog, true once the text id has been set.
        /// </summary>
        public static bool ShowTextId(string theTextId, EventHandler theBeforeActivate = null, EventHandler theAfterDeactivate = null)
        {
            var formManager = DContainer.Resolve<FormManager>();
            if (formManager == null)
            {
                return false;
            }

            var dialog = formManager.Activate<VictoryDialog>(VictoryDialog.PrefabName, theBeforeActivate, theAfterDeactivate);
            if (dialog == null)
            {
                return false;
            }

            dialog.TextId = theTextId;

            return true;
        }

        /// <summary>
        /// Returns the activated dialog, or null if no FormManager is registered or activation
        /// fails, so the caller can adjust it further, for example through ButtonEnable.
        /// </summary>
        public static VictoryDialog ShowText(string theText, EventHandler theBeforeActivate = null, EventHandler theAfterDeactivate = null)
        {
            var formManager = DContainer.Resolve<FormManager>();
            if (formManager == null)
            {
                return null;
            }

            var dialog = formManager.Activate<VictoryDialog>(VictoryDialog.PrefabName, theBeforeActivate, theAfterDeactivate);
            if (dialog != null)
            {
                dialog.Text = theText;
            }

            return dialog;
        }

        #endregion
    }
}
