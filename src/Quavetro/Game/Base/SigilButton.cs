/*
 * Button that swaps its sprite on hover and can be switched off together with its collider.
 */
using UnityEngine;
using Quavetro.Game.Base;

namespace Quavetro.Game.Base
{
    public class SigilButton: ActiveElement
    {
        #region Fields
        public SpriteRenderer spriteRenderer;
        public Sprite hoverSprite;
        public Sprite normalSprite;
        private bool isEnableButton = true;
        #endregion
        /// <summary>
        /// Setting IsEnable also enables or disables a Collider2D on the same object when one
        /// exists.
        /// </summary>
        public bool IsEnable
        {
            get { return isEnableButton; }
            set
            {
                isEnableButton = value;
                if (GetComponent<Collider2D>()!=null) GetComponent<Collider2D>().enabled = value;
            }
        }

        public override void OnPointerEnter() {
            
            base.OnPointerEnter();
            // The hover sprite appears only while enabled, but leaving always restores the normal
            // sprite.
            if (spriteRenderer!=null&&IsEnable) spriteRenderer.sprite = hoverSprite;
        }

        public override void OnPointerLeave() {

            base.OnPointerLeave();
            if (spriteRenderer != null) spriteRenderer.sprite = normalSprite;
        }
    }
}
