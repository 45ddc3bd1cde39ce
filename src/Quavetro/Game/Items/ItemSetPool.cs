using Engine.Collections;
using Engine.Storage.Collections;

namespace Quavetro.Game.Items
{
    public class ItemSetPool : Pool<ItemSet>
    {
        /// <summary>
        /// Shared pool of ItemSet instances. The protected constructor prevents outside instances.
        /// </summary>
        public static readonly ItemSetPool Singleton = new ItemSetPool();

        protected ItemSetPool()
        { }
    }
}
