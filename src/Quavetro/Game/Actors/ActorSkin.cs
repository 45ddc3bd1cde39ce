/*
 * Dresses a Spine skeleton by swapping the attachments in named slots: blood overlays, hair and
 * banner color variants, armor pieces, and weapon and shield layouts. Hair color, banner color and
 * blood ratio live in serialized fields, and the property setters raise mInvalidState only when a
 * value really changes. OnUpdateState then reapplies all three and resets the shield and melee
 * weapon to empty. OnExpose caches the SkeletonAnimation and subscribes to its Start and End
 * events, and OnDispose removes those handlers. Every setter goes through SetAttachment, where the
 * id "NULL" means an empty slot, or the given fallback attachment.
 */
using System;
using UnityEngine;
using Engine.Common;
using Engine.Storage;
using Engine.Components;
using Quavetro.Game;
using Quavetro.Game.Rpgs;
using Quavetro.Game.Settings;
using Engine.Attributes;
using Spine;
using Spine.Unity;

namespace Quavetro.Game.Actors
{
    /// <summary>
    /// RequireComponent makes Unity keep a SkeletonAnimation on the same GameObject, which OnExpose
    /// fetches with GetComponent.
    /// </summary>
    [AddComponentMenu("Spine/ActorSkin")]
    [RequireComponent(typeof(SkeletonAnimation))]
    public class ActorSkin : StateComponent
    {
        [FieldName("Hair Color")]
        [SerializeField]
        protected Hair.Color mHairColor;
        [SerializeField]
        [FieldName("Banner Color")]
        protected Banner.Color mBannerColor = Banner.Color.Green;

        /// <summary>
        /// Fraction of blood overlays to show; SetBlood maps it onto three slots.
        /// </summary>
        [SerializeField]
        [FieldName("Boold")]
        protected float mBloodRatio;

        protected SkeletonAnimation mSkeletonAnimation;

        public Banner.Color BannerColor
        {
            get { return mBannerColor; }
            set
            {
                if (mBannerColor != value)
                {
                    mBannerColor = value;
                    mInvalidState = true;
                }
            }
        }

        public Hair.Color HairColor
        {
            get { return mHairColor; }
            set
            {
                if (mHairColor != value)
                {
                    mHairColor = value;
                    mInvalidState = true;
                }
            }
        }

        public float BloodRatio
        {
            get { return mBloodRatio; }
            set
            {
                // float.Equals treats NaN as equal to NaN, so assigning NaN again does not
                // invalidate the state again.
                if (!mBloodRatio.Equals(value))
                {
                    mBloodRatio = value;
                    mInvalidState = true;
                }
            }
        }

        public SkeletonAnimation SekeletonAnimation
        {
            get { return mSkeletonAnimation; }
        }

        public Spine.Skeleton Skeleton
        {
            // Null until OnExpose has cached the SkeletonAnimation; SetAttachment and
            // IsAttachmentSlot then do nothing.
            get { return mSkeletonAnimation != null ? mSkeletonAnimation.Skeleton : null; }
        }

        protected override void OnExpose()
        {
            base.OnExpose();
            mSkeletonAnimation = GetComponent<SkeletonAnimation>();
            // If the animation state does not exist yet, no handlers are attached here;
            // UpdateSkeletonAnimator can attach them later.
            if (mSkeletonAnimation != null && mSkeletonAnimation.state != null)
            {
                mSkeletonAnimation.state.Start += OnStartAnimation;
                mSkeletonAnimation.state.End += OnAnimationStop;
            }
            // Forces the first state update, so the serialized colors and blood show without any
            // property being set.
            mInvalidState = true;
        }

        protected override void OnDispose()
        {
            if (mSkeletonAnimation != null && mSkeletonAnimation.state != null)
            {
                mSkeletonAnimation.state.Start -= OnStartAnimation;
                mSkeletonAnimation.state.End -= OnAnimationStop;
            }
            base.OnDispose();
        }

        /// <summary>
        /// Empty hook for subclasses, called when a track starts on the subscribed animation state.
        /// </summary>
        protected virtual void OnStartAnimation(TrackEntry theTrackEntry)
        {
        }

        protected virtual void OnAnimationStop(TrackEntry theTrackEntry)
        {
        }

        protected override void OnUpdateState()
        {
            SetBlood(mBloodRatio);
            SetHairColor(mHairColor);
            SetBannerColor(mBannerColor);
            // After every refresh the shield and melee weapon slots are emptied, so equipment must
            // be set again after OnUpdateState.
            SetShield("NULL");
            SetMiliWeapon("NULL", WeaponType.Unknown);
        }

        /// <summary>
        /// Default is no shield; the weapon setters ask this to decide between the shield and
        /// bare-forearm layouts.
        /// </summary>
        protected virtual bool IsShield()
        {
            return false;
        }

