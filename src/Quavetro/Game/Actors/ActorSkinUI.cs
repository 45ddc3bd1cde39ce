/*
 * Drives which Spine attachments a UI skeleton shows, so one rig can display an actor's hair
 * color, banner color, blood level, armor and weapons. Hair, banner and blood are kept in
 * serialized fields. Their properties and OnExpose raise mInvalidState, and OnUpdateState
 * reapplies all three and then clears the shield and melee weapon. The public Set methods map game
 * items onto named slots. Every change goes through SetAttachment, which treats the string "NULL"
 * as empty.
 */
using System;
using UnityEngine;
using Engine.Attributes;
using Engine.Components;
using Quavetro.Game.Settings;
using Spine.Unity;
using Spine;

namespace Quavetro.Game.Actors
{
    /// <summary>
    /// ExecuteInEditMode makes Unity run this component's callbacks in edit mode as well as in play
    /// mode.
    /// </summary>
    [ExecuteInEditMode]
    [AddComponentMenu("Spine/ActorSkinUI")]
    [RequireComponent(typeof(Spine.Unity.SkeletonGraphic))]
    public class ActorSkinUI : StateComponent
    {
        //============================================================
        // Fields :
        //============================================================
	
        [SerializeField]
        [FieldName("Hair Color")]
        protected Hair.Color mHairColor;

        [SerializeField]
        [FieldName("Boold")]
        protected float mBloodRatio = 0.0f; // 0..1

        [SerializeField]
        [FieldName("Banner Color")]
        protected Banner.Color mBannerColor = Banner.Color.Green;

        /// <summary>
        /// Found in OnExpose and dropped in OnDispose; while it is null, Sekeleton is null and
        /// every attachment change is skipped.
        /// </summary>
        protected Spine.Unity.SkeletonGraphic mSkeletonGraphic = null;

        //============================================================ 
        // Properties : 
        //============================================================

        public Banner.Color BannerColor 
        { 
            get { return mBannerColor; }
            set 
            {
                // Only a real change flags mInvalidState, so assigning the current value leaves
                // the flag untouched; HairColor and BloodRatio follow the same rule.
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
                // This is an exact float comparison, so any different value, even 0.5 against
                // 0.5001, flags the state.
                if (mBloodRatio != value)
                {
                    mBloodRatio = value;
                    mInvalidState = true;
                }
            }
        }

        public Skeleton Sekeleton
        {
            get
            {
                return mSkeletonGraphic != null ? mSkeletonGraphic.Skeleton : null;
            }
        }

        //============================================================ 
        // Methods :
        //============================================================

        protected override void OnExpose()
        {
            base.OnExpose();
			
            // RequireComponent puts a SkeletonGraphic on this object, and GetComponentInChildren
            // checks the object itself before its children.
            if (mSkeletonGraphic == null)
            {
                mSkeletonGraphic = GetComponentInChildren<SkeletonGraphic>();
            }

            // Set even when the graphic was already cached, so each expose reapplies the skin
            // fields.
            mInvalidState = true;
        }

        protected override void OnDispose()
        {
            base.OnDispose();

            mSkeletonGraphic = null;
        }

        /// <summary>
        /// Order matters: SetShield and then SetMiliWeapon with "NULL" leave shield, gun_l and
        /// gun_r empty and hand_l_2 showing hand_left_shield, so any equipped weapon must be set
        /// again after this runs.
        /// </summary>
        protected override void OnUpdateState()
        {
            SetBlood(mBloodRatio);
            SetHairColor(mHairColor);
            SetBannerColor(mBannerColor);
            SetShield("NULL", AttackType.Unknown);
            SetMiliWeapon("NULL", WeaponType.Unknown);
        }

        /// <summary>
        /// Returns false here, so callers that consult it clear the shield slot unless a derived
        /// class overrides it.
        /// </summary>
        protected virtual bool IsShield()
        {
            return false;
        }

        public void SetBlood(float theRatio)
        {
            string[] slots = { "blood_01", "blood_02", "blood_03" };
            // level is the index of the last blood slot shown: ratio 0 gives floor(-0.2) = -1 and
            // hides all three; 0.3 gives floor(0.7) = 0 and shows blood_01; 0.5 gives floor(1.3) =
            // 1 and shows blood_01 and blood_02; 1.0 gives floor(2.8) = 2 and shows all, as do
            // ratios above 1.
            int level = Mathf.FloorToInt(theRatio * slots.Length - 0.2f);
            // A shown slot gets the attachment named like the slot, and a hidden one gets "NULL",
            // which empties it.
            for (int i = 0; i < slots.Length; i++)
            SetAttachment(slots[i], i > level ? "NULL" : slots[i]);
        }

