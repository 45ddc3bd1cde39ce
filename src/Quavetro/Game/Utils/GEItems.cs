/*
 * Editor page for the game balance item list. DrawItem shows the fields of one Item, with the
 * trader level only for shop items and the durability only when the durability type is not None.
 * ExportIconsList loads every sprite under the ICONS path and writes the sprite names, one per
 * line, to exportIconList.txt in the project folder. A name gets a "+ " prefix when some item's Id
 * equals it.
 */
using System;
using System.IO;
using System.Linq;
using Quavetro.Game.Base;
using Quavetro.Game.Settings;

namespace Quavetro.Game.Utils
{
    public class GEItems : GEBaseItems<Item>
    {
        public const string Name = "Items";

        public GEItems() : 
            base("Items")
        {
            mList = Kernel.GameBalance.Items;
            mTitle = Name;
        }

        /// <summary>
        /// Hidden fields such as TraderLevel or Durability keep their stored values; turning off
        /// IsShop or choosing DurabilityType.None does not reset them.
        /// </summary>
        public override void DrawItem(Item theItem, int theIndex)
        {
            ItemImageField(theItem.Id);
            ((Engine.Common.IOwnerId<string>)theItem).Id = Field("Id", theItem.Id);
            
            theItem.Index = Field("Index", theItem.Index);
            theItem.LootName = Field("Loot name", theItem.LootName);
            theItem.Type = FieldEnum("Type", theItem.Type);
            theItem.StackSize = Field("Items count in stack", theItem.StackSize);

            theItem.Cost = Field("Cost", theItem.Cost);
            theItem.Rarity = FieldEnum("Rarity", theItem.Rarity);
            theItem.TextId = Field("Text Id", theItem.TextId);

            theItem.IsShop = Field("Is Shop?", theItem.IsShop);
            if (theItem.IsShop)
                theItem.TraderLevel = Field("Trader level", theItem.TraderLevel);

            theItem.DurabilityType = FieldEnum("Durability Type", theItem.DurabilityType);
            if (theItem.DurabilityType != DurabilityType.None)
                theItem.Durability = Field("Durability", theItem.Durability);
        }

        private void ExportIconsList()
        {
            var iconSprites = new SpriteLoader();
            iconSprites.Load(Kernel.Paths.Get("ICONS"));
            var res = iconSprites.GetAllNames();
                
            // The parent of Application.dataPath is taken as the project folder, so the file lands
            // beside the assets folder.
            var projectPath = Directory.GetParent(UnityEngine.Application.dataPath).FullName;
            using (var writer = new StreamWriter(projectPath + "/exportIconList.txt"))
            {
                // Each sprite name is checked by a linear scan over the items that stops at the
                // first match. For sprites "a" and "b" with only item "b" present, the lines
                // written are "a" and "+ b".
                for (int i = 0; i < res.Length; i++)
                {
                    var res1 = false;
                    foreach (var sprite in mList)
                    {
                        if (sprite.Id == res[i])
                        {
                            writer.WriteLine("+ " + res[i]);
                            res1 = true;
                            break;
                        }
                    }
                    
                    if(!res1)
                        writer.WriteLine(res[i]);
                }
		
                writer.Close();
            }

            iconSprites.Dispose();
        }
    }
}