        public void UpdateSkeletonAnimator()
        {
            if (mSkeletonAnimation != null)
            {
                // Removing each handler before adding it keeps repeated calls from subscribing
                // twice.
                mSkeletonAnimation.state.Start -= OnStartAnimation;
                mSkeletonAnimation.state.Start += OnStartAnimation;
                mSkeletonAnimation.state.End -= OnAnimationStop;
                mSkeletonAnimation.state.End += OnAnimationStop;
            }
        }

        public void SetBlood(float theRatio)
        {
            string[] bloodSlotNames = new[] { "blood_01", "blood_02", "blood_03" };
            // Index of the last visible overlay. For ratio 0, floor(-0.2) = -1 and all are hidden.
            // For ratio 0.5, floor(1.3) = 1 and blood_01 and blood_02 show. For ratio 1,
            // floor(2.8) = 2 and all three show. The first overlay appears from about 0.067.
            int index = Mathf.FloorToInt((theRatio) * bloodSlotNames.Length - 0.2f);
            // Each visible slot shows the attachment named after itself.
            for (int i = 0; i < bloodSlotNames.Length; i++)
                SetAttachment(bloodSlotNames[i], i > index ? "NULL" : bloodSlotNames[i]);
        }

        public void SetBannerColor(Banner.Color theColor)
        {
            string slotName = string.Empty;
            // Slots banner_1 to banner_3 get banner_{skin}_{i}, and flag_1 gets flag_1_{skin}.
            // Slots the skeleton lacks are skipped.
            string skinName = Banner.GetSkinName(theColor);
            for (int i = 1; i <= 3; i++)
            {
                slotName = string.Format("banner_{0}", i);
                if (IsAttachmentSlot(slotName))
                    SetAttachment(slotName, string.Format("banner_{0}_{1}", skinName, i));
            }
            slotName = "flag_1";
            if (IsAttachmentSlot(slotName))
                SetAttachment(slotName, string.Format("flag_1_{0}", skinName));
        }

        public void SetHairColor(Hair.Color theColor)
        {
            var skinName = Hair.GetName(theColor);
            string slotName = "head";
            // The head is set without a slot check, so on a skeleton without one any Spine
            // exception ends as the warning logged by SetAttachment.
            SetAttachment(slotName, "head_" + skinName);
            // Covers pigtail_1 to pigtail_4, each given the variant with the color's name as
            // suffix.
            for (int i = 1; i < 5; i++)
            {
                slotName = string.Format("pigtail_{0}", i);
                if (!IsAttachmentSlot(slotName))
                    continue;
                SetAttachment(slotName, slotName + "_" + skinName);
            }
            slotName = "mouth";
            if (IsAttachmentSlot(slotName))
                SetAttachment(slotName, slotName + "_" + skinName);
            slotName = "hair_back";
            if (IsAttachmentSlot(slotName))
                SetAttachment(slotName, slotName + "_" + skinName);
        }

        public void SetHelmet(string id)
        {
            SetAttachment("helmet", id);
        }

        public void SetLeggings(string id)
        {
            // Both legs take the same attachment id.
            SetAttachment("leg_l_armor", id);
            SetAttachment("leg_r_armor", id);
        }

        public void SetCuisse(string id)
        {
            SetAttachment("body_2_add", id);
        }

        public void SetBracers(string id)
        {
            SetAttachment("hand_r_armor", id);
        }

        public void SetScapular(string id)
        {
            SetAttachment("hand_r_shoulder", id);
        }

        public void SetBreastplate(string id)
        {
            // The slot name is passed as the default, so "NULL" restores the base attachment named
            // like the slot instead of emptying it.
            SetAttachment("body_1", id, "body_1");
        }

        public void SetBelt(string id)
        {
            // As with the breastplate, "NULL" falls back to the attachment named "belt".
            SetAttachment("belt", id, "belt");
        }

        public void SetShield(string id, AttackType theWeaponAttackType = AttackType.Unknown)
        {
            // The back slot always mirrors the id, whatever the attack type.
            SetAttachment("shield_back", id);
            switch (theWeaponAttackType)
            {
                // For melee the front shield slot is emptied, and the left hand shows the
                // shield-holding hand when a shield id is given, or the bare forearm otherwise.
                case AttackType.Melee:
                    SetAttachment("shield", "NULL");
                    SetAttachment("hand_l_2", id != "NULL" ? "hand_left_shield" : "forearm_left");
                    break;
                default:
                    // The front slot uses the fixed attachment "shield", not the id, and is
                    // cleared when id is "NULL".
                    SetAttachment("shield", id != "NULL" ? "shield" : "NULL");
                    break;
            }
        }

        public void SetToolWeapon(string id)
        {
            // The tool goes in the right-hand slot gun_r, and the left hand is bare. The front
            // shield shows only if IsShield says so.
            SetAttachment("shield", IsShield() ? "shield" : "NULL");
            SetAttachment("hand_l_2", "forearm_left");
            SetAttachment("gun_l", "NULL");
            SetAttachment("gun_r", id);
        }

