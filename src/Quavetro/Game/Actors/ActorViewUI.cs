/*
 * Draws an actor on a UI skeleton graphic, either from a bound Actor or, when none is bound, from
 * an actor class chosen in the inspector. Assigning Actor moves the inventory event subscriptions
 * to the new actor and invalidates state. OnUpdateState then picks skeleton data for the class and
 * sets blood, colours, weapon and armours. Weapon and armour events repaint only their own part
 * between full updates. The class also runs in edit mode, and its context menu item starts a full
 * update by hand.
 */
using System;
using UnityEngine;
using Engine.Attributes;
using Engine.Components;
using Quavetro.Game.Settings;
using Quavetro.Game.Inventories;
using Quavetro.Game.Storages;
using Spine.Unity;

namespace Quavetro.Game.Actors
{
    [ExecuteInEditMode]
    public class ActorViewUI : ActorSkinUI
    {
        //============================================================
        // Fields :
        //============================================================

        private const ushort AMMUNITION_SLOT = 4;
        /// <summary>
        /// Exclusive upper bound on the ArmorSlot values that UpdateArmors walks.
        /// </summary>
        private const int ARMOR_SLOT_COUNT = 8;

        /// <summary>
        /// Class used to choose the skeleton data. Each state update overwrites it from the bound
        /// actor, so editing it directly matters only while no actor is bound.
        /// </summary>
        [SerializeField]
        [FieldName("Actor Class")]
        protected ActorClass mActorClass;

        protected Actor mActor = null;
        
        //============================================================ 
        // Properties : 
        //============================================================

        public Actor Actor
        {
            get { return mActor; }
            set
            {
                // Comparing references stops a re-assignment of the same actor from subscribing
                // its handlers twice.
                if (!ReferenceEquals(mActor, value))
                {
                    // The old handlers are removed before the field changes, so the previous
                    // actor's inventory no longer repaints this view.
                    if (mActor != null && mActor.Inventory != null)
                    {
                        mActor.Inventory.Equipment.AddWeaponEvent -= OnAddWeapon;
                        mActor.Inventory.Equipment.RemoveWeaponEvent -= OnRemoveWeapon;

                        mActor.Inventory.Armors.AddArmorEvent -= OnAddArmor;
                        mActor.Inventory.Armors.RemoveArmorEvent -= OnRemoveArmor;
                    }

                    mActor = value;

                    if (mActor != null && mActor.Inventory != null)
                    {
                        mActor.Inventory.Equipment.AddWeaponEvent += OnAddWeapon;
                        mActor.Inventory.Equipment.RemoveWeaponEvent += OnRemoveWeapon;

                        mActor.Inventory.Armors.AddArmorEvent += OnAddArmor;
                        mActor.Inventory.Armors.RemoveArmorEvent += OnRemoveArmor;
                    }

                    // No bones or animator are refreshed here. The class and the skin are redone
                    // in OnUpdateState.
                    InvalidateState();
                }
            }
        }

        public ActorClass ActorClass
        {
            // The bound actor's class takes precedence, and the serialized value is only a
            // fallback.
            get { return mActor != null ? mActor.ActorClass : mActorClass; }
            set
            {
                // Ignored while an actor is bound, since OnUpdateState would overwrite mActorClass
                // from the actor anyway.
                if (mActor == null)
                {
                    if (mActorClass != value)
                    {
                        mActorClass = value;
                        InvalidateState();
                    }
                }
            }
        }

        //============================================================ 
        // Methods :
        //============================================================

        protected override void OnExpose()
        {
            base.OnExpose();
        }

        protected override void OnDispose()
        {
            // Here the base disposal runs first, and then the setter unsubscribes from the actor's
            // inventory.
            base.OnDispose();

            Actor = null;
        }

