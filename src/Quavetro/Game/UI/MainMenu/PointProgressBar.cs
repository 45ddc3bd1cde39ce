/*
 * Shows an integer as a row of point images: the first Value child images are enabled and the rest
 * disabled. A change to Value sets a flag that the next Update applies, and Update also runs in
 * edit mode.
 */
using Engine.Attributes;
using UnityEngine;
using UnityEngine.UI;

namespace Quavetro.Game.UI.MainMenu
{
    [ExecuteInEditMode]
    public class PointProgressBar : MonoBehaviour
    {
        private Image[] mImages;
        private bool mInvalidState = true;

        [FieldName("Value"), SerializeField]
        private int mValue;

        public int Value
        {
            get
            {
                return this.mValue;
            }
            set
            {
                if (this.mValue != value)
                {
                    this.mValue = value;
                    this.mInvalidState = true;
                }
            }
        }

        private void OnEnable()
        {
            // Includes inactive children and any Image on this object itself, in hierarchy order;
            // the cache is rebuilt each time the component is enabled.
            this.mImages = this.GetComponentsInChildren<Image>(true);
        }

        private void Update()
        {
            this.UpdateState();
        }

        private void UpdateState()
        {
            if (this.mInvalidState)
            {
                this.mInvalidState = false;
                this.OnUpdateState();
            }
        }

        [ContextMenu("UpdateState")]
        private void OnUpdateState()
        {
            if (this.mImages == null)
            {
                return;
            }

            int length = this.mImages.Length;
            for (int i = 0; i < length; i++)
            {
                // With five images and Value 3, images 0 to 2 show and 3 to 4 hide; zero or a
                // negative value hides all, and values above the count show all.
                this.mImages[i].enabled = i < this.mValue;
            }
        }
    }
}
