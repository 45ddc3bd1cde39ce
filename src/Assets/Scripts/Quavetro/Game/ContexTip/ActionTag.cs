/*
 * Resolves "action=..." tags in the sibling TextLabel into input glyphs from Kernel.ContextTips,
 * and keeps the resolver registered only while the component is enabled. Each frame it polls the
 * active platform and, when it changes, invalidates the label so the tags are resolved again with
 * glyphs for the new device.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using Rewired;
using Engine.UI;
using Quavetro.Game;

namespace Assets.Scripts.Quavetro.Game.ContexTip
{
    [RequireComponent(typeof(TextLabel))]
    class ActionTag : MonoBehaviour
    {
        private TextLabel mTextLabel;

        [SerializeField]
        private int mKeySpriteSize = 24;
        [SerializeField]
        private Color mKeyTextColor = new Color(1.0f, 0.84f, 0.36f, 1.0f);
        [SerializeField]
        private bool mNeedBracers = true;

        /// <summary>
        /// Last platform seen by Update; it starts at PC, and OnEnable invalidates the label
        /// anyway, so the first render does not depend on this value.
        /// </summary>
        private PlatformType mControllerType = PlatformType.PC;


        private void OnEnable()
        {
            if(mTextLabel == null)
                mTextLabel = GetComponent<TextLabel>();

            if (mTextLabel == null)
                return;

            // Registering before InvalidateState means the rebuild that follows already runs this
            // resolver.
            mTextLabel.AddTagHandler(TagResolver);
            mTextLabel.InvalidateState();
        }

        private void OnDisable()
        {
            // Removes the handler added in OnEnable, so a disabled component no longer resolves
            // the label's tags; the next OnEnable adds it again.
            if (mTextLabel != null)
                mTextLabel.RemoveTagHandler(TagResolver);
        }

        private void OnDestroy()
        {
            mTextLabel = null;
        }

        private void Update()
        {
            if (mTextLabel == null)
                return;

            PlatformType activePlatform = Kernel.ContextTips.CheckCurrentActivePlatform();
            if (activePlatform != mControllerType)
            {
                mControllerType = activePlatform;
                mTextLabel.InvalidateState();
            }
        }

        private bool TagResolver(string tag, out string text)
        {
            // Only tags that start with "action=" followed by word characters match; for
            // "action=Jump" the action name is "Jump", and any text after the word characters is
            // ignored.
            var m = new Regex(@"^action=(\w+)").Match(tag);
            if (m.Success)
            {
                var action = m.Groups[1].Captures[0].Value;
                string glyph = Kernel.ContextTips.SetupActionGlyph(action, mKeySpriteSize, mKeyTextColor);

                if (!string.IsNullOrEmpty(glyph))
                {
                    if (mNeedBracers)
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
                }

                // A matched tag always reports handled, even when no glyph was found and the text
                // is null or empty.
                text = glyph;
                return true;
            }

            text = string.Empty;
            return false;
        }
    }
}