        [ContextMenu("Update State")]
        protected override void OnUpdateState()
        {
            // Copying the actor's class keeps mActorClass in step, so UpdateActorClass picks the
            // matching skeleton.
            if (mActor != null)
            {
                mActorClass = mActor.ActorClass;
            }

            // The skeleton is swapped before the skin setters run, so they act on the skeleton
            // that stays shown.
            UpdateActorClass();

            SetBlood(mActor != null ? 1.0f - mActor.HpRatio : 0.0f);

            // Without an actor, the hair and banner colours are left as they are.
            if (mActor != null)
            {
                SetHairColor(mActor.HairColor);
                SetBannerColor(mActor.BannerColor);
            }

            UpdateWeapon();
            UpdateArmors();
        }

        protected override bool IsShield()
        {
            // Shield state is read from the armour container.
            return mActor != null ? mActor.Armors.IsShield : false;
        }

        public void UpdateActorClass()
        {
            // Skeleton data is looked up by the enum value's name. An unknown class yields null
            // and keeps the current skeleton.
            string actorClassStr = mActorClass.ToString();
            SkeletonDataAsset skeletonAsset = ActorSkeletonAssets.Singleton.Get(actorClassStr);
            if (skeletonAsset != null)
            {
                // The graphic is re-initialised only when the asset actually changes, which avoids
                // a rebuild on every state update.
                if (mSkeletonGraphic.skeletonDataAsset != skeletonAsset)
                {
                    mSkeletonGraphic.skeletonDataAsset = skeletonAsset;
                    mSkeletonGraphic.Initialize(true);
                }
            }
        }

        public void UpdateWeapon()
        {
            Weapon weapon = mActor != null ? mActor.Equipment.Weapon : null;

            // With no weapon, the hand is cleared through the tool setter using the "NULL" id.
            if (weapon == null)
            {
                SetToolWeapon("NULL");
                return;
            }

            switch (weapon.AttackType)
            {
                case AttackType.Melee:
                    {
                        switch (weapon.Type)
                        {
                            // Cleaver and Pick are drawn as tools and other melee types through
                            // SetMiliWeapon. Attack types other than Melee and Ranged change
                            // nothing.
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
                        // Without ammunition the weapon still draws, with "NULL" as the ammunition
                        // id and the weapon's own AmmunitionType.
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
            // Every slot in range is written, with "NULL" for empty ones, so pieces left from a
            // previous actor are cleared.
            for (ArmorSlot slot = ArmorSlot.Hemlet; (int)slot < ARMOR_SLOT_COUNT; slot++)
            {
                Armor armor = armors != null ? armors.GetArmor(slot) : null;
                SetArmor(slot, armor != null ? armor.Id : "NULL");
            }
        }

        public void SetArmor(ArmorSlot theSlot, string theArmorId)
        {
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
                        // How the shield is drawn depends on the active weapon's attack type,
                        // which is Unknown when there is no actor or no weapon.
                        Weapon weapon = mActor != null ? mActor.GetActiveWeapon() : null;
                        SetShield(theArmorId, weapon != null ? weapon.AttackType : AttackType.Unknown);
                    }
                    break;
            }
        }

        private void OnAddArmor(Armors theArmors, Cell theCell, Armor theArmor)
        {
            // The cell Id is cast to ArmorSlot, so armour cell ids must match the ArmorSlot
            // numbering.
            SetArmor((ArmorSlot)theCell.Id, theArmor != null ? theArmor.Id : "NULL");
        }

        private void OnRemoveArmor(Armors theArmors, Cell theCell, Armor theArmor)
        {
            SetArmor((ArmorSlot)theCell.Id, "NULL");
        }

        private void OnAddWeapon(Equipment theEquipment, Cell theCell, Weapon theWeapon)
        {
            // Any weapon add or remove repaints the whole weapon from the current equipment.
            UpdateWeapon();
        }

        private void OnRemoveWeapon(Equipment theEquipment, Cell theCell, Weapon theWeapon)
        {
            UpdateWeapon();
        }
    }
}
