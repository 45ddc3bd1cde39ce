/*
 * Editor screen for the bot settings held in the game balance. It lists bot minds, and for each
 * mind draws its hour-range timers, a foldout of chest item chances and a foldout of its evolution
 * timeline. Timeline keys go through a dispatcher that switches on the key's reported type and
 * calls a type-specific overload, which edits that key's data in place. Mind and key names are
 * rewritten from list position on every draw, and Load and Save pass straight to the settings
 * object.
 */
using Quavetro.Game.Bot;
using Quavetro.Game.Items;
using Quavetro.Game.Settings;

namespace Quavetro.Game.Utils
{
    public class GEBots : GEEditor
    {
        /// <summary>
        /// Holds the bot settings object taken from the game balance in the constructor, so edits
        /// below change that object directly and Save writes it.
        /// </summary>
        private BotSettings mBotData;
        /// <summary>
        /// Key type picked in the 'Add key type' field. It persists between draws and is read by
        /// the factory given to the timeline list, so a new key gets whatever type is shown when it
        /// is added.
        /// </summary>
        private Bot.Evolution.Key.Type type;
        private int mSelectedMind = -1;

        public GEBots(string name) : base(name)
        {
            mBotData = Kernel.GameBalance.Bots;
        }

        public override void DrawUI()
        {
            base.DrawUI();

            // Mind names are rebuilt from list position on every draw, so after a removal or
            // reorder the labels still run 'mind_0', 'mind_1' and so on, and any stored name is
            // overwritten.
            for (int i = 0; i < mBotData.mBotMinds.Count; i++)
            {
                mBotData.mBotMinds[i].name = "mind_" + i.ToString();
            }

            DrawIList<BotMind, int>(mBotData.mBotMinds, ref mSelectedMind, DrawMind, GetMindName);
        }

        private void DrawMind(BotMind mind, int index)
        {
            mind.RespawnDuration = DrawRange("Respawn Duration (h)", mind.RespawnDuration);
            mind.RepairPeriod = DrawRange("Repair Period (h)", mind.RepairPeriod);
            mind.CollectingPeriod = DrawRange("Collecting Period (h)", mind.CollectingPeriod);
            mind.AttackPeriod = DrawRange("Attack Period (h)", mind.AttackPeriod);
            mind.CastleUpgradePeriod = DrawRange("Castle Upgrade Period (h)", mind.CastleUpgradePeriod);
            mind.ChestItemsPeriod = DrawRange("Chest Items Period (h)", mind.ChestItemsPeriod);

            var foldout = ShowFoldout("Chest Items");

            if (foldout)
                DrawIList<ItemChance, int>(mind.ChestItems, ref mind.SelectedItem, DrawWorkshopChestItem, GetWorkshopChestItemName);

            foldout = ShowFoldout("Timeline Evolution");

            if (foldout)
            {
                // Timeline keys are renamed the same way, so the third key is always 'key_2'.
                for (var i = 0; i < mind.EvolutionTimeline.Count; i++)
                {
                    mind.EvolutionTimeline[i].name = "key_" + i;
                }

                GEBeginIndent();
                type = FieldEnum("Add key type", type);
                GEEndIndent();
                // The id 'BTL' plus the mind index keeps each mind's timeline list distinct. The
                // lambda creates a key of the type currently chosen above.
                DrawIList<Bot.Evolution.Key, byte>(mind.EvolutionTimeline.mKeys, ref mind.SelectedItem, DrawKey, GetKeyName, "BTL" + index, () => mind.EvolutionTimeline.CreateKey(type));
            }
        }

        private string GetMindName(BotMind mind, int theIndex) => mind.name;

        private void DrawKey(Bot.Evolution.Key key, int index)
        {
            key.Range = DrawRange("Time Range (h)", key.Range);

            // Each case casts with 'as' to the concrete key class and calls the matching overload.
            // A type with no case draws only its time range.
            switch (key.GetKeyType())
            {
                case Bot.Evolution.Key.Type.Castle:
                    DrawKey(key as Bot.Evolution.KeyCastle);
                    break;
                case Bot.Evolution.Key.Type.Inventory:
                    DrawKey(key as Bot.Evolution.KeyInventory);
                    break;
                case Bot.Evolution.Key.Type.Experience:
                    DrawKey(key as Bot.Evolution.KeyExperience);
                    break;
                case Bot.Evolution.Key.Type.Support:
                    DrawKey(key as Bot.Evolution.KeySupport);
                    break;
                case Bot.Evolution.Key.Type.Workshop:
                    DrawKey(key as Bot.Evolution.KeyWorkshop);
                    break;
                case Bot.Evolution.Key.Type.DungeonDigging:
                    DrawKey(key as Bot.Evolution.KeyDungeonDigging);
                    break;
                case Bot.Evolution.Key.Type.Flora:
                    DrawKey(key as Bot.Evolution.KeyFlora);
                    break;
                case Bot.Evolution.Key.Type.Money:
                    DrawKey(key as Bot.Evolution.KeyMoney);
                    break;
                case Bot.Evolution.Key.Type.WorkshopChest:
                    DrawKey(key as Bot.Evolution.KeyWorkshopChest);
                    break;
            }
        }

