/*
 * Shows the build action for one castle part on top of the inherited recipe view, and raises
 * BuildEvent when the player builds. PartType and PartIndex mark the state invalid only when they
 * change. Both are reset on every expose, so the next assignment counts as a change. The state
 * update picks the icon sprite by part index and shows the build button unless an inherited actor
 * is set that cannot craft the inherited recipe. A registered input action goes through the same
 * PressBuild path as the button.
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
    public class CastleBuildPanel : RecipeComponent
    {
        [FieldName("BuildButton")] [SerializeField] protected Button mBuildButton;
        [FieldName("Icon")] [SerializeField] private IconComponent mIcon;
        [SerializeField] [EventName("Build Event")] private ComponentEvent mBuildEvent = new ComponentEvent();

        private CastlePartType mPartType = CastlePartType.Unknown;
        /// <summary>
        /// int.MaxValue stands for no part until a real index is assigned.
        /// </summary>
        private int mPartIndex = int.MaxValue;

        public ComponentEvent BuildEvent
        {
            get { return mBuildEvent; }
        }

        public CastlePartType PartType
        {
            get
            {
                return mPartType;
            }
            set
            {
                if (mPartType != value)
                {
                    mPartType = value;
                    InvalidateState();
                }
            }
        }
        public int PartIndex
        {
            get
            {
                return mPartIndex;
            }
            set
            {
                if (mPartIndex != value)
                {
                    mPartIndex = value;
                    InvalidateState();
                }
            }
        }

        protected override void OnExpose()
        {
            base.OnExpose();
            mPartType = CastlePartType.Unknown;
            mPartIndex = int.MaxValue;
            // Subscribes OnInput through the form input helper, so the Build action can press the
            // button without a pointer.
            FormInputAction.AddAction(gameObject, 118, OnInput, false, false, 0.3f);
        }

        protected override void OnUpdateState()
        {
            base.OnUpdateState();
            if (mIcon != null)
            {
                mIcon.ActivateSprite(mPartIndex);
            }
            if (mBuildButton != null)
            {
                // With no actor the button stays visible; with an actor it shows only when
                // CanCraftRecipe returns true.
                mBuildButton.gameObject.SetActive(mActor == null || mActor.CanCraftRecipe(mRecipe));
            }
        }

        void OnInput(int action, GameObject selectedObject)
        {
            // Fires only when the button exists, is interactable and has its own active flag set,
            // the same states in which it could be clicked.
            if (action == RewiredActions.Build && mBuildButton != null && mBuildButton.interactable && mBuildButton.gameObject.activeSelf)
            {
                PressBuild();
            }
        }

        public void PressBuild()
        {
            mBuildEvent.Invoke();
        }

        [System.Serializable]
        public class ComponentEvent : UnityEvent
        {
        }
    }

}
