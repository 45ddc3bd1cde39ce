/*
 * Builds a label's text from a controller glyph for one input action, followed by a text id or
 * text from a TextSelector on the same object, or by the label's own text id. The glyph string
 * comes from Kernel.ContextTips.SetupActionGlyph. UpdateLabel runs on OnEnable and Start, and
 * again from Update when the platform reported by Kernel.ContextTips differs from the cached one,
 * so the glyph follows the device in use.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using Rewired;
using Quavetro.Game;
using Engine.Attributes;
using Engine.UI;

namespace Assets.Scripts.Quavetro.Game.ContexTip
{
    public class ButtonLabel : MonoBehaviour
    {
        [SerializeField, Rewired.ActionIdProperty(typeof(RewiredActions))]
        private int mAction;

        [SerializeField]
        private bool mIsNegativeButton;

        [SerializeField]
        private TextLabel mTextLabel;
        private TextSelector mTextSelector;

        [SerializeField]
        private int mKeySpriteSize = 24;
        [SerializeField]
        private Color mKeyTextColor = new Color(1.0f, 0.84f, 0.36f, 1.0f);

        [SerializeField]
        bool needBracers = true;

        /// <summary>
        /// Starts as PC, so Update redraws nothing while the platform stays PC; the first text
        /// comes from OnEnable and Start.
        /// </summary>
        private PlatformType mControllerType = PlatformType.PC;

        private void Awake()
        {
            mTextSelector = GetComponent<TextSelector>();
        }

        private void OnDestroy()
        {
            mTextSelector = null;
        }

        public void Start()
        {
            UpdateLabel();
        }

        public void Update()
        {
            PlatformType activePlatform = Kernel.ContextTips.CheckCurrentActivePlatform();
            if (activePlatform != mControllerType)
            {
                mControllerType = activePlatform;
                UpdateLabel();
            }
        }

        public void OnEnable()
        {
            UpdateLabel();
        }

        public void UpdateLabel()
        {
            // The label is found lazily: the serialized reference first, then this object, then
            // its children; if none exists the method exits and the lookup is retried on the next
            // call.
            if (mTextLabel == null)
            {
                mTextLabel = GetComponent<TextLabel>();
                if (mTextLabel == null)
                    mTextLabel = GetComponentInChildren<TextLabel>();

                if (mTextLabel == null)
                    return;
            }

            var glyph = Kernel.ContextTips.SetupActionGlyph(mAction, mKeySpriteSize, mKeyTextColor, mIsNegativeButton);
            // A null or empty glyph leaves the label's current text untouched.
            if (string.IsNullOrEmpty(glyph))
                return;

            // When needBracers is false every square bracket is stripped, so a glyph "[A]" becomes
            // "A".
            if (needBracers)
            {
                // change to rich text bracers
                glyph = glyph.Replace("[", "[");
                glyph = glyph.Replace("]", "]");
            }
            else
            {
                // remove bracers
                glyph = glyph.Replace("[", string.Empty);
                glyph = glyph.Replace("]", string.Empty);
            }

            if (mTextSelector != null)
            {
                // The selector's current item supplies the trailing part: a non-empty TextId in
                // braces, otherwise the item's Text after a space; a null item leaves only the
                // glyph.
                var item = mTextSelector.GetItem(mTextSelector.SelectedIndex);
                if (item != null)
                {
                    if (!string.IsNullOrEmpty(item.TextId))
                        mTextLabel.Text = glyph + "{" + item.TextId + "}";
                    else
                        mTextLabel.Text = glyph + " " + item.Text;
                }
                else
                    mTextLabel.Text = glyph;
            }
            else
            {
                var textId = mTextLabel.TextId;
                if (!string.IsNullOrEmpty(textId))
                    mTextLabel.Text = glyph + "{" + textId + "}";
                else
                    mTextLabel.Text = glyph;
            }
        }
    }
}
