/*
 * An ItemPack with a copy constructor that takes the item id and count from another ingredient.
 */
using Quavetro.Game.Items;

namespace Quavetro.Game.Settings
{
    public class Ingredient: ItemPack
    {
        public Ingredient() { }

        public Ingredient(Ingredient theEtalon)
        {
            ItemId = theEtalon.ItemId;
            ItemCount = theEtalon.ItemCount;
        }
    }
}
