/*
 * Item is one item definition: its fields are serialized positionally, and its parent ItemSettings
 * links it to a GameBalance for lookups and to a Localization for text. Type chooses which
 * GameBalance table is searched by Id for characteristics, effects or typed data. The Format
 * methods append rich-text colour tags and {KEY} placeholders into a shared StringBuilder.
 * GetDescription calls them in a fixed order on a pooled builder, and each method adds a newline
 * only when the buffer already has text.
 */
using System;
using System.Text;
using Quavetro.Game.Rpgs;
using Quavetro.Game.Utils;
using Engine.Storage;
using Engine.Common;
using Engine.Localization;

namespace Quavetro.Game.Settings
{
    public class Item : DataBlock, IOwnerId<string>, IComparable<Item>, IChild
    {
        /// <summary>
        /// Set only through the explicit IChild.Parent setter. The as cast there stores null for
        /// any parent that is not an ItemSettings, and then GameBalance, Localization, Name and
        /// Text all fall back to null or empty.
        /// </summary>
        private ItemSettings mParent;

        private string mId = string.Empty;
        public int Index;
        public string LootName = string.Empty;
        public ItemType Type;
        public int StackSize = int.MaxValue;
        public int Cost;
        public bool IsShop;
        public int TraderLevel;
        public string TextId = string.Empty;
        public DurabilityType DurabilityType;
        public int Durability = 100;

        public ItemRarity Rarity;

        public const string InvalidId = "NULL";


        public Item()
        {
        }

        /// <summary>
        /// Copies every serialized field but not mParent, so the copy reports null GameBalance and
        /// empty Name until a container assigns its parent.
        /// </summary>
        public Item(Item etalon)
        {
            mId = etalon.mId;
            LootName = etalon.LootName;
            Type = etalon.Type;
            StackSize = etalon.StackSize;
            Cost = etalon.Cost;
            IsShop = etalon.IsShop;
            TraderLevel = etalon.TraderLevel;
            Index = etalon.Index;
            TextId = etalon.TextId;
            DurabilityType = etalon.DurabilityType;
            Durability = etalon.Durability;
            Rarity = etalon.Rarity;
        }

        object IChild.Parent
        {
            set { mParent = value as ItemSettings; }
            get { return mParent; }
        }


        /// <summary>
        /// The setter exists only on the interface, so outside ReadData and the copy constructor,
        /// only code holding the item as IOwnerId&lt;string&gt; can change its Id. The public Id
        /// property is read-only.
        /// </summary>
        string IOwnerId<string>.Id
        {
            get { return mId; }
            set { mId = value; }
        }

        public string Id
        {
            get { return mId; }
        }

        public ItemSettings Parent
        {
            get { return mParent; }
        }


        public GameBalance GameBalance
        {
            get { return mParent != null ? mParent.GameBalance : null; }
        }


        public ILocalization Localization
        {
            get { return GameBalance != null ? GameBalance.Localization : null; }
        }


        /// <summary>
        /// The key comes from GetItemNameId, so Id "ID_5" is looked up as "DESCRIPTION_ID_5".
        /// </summary>
        public string Name
        {
            get
            {
                var aLocalization = Localization;
                return aLocalization != null ? aLocalization.Get(GetItemNameId(mId)) : string.Empty;
            }
        }

        public string Text
        {
            get
            {
                var aLocalization = Localization;
                return aLocalization != null ? aLocalization.Get(TextId) : string.Empty;
            }
        }


        /// <summary>
        /// Fields are read positionally, so this order must exactly match WriteData. A new field
        /// has to go at the same position in both methods.
        /// </summary>
        public override void ReadData(BlockReader reader)
        {
            reader.TryRead(out mId);
            reader.TryRead(out LootName);
            reader.TryReadEnum(out Type);
            reader.TryRead(out StackSize);
            reader.TryRead(out Cost);
            reader.TryRead(out IsShop);
            reader.TryRead(out TraderLevel);
            reader.TryReadEnum(out DurabilityType);
            reader.TryRead(out Durability);
            reader.TryRead(out TextId);
            reader.TryReadEnum(out Rarity);
            reader.TryRead(out Index);
        }

        public override void WriteData(BlockWriter writer)
        {
            writer.Write(mId);
            writer.Write(LootName);
            writer.Write(Type);
            writer.Write(StackSize);
            writer.Write(Cost);
            writer.Write(IsShop);
            writer.Write(TraderLevel);
            writer.Write(DurabilityType);
            writer.Write(Durability);
            writer.Write(TextId);
            writer.Write(Rarity);
            writer.Write(Index);
        }


        public void Dispose()
        {
        }

