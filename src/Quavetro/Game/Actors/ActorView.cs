/*
 * Drives a Spine skeleton's look from a bound Actor: blood from missing health, hair and banner
 * colours, weapon, armour pieces and a torch flame object. Assigning Actor moves the inventory
 * event subscriptions to the new actor, refreshes the animator, re-finds three named bones and
 * invalidates state, and OnUpdateState repaints everything. Between full repaints, weapon and
 * armour events repaint only the part that changed. Each frame the flame follows the fire bone. A
 * turn animation hides the flame when it starts, and it shows again when the turn-back animation
 * stops.
 */
using UnityEngine;
using System;
using Engine;
using Engine.Attributes;
using Quavetro.Game.Entities;
using Quavetro.Game.Settings;
using Quavetro.Game.Session;
using Quavetro.Game.Inventories;
using Quavetro.Game.Storages;

using Spine;
using Spine.Unity;

using Animation = Spine.Animation;

namespace Quavetro.Game.Actors
{
    [AddComponentMenu("Spine/ActorView")]
    public class ActorView : ActorSkin
    {
        //============================================================
        // Fields :
        //============================================================

        private const ushort AMMUNITION_SLOT = 4;
        /// <summary>
        /// Exclusive upper bound on the integer values of ArmorSlot that UpdateArmors walks.
        /// </summary>
        private const int ARMOR_SLOT_COUNT = 8;

        /// <summary>
        /// Flame object, shown only while the actor's torch is active and no turn animation has
        /// hidden it. UpdateTorchFirePosition moves it to the fire bone every frame.
        /// </summary>
        [SerializeField]
        [FieldName("Torch Fire")]
        private GameObject mTorchFire = null;

        private Actor mActor = null;

        /// <summary>
        /// Filled by UpdateBones from bone names. Each stays null when the skeleton has no such
        /// bone, so callers must check it.
        /// </summary>
        private Bone mArrowBone = null;
        private Bone mCoreBone = null;
        private Bone mFireTorchBone = null;

        /// <summary>
        /// Cleared when a turn animation starts, and set again when the turn-back animation stops
        /// or the view is exposed. UpdateTorchFire combines it with IsTorchActive.
        /// </summary>
        private bool mTorchFireVisisbility = true;

        //============================================================ 
        // Properties : 
        //============================================================

        public Actor Actor
        {
            get { return mActor; }
            set
            {
                // Comparing references makes re-assigning the same actor do nothing, so the
                // handlers are never subscribed twice.
                if (!ReferenceEquals(mActor, value))
                {
                    // Detaches from the old actor's inventory first, so its later weapon or armour
                    // changes no longer repaint this view.
                    if (mActor != null && mActor.Inventory != null)
                    {
                        mActor.Inventory.Equipment.AddWeaponEvent -= OnAddWeapon;
                        mActor.Inventory.Equipment.RemoveWeaponEvent -= OnRemoveWeapon;

                        mActor.Inventory.Armors.AddArmorEvent -= OnAddArmor;
                        mActor.Inventory.Armors.RemoveArmorEvent -= OnRemoveArmor;
                    }

                    mActor = value;

                    // When the new actor has no inventory, no subscription is made and the view
                    // refreshes only through OnUpdateState.
                    if (mActor != null && mActor.Inventory != null)
                    {
                        mActor.Inventory.Equipment.AddWeaponEvent += OnAddWeapon;
                        mActor.Inventory.Equipment.RemoveWeaponEvent += OnRemoveWeapon;

                        mActor.Inventory.Armors.AddArmorEvent += OnAddArmor;
                        mActor.Inventory.Armors.RemoveArmorEvent += OnRemoveArmor;
                    }

                    // Bones are looked up after the animator refresh so they come from the current
                    // skeleton. InvalidateState then marks the whole look for a repaint for the
                    // new actor.
                    UpdateSkeletonAnimator();
                    UpdateBones();
                    InvalidateState();
                }
            }
        }

        public Bone ArrowBone
        {
            get { return mArrowBone; }
        }

        public Bone CoreBone
        {
            get { return mCoreBone; }
        }

        public Bone FireTorchBone
        {
            get { return mFireTorchBone; }
        }

        public bool IsTorchActive
        {
            get { return mActor != null && mActor.Equipment != null ? mActor.Equipment.IsTorchActive : false; }
        }

        public Armors Armors
        {
            get { return mActor != null ? (mActor.Inventory != null ? mActor.Inventory.Armors : null) : null; }
        }

        public Equipment Equipment
        {
            get { return mActor != null ? (mActor.Inventory != null ? mActor.Inventory.Equipment : null) : null; }
        }

        public IGameSession GameSession
        {
            get { return mActor != null ? mActor.GameSession : null; }
        }

        public bool IsActorAlive
        {
            get { return mActor != null ? mActor.IsAlive() : false; }
        }

