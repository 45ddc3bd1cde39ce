/*
 * Panel that offers repair of a captured building. Assigning Building marks the state invalid, and
 * OnUpdateState then shows the building's icon and enables the repair button. Either a button
 * click or the select input action raises RepairEvent through PressRepair.
 */
using System;
using Engine.Attributes;
using Quavetro.Game.Actors;
using Quavetro.Game.Buildings;
using Quavetro.Game.UI.Components;
using Quavetro.Game.UI.Forms;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


namespace Quavetro.Game.UI.Minibuilding
{
    public class MinibuildingRepairPanel : RecipeComponent
    {
		

		//@}

		[Serializable]
		public class ComponentEvent:UnityEvent{}

		//! Код действия выбора
		private const int SelectInputAction = 118;

      	//@{ Component

		[SerializeField,FieldName("RepairButton")]
		protected Button mBuildButton;


        [FieldName("Icon")]
        [SerializeField]
        private IconComponent mIcon;
        //@}

		//! Событие ремонта
		/*!
 \attention Данное событие вызывается обок-сом внтури даного класса в методе PressRepair.
 */
		[SerializeField, EventName("Repair Event")]
		private ComponentEvent mRepairEvent = new ComponentEvent();

		//@}

		//@ {Data

		//! Захваченное строение
		private Building mBuilding = null;
		//@}

		public Building Building
		{
            get  {  return mBuilding; }
            set
            {
                if (mBuilding != value)
                {
                    mBuilding = value;
                    // Only a different building sets the invalid flag, which drives the icon
                    // refresh.
                    mInvalidState = true;
                }}
		}


		public ComponentEvent RepairEvent
		{
            get { return mRepairEvent; }
		}

        protected override void OnExpose()
        {
            base.OnExpose();
            // Инициализация кнопки
            if (mBuildButton != null)
            {
                // The select input action is registered only when the repair button exists.
                mBuildButton.onClick.AddListener(PressRepair);
                FormInputAction.AddAction(gameObject, SelectInputAction, OnInput);
            }            
        }
        protected override void OnDispose()
        {
            base.OnDispose();
            if (mBuildButton != null)
            {
                mBuildButton.onClick.RemoveListener(PressRepair);
            }
        }

        protected override void OnUpdateState()
        {
            base.OnUpdateState();

            if (mIcon != null && mBuilding != null)
            {
                // Uses the same three-sprites-per-type layout as the build panel, but reads type
                // and level from the building itself; with no building the icon keeps its last
                // sprite.
                mIcon.ActivateSprite( ((int)mBuilding.Type)*3 + Mathf.Min(2, mBuilding.Level - 1) );
            }

            if (mBuildButton != null)
            {
                // Without an actor the button stays enabled; with one, CanCraftRecipe on the
                // current recipe decides.
                mBuildButton.interactable
                    = mActor == null || mActor.CanCraftRecipe(mRecipe);
            }
        }

        private void OnInput(int action, GameObject selectedObject)
        {
            // Input is honoured only while the button is enabled, matching the click path.
            if (action == SelectInputAction 
                && mBuildButton != null 
                && mBuildButton.interactable)
            {
                PressRepair();
            }
        }

        public void PressRepair()
        {
            mRepairEvent.Invoke();
        }

    }
}
