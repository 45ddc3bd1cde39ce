/*
 * Builds predicate delegates that decide which item chances may drop: by level, by the item's type
 * looked up in the game balance, and a rarity filter. The rarity filter's closure owns its own set
 * of rarities already seen, so one filter instance lets each non-common rarity through only once.
 * A fresh filter is needed for each independent selection.
 */
using System;
using System.Collections.Generic;
using Quavetro.Game.Utils;
using Quavetro.Game.Settings;

namespace Quavetro.Game.Items
{
    public static class DropItemsFilters
    {
        public static Func<ItemChanceLevel, int, bool> CreateFilterByLevel()
        {
            // A chance with no level assigned matches every level, so level 3 accepts items at
            // level 3 and items at -1.
            return (item, level) => item.Level == level || item.Level == ItemChanceLevel.LevelUnassigned;
        }

        public static Func<ItemChance, ItemType, bool> CreateFilterByType(GameBalance gameBalance)
        {
            return (item, type) => 
            {
                Item temp = gameBalance.Items.Get(item.ItemId);
                return temp.Type == type;
            };        
        }

        public static Func<ItemChance, bool> CreateRareFilter(GameBalance gameBalance)
        {
            HashSet<ItemRarity> itemsRarities = new HashSet<ItemRarity>();
            return item =>
            {
                Item temp = gameBalance.Items.Get(item.ItemId);
                if (temp.Rarity != ItemRarity.Common)
                {
                    // HashSet.Add returns false for a rarity already in the set, so a second item
                    // of the same rare rarity is rejected while common items always pass.
                    return itemsRarities.Add(temp.Rarity);
                }
                return true;                
            };
        }
    }
}
