using UnityEngine;
using Quavetro.Entities;
using Quavetro.Game.Base;

namespace Quavetro.Game.Flora
{
    // Plant trigger
    public class PlantTrigger : HpOwnerTrigger
    {
        // Click event
        public InteractiveElement.EventHandler onClick;

        // Plant behaviour
        protected PlantBehaviour mBehaviour;

        public PlantBehaviour Behaviour
        {
            get { return mBehaviour; }
        }

        /// <summary>
        /// Initialize trigger with plant behaviour
        /// </summary>
        /// <param name="theBehaviour">The plant behaviour</param>
        public void Initialize(PlantBehaviour theBehaviour)
        {
            mBehaviour = theBehaviour;

            // With a null behaviour, mHpOwner keeps whatever value it already had.
            if(mBehaviour != null)
            {
                mHpOwner = mBehaviour.HpOwner;
            }
        }

        protected override void Awake()
        {
            // Default cursor, set before base.Awake runs; SetCursor can replace it afterwards.
            CursorName = "Use";

            base.Awake();
        }

        /// <summary>
        /// Set cursor
        /// </summary>
        /// <param name="theCursorName">The cursor name</param>
        public void SetCursor(string theCursorName)
        {
            CursorName = theCursorName;
        }

        private void OnMouseDown()
        {
            // Clicks on a dead plant are ignored. This expects Initialize to have been called with
            // a behaviour before any click.
            if(onClick != null && !mBehaviour.Dead)
            {
                onClick();
            }
        }
    } // PlantTrigger
} // namespace Quavetro.Game.Flora
