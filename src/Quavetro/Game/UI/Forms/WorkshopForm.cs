/*
 * Workshop build form that adds a localized description label on top of BaseBuildForm; activation
 * behaves exactly as in the base class.
 */
namespace Quavetro.Game.UI.Forms
{
    using Engine.Attributes;
    using Engine.UI;
    using UnityEngine;

    public class WorkshopForm : BaseBuildForm
    {
        #region Constants

        public const string PrefabName = "Workshop";
        
        #endregion

        [SerializeField]
        [FieldName("Description Label")]
        private TextLabel mDescriptionLabel;

        #region Properties
       

        /// <summary>
        /// Text id of the description label; it reads as an empty string and ignores assignments
        /// when no label is assigned.
        /// </summary>
        public string DescriptionId
        {
            get
            {
                return mDescriptionLabel != null ? mDescriptionLabel.TextId : string.Empty;
            }
            set
            {
                if (mDescriptionLabel != null)
                {
                    mDescriptionLabel.TextId = value;
                }
            }
        }

        #endregion

        protected override void OnActivate()
        {
            base.OnActivate();
        }
    }
}