        /// <summary>
        /// Shorter ids sort first, and ids of equal length compare ordinally. So "ID_9" comes
        /// before "ID_10", although a plain ordinal comparison would put "ID_10" first. A null
        /// argument sorts before this item.
        /// </summary>
        public int CompareTo(Item theItem)
        {
            if (theItem == null)
            {
                return 1;
            }

            if (Id.Length > theItem.Id.Length)
            {
                return 1;
            }

            if (Id.Length < theItem.Id.Length)
            {
                return -1;
            }

            return string.Compare(Id, theItem.Id, StringComparison.Ordinal);
        }


        /// <summary>
        /// Only Ammunition, Armor, Weapon and CastleWeapon have characteristic tables. Other types,
        /// or an Id missing from its table, give null.
        /// </summary>
        public CharacteristicList GetCharacteristics()
        {
            var aGameBalance = GameBalance;
            if (aGameBalance == null)
            {
                return null;
            }

            switch (Type)
            {
                case ItemType.Ammunition:
                    {
                        var aAmmunition = aGameBalance.Ammunitions.Get(Id);
                        if (aAmmunition != null)
                        {
                            return aAmmunition.Charactersitics;
                        }

                        break;
                    }
                case ItemType.Armor:
                    {
                        var aArmor = aGameBalance.Armors.Get(Id);
                        if (aArmor != null)
                        {
                            return aArmor.Charactersitics;
                        }

                        break;
                    }
                case ItemType.Weapon:
                    {
                        var aWeapon = aGameBalance.Weapons.Get(Id);
                        if (aWeapon != null)
                        {
                            return aWeapon.Charactersitics;
                        }

                        break;
                    }
                case ItemType.CastleWeapon:
                    {
                        var aCastleWeapon = aGameBalance.CastleWeapons.Get(Id);
                        if (aCastleWeapon != null)
                        {
                            return aCastleWeapon.Charactersitics;
                        }

                        break;
                    }
            }

            return null;
        }


        /// <summary>
        /// Potion, Eat and Food items all share the Potions table. Types without a case, Armor
        /// among them, return null.
        /// </summary>
        public Effect GetEffect()
        {
            var aGameBalance = GameBalance;
            if (aGameBalance == null)
            {
                return null;
            }

            switch (Type)
            {
                case ItemType.Ammunition:
                    {
                        var aAmmunition = aGameBalance.Ammunitions.Get(Id);
                        if (aAmmunition != null)
                        {
                            return aAmmunition.Effect;
                        }

                        break;
                    }
                case ItemType.Weapon:
                    {
                        var aWeapon = aGameBalance.Weapons.Get(Id);
                        if (aWeapon != null)
                        {
                            return aWeapon.Effect;
                        }

                        break;
                    }
                case ItemType.Potion:
                case ItemType.Eat:
                case ItemType.Food:
                    {
                        var aPotion = aGameBalance.Potions.Get(Id);
                        if (aPotion != null)
                        {
                            return aPotion.Effect;
                        }
                        break;
                    }
                case ItemType.Pet:
                    {
                        var aPet = aGameBalance.Pets.Get(Id);
                        if (aPet != null)
                        {
                            return aPet.Effect;
                        }
                        break;
                    }
            }

            return null;
        }

        /// <summary>
        /// The as cast returns null when TData does not match the table for Type. For example,
        /// Get&lt;Armor&gt;() on a weapon item is null, and FormatArmorSet and
        /// GetGeneralDescription rely on that to probe item kinds.
        /// </summary>
        public TData Get<TData>() where TData : DataBlock
        {
            var aGameBalance = GameBalance;
            if (aGameBalance == null)
            {
                return null;
            }

            switch (this.Type)
            {
                case ItemType.Ammunition:
                {
                        return aGameBalance.Ammunitions.Get(Id) as TData;
                }

                case ItemType.Armor:
                {
                        return aGameBalance.Armors.Get(Id) as TData;
                }

                case ItemType.Weapon:
                {
                        return aGameBalance.Weapons.Get(Id) as TData;
                }

                case ItemType.CastleWeapon:
                {
                        return aGameBalance.CastleWeapons.Get(Id) as TData;
                }

                case ItemType.Potion:
                case ItemType.Food:
                case ItemType.Eat:
                {
                        return aGameBalance.Potions.Get(Id) as TData;
                }

                case ItemType.Pet:
                {
                        return aGameBalance.Pets.Get(Id) as TData;
                }

                case ItemType.Sigil:
                {
                        return aGameBalance.Sigils.Get(Id) as TData;
                }

                case ItemType.Trap:
                {
                        return aGameBalance.Traps.Get(Id) as TData;
                }
            }

            return null;
        }


