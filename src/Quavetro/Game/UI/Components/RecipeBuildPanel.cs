/*
 * Adds a build button to the recipe view: while exposed the button raises the build event, and
 * each state update recomputes whether it is interactable from whether the bound actor can craft
 * the bound recipe.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using Engine.Attributes;
using Engine.UI;
using Engine.Localization;
using Quavetro.Game.Settings;
using Quavetro.Game.Storages;

namespace Quavetro.Game.UI.Components
{
    public class RecipeBuildPanel : RecipeComponent
    {
        [Serializable]
        public class ComponentEvent : UnityEvent
        { }

        public ComponentEvent BuildEvent
        {
            get { return buildEvent; }
        }

        [SerializeField]
        [FieldName("Build Button")]
        protected Button buildButton;

        [SerializeField]
        [EventName("Build Event")]
        private ComponentEvent buildEvent = new ComponentEvent();
        
        protected override void OnExpose()
        {
            base.OnExpose();

            if(buildButton != null)
            {
                buildButton.onClick.AddListener(PressBuild);
            }
        }

        protected override void OnDispose()
        {
            base.OnDispose();

            if (buildButton != null)
            {
                buildButton.onClick.RemoveListener(PressBuild);
            }
        }

        protected override void OnUpdateState()
        {
            base.OnUpdateState();

            if (buildButton != null)
            {
                // With no actor bound the button stays enabled; otherwise the actor's
                // CanCraftRecipeEx result for the current recipe decides.
                buildButton.interactable = (mActor == null || mActor.CanCraftRecipeEx(mRecipe));
            }
        }
        /// <summary>
        /// Public so the build event can also be raised without a button click.
        /// </summary>
        public void PressBuild()
        {
            buildEvent.Invoke();
        }
    }
}
