/*
 * One shared pool of ItemPack objects, from which ItemSet allocates packs and to which it frees
 * them.
 */
using Engine.Collections;
using Engine.Storage.Collections;

namespace Quavetro.Game.Items
{
    public class ItemPackPool : Pool<ItemPack>
    {
        public static readonly ItemPackPool Singleton = new ItemPackPool();

        protected ItemPackPool() 
        { }
    }
}