        public string TurnAnimationName
        {
            get
            {
                // Returns an empty name when any link in this chain is missing. The animation
                // callbacks compare track names against this value.
                if (mActor != null && mActor.ActorBehaviour != null && mActor.ActorBehaviour.Animator != null)
                {
                    return mActor.ActorBehaviour.Animator.TurnAnimationName;
                }
                return String.Empty;
            }
        }

        public string TurnBackAnimationName
        {
            get
            {
                if (mActor != null && mActor.ActorBehaviour != null && mActor.ActorBehaviour.Animator != null)
                {
                    return mActor.ActorBehaviour.Animator.TurnBackAnimationName;
                }
                return String.Empty;
            }
        }

        //============================================================ 
        // Methods : 
        //============================================================

        protected override void OnExpose()
        {
            // Resetting the flag means a turn left unfinished before the view was hidden does not
            // keep the flame off after it is shown again.
            base.OnExpose();

            mTorchFireVisisbility = true;
            UpdateBones();
        }

        protected override void OnDispose()
        {
            // Going through the setter removes the inventory handlers before the bone references
            // are dropped and the base class disposes.
            Actor = null;

            mArrowBone = null;
            mCoreBone = null;
            mFireTorchBone = null;

            base.OnDispose();
        }

        protected override void Update()
        {
            base.Update();
            // The flame is repositioned every frame because the fire bone moves with the playing
            // animation.
            UpdateTorchFirePosition();
        }

        protected override void OnUpdateState()
        {
            // Blood grows as health falls. HpRatio 0.25 gives 0.75, and full health gives 0. With
            // no actor, the blood is cleared and the value is kept in mBloodRatio.
            mBloodRatio = mActor != null ? 1.0f - mActor.HpRatio : 0.0f;
            SetBlood(mBloodRatio);

            // Without an actor, black hair and a green banner are shown as defaults.
            Hair.Color hair = (mActor != null ? mActor.HairColor : Hair.Color.Black);
            SetHairColor(hair);

            Banner.Color banner = (mActor != null ? mActor.BannerColor : Banner.Color.Green);
            SetBannerColor(banner);

            // The weapon is refreshed before the armours because the shield slot in SetArmor reads
            // the active weapon's attack type.
            UpdateWeapon();
            UpdateArmors();
        }

        protected override void OnStartAnimation(TrackEntry theTrackEntry)
        {
            TrackEntry track = theTrackEntry;
            // Only the start of the turn animation hides the flame. Other animations leave it as
            // it is.
            if (track != null && track.Animation != null)
            {
                string name = track.Animation.Name;
                if (name == TurnAnimationName)
                {
                    mTorchFireVisisbility = false;
                    UpdateTorchFire();
                }
            }
        }

        protected override void OnAnimationStop(TrackEntry theTrackEntry)
        {
            TrackEntry track = theTrackEntry;
            if (track != null && track.Animation != null)
            {
                string name = track.Animation.Name;
                // The flame comes back when the turn-back animation stops, so it stays hidden for
                // the whole turn.
                if (name == TurnBackAnimationName)
                {
                    mTorchFireVisisbility = true;
                    UpdateTorchFire();
                }
            }
        }

        protected override bool IsShield()
        {
            return mActor != null ? mActor.IsShieldAvailable() : false;
        }

        public void UpdateTorchFire()
        {
            if (mTorchFire != null)
            {
                // The flame needs both the animation flag and an active torch. SetActive is called
                // only when visibility actually changes.
                bool visible = mTorchFireVisisbility && IsTorchActive;
                if (visible != mTorchFire.activeSelf)
                {
                    mTorchFire.SetActive(visible);
                }
            }
        }

        public void UpdateTorchFirePosition()
        {
            if (mTorchFire != null && FireTorchBone != null)
            {
                // Bone world coordinates are in skeleton space, so they are assigned to
                // localPosition. The z value of -0.1 offsets the flame from the skeleton's plane.
                mTorchFire.transform.localPosition = new Vector3(FireTorchBone.WorldX, FireTorchBone.WorldY, -0.1f);
            }
        }

        public void UpdateBones()
        {
            Skeleton skeleton = Skeleton;
            // With no skeleton, the previous bone references are kept.
            if (skeleton != null)
            {
                // Each lookup matches a bone by name and leaves its field null when no bone of
                // that name exists.
                mArrowBone = skeleton.bones.Find(bone => bone.Data.Name == "gun_l");
                mCoreBone = skeleton.bones.Find(bone => bone.Data.Name == "gun_r");
                mFireTorchBone = skeleton.bones.Find(bone => bone.Data.Name == "fx_fire");
            }
        }

