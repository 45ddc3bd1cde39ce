/*
 * Shows, fills and hides one message form through the form manager that DContainer resolves. Each
 * Show method resolves the manager, activates the form under PrefabName, then writes either a raw
 * string or a text id into its label and returns the form. Hide deactivates the form under that
 * same name. Text and TextId pass through to the serialized label, reading an empty string or
 * ignoring writes when no label is assigned.
 */
using Engine;
using Engine.Attributes;
using Engine.UI;
using Engine.UI.Forms;
using UnityEngine;

namespace Quavetro.Game.UI.Forms
{
    public class MessageBlockForm : Form
    {
        [SerializeField]
        [FieldName("Text Label")]
        TextLabel mTextLabel;

        /// <summary>
        /// Activate and Deactivate both receive this name, so it must identify the same form for
        /// showing and hiding.
        /// </summary>
        public const string PrefabName = "MessageBlockForm";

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

        public static MessageBlockForm ShowTextId(string theTextId)
        {
            FormManager lFormManager = DContainer.Resolve<FormManager>();
            // If the manager lookup or the activation yields null, the call returns null and sets
            // no text, so callers must check the result.
            if (lFormManager == null)
                return null;

            MessageBlockForm lDialog = lFormManager.Activate<MessageBlockForm>(PrefabName, null, null);
            if (lDialog == null)
                return null;

            lDialog.TextId = theTextId;

            return lDialog;
        }

        public static MessageBlockForm ShowText(string theText)
        {
            FormManager lFormManager = DContainer.Resolve<FormManager>();
            if (lFormManager == null)
                return null;

            MessageBlockForm lDialog = lFormManager.Activate<MessageBlockForm>(PrefabName, null, null);
            if (lDialog == null)
                return null;

            lDialog.Text = theText;

            return lDialog;
        }

        public static void Hide()
        {
            FormManager lFormManager = DContainer.Resolve<FormManager>();
            if (lFormManager == null)
                return;

            lFormManager.Deactivate(PrefabName);
        }
    }
}
