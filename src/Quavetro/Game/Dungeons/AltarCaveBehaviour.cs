/*
 * Cave variant that hooks its altar's post-interaction action to ShowCraftForm in Awake, so using
 * the altar opens the craft place's form.
 */
using Quavetro.Game.Base;
using Quavetro.Game.Entities;
using Engine.Attributes;
using UnityEngine;

namespace Quavetro.Game.Dungeons
{
    public class AltarCaveBehaviour : CaveBehaviour
    {
        public InteractiveElement altar;
        [FieldName("Craft Place")]
        [SerializeField]    private CraftPlace mCraftPlace;

        private void Awake()
        {
            if (altar != null)
            {
                // Hooking in Awake puts the action in place before any interaction; with no altar
                // assigned, nothing is wired.
                altar.PostAction = ShowCraftForm;
                altar.PlayerTurnIsRequired = true;
            }
        }

        private void OnDestroy()
        {
        }

        /// <summary>
        /// Returns false and does nothing when no craft place is set, and true after opening the
        /// form.
        /// </summary>
        public bool ShowCraftForm()
        {
            if (mCraftPlace == null)
                return false;

            mCraftPlace.ShowCraftForm();
            return true;
        }
    }
}
