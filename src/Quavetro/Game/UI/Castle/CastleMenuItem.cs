/*
 * Base for castle menu entries. It holds the title and description labels, the castle being shown
 * and a serialized menu item Type that subclasses switch on. Assigning a different Castle marks
 * the state invalid, and dispose drops the castle reference. Unless overridden, the description
 * methods return empty text and no tag handler.
 */
using Quavetro.Game.Buildings;
using Quavetro.Game.UI.Forms;
using Engine.Attributes;
using TagHandler = Engine.Common.TagProccessor.TagHandler;
using Engine.Components;
using Engine.UI;
using UnityEngine;
using UnityEngine.Serialization;

namespace Quavetro.Game.UI.Castle
{
    public class CastleMenuItem : StateComponent
    {
        [FieldName("Title")] [SerializeField] protected TextLabel mTitleLabel;
        [FieldName("Description")] [SerializeField] protected TextLabel mDescriptionLabel;

        protected Buildings.Castle mCastle;

        /// <summary>
        /// FormerlySerializedAs keeps values that were saved under the field name Type.
        /// </summary>
        [SerializeField] [FieldName("Type")] [FormerlySerializedAs("Type")] private CastleForm.MenuItems mType = CastleForm.MenuItems.None;

        public Buildings.Castle Castle
        {
            get { return mCastle; }
            set
            {
                if (mCastle != value)
                {
                    mCastle = value;
                    mInvalidState = true;
                }
            }
        }
        public CastleForm.MenuItems Type { get { return mType; } }

        protected override void OnExpose()
        {
            base.OnExpose();
        }

        protected override void OnDispose()
        {
            mCastle = null;
            base.OnDispose();
        }

        public virtual string GetDescriptionText()
        {
            return string.Empty;
        }

        public virtual TagHandler GetDescriptionTagResolver()
        {
            return null;
        }

    }
}
