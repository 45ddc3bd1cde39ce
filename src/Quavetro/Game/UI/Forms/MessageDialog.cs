/*
 * Shows a message dialog through the form manager that DContainer resolves and fills its label
 * with either a raw string or a text id. Each Show method activates the form under PrefabName and
 * writes the text only when activation returned a form. Text and TextId pass through to the
 * serialized label, reading an empty string or ignoring writes when no label is assigned.
 */
using Engine;
using Engine.Attributes;
using Engine.UI;
using Engine.UI.Forms;
using UnityEngine;

namespace Quavetro.Game.UI.Forms
{
    public class MessageDialog : Form
    {
        [SerializeField]
        [FieldName("Text Label")]
		private TextLabel mTextLabel;
        public const string PrefabName = "MessageDialog";

        public string Text
        {
            get { return mTextLabel != null ? mTextLabel.Text : string.Empty; }
            set
            {
                if (mTextLabel != null)
                    mTextLabel.Text = value;
            }
        }
        public string TextId
        {
            get { return mTextLabel != null ? mTextLabel.TextId : string.Empty; }
            set
            {
                if (mTextLabel != null)
                    mTextLabel.TextId = value;
            }
        }

		public static MessageDialog ShowTextId(string theTextId)
        {
            FormManager lFormManager = DContainer.Resolve<FormManager>();
            if(lFormManager == null)
                return null;

            MessageDialog lDialog = lFormManager.Activate<MessageDialog>(PrefabName, null, null);
            // When activation yields null, the text is skipped and that null is returned to the
            // caller unchanged.
            if (lDialog != null)
            {
                lDialog.TextId = theTextId;
            }

            return lDialog;
        }

        public static MessageDialog ShowText(string theText)
        {
            FormManager lFormManager = DContainer.Resolve<FormManager>();
            if (lFormManager == null)
                return null;

            MessageDialog lDialog = lFormManager.Activate<MessageDialog>(PrefabName, null, null);
            if (lDialog != null)
            {
                lDialog.Text = theText;
            }

            return lDialog;
        }
	}
}