        /// <summary>
        /// Damage for ammunition and both weapon types, Armor for armor, and None otherwise.
        /// FormatCharacteristics shows this characteristic first.
        /// </summary>
        public CharacteristicType GetPriorityCharacteristic()
        {
            switch (Type)
            {
                case ItemType.Ammunition:
                case ItemType.Weapon:
                case ItemType.CastleWeapon:
                    {
                        return CharacteristicType.Damage;
                    }
                case ItemType.Armor:
                    {
                        return CharacteristicType.Armor;
                    }
            }

            return CharacteristicType.None;
        }


        /// <summary>
        /// Borrows a pooled builder and frees it after copying out the text. For "ID_5" this
        /// returns "&lt;#FECA42&gt;{DESCRIPTION_ID_5}&lt;/color&gt;", and the braces are left for a
        /// later text pass to resolve.
        /// </summary>
        public string GetItemName()
        {
            if (string.IsNullOrEmpty(Id))
            {
                return string.Empty;
            }

            var aStringBuilder = StringBuilderPool.Singleton.Allocate();
            GetItemName(aStringBuilder);
            var aResult = aStringBuilder.ToString();
            StringBuilderPool.Singleton.Free(aStringBuilder);
            return aResult;
        }

        public StringBuilder GetItemName(StringBuilder theText)
        {
            if (string.IsNullOrEmpty(Id))
            {
                return theText;
            }

            theText.Append("<#FECA42>{").Append(GetItemNameId(mId)).Append("}</color>");
            return theText;
        }


        /// <summary>
        /// The Rarity enum name is written as a {Name} placeholder inside a colour tag chosen by
        /// rarity.
        /// </summary>
        public StringBuilder FormatRarity(StringBuilder theBuffer)
        {
            var aColor = string.Empty;
            switch (Rarity)
            {
                case ItemRarity.Common:
                {
                    aColor = "808080";
                    break;
                }
                case ItemRarity.Uncommon:
                {
                    aColor = "339995";
                    break;
                }
                case ItemRarity.Rare:
                {
                    aColor = "0000ff";
                    break;
                }
                case ItemRarity.Mythic:
                {
                    aColor = "993395";
                    break;
                }
                case ItemRarity.Legendary:
                {
                    aColor = "ff6600";
                    break;
                }
            }

            if (theBuffer.Length > 0)
            {
                theBuffer.Append("\n");
            }

            theBuffer.Append("<#").Append(aColor).Append(">{").Append(Rarity).Append("}</color>");
            return theBuffer;
        }

        /// <summary>
        /// Items with DurabilityType None add nothing. Otherwise the value is followed by the
        /// {S_DURABILITY} placeholder.
        /// </summary>
        public StringBuilder FormatDurability(StringBuilder theBuffer)
        {
            if(this.DurabilityType == DurabilityType.None) return theBuffer;

            if (theBuffer.Length > 0)
                theBuffer.Append("\n");

            theBuffer.Append("<#00FF00>").Append(this.Durability).Append("</color> {S_DURABILITY}");
            return theBuffer;
        }

        /// <summary>
        /// Appends the name, then the TextId placeholder on its own line if one is set, then the
        /// rarity line.
        /// </summary>
        public StringBuilder FormatHeader(StringBuilder theBuffer)
        {
            GetItemName(theBuffer);

            if (!string.IsNullOrEmpty(TextId))
            {
                theBuffer.Append("\n{").Append(TextId).Append("}");
            }

            FormatRarity(theBuffer);

            return theBuffer;
        }


        public StringBuilder FormatEffect(StringBuilder theBuffer)
        {
            var aEffect = GetEffect();
            if (aEffect == null)
            {
                return theBuffer;
            }

            aEffect.FormatDescription(theBuffer);

            return theBuffer;
        }


        /// <summary>
        /// The priority characteristic is written first at enlarged size, and every other
        /// characteristic follows on its own line, with the priority id skipped so it is not shown
        /// twice.
        /// </summary>
        public StringBuilder FormatCharacteristics(StringBuilder theBuffer)
        {
            var aCharacteristics = GetCharacteristics();
            if (aCharacteristics == null)
            {
                return theBuffer;
            }

            var aImportantCharacteristicId = (ushort) GetPriorityCharacteristic();

            var aCharacteristic = aCharacteristics.Get(aImportantCharacteristicId);
            if (aCharacteristic != null)
            {
                if (theBuffer.Length > 0)
                {
                    theBuffer.Append("\n");
                }

                theBuffer.Append("<size=120%>");
                // Records the offset just after the size tag so that the first character written
                // by Format can be inspected. A leading '+' or '-' is removed there, so "+25" is
                // shown as "25".
                var aResult = theBuffer.Length;
                aCharacteristic.Format(theBuffer);
                if (aResult < theBuffer.Length)
                {
                    if (theBuffer[aResult] == '+' || theBuffer[aResult] == '-')
                    {
                        theBuffer.Remove(aResult, 1);
                    }
                }

                theBuffer.Append("<size=100%>");
            }

            for (var i = 0; i < aCharacteristics.Count; i++)
            {
                var aItemCharacteristic = aCharacteristics.GetByIndex(i);
                if (aItemCharacteristic.Id == aImportantCharacteristicId)
                {
                    continue;
                }

                if (theBuffer.Length > 0)
                {
                    theBuffer.Append("\n");
                }

                aItemCharacteristic.Format(theBuffer);
            }

            return theBuffer;
        }

