/*
 * Gives a hero inventory screen one actor and hands it to up to five child views: bags, armors,
 * equipment, an actor display and characteristics. Setting Actor only stores the reference and
 * raises the inherited invalid-state flag, and OnUpdateState is where the actor is copied into
 * each view. OnExpose and OnDispose pass the panel's lifecycle on to the same views. Any view left
 * unassigned in the inspector is skipped in all three places.
 */
using DG.Tweening;
using Quavetro.Game.Actors;
using Engine.Attributes;
using Engine.UI.Components;
using Engine.UI.Forms;
using UnityEngine;
using UnityEngine.UI;

namespace Quavetro.Game.UI.Hero
{
    public class InventoryPanel : StatePanel
    {
        [FieldName("Bags View"), SerializeField]
        private BagsView mBagsView;

        [SerializeField, FieldName("Armors View")]
        private ArmorsView mArmorsView;

        [SerializeField, FieldName("Equipment View")]
        private EquipmentView mEquipmentView;

        [SerializeField, FieldName("Actor View")]
        private ActorViewUI mActorView;

        [FieldName("Characteristics View"), SerializeField]
        private CharacteristicsView mCharacteristicsView;
        private Actor mActor;

        public Actor Actor
        {
            get
            {
                return this.mActor;
            }
            set
            {
                // Reference comparison means assigning the same actor again does not flag a
                // refresh, while a different actor, or null, does.
                if (!object.ReferenceEquals(this.mActor, value))
                {
                    this.mActor = value;
                    this.mInvalidState = true;
                }
            }
        }

        protected override void OnExpose()
        {
            // The base panel is exposed before the child views, the reverse of OnDispose, where
            // base.OnDispose runs last.
            base.OnExpose();
            if (this.mBagsView != null)
            {
                this.mBagsView.Expose();
            }
            if (this.mArmorsView != null)
            {
                this.mArmorsView.Expose();
            }
            if (this.mEquipmentView != null)
            {
                this.mEquipmentView.Expose();
            }
            if (this.mActorView != null)
            {
                this.mActorView.Expose();
            }
            if (this.mCharacteristicsView != null)
            {
                this.mCharacteristicsView.Expose();
            }
        }

        protected override void OnDispose()
        {
            if (this.mBagsView != null)
            {
                this.mBagsView.Dispose();
            }
            if (this.mArmorsView != null)
            {
                this.mArmorsView.Dispose();
            }
            if (this.mEquipmentView != null)
            {
                this.mEquipmentView.Dispose();
            }
            if (this.mActorView != null)
            {
                this.mActorView.Dispose();
            }
            if (this.mCharacteristicsView != null)
            {
                this.mCharacteristicsView.Dispose();
            }
            // The actor reference is dropped after the views are disposed, so a later expose
            // starts with no actor until Actor is set again.
            this.mActor = null;
            base.OnDispose();
        }

        protected override void OnUpdateState()
        {
            if (this.mBagsView != null)
            {
                // A null actor is passed on unchanged to each assigned view, the same as any other
                // actor.
                this.mBagsView.Actor = this.mActor;
            }
            if (this.mArmorsView != null)
            {
                this.mArmorsView.Actor = this.mActor;
            }
            if (this.mEquipmentView != null)
            {
                this.mEquipmentView.Actor = this.mActor;
            }
            if (this.mActorView != null)
            {
                this.mActorView.Actor = this.mActor;
            }
            if (this.mCharacteristicsView != null)
            {
                this.mCharacteristicsView.Actor = this.mActor;
            }
        }
    }
}
