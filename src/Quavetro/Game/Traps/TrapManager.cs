/*
 * Keeps one TrapGroup per location and spawns scene objects for traps. Saved data is read with a
 * version header, and the loaded version is handed to each group before it loads. After the
 * session loads, Convert rewrites version 1 and 2 traps to refer to item packs, then UpdateData
 * refreshes every trap. Traps are added or removed by location and id or through the trap's own
 * group, and groups are created on first use. Drop either spawns a trap locally or, in
 * multiplayer, hands it to the session's multiplayer layer.
 */
using Engine.Storage;
using Quavetro.Game.Session;
using Quavetro.Game.Settings;
using System;
using System.Collections.Generic;

using System.IO;
using UnityEngine;
using Quavetro.Game.Utils;


namespace Quavetro.Game.Traps
{
    public class TrapManager : LocationContainer<TrapGroup>
    {
        /// <summary>
        /// Created lazily by GetContainer and destroyed in Dispose; every spawned trap object is
        /// parented under it.
        /// </summary>
        protected GameObject mContainer;
        protected readonly GameBalance mGameBalance;
        private readonly SceneLoader mSceneLoader;

        public const string FileName = "Traps.txt";
        /// <summary>
        /// Both this header reader and the groups treat versions up to 2 as the old layout.
        /// </summary>
        public const uint FileVersion = 3;

        public TrapManager(GameBalance theGameBalance, SceneLoader theSceneLoader)
          : base(FileName)
        {
            this.mGameBalance = theGameBalance;
            this.mSceneLoader = theSceneLoader;
        }

        public GameBalance GameBalance
        {
            get { return mGameBalance; }
        }
        public override uint GetFileVersion()
        {
            return FileVersion;
        }
        public override void Dispose()
        {
            base.Dispose();

            if (mContainer != null)
            {
                UnityEngine.Object.Destroy(mContainer);
            }
            mContainer = null;
        }

        public override void OnSessionLoaded(IGameSession theGameSession)
        {
            // Convert runs first, so UpdateData sees traps that have already been rebound to
            // packs.
            Convert();
            UpdateData();
        }

        // FileVersion migration
        protected override void BeforeLoadItem(TrapGroup theItem)
        {
            // Without this, the group would not know whether to parse the old text layout or to
            // defer to the base loader.
            theItem.FileVersion = this.mLoadedFileVersion;
        }

        public override void ReadData(BlockReader reader)
        {
            mLoadedFileVersion = reader.ReadUInt();
            // The header fields swap order between layouts: up to version 2 the item count comes
            // before the safe flag, and from version 3 the flag comes first.
            if (mLoadedFileVersion <= 2)
            {
                mItemCount = reader.ReadInt();
                ReadSafeFlag(reader);
            }
            else
            {
                ReadSafeFlag(reader);
                mItemCount = reader.ReadInt();
            }
        }

        public Trap AddTrap(Base.Location theLocation)
        {
            var aTrapGroup = Get(theLocation);
            if (aTrapGroup == null)
            {
                // The group for a location is created on first use; null here means it could not
                // be created.
                aTrapGroup = CreateLocation(theLocation);
                if (aTrapGroup == null)
                {
                    return null;
                }
            }
            return aTrapGroup.AddTrap();
        }

        public Trap AddTrap(Base.Location theLocation, int theTrapId)
        {
            var aTrapGroup = Get(theLocation);
            if (aTrapGroup == null)
            {
                aTrapGroup = CreateLocation(theLocation);
                if (aTrapGroup == null)
                {
                    return null;
                }
            }
            // Returns null if the id is already taken in that group.
            return aTrapGroup.AddTrap(theTrapId);
        }

        public bool RemoveTrap(Base.Location theLocation, Trap theTrap)
        {
            var aTrapGroup = Get(theLocation);
            if (aTrapGroup == null)
            {
                return false;
            }
            return aTrapGroup.Remove(theTrap);
        }

        public bool RemoveTrap(Base.Location theLocation, int theTrapId)
        {
            var aTrapGroup = Get(theLocation);
            if (aTrapGroup == null)
            {
                return false;
            }
            return aTrapGroup.Remove(theTrapId);
        }

        public bool RemoveTrap(Trap theTrapData)
        {
            // Uses the trap's own group, so no location is needed; a trap that is not in a group
            // gives false.
            if (theTrapData.Parent == null)
            {
                return false;
            }
            return theTrapData.Parent.Remove(theTrapData);
        }

        public Trap GetTrap(Base.Location theLocation, int theTrapId)
        {
            var aTrapGroup = Get(theLocation);
            return aTrapGroup != null ? aTrapGroup[theTrapId] : null;
        }