        public StringBuilder FormatArmorSet(StringBuilder theBuffer)
        {
            var aArmor = Get<Armor>();
            if (aArmor != null && aArmor.ArmorSet != null)
            {
                aArmor.ArmorSet.FormatTitle(theBuffer);
                aArmor.ArmorSet.FormatCharacterisctics(theBuffer);
            }

            return theBuffer;
        }


        /// <summary>
        /// Sections are appended in a fixed order: header, durability, characteristics, armor set,
        /// effect, then the general description. Each section skips itself when its data is
        /// missing.
        /// </summary>
        public string GetDescription()
        {
            if (string.IsNullOrEmpty(Id))
            {
                return string.Empty;
            }

            var aResult = StringBuilderPool.Singleton.Allocate();

            FormatHeader(aResult);
            FormatDurability(aResult);
            FormatCharacteristics(aResult);
            FormatArmorSet(aResult);
            FormatEffect(aResult);

            aResult.Append(GetGeneralDescription());

            var aText = aResult.ToString();
            StringBuilderPool.Singleton.Free(aResult);
            return aText;
        }

        /// <summary>
        /// Tries the most specific key first. For Id "ID_5" that is "DESCRIPTION_ID_5_MISC". For a
        /// weapon item it then tries "DESCRIPTION_Weapon_" plus the weapon's own Type name, and
        /// finally "DESCRIPTION_Weapon". It returns empty if none of them exists.
        /// </summary>
        public string GetGeneralDescription()
        {
            string aResult;
            {
                var aMiscKey = "DESCRIPTION_" + Id + "_MISC";
                var aLocalization = this.Localization;
                if (aLocalization == null)
                {
                    return string.Empty;
                }

                if (aLocalization.TryGetText(aMiscKey, out aResult))
                {
                    return aResult;
                }
            }

            var aKeyBase = "DESCRIPTION_" + Type;

            var aWeapon = Get<Weapon>();
            if (aWeapon != null)
            {
                var aKey = aKeyBase + "_" + aWeapon.Type;
                if (this.Localization.TryGetText(aKey, out aResult))
                {
                    return aResult;
                }
            }

            var aArmor = Get<Armor>();
            if (aArmor != null)
            {
                var aKey = aKeyBase + "_" + aArmor.Type;
                if (this.Localization.TryGetText(aKey, out aResult))
                {
                    return aResult;
                }

            }

            if (this.Localization.TryGetText(aKeyBase, out aResult))
            {
                return aResult;
            }

            return string.Empty;
        }


        /// <summary>
        /// Handles only the "Item.Name" tag. Without a localization it returns the unresolved
        /// placeholder, such as "{DESCRIPTION_ID_5}". Any other tag returns false with empty text.
        /// </summary>
        public bool TagHandler(string theTag, out string theText)
        {
            switch (theTag)
            {
                case "Item.Name":
                    {
                        theText = Localization != null
                            ? Localization.Get(GetItemNameId(mId))
                            : "{" + GetItemNameId(mId) + "}";
                        return true;
                    }
            }

            theText = string.Empty;
            return false;
        }


        public static string GetItemNameId(string theItemId)
        {
            return "DESCRIPTION_" + theItemId;
        }


        /// <summary>
        /// Every "ID_" occurrence is removed before parsing. So "ID_930" parses to 930, which falls
        /// within 926 to 947 and gives true. "ID_X1" fails to parse and gives false.
        /// </summary>
        public static bool IsPortalFragment(string theItemId)
        {
            var aItemUi = theItemId.Replace("ID_", string.Empty);
            int aItemIndex;
            if (int.TryParse(aItemUi, out aItemIndex))
            {
                return aItemIndex >= 926 && aItemIndex <= 947;
            }

            return false;
        }

        /// <summary>
        /// Orders by Index, with null items sorted after non-null ones. The instance it is called
        /// on is not used.
        /// </summary>
        public int CompareIndex(Item theFirst, Item theSecond)
        {
            if (theFirst == null && theSecond == null)
            {
                return 0;
            }

            if (theFirst == null)
            {
                return 1;
            }

            if (theSecond == null)
            {
                return -1;
            }

            return theFirst.Index.CompareTo(theSecond.Index);
        }
    }
}
