/*
 * Ties a boss creature to the cave chest that holds its reward. Initialize finds the chest by the
 * creature's location and chest id and locks it. DropLoot later clears, refills and unlocks that
 * chest with level-filtered loot, or falls back to the creature's own drop when no chest was
 * found. After that, DropLoot may move one random pack from the last attacker's team prize storage
 * to that attacker and then recompute the shared creature level. OnDeath only plays a sound, and
 * OnDestroy clears both references.
 */
using System;
using UnityEngine;
using Quavetro.Game;
using Quavetro.Game.Chests;
using Quavetro.Game.Items;
using Quavetro.Game.Storages;
using Quavetro.Game.Utils;
using Quavetro.Game.Packs;
using Quavetro.Game.UI.Forms;

namespace Quavetro.Game.Fauna
{
    public class BossBehaviour: MonoBehaviour
    {
        /// <summary>
        /// Set by Initialize; DropLoot does nothing while it is null.
        /// </summary>
        protected CreatureBehaviour mBehaviour = null;
        /// <summary>
        /// Stays null when the chest manager or the chest is missing, which sends DropLoot to the
        /// creature's ordinary drop.
        /// </summary>
        protected Chest             mCaveChest = null;

        private void OnDestroy()
        {
            mBehaviour = null;
            mCaveChest = null;
        }

        public void Initialize(CreatureBehaviour theBehaviour)
        {
            mBehaviour = theBehaviour;
            if (mBehaviour != null)
            {
                var chestManager = mBehaviour.GameSession.Chests;
                if (chestManager == null)
                    return;

                mCaveChest = mBehaviour.GameSession.Chests.GetChest(mBehaviour.Creature.Location, mBehaviour.Creature.ChestId);
                if (mCaveChest != null)
                {
                    // Kept locked while the boss lives; DropLoot unlocks it.
                    mCaveChest.Locked = true;
                }
                else
                {
                    Debug.Log("Boss chest not found! Floor=" + mBehaviour.Creature.DungeonFloor);
                }
            }
        }

        public void DropLoot()
        {
            if (mBehaviour == null)
                return;

            if (mCaveChest == null)
            {
                mBehaviour.DropLoot();
            }
            else
            {
                ItemSet itemSet = ItemSetPool.Singleton.Allocate();

                if (mBehaviour.Data != null && mBehaviour.Data.LootItems != null)
                {
                    var rareFilter = DropItemsFilters.CreateRareFilter(mBehaviour.GameBalance);
                    var levelFilter = DropItemsFilters.CreateFilterByLevel();

                    // Only entries that pass the level filter for the creature's level are added,
                    // and each entry is cast to ItemChanceLevel for that filter.
                    itemSet.Fill(mBehaviour.Data.LootItems, (ItemChance item) => { return levelFilter((ItemChanceLevel)item, mBehaviour.Creature.Level); });
                }

                mCaveChest.Locked = false;
                // Old contents are cleared first, so the chest holds only this kill's loot; the
                // pooled set goes back to the pool after AddItems.
                mCaveChest.Storage.RemoveAllItems();
                mCaveChest.Storage.AddItems(itemSet);
                ItemSetPool.Singleton.Free(itemSet);

                if (Kernel.GameSession.IsMultiplayer)
                {
                    Kernel.Multiplayers.DungeonChestOpen(mCaveChest.Id);
                }
            }

            var gameSession         = mBehaviour.GameSession;
            var gameBalance         = mBehaviour.GameBalance;
            var lastWhoHitActor     = mBehaviour.LastWhoHit;
            // The int overload of Range excludes its upper bound, so rnd is 1 to 99; with
            // PrizeChance 30 the prize branch runs for rnd 1 to 29.
            int rnd                 = UnityEngine.Random.Range(1, 100);

            if (gameBalance.Teams.PrizeChance > rnd)
            {
                if (mBehaviour.LastWhoHit != null)
                {
                    Cell attacherCell = lastWhoHitActor.Team.PrizeStorage.GetRandomNonEmptyCell();
                    if (attacherCell != null)
                    {
                        var pack = attacherCell.Pack;

                        // The extra reference keeps the pack held while it leaves the cell and is
                        // handed on, and it is released at the end of this block.
                        pack.AddRef();
                        attacherCell.RemovePack();

                        int itemCount = pack.ItemCount;
                        int numAdded = lastWhoHitActor.AddPack(pack);
                        // AddPack returns how many items the actor took; for example 5 items with
                        // 3 taken leaves 2, so the pack is dropped at the creature's location
                        // toward the attacker.
                        int numDropped = itemCount - numAdded;
                        if (numDropped > 0)
                        {
                            if (mBehaviour.Creature != null)
                            {
                                gameSession.Loots.Drop(mBehaviour.Creature.Location, pack, lastWhoHitActor.Position);
                            }
                        }

                        if (numAdded > 0)
                        {
                            if (lastWhoHitActor == gameSession.Actors.Player)
                            {
                                GameForm.LogItemAdded(pack.ItemId, numAdded);
                            }
                        }

                        pack.ReleaseRef();
                    }
                }

                // The creature level is recomputed from the teams whenever the prize roll
                // succeeds, even if no pack moved, and is sent to the other players in
                // multiplayer.
                gameSession.Fauna.CreaturesLevel = gameSession.Teams.GetCreaturesLevel();
                if (gameSession.IsMultiplayer)
                {
                    gameSession.Multiplayer.SetCreaturesLevel(gameSession.Fauna.CreaturesLevel);
                }
            }
        }

        public void OnDeath()
        {
            // Plays the win sound unless the death is marked silent.
            if (!mBehaviour.SilentDeath)
                Kernel.SoundManager.Play("win_player");
        }
    }
}