        public bool TryGetTrap(Base.Location theLocation, int theTrapId, out Trap theTrapData)
        {
            theTrapData = null;
            var aTrapGroup = Get(theLocation);
            // theTrapData stays null when the location has no group.
            return aTrapGroup != null && aTrapGroup.TryGetItem(theTrapId, out theTrapData);
        }

        public GameObject GetContainer()
        {
            if (mContainer != null)
            {
                return mContainer;
            }
            // The same object is reused on later calls until Dispose clears it.
            mContainer = new GameObject("TrapContainer");
            return mContainer;
        }

        /// <summary>
        /// Instatiate trap to world scene
        /// </summary>
        public GameObject InstatiateTrap(Trap theTrap)
        {
            // Returns null when there is no trap or prefab name, or when the prefab cannot be
            // created.
            if (theTrap == null ||
                string.IsNullOrEmpty(theTrap.PrefabName))
            {
                return null;
            }
            var aContainer = GetContainer();
            var aTrapObject = Utility.CreateInstance(theTrap.PrefabName, aContainer);
            if (aTrapObject == null)
            {
                Debug.LogWarningFormat("Can't instantiate prefab '{0}'", theTrap.PrefabName);
                return null;
            }
            aTrapObject.name = theTrap.PrefabName;
            var aBehaviour = aTrapObject.GetComponent<TrapBehaviour>();
            if (aBehaviour != null)
            {
                aBehaviour.Initialize(theTrap);
            }
            // The object's layer is always set to 9, whatever layer is stored on the trap.
            aTrapObject.layer = 9;
            aTrapObject.transform.position = theTrap.Position;
            return aTrapObject;
        }
        /// <summary>
        /// Instatiate traps to world scene
        /// </summary>
        public bool InstatiateTraps(Base.Location theLocation)
        {
            var aTrapGroup = Get(theLocation);
            if (aTrapGroup == null)
            {
                // Returns false only when the location has no group; a failed instantiation of a
                // single trap does not change the result.
                return false;
            }
            foreach (var aTrapData in aTrapGroup)
            {
                InstatiateTrap(aTrapData);
            }
            return true;
        }


        public GameObject Create(Packs.Pack thePack, Vector2 thePosition, int theLayer)
        {
            // The trap goes into the group of the location the scene loader currently reports.
            var aTrapData = AddTrap(mSceneLoader.location);
            aTrapData.Set(thePack, thePosition, theLayer);
            return InstatiateTrap(aTrapData);
        }

        public GameObject Drop(Item theItem, int theItemCount, Vector3 thePosition, int theLayer = 9)
        {
            if (theItem == null ||
                mGameSession == null)
            {
                return null;
            }

            // Create item pack to support multiplayer mode.
            var aPack = mGameSession.Packs.Create(theItem.Id, theItemCount, "NULL");
            // The Vector3 position converts to Vector2 here, so its z component is dropped; for
            // example (1, 2, 5) becomes (1, 2).
            return Drop(aPack, thePosition, theLayer);
        }

        public GameObject Drop(Packs.Pack thePack, Vector2 thePosition, int theLayer = 9)
        {
            if (thePack == null)
            {
                return null;
            }

            if (!GM.IsMultiplayer())
            {
                // In single player the trap is spawned at once and the new object is returned.
                return Create(thePack, thePosition, theLayer);
            }

            // In multiplayer nothing is spawned here and null is returned; the position, pack and
            // layer go to the multiplayer layer.
            mGameSession.Multiplayer.SetTrap(thePosition, thePack, theLayer);
            return null;
        }

        public void UpdateData()
        {
            foreach (var aTrapGroup in this)
            {
                aTrapGroup.UpdateData();
            }
        }

        /// <summary>
        /// Convert custom data.
        /// </summary>
        protected bool Convert()
        {
            // Nothing is converted when the saved version matches FileVersion; otherwise this
            // returns true, even if no trap needed changing.
            if (!IsFileVersionDefferent)
            {
                return false;
            }

            // Versions 1, 2
            if (LoadedFileVersion <= 2)
            {
                // The pack store's safe flag is marked correct before packs are created for the
                // converted traps.
                GameSession.Packs.SafeFlag
                    = Engine.Storage.SafeDataBlock.SafeFlags.Correct;

                foreach (var aTrapGroup in this)
                {
                    foreach (var aTrapData in aTrapGroup)
                    {
                        // Old traps are read through ITrap02 to get the item id they stored.
                        var aData = (ITrap02)aTrapData;

                        // Each old trap becomes a pack of one item; if the pack cannot be created,
                        // the trap is left unchanged.
                        var aPack = GameSession.Packs.Create(aData.ItemId, 1, "NULL");
                        if (aPack == null)
                        {
                            continue;
                        }
                        // Convert creature trap.
                        aTrapData.Set(aPack.Id, aTrapData.Position, aTrapData.Layer);
                    }
                }
            }
            return true;
        }
    }
}
