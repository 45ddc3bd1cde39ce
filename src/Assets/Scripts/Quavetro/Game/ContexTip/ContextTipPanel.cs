/*
 * Holds a panel's tip label, button sprite size and button text color, all set in the inspector
 * and exposed read-only to whatever builds the tip text.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Events;
using UnityEngine.UI;

using Assets.Scripts.Quavetro.Game.ContexTip;
using Engine.UI;
namespace Assets.Scripts.Quavetro.Game.ContexTip
{
    public class ContextTipPanel : MonoBehaviour 
    {
        [SerializeField]
        TextLabel mTipsText;

        [SerializeField]
        int mButtonSpriteSize = 24;

        [SerializeField]
        Color mButtonTextColor = new Color(1.0f, 0.84f, 0.36f);

        public int ButtonSpriteSize{ get { return mButtonSpriteSize; } }
        public Color ButtonTextColor{ get { return mButtonTextColor; } }

        public TextLabel TipsText { get { return mTipsText; } }
    }
}