        public void UpdateWeapon()
        {
            // Torch visibility is refreshed on every weapon change because IsTorchActive is read
            // from the equipment.
            UpdateTorchFire();

            Weapon weapon = mActor != null ? mActor.Equipment.Weapon : null;

            // "NULL" is the id passed to the skin setters to show nothing. An empty hand is
            // cleared through the tool setter.
            if (weapon == null)
            {
                SetToolWeapon("NULL");
                return;
            }

            // Attack types other than Melee and Ranged leave the weapon display as it was.
            switch (weapon.AttackType)
            {
                case AttackType.Melee:
                    {
                        // Cleaver and Pick are drawn through the tool setter. Every other melee
                        // type goes through SetMiliWeapon.
                        switch (weapon.Type)
                        {
                            case WeaponType.Cleaver:
                            case WeaponType.Pick:
                                {
                                    SetToolWeapon(weapon.Id);
                                }
                                break;
                            default:
                                {
                                    SetMiliWeapon(weapon.Id, weapon.Type);
                                }
                                break;
                        }
                    }
                    break;
                case AttackType.Ranged:
                    {
                        // Without ammunition the weapon still shows, with "NULL" as the ammunition
                        // id and the weapon's own AmmunitionType. For example, a bow with slot 4
                        // empty still draws as a bow.
                        Ammunition ammunition = mActor.Equipment.GetAmmunition(AMMUNITION_SLOT);
                        if (ammunition != null)
                        {
                            SetRangedWeapon(weapon.Id, ammunition.Id, weapon.Type, ammunition.Type);
                        }
                        else
                        {
                            SetRangedWeapon(weapon.Id, "NULL", weapon.Type, weapon.AmmunitionType);
                        }
                    }
                    break;
            }
        }

        public void UpdateArmors()
        {
            Armors armors = mActor != null ? mActor.Armors : null;
            // Walks the slots by casting ArmorSlot to int, so it covers each slot valued from
            // Hemlet up to ARMOR_SLOT_COUNT - 1. Empty slots receive "NULL", which clears stale
            // pieces.
            for (ArmorSlot slot = ArmorSlot.Hemlet; (int)slot < ARMOR_SLOT_COUNT; slot++)
            {
                Armor armor = armors != null ? armors.GetArmor(slot) : null;
                SetArmor(slot, armor != null ? armor.Id : "NULL");
            }
        }

        public void SetArmor(ArmorSlot theSlot, string theArmorId)
        {
            // Maps each armour slot to its skin setter. Slot values outside these cases are
            // ignored.
            switch (theSlot)
            {
                case ArmorSlot.Hemlet: SetHelmet(theArmorId); break;
                case ArmorSlot.Leggings: SetLeggings(theArmorId); break;
                case ArmorSlot.Cuisse: SetCuisse(theArmorId); break;
                case ArmorSlot.Bracers: SetBracers(theArmorId); break;
                case ArmorSlot.Scapular: SetScapular(theArmorId); break;
                case ArmorSlot.Breastplate: SetBreastplate(theArmorId); break;
                case ArmorSlot.Belt: SetBelt(theArmorId); break;
                case ArmorSlot.Shield:
                    {
                        // The shield is drawn according to the active weapon's attack type, which
                        // is Unknown when there is no actor or no weapon.
                        Weapon weapon = mActor != null ? mActor.GetActiveWeapon() : null;
                        SetShield(theArmorId, weapon != null ? weapon.AttackType : AttackType.Unknown);
                    }
                    break;
            }
        }

        public void ShowArrow(bool theShow = true)
        {
            // Does nothing unless a weapon is equipped and it is ranged. The ammunition comes from
            // the equipment's Ammunition slot.
            Weapon weapon = Equipment != null ? Equipment.Weapon : null;
            if (weapon == null)
            {
                return;
            }

            Ammunition ammunition = Equipment.GetAmmunition(EquipmentSlot.Ammunition);

            switch (weapon.AttackType)
            {
                case AttackType.Ranged:
                    {
                        if (Equipment.Weapon != null)
                        {
                            if (ammunition != null)
                            {
                                ShowArrow(weapon.Id, ammunition.Id, Equipment.Weapon.Type, ammunition.Type, theShow);
                            }
                            else
                            {
                                ShowArrow(weapon.Id, "NULL", Equipment.Weapon.Type, weapon.AmmunitionType, theShow);
                            }
                        }
                        else
                        {
                            ShowArrow("NULL", "NULL", WeaponType.Bow, AmmunitionType.Arrow, theShow);
                        }
                    }
                    break;
            }
        }

        private void OnAddArmor(Armors theArmors, Cell theCell, Armor theArmor)
        {
            // The cell Id is cast straight to ArmorSlot, so the armour container's cell ids must
            // follow the ArmorSlot numbering. A null armour clears the slot.
            SetArmor((ArmorSlot)theCell.Id, theArmor != null ? theArmor.Id : "NULL");
        }

        private void OnRemoveArmor(Armors theArmors, Cell theCell, Armor theArmor)
        {
            // Removing an armour always clears its slot, whatever armour is passed.
            SetArmor((ArmorSlot)theCell.Id, "NULL");
        }

        private void OnAddWeapon(Equipment theEquipment, Cell theCell, Weapon theWeapon)
        {
            // Weapon events ignore their arguments and repaint the whole weapon, since ammunition
            // and torch state also depend on the equipment.
            UpdateWeapon();
        }

        private void OnRemoveWeapon(Equipment theEquipment, Cell theCell, Weapon theWeapon)
        {
            UpdateWeapon();
        }
    }
}
