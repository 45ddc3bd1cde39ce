/*
 * Shows the repair action on top of the inherited recipe view and raises RepairEvent when the
 * player repairs. Input is registered only if a repair button is assigned, and both the button and
 * the Build input action end in PressRepair. The button is hidden unless an actor that can craft
 * the recipe is set. It is disabled while the castle's parent is under siege.
 */
using DG.Tweening;
using Quavetro.Game.Buildings;
using Quavetro.Game.UI.Components;
using Engine;
using Engine.Attributes;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using UnityEngine.Events;

namespace Quavetro.Game.UI.Castle
{
    public class CastleRepairPanel : RecipeComponent
    {
        /// <summary>
        /// Despite the name mBuildButton, this field holds the repair button.
        /// </summary>
        [FieldName("RepairButton")] [SerializeField] protected Button mBuildButton;
        [SerializeField] [EventName("Repair Event")] private ComponentEvent mRepairEvent = new ComponentEvent();

        private Buildings.Castle mCastle;

        public ComponentEvent RepairEvent
        {
            get { return mRepairEvent; }
        }

        public Buildings.Castle Castle
        {
            get
            {
                return mCastle;
            }
            set
            {
                mCastle = value;
            }
        }


        protected override void OnExpose()
        {
            base.OnExpose();
            if (mBuildButton != null)
            {
                // With no button there is nothing to press, so no input handler is added.
                FormInputAction.AddAction(gameObject, 118, OnInput, false, false, 0.3f);
            }
        }

        protected override void OnUpdateState()
        {
            base.OnUpdateState();
            if (mBuildButton != null)
            {
                // A null castle leaves the button interactable; otherwise a siege on the castle's
                // parent disables it.
                mBuildButton.interactable = mCastle == null || !mCastle.Parent.UnderSiege;
                // Unlike the build panel, a missing actor hides the button.
                mBuildButton.gameObject.SetActive(mActor != null && mActor.CanCraftRecipe(mRecipe));
            }
        }

        void OnInput(int action, GameObject selectedObject)
        {
            // Repairs only when the button could be clicked: it exists, is interactable and has
            // its own active flag set.
            if (action == RewiredActions.Build && mBuildButton != null && mBuildButton.interactable && mBuildButton.gameObject.activeSelf)
            {
                PressRepair();
            }
        }

        public void PressRepair()
        {
            mRepairEvent.Invoke();
        }

        [System.Serializable]
        public class ComponentEvent : UnityEvent
        {
        }
    }

}