        public void SetBannerColor(Banner.Color theColor)
        {
            string slot = String.Empty;
            string skin = Banner.GetSkinName(theColor);

            // Only banner slots the skeleton actually has are touched; for a skin name s, banner_2
            // receives banner_s_2 and flag_1 receives flag_1_s.
            for (int i = 1; i <= 3; i++)
            {
                slot = "banner_" + i;
                if (IsAttachmentSlot(slot))
                {
                    SetAttachment(slot, ("banner_" + skin + "_" + i));
                }
            }

            slot = "flag_1";
            if (IsAttachmentSlot(slot))
            {
                SetAttachment(slot, ("flag_1_" + skin));
            }
        }

        public void SetHairColor(Hair.Color theColor)
        {
            string skin = Hair.GetName(theColor);
            string slot = "head";

            // head is set without a slot check, unlike the optional slots below; if the skeleton
            // lacks it, any exception raised is caught and logged by SetAttachment.
            SetAttachment(slot, $"{slot}_{skin}");

            // Covers pigtail_1 through pigtail_4.
            for (int i = 1; i < 5; i++)
            {
                slot = $"pigtail_{i}";
                if (IsAttachmentSlot(slot))
                {
                    SetAttachment(slot, $"{slot}_{skin}");
                }
            }

            slot = "mouth";
            if (IsAttachmentSlot(slot))
            {
                SetAttachment(slot, $"{slot}_{skin}");
            }

            slot = "hair_back";
            if (IsAttachmentSlot(slot))
            {
                SetAttachment(slot, $"{slot}_{skin}");
            }
        }

        public void SetHelmet(string id)
        {
            // Because the default is "NULL", passing "NULL" as id empties the slot; leggings,
            // cuisse, bracers and scapular below behave the same.
            SetAttachment("helmet", id, "NULL");
        }

        public void SetLeggings(string id)
        {
            SetAttachment("leg_l_armor", id, "NULL");
            SetAttachment("leg_r_armor", id, "NULL");
        }

        public void SetCuisse(string id)
        {
            SetAttachment("body_2_add", id, "NULL");
        }

        public void SetBracers(string id)
        {
            SetAttachment("hand_r_armor", id, "NULL");
        }

        public void SetScapular(string id)
        {
            SetAttachment("hand_r_shoulder", id, "NULL");
        }

        public void SetBreastplate(string id)
        {
            // Unlike the armor pieces above, "NULL" restores the base attachment named body_1
            // rather than emptying the slot; SetBelt does the same with belt.
            SetAttachment("body_1", id, "body_1");
        }

        public void SetBelt(string id)
        {
            SetAttachment("belt", id, "belt");
        }

        public void SetShield(string id, AttackType theWeaponAttackType = AttackType.Unknown)
        {
            // shield_back always follows id, so "NULL" clears the carried shield.
            SetAttachment("shield_back", id, "NULL");
            switch (theWeaponAttackType)
            {
                // With a melee attack type the shield is drawn through the left hand: the shield
                // slot is cleared and hand_l_2 switches between the shield-holding hand and the
                // bare forearm.
                case AttackType.Melee:
                    {
                        SetAttachment("shield", "NULL", "NULL");
                        SetAttachment("hand_l_2", (id != "NULL") ? "hand_left_shield" : "forearm_left", "NULL");
                    }
                    break;
                default:
                    {
                        // Other attack types show the generic shield attachment in the shield slot
                        // whenever any shield id is given.
                        SetAttachment("shield", (id != "NULL") ? "shield" : "NULL", "NULL");
                    }
                    break;
            }
        }

        public void SetToolWeapon(string id)
        {
            // The tool goes in the right hand, gun_l is emptied, and the shield shows only when
            // IsShield is true.
            SetAttachment("shield", IsShield() ? "shield" : "NULL", "NULL");
            SetAttachment("hand_l_2", "forearm_left", "NULL");
            SetAttachment("gun_l", "NULL", "NULL");
            SetAttachment("gun_r", id, "NULL");
        }

