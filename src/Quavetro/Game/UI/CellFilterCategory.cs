/*
 * Accepts a dropped pack only when it falls into the one category configured on the cell. Castle
 * weapons are matched by item type alone. Ammunition, weapons and armor are looked up in the game
 * balance to read their attack, weapon or armor type. The All category skips these lookups. The
 * balance and the session are resolved from the dependency container when the component is
 * constructed.
 */
using Quavetro.Game.Packs;
using Quavetro.Game.Session;
using Quavetro.Game.Settings;
using Quavetro.Game.Utils;
using Engine;
using Engine.Attributes;
using UnityEngine;

namespace Quavetro.Game.UI
{
    [RequireComponent(typeof(CellView))]
    [RequireComponent(typeof(CellTransfer))]
    public class CellFilterCategory : CellFilter
    {
        /// <summary>
        /// None is never matched by any branch in DropFilter, so a cell set to None refuses every
        /// pack.
        /// </summary>
        public enum ItemCategories
        {
            None,
            LongRangeWeapon,
            MeleeWeapon,
            Pick,
            Cleaver,
            Ammunition,
            Hemlet,
            Breasplate,
            Leggings,
            Bracers,
            Scapular,
            Belt,
            Cuisse,
            Shield,
            CastleWeapon,
            All
        }
        [SerializeField] [FieldName("Item Category")] private ItemCategories mItemCategory = ItemCategories.All;
        private GameBalance mGameBalance;
        private IGameSession mGameSession;

        public CellFilterCategory()
        {
            DContainer.TryResolve(out mGameBalance);
            // The session is used only as a gate in DropFilter: if it was not resolved, every drop
            // is refused.
            DContainer.TryResolve(out mGameSession);
        }
		
		public override bool DropFilter(CellTransfer theTransfer, Pack thePack)
        {
            // These refusals come before the All check, so even an All cell needs a session and a
            // non-null pack.
            if (mGameSession == null || thePack == null)
            {
                return false;
            }
            if (!mCanDrop)
            {
                return false;
            }
            if (mItemCategory == ItemCategories.All)
            {
                return true;
            }
            switch (thePack.Type)
            {
                case ItemType.CastleWeapon:
					return mItemCategory == ItemCategories.CastleWeapon;
				// Ammunition whose id the balance does not know breaks out of the switch and is
				// refused.
				case ItemType.Ammunition:
                    var aAmmunition = mGameBalance.Ammunitions.Get(thePack.ItemId);
                    if (aAmmunition != null)
                    {
                        return mItemCategory == ItemCategories.Ammunition;
                    }
                    break;
                case ItemType.Weapon:
                    var aWeapon = mGameBalance.Weapons.Get(thePack.ItemId);
                    if (aWeapon != null)
                    {
                        // Attack types other than Ranged and Melee break out and are refused.
                        switch (aWeapon.AttackType)
                        {
                            case AttackType.Ranged:
                                return mItemCategory == ItemCategories.LongRangeWeapon;
                            case AttackType.Melee:
                                // Picks and cleavers have their own categories. A melee pick fits
                                // a Pick cell but not a MeleeWeapon cell, while other melee
                                // weapons go to MeleeWeapon.
                                switch (aWeapon.Type)
                                {
                                    case WeaponType.Pick:
                                        return mItemCategory == ItemCategories.Pick;
                                    case WeaponType.Cleaver:
                                        return mItemCategory == ItemCategories.Cleaver;
                                    default:
                                        return mItemCategory == ItemCategories.MeleeWeapon;
                                }
                        }

                    }
                    break;
                case ItemType.Armor:
                    var aArmor = mGameBalance.Armors.Get(thePack.ItemId);
                    if (aArmor != null)
                    {
                        // Each armor type maps to the category of the same name. Any other armor
                        // type, or an unknown id, is refused.
                        switch (aArmor.Type)
                        {
                            case ArmorType.Belt:
                                return mItemCategory == ItemCategories.Belt;
                            case ArmorType.Bracers:
                                return mItemCategory == ItemCategories.Bracers;
                            case ArmorType.Breasplate:
                                return mItemCategory == ItemCategories.Breasplate;
                            case ArmorType.Cuisse:
                                return mItemCategory == ItemCategories.Cuisse;
                            case ArmorType.Hemlet:
                                return mItemCategory == ItemCategories.Hemlet;
                            case ArmorType.Leggings:
                                return mItemCategory == ItemCategories.Leggings;
                            case ArmorType.Scapular:
                                return mItemCategory == ItemCategories.Scapular;
                            case ArmorType.Shield:
                                return mItemCategory == ItemCategories.Shield;
                        }
                    }
                    break;
            }
            // Item types not listed in the switch end here as a refusal, and so does every case
            // that breaks out.
            return false;
        }
    }
}
