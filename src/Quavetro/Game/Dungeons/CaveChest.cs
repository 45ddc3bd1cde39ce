/*
 * Chest whose lock state is the enabled state of the 2D collider on its chest object, and whose
 * storage can be refilled from a loot pack.
 */
using Quavetro.Game.Chests;
using Quavetro.Game.Loots;

namespace Quavetro.Game.Dungeons
{
    public class CaveChest : ChestBehaviour
    {
        public void Lock()
        {
            if (chest != null && chest.GetComponent<UnityEngine.Collider2D>() != null)
                chest.GetComponent<UnityEngine.Collider2D>().enabled = false;
        }

        public void Unlock()
        {
            if (chest != null && chest.GetComponent<UnityEngine.Collider2D>() != null)
                chest.GetComponent<UnityEngine.Collider2D>().enabled = true;
        }

        /// <summary>
        /// Empties the storage, then adds each item and count from the pack in order. It stops at
        /// the first entry the storage reports as not added (result of zero or less), so later
        /// entries are dropped. Does nothing when mChest is null.
        /// </summary>
        public void Add(LootPack pack)
        {
            if (mChest == null) return;

            mChestStorage.RemoveAllItems();
            foreach (var item in pack)
            {
                if (mChestStorage.AddItem(item.Key, item.Value) <= 0)
                    break;
            }
        }
    }
}