        /// <summary>
        /// The label joins the position-based name with the key type, e.g. a third key of type
        /// Money shows as 'key_2_Money'.
        /// </summary>
        private string GetKeyName(Bot.Evolution.Key key, int theIndex) => key.name + "_" + key.GetKeyType().ToString();

        private void DrawKey(Bot.Evolution.KeyCastle key)
        {
        }

        private void DrawKey(Bot.Evolution.KeyInventory key)
        {
            IndentLevel++;
            // The foldout label includes type and range, so same-type keys at different times get
            // separate labels.
            var foldout = ShowFoldout("items " + key.KeyType + " " + key.Range);

            if (foldout)
                DrawIList<ItemPack, int>(key.Items, ref key.mSelectedItem, DrawInventoryItem, GetInventoryItemName);

            IndentLevel--;
        }

        private void DrawInventoryItem(ItemPack theItem, int theIndex)
        {
            ItemImageField(theItem.ItemId);
            theItem.ItemId = Field("Item Id", theItem.ItemId);
        }

        private string GetInventoryItemName(ItemPack theItem, int theIndex) => theItem.ItemId;

        private void DrawKey(Bot.Evolution.KeyWorkshopChest key)
        {
            IndentLevel++;
            var foldout = ShowFoldout("items " + key.KeyType + " " + key.Range);

            if (foldout)
                DrawIList<ItemChance, int>(key.Items, ref key.mSelectedItem, DrawWorkshopChestItem, GetWorkshopChestItemName);

            IndentLevel--;
        }

        private void DrawWorkshopChestItem(ItemChance theItem, int theIndex)
        {
            ItemImageField(theItem.ItemId);
            theItem.ItemId = Field("Item Id", theItem.ItemId);
            theItem.ItemCount.Min = Field("Item Count Min", theItem.ItemCount.Min);
            theItem.ItemCount.Max = Field("Item Count Max", theItem.ItemCount.Max);
            theItem.Chance = Field("Chance (0..100)", theItem.Chance);
        }

        private string GetWorkshopChestItemName(ItemChance theItem, int theIndex) => theItem.ItemId;

        private void DrawKey(Bot.Evolution.KeyWorkshop key)
        {
            IndentLevel++;
            var foldout = ShowFoldout("items " + key.KeyType + " " + key.Range);

            if (foldout)
            {
                // Add/remove controls get a new Item as the template. Entries are then edited in
                // place by index, with no per-entry selection.
                DrawAddRemoveButton("item", key.mItems, new Bot.Evolution.KeyWorkshop.Item());

                for (var i = 0; i < key.mItems.Count; i++)
                {
                    key.mItems[i].type = FieldEnum("Workshop type", key.mItems[i].type);
                    key.mItems[i].level = Field("level", key.mItems[i].level);
                }
            }

            IndentLevel--;
        }

        /// <summary>
        /// Unlike the other list-holding keys, experience items are drawn without a foldout or
        /// extra indent.
        /// </summary>
        private void DrawKey(Bot.Evolution.KeyExperience key) => DrawIList<Bot.Evolution.KeyExperience.Item, int>(key.Items, ref key.mSelectedItem, DrawExperienceItem, GetExperienceItemName);

        private void DrawExperienceItem(Bot.Evolution.KeyExperience.Item item, int index)
        {
            item.type = FieldEnum("Exp type", item.type, true);
            item.value = Field("Value", item.value);
        }

        private string GetExperienceItemName(Bot.Evolution.KeyExperience.Item item, int theIndex) => item.type.ToString();

        private void DrawKey(Bot.Evolution.KeySupport key)
        {
            IndentLevel++;
            var foldout = ShowFoldout("items " + key.KeyType + " " + key.Range);

            if (foldout)
            {
                DrawAddRemoveButton("item", key.mItems, new Bot.Evolution.KeySupport.Item());

                for (var i = 0; i < key.mItems.Count; i++)
                {
                    key.mItems[i].side = FieldEnum("Side", key.mItems[i].side);
                    key.mItems[i].type = FieldEnum("Type", key.mItems[i].type);
                }
            }

            IndentLevel--;
        }

        private void DrawKey(Bot.Evolution.KeyDungeonDigging key) => key.Floor = Field("Floor", key.Floor);

        private void DrawKey(Bot.Evolution.KeyFlora key)
        {
        }

        /// <summary>
        /// Money is a range, edited the same way as the time range.
        /// </summary>
        private void DrawKey(Bot.Evolution.KeyMoney key) => key.Money = DrawRange("Money", key.Money);

        public override void Load() => mBotData.Load();

        public override void Save() => mBotData.Save();
    }
}
