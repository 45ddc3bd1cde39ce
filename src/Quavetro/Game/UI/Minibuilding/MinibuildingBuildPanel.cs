/*
 * Panel that lets the player start construction of a building type at a level, or demolish the
 * captured building after a yes/no confirmation. Setting BuildingType, BuildingLevel or Building
 * marks the state invalid. The OnUpdateState override then picks the icon sprite and enables the
 * build button only when the actor can craft the current recipe. A button click and the select
 * input action both lead to PressBuild, which raises BuildEvent. Demolition raises the destroy
 * event only after the dialog returns a positive result.
 */
using System;
using Engine.Attributes;
using Quavetro.Game.Buildings;
using Quavetro.Game.UI.Components;
using Quavetro.Game.UI.Forms;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


namespace Quavetro.Game.UI.Minibuilding
{
    public class MinibuildingBuildPanel : RecipeComponent
    {

        //@}

        [Serializable]
        public class ComponentEvent : UnityEvent { }

        //! Код действия выбора
        private const int SelectInputAction = 118;

        //@{ Component

        [SerializeField, FieldName("BuildButton")]
        protected Button mBuildButton;


        [SerializeField, FieldName("DestroyButton")]
        protected Button mDestroyButton;

        [SerializeField, FieldName("Icon")]
        private IconComponent mIcon;
        //@}


        //! Событие начала строительства
        /*!
 \attention Данное событие вызывается обок-сом внтури даного класса в методе PressBuild.
 */
        [SerializeField, EventName("Build Event")]
        private ComponentEvent mBuildEvent = new ComponentEvent();

        [SerializeField, EventName("Destroy Event")]
        private ComponentEvent mDestroyEvent= new ComponentEvent();
        //@}

        //@ {Data
        //! Тип строения захваченного данным меню
        private BuildingType mBuildingType = BuildingType.None;

        //! Текущий уровень  захваченного строения
        private int mBuildingLevel = 0;

        //! Захваченное строение
        private Building mBuilding = null;
        //@}

        public new BuildingType BuildingType
        {
            get { return mBuildingType; }
            set
            {
                // Only a changed value calls InvalidateState, so assigning the same type again
                // causes no refresh.
                if (mBuildingType != value)
                {
                    mBuildingType = value;
                    InvalidateState();
                }
            }
        }
        public new int BuildingLevel
        {
            get { return mBuildingLevel; }
            set
            {
                // Refreshes only on an actual change; the level also selects one of three icon
                // sprites per type in OnUpdateState.
                if (mBuildingLevel != value)
                {
                    mBuildingLevel = value;
                    InvalidateState();
                }
            }
        }

        public Building Building
        {
            get  {  return mBuilding; }
            set
            {
                // A different building raises the invalid flag, and the destroy button's state in
                // OnUpdateState depends on it.
                if (mBuilding != value)
                {
                    mBuilding = value;
                    mInvalidState = true;
                }}
        }
        public ComponentEvent BuildEvent
        {
            get { return mBuildEvent; }
        }

        protected override void OnExpose()
        {
            base.OnExpose();
            // Type and level are reset on the fields, bypassing the setters, so exposing the panel
            // does not itself call InvalidateState.
            mBuildingType = BuildingType.None;
            mBuildingLevel = 0;
            // Инициализация кнопки
            if (mBuildButton != null)
            {
                // The button starts disabled until OnUpdateState checks the actor and recipe; the
                // select input action is registered only when a build button exists.
                mBuildButton.onClick.AddListener(PressBuild);
                // Начальное положение
                mBuildButton.interactable = false;
                FormInputAction.AddAction(gameObject, SelectInputAction, OnInput);
            }
            if (mDestroyButton != null)
            {
                mDestroyButton.onClick.AddListener(PressDestory);
            }
        }
        protected override void OnDispose()
        {
            // Dropping the captured building before the base dispose means the closed panel no
            // longer refers to it.
            mBuilding = null;
            // Финализация кнопки
            if (mBuildButton != null)
            {
                mBuildButton.onClick.RemoveListener(PressBuild);
            }
            if (mDestroyButton != null)
            {
                mDestroyButton.onClick.RemoveListener(PressDestory);
            }
            base.OnDispose();
        }

        protected override void OnUpdateState()
        {
            base.OnUpdateState();

            if (mIcon != null)
            {
                // Sprites are laid out three per building type, with the level capped at the
                // third: type value 2 at level 1 gives index 6, and at level 5 gives 2*3+2 = 8.
                mIcon.ActivateSprite((int)mBuildingType * 3 + Mathf.Min(2, mBuildingLevel - 1));
            }
            if (mBuildButton != null)
            {
                // Disabled whenever the actor or the recipe is missing; otherwise the actor's
                // CanCraftRecipe answer decides.
                mBuildButton.interactable
                    = mActor != null
                    && mRecipe != null
                    && mActor.CanCraftRecipe(mRecipe);
            }
            if (mDestroyButton != null)
            {
                // Demolition is offered only for a captured building whose type is not None.
                mDestroyButton.interactable = mBuilding != null && mBuilding.Type != BuildingType.None;
            }

        }
        private void OnInput(int action, GameObject selectedObject)
        {
            // The select action is ignored while the build button is disabled, so input follows
            // the same craft check as a click.
            if (action == SelectInputAction
                && mBuildButton != null
                && mBuildButton.interactable)
            {
                PressBuild();
            }
        }
        public void PressBuild()
        { 
            // PressBuild only raises the event; the listeners registered on BuildEvent do the
            // building.
            mBuildEvent.Invoke();
        }



        private void PressDestory()
        {
            // Demolition is not immediate: a yes/no dialog is shown with this text id, and
            // OnAfterDeactivateYesNoDialog handles the answer.
            YesNoDialog.ShowTextId("REQ_DEL_B", OnAfterDeactivateYesNoDialog);
        }

        private void OnAfterDeactivateYesNoDialog(Engine.UI.Forms.Form theForm)
        {
          

            // The callback receives a generic Form; anything other than a YesNoDialog is ignored,
            // and only a positive Result raises the destroy event.
            YesNoDialog aDialog = theForm as YesNoDialog;
            if (aDialog == null)
                return;

            if (aDialog.Result)
            {
                mDestroyEvent.Invoke();
            }
        }



    }
}