        public void SetMiliWeapon(string id, WeaponType type)
        {
            // Clearing all three slots first removes any ranged weapon or shield left by an
            // earlier call before the new weapon is placed.
            SetAttachment("shield", "NULL", "NULL");
            SetAttachment("gun_l", "NULL", "NULL");
            SetAttachment("gun_r", "NULL", "NULL");

            if (id != "NULL")
            {
                bool s = IsShield();
                switch (type)
                {
                    // One-handed types go to the right hand, and the left hand shows the
                    // shield-holding sprite only if IsShield is true, while the shield slot stays
                    // cleared from above.
                    case WeaponType.Sword:
                    case WeaponType.Axe:
                    case WeaponType.Mace:
                    {
                        SetAttachment("hand_l_2", s ? "hand_left_shield" : "forearm_left", "NULL");
                        SetAttachment("gun_r", id, "NULL");
                    }
                    break;
                    // For other weapon types id is not attached; only the shield slot and a bare
                    // forearm are set.
                    default:
                    {
                        SetAttachment("shield", s ? "shield" : "NULL", "NULL");
                        SetAttachment("hand_l_2", "forearm_left", "NULL");
                    }
                    break;
                }
            }
            else
            {
                // With no weapon the left hand shows hand_left_shield.
                SetAttachment("hand_l_2", "hand_left_shield", "NULL");
                SetAttachment("gun_r", "NULL", "NULL");
            }
        }

        public void SetRangedWeapon(string id, string idArrow, WeaponType type, AmmunitionType theAmmuntionType)
        {
            // The shield and left forearm are set before the branch, so they apply to "NULL" as
            // well as to each weapon type.
            SetAttachment("shield", IsShield() ? "shield" : "NULL", "NULL");
            SetAttachment("hand_l_2", "forearm_left", "NULL");
            if (id == "NULL")
            {
                SetAttachment("gun_l", "NULL", "NULL");
                SetAttachment("gun_r", "NULL", "NULL");
            }
            else
            {
                // A bow is held in gun_l and a gun in gun_r; weapon types other than these two
                // leave both gun slots as they were.
                switch (type)
                {
                    case WeaponType.Bow:
                        {
                            SetAttachment("gun_r", "NULL", "NULL");
                            SetAttachment("gun_l", id, "NULL");
                        }
                        break;
                    case WeaponType.Gun:
                        {
                            SetAttachment("gun_l", "NULL", "NULL");
                            SetAttachment("gun_r", id, "NULL");
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Places the projectile in the hand opposite the weapon: arrows go in gun_r beside a bow
        /// in gun_l, and Core ammunition goes in gun_l beside a gun in gun_r.
        /// </summary>
        public void ShowArrow(string id, string idArrow, WeaponType theWeaponType, AmmunitionType theAmmunitionType, bool show = true)
        { 
            if (id == "NULL")
            {
                SetAttachment("gun_r", "NULL", "NULL");
                SetAttachment("gun_l", "NULL", "NULL");
            }
            else
            {
                // Hiding, or an ammunition type that does not match the weapon, empties that slot;
                // weapon types other than Bow and Gun change nothing.
                switch (theWeaponType)
                {
                    case WeaponType.Bow:
                        {
                            if (show)
                            {
                                switch (theAmmunitionType)
                                {
                                    case AmmunitionType.Arrow: SetAttachment("gun_r", idArrow, "NULL"); break;
                                    default: SetAttachment("gun_r", "NULL", "NULL"); break;
                                }
                            }
                            else
                            {
                                SetAttachment("gun_r", "NULL", "NULL");
                            }
                        }
                        break;
                    case WeaponType.Gun:
                        {
                            if (show)
                            {
                                switch (theAmmunitionType)
                                {
                                    case AmmunitionType.Core: SetAttachment("gun_l", idArrow, "NULL"); break;
                                    default: SetAttachment("gun_l", "NULL", "NULL"); break;
                                }
                            }
                            else
                            {
                                SetAttachment("gun_l", "NULL", "NULL");
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Fallback order: id when it is not "NULL", else defValue when it is not "NULL", else
        /// null, which empties the slot; for example, SetAttachment("belt", "NULL", "belt") shows
        /// belt.
        /// </summary>
        protected void SetAttachment(string slot, string id, string defValue = "NULL")
        {
            try
            {
                Skeleton skeleton = Sekeleton;
                // Without a skeleton the call has no effect, so setters called before OnExpose or
                // after OnDispose do nothing.
                if (skeleton != null)
                {
                    if (id != "NULL")
                    {
                        skeleton.SetAttachment(slot, id);
                    }
                    else
                    {
                        if (defValue != "NULL")
                        {
                            skeleton.SetAttachment(slot, defValue);
                        }
                        else
                        {
                            skeleton.SetAttachment(slot, null);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception from Spine, such as one for a slot or attachment name the skeleton
                // lacks, is logged as a warning, so the remaining calls in a sequence still run.
                Debug.LogWarning(e);
            }
        }

        protected bool IsAttachmentSlot(string theSlot)
        {
            Skeleton skeleton = Sekeleton;
            // Returns false when there is no skeleton, so the optional-slot branches in the color
            // setters are skipped.
            return skeleton != null ? skeleton.FindSlot(theSlot) != null : false;
        }
    }
}
