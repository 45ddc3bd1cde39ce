/*
 * A storable list of item chances; being enumerable, it can feed ItemSet.Fill.
 */
using System.Collections.Generic;
using Engine.Collections;
using Engine.Storage.Collections;

namespace Quavetro.Game.Items
{
    public class ItemChanceSet : Engine.Storage.Collections.List<ItemChance>
    {
        public ItemChanceSet()
            : base(true)
        { }
    }
}
