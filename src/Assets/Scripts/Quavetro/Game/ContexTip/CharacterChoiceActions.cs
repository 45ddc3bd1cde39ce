/*
 * Context-tip actions for a character choice screen: the Toggle on the current context object
 * decides whether Select is offered, and Select switches that Toggle on.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Engine;
using Engine.Attributes;
using Quavetro.Game.UI;
using Engine.UI;
using Quavetro.Game;
using Quavetro.Game.UI.Forms;
using Engine.Common;

namespace Assets.Scripts.Quavetro.Game.ContexTip
{
    public class CharacterChoiceActions : ContextActionFilter
    {
        public CharacterChoiceActions()
        {
        }

        CharacterChoiceForm Form
        {
            get { return Kernel.ContextTips.Form as CharacterChoiceForm; }
        }

        /// <summary>
        /// Only ever enables the action, for a context object whose Toggle is off; it never clears
        /// mIsEnabled itself.
        /// </summary>
        public void FilterSelect()
        {
            var toggle = GetSeletedCharacter();
            if (toggle != null && toggle.isOn == false)
                mIsEnabled = true;
        }

        public void Select()
        {
            var toggle = GetSeletedCharacter();
            if (toggle != null && toggle.isOn == false)
            {
                toggle.isOn = true;
                // Refresh lets the tips catch up with the now-selected toggle, for which
                // FilterSelect no longer enables Select.
                Kernel.ContextTips.Refresh();
            }
        }

        Toggle GetSeletedCharacter()
        {
            var obj = Kernel.ContextTips.ContextObject;
            if (obj == null)
                return null;

            return obj.GetComponent<Toggle>();
        }
    }
}
