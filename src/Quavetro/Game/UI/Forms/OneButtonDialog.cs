/*
 * Shows a form with one button and a message, which can be raw text or a text id. The static Show
 * helpers get the FormManager from DContainer, activate the prefab named PrefabName, and then set
 * the message on the new dialog. Pressing the button sets Result to true and deactivates the form.
 * Each property reads or writes a serialized component and falls back to an empty string or false
 * when that component is not assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using Engine;
using Engine.Attributes;
using Engine.UI;
using Engine.UI.Forms;
using TMPro;

namespace Quavetro.Game.UI.Forms
{
    public class OneButtonDialog : Form
    {
        [SerializeField]
        [FieldName("Text Mesh")]
        private TextMeshProUGUI mTextMesh = null;

        [SerializeField]
        [FieldName("Text Labels")]
        private TextLabel mTextLabel = null;

        [SerializeField]
        [FieldName("Button")]
        private Button mButton = null;

        /// <summary>
        /// Starts false and only PressButton sets it, so Result stays false unless the button path
        /// ran.
        /// </summary>
        private bool mResult = false;
        /// <summary>
        /// The name passed to FormManager.Activate to choose which prefab to show.
        /// </summary>
        public const string PrefabName = "OneButtonDialog";

        #region Properties
        public string Text
        {
            get { return (mTextMesh != null) ? mTextMesh.text : string.Empty; }
            set
            {
                if (mTextMesh != null)
                {
                    // A missing text mesh means the setter does nothing and the getter returns an
                    // empty string.
                    mTextMesh.SetText(value);
                }
            }
        }

        public string TextId
        {
            get { return (mTextLabel != null) ? mTextLabel.TextId : string.Empty; }
            set
            {
                if (mTextLabel != null)
                {
                    mTextLabel.TextId = value;
                }
            }
        }

        public string ButtonTextId
        {
            get
            {
                if (mButton != null)
                {
                    // Looks up the first TextLabel under the button on every access; if there is
                    // none, the getter returns an empty string and the setter does nothing.
                    TextLabel lLabel = mButton.GetComponentInChildren<TextLabel>();

                    if (lLabel != null)
                    {
                        return lLabel.TextId;
                    }
                }

                return string.Empty;
            }
            set
            {
                if (mButton != null)
                {
                    TextLabel lLabel = mButton.GetComponentInChildren<TextLabel>();

                    if (lLabel != null)
                    {
                        lLabel.TextId = value;
                    }
                }
            }
        }

        public bool Result
        {
            get { return mResult; }
        }

        public bool ButtonEnable
        {
            // Reports false when no button is assigned, not just when the button is disabled.
            get { return mButton != null ? mButton.interactable : false; }
            set
            {
                if (mButton != null)
                {
                    mButton.interactable = value;
                }
            }
        }
        #endregion Properties

        #region Operations
        public void PressButton()
        {
            // Set before DeactivateSelf, so Result is already true once the form has been
            // deactivated.
            mResult = true;
            DeactivateSelf();
        }

        /// <summary>
        /// Returns false if no FormManager resolves or activation gives no dialog; the dialog
        /// itself is not returned.
        /// </summary>
        public static bool ShowTextId(string theTextId, EventHandler theBeforeActivate = null, EventHandler theAfterDeactivate = null)
        {
            FormManager lFormManager = DContainer.Resolve<FormManager>();

            if (lFormManager == null)
            {
                return false;
            }

            OneButtonDialog lDialog = lFormManager.Activate<OneButtonDialog>(PrefabName, theBeforeActivate, theAfterDeactivate);

            if (lDialog == null)
            {
                return false;
            }

            lDialog.TextId = theTextId;
            return true;
        }

        public static OneButtonDialog ShowText(string theText, EventHandler theBeforeActivate = null, EventHandler theAfterDeactivate = null)
        {
            FormManager lFormManager = DContainer.Resolve<FormManager>();

            if (lFormManager == null)
            {
                return null;
            }

            OneButtonDialog lDialog = lFormManager.Activate<OneButtonDialog>(PrefabName, theBeforeActivate, theAfterDeactivate);

            if (lDialog != null)
            {
                // Returns the dialog, or null on failure, so the caller can later check Result or
                // change ButtonEnable.
                lDialog.Text = theText;
            }

            return lDialog;
        }
        #endregion Operations
    }
}
