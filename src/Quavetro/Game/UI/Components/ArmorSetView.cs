/*
 * Toggles two objects to show whether an actor currently has an armor set, defaulting to the
 * session's player when no actor is assigned. The Actor setter moves the armor add and remove
 * subscriptions from the old actor to the new one, so only the current actor's changes invalidate
 * the view. Disabling clears the actor and drops its subscriptions, and enabling invalidates the
 * state. The next update reads Actor through its getter, which finds the player again. The game
 * session is resolved on expose, and both references are cleared on dispose.
 */
using Quavetro.Game.Actors;
using Quavetro.Game.Inventories;
using Quavetro.Game.Session;
using Quavetro.Game.Settings;
using Engine;
using Engine.Attributes;
using Engine.Components;
using UnityEngine;
using Actor = Quavetro.Game.Actors.Actor;

namespace Quavetro.Game.UI.Components
{
    public class ArmorSetView : StateComponent
    {
        [SerializeField] [FieldName("Turn On Object")] private GameObject mTurnOnObject;
        [SerializeField] [FieldName("Turn Off Object")] private GameObject mTurnOffObject;
        private Actor mActor;
        private IGameSession mGameSession;

        public Actor Actor
        {
            get
            {
                if (mActor == null)
                {
                    // Assigns through the setter rather than the field, so the player found here
                    // also gets the armor event subscriptions.
                    Actor = mGameSession != null ? mGameSession.Actors.Player : null;
                }
                return mActor;
            }
            set
            {
                if (mActor != value)
                {
                    // Unsubscribes before switching, so events from a replaced actor no longer
                    // reach this view.
                    if (mActor != null && mActor.Inventory != null)
                    {
                        mActor.Inventory.Armors.AddArmorSetEvent -= OnArmorSetChanged;
                        mActor.Inventory.Armors.RemoveArmorSetEvent -= OnArmorSetChanged;
                    }
                    mActor = value;
                    if (mActor != null && mActor.Inventory != null)
                    {
                        mActor.Inventory.Armors.AddArmorSetEvent += OnArmorSetChanged;
                        mActor.Inventory.Armors.RemoveArmorSetEvent += OnArmorSetChanged;
                    }
                    InvalidateState();
                }
            }
        }

        protected override void OnExpose()
        {
            base.OnExpose();
            DContainer.TryResolve(out mGameSession);
        }

        protected override void OnDispose()
        {
            mGameSession = null;
            // Going through the setter removes the event handlers from the last actor.
            Actor = null;
            base.OnDispose();
        }
                
        protected override void OnEnable()
        {
            InvalidateState();
            base.OnEnable();
        }
        
        protected override void OnDisable()
        {
            Actor = null;
            base.OnDisable();
        }
        
        protected override void OnUpdateState()
        {
            // Uses the getter, which may pick up the session player when no actor is set.
            var aArmorSet = Actor;
            // False when there is no actor, no inventory or a null ArmorSet.
            var aEnableSet = aArmorSet != null && aArmorSet.Inventory != null && aArmorSet.Inventory.Armors.ArmorSet != null;
            // SetActive is called only when the flag actually differs; the off object is always
            // set to the opposite of the on object.
            if (mTurnOnObject != null && mTurnOnObject.activeSelf != aEnableSet)
            {
                mTurnOnObject.SetActive(aEnableSet);
            }
            if (mTurnOffObject != null && mTurnOffObject.activeSelf == aEnableSet)
            {
                mTurnOffObject.SetActive(!aEnableSet);
            }
        }
        
        /// <summary>
        /// Both adding and removing an armor set end here, and either one triggers a fresh state
        /// update.
        /// </summary>
        void OnArmorSetChanged(Armors theArmors, ArmorSet theArmorSet)
        {
            InvalidateState();
        }
    }

}