        public void SetMiliWeapon(string id, WeaponType type)
        {
            // Shield and both gun slots are cleared first, so only the branch below decides what
            // is shown.
            SetAttachment("shield", "NULL");
            SetAttachment("gun_l", "NULL");
            SetAttachment("gun_r", "NULL");
            if (id == "NULL")
            {
                // With no weapon, the left hand takes the shield-holding pose.
                SetAttachment("hand_l_2", "hand_left_shield");
                SetAttachment("gun_r", "NULL");
            }
            else
            {
                bool isShield = IsShield();
                switch (type)
                {
                    case WeaponType.Sword:
                    case WeaponType.Axe:
                    case WeaponType.Mace:
                        // One-handed melee weapons go in gun_r, and the left hand matches
                        // IsShield.
                        SetAttachment("hand_l_2", isShield ? "hand_left_shield" : "forearm_left");
                        SetAttachment("gun_r", id);
                        break;
                    default:
                        // For other weapon types no weapon is attached; only the shield layout is
                        // applied.
                        SetAttachment("shield", isShield ? "shield" : "NULL");
                        SetAttachment("hand_l_2", "forearm_left");
                        break;
                }
            }
        }

        public void SetRangedWeapon(string id, string idArrow, WeaponType type, AmmunitionType theAmmuntionType)
        {

            // The left hand is always bare for ranged weapons.
            SetAttachment("hand_l_2", "forearm_left");
            if (id == "NULL")
            {
                SetAttachment("gun_r", "NULL");
                SetAttachment("gun_l", "NULL");
            }
            else
            {
                switch (type)
                {
                    // A bow is held in the left-hand slot gun_l, and gun_r is kept free for the
                    // arrow.
                    case WeaponType.Bow:
                        SetAttachment("gun_r", "NULL");
                        SetAttachment("gun_l", id);
                        break;
                    case WeaponType.Sword:
                    case WeaponType.Axe:
                    case WeaponType.Mace:
                        // Melee types, and types not listed, leave the gun slots as they were.
                        break;
                    case WeaponType.Gun:
                        SetAttachment("gun_l", "NULL");
                        SetAttachment("gun_r", id);
                        break;
                }
            }

            // The shield is applied last, from IsShield, for every weapon type and for "NULL".
            SetAttachment("shield", IsShield() ? "shield" : "NULL");
        }

        /// <summary>
        /// Shows or hides the loaded projectile in the hand opposite the weapon. The same idArrow
        /// is used for both bow and gun.
        /// </summary>
        public void ShowArrow(string id, string idArrow, WeaponType theWeaponType, AmmunitionType theAmmunitionType, bool show = true)
        {
            if (id == "NULL")
            {
                SetAttachment("gun_r", "NULL");
                SetAttachment("gun_l", "NULL");
            }
            else
            {
                switch (theWeaponType)
                {
                    case WeaponType.Bow:
                        if (show)
                        {
                            // An arrow shows only when show is true and the ammunition is Arrow;
                            // otherwise gun_r is emptied.
                            if (theAmmunitionType == AmmunitionType.Arrow)
                                SetAttachment("gun_r", idArrow);
                            else
                                SetAttachment("gun_r", "NULL");
                        }
                        else
                        {
                            SetAttachment("gun_r", "NULL");
                        }
                        break;
                    case WeaponType.Sword:
                    case WeaponType.Axe:
                    case WeaponType.Mace:
                        break;
                    case WeaponType.Gun:
                        if (show)
                        {
                            // A gun shows idArrow in gun_l only for Core ammunition; any other
                            // case empties that slot.
                            if (theAmmunitionType == AmmunitionType.Core)
                                SetAttachment("gun_l", idArrow);
                            else
                                SetAttachment("gun_l", "NULL");
                        }
                        else
                        {
                            SetAttachment("gun_l", "NULL");
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// The "NULL" id resolves to theDefaultId. A default of "NULL" passes a null attachment,
        /// which empties the slot. Any exception is logged as a warning, so the remaining steps of
        /// a setter still run.
        /// </summary>
        protected void SetAttachment(string theSlotName, string theAttachmentId, string theDefaultId = "NULL")
        {
            try
            {
                var skeleton = Skeleton;
                if (skeleton == null)
                    return;
                if (theAttachmentId == "NULL")
                {
                    if (theDefaultId == "NULL")
                        skeleton.SetAttachment(theSlotName, null);
                    else
                        skeleton.SetAttachment(theSlotName, theDefaultId);
                }
                else
                    skeleton.SetAttachment(theSlotName, theAttachmentId);
            }
            catch (Exception e)
            {
                Debug.LogWarning(e);
            }
        }

        protected bool IsAttachmentSlot(string theSlot)
        {
            var skeleton = Skeleton;
            // True only when a skeleton exists and contains a slot with this exact name.
            return skeleton != null && skeleton.FindSlot(theSlot) != null;
        }
    }
}
