/*
 * Represents one placed trap that links to an item pack by id, using the literal "NULL" for no
 * pack, along with a creature item id, a position and a layer. While linked, the trap holds a
 * reference on the pack and listens for its change and destroy events, so a pack that breaks,
 * empties or is destroyed is detached automatically. The trap's settings are looked up in the game
 * balance by the pack's item id. Pack and settings resolve lazily through the parent TrapGroup's
 * session and balance, and the data block stores a discarded empty-string slot and an optional
 * trailing layer.
 */
using System;

using Engine.Common;
using Engine.Storage;

using UnityEngine;

using Quavetro.Game.Packs;
using Quavetro.Game.Settings;
using Quavetro.Game.Session;
using Quavetro.Game.Utils;

namespace Quavetro.Game.Traps
{
    public partial class Trap : DataBlock, IChild, IOwnerId<int>, IResettable, ITrap02, IDisposable
    {
        public const int InvalidId = -1;

        //Variables(16)---------------------------------------------------------
        private TrapGroup mParent;
        //ports
        private int mId                 = InvalidId;

        /// <summary>
        /// "NULL" is the no-pack value, compared literally in SetPack and IsValidCreature; an empty
        /// or null string is not treated the same by SetPack.
        /// </summary>
        private string mPackId          = "NULL";
        public string CreatureItemId    = "NULL";

        /// <summary>
        /// 9 is the default layer here and in both Set overloads; it is also kept when ReadData
        /// finds no layer in the block.
        /// </summary>
        private int mLayer              = 9;
        public bool IsTaken             = false;

        private TrapBehaviour mBehaviour;
        //instances
        private Settings.Trap mData;
        private Pack mPack;
        //Constructors and Destructor-------------------------------------------
        public Trap()
        {
            mId = InvalidId;
            mPackId = "NULL";
            CreatureItemId = "NULL";
            mPosition = Vector2.zero;
            mLayer = 9;
        }

        object IChild.Parent
        {
            get
            {
                return mParent;
            }
            set
            {
                mParent = value as TrapGroup;
            }
        }

        int IOwnerId<int>.Id
        {
            get
            {
                return mId;
            }

            set
            {
                mId = value;
            }
        }

        string ITrap02.ItemId
        {
            get
            {
                return mPackId;
            }

            set
            {
                mPackId = value;
            }
        }
        //Public handlers-------------------------------------------------------
        //Properties------------------------------------------------------------
        #region Public properties
        public int Id
        {
            get
            {
                return mId;
            }
        }

        public string PackId
        {
            get
            {
                return mPackId;
            }
        }

        public string ItemId
        {
            get
            {
                // Reading Pack resolves it first, so mPack is current when used; without a pack
                // the result is "NULL".
                return Pack != null ? mPack.ItemId : "NULL";
            }
        }

        public int ItemCount
        {
            get
            {
                return Pack != null ? mPack.ItemCount : 0;
            }
        }

        public Vector2 Position
        {
            get
            {
                return mPosition;
            }
        }

        public int Layer
        {
            get
            {
                return mLayer;
            }
        }

        public TrapGroup Parent
        {
            get
            {
                return mParent;
            }
        }

        public Settings.Trap Data
        {
            get
            {
                // Resolves using ItemId, so the settings follow the currently linked pack; the
                // value is null without a balance.
                UpdateTrapData();
                return mData;
            }
        }

        public Pack Pack
        {
            get
            {
                UpdatePack();
                return mPack;
            }
        }

        public string PrefabName
        {
            get
            {
                return Pack != null ? mPack.LootName : string.Empty;
            }
        }

        public int Probability
        {
            get
            {
                return Data != null ? mData.Probability : 0;
            }
        }

        public TrapBehaviour Behaviour
        {
            get
            {
                return mBehaviour;
            }

            set
            {
                mBehaviour = value;
            }
        }

        public bool IsValidCreature
        {
            get
            {
                // A creature is valid only when its id is neither "NULL" nor null or empty.
                return CreatureItemId != "NULL" && string.IsNullOrEmpty(CreatureItemId) == false;
            }
        }

        public GameBalance GameBalance
        {
            get
            {
                return mParent != null ? mParent.GameBalance : null;
            }
        }

        public IGameSession GameSession
        {
            get
            {
                return mParent != null ? mParent.GameSession : null;
            }
        }
        #endregion//Public properties
        //Public methods--------------------------------------------------------
        public override void WriteData(BlockWriter writer)
        {
            // Field order must match ReadData, including the empty string in the second slot,
            // which ReadData reads and discards.
            writer.Write(mId);
            writer.Write(string.Empty);
            writer.Write(mPackId);
            writer.Write(CreatureItemId);
            writer.Write(mPosition);
            writer.Write(mLayer);
        }

        public override void ReadData(BlockReader reader)
        {
            mId = reader.ReadInt();
            reader.ReadString();
            mPackId = reader.ReadString();
            CreatureItemId = reader.ReadString();
            mPosition = reader.ReadVector2();
            // A block that ends before the layer leaves mLayer unchanged, which is 9 after
            // construction.
            if (reader.Eob)
            {
                return;
            }
            mLayer = reader.ReadInt();
        }

        /// <summary>
        /// SetPack(null) releases the pack reference and unsubscribes when a pack id was linked;
        /// the cache is then cleared outright.
        /// </summary>
        public void Dispose()
        {
            mBehaviour = null;
            mData = null;
            SetPack(null);
            mPack = null;
        }

        /// <summary>
        /// Resets the ids to their unset values and the position to Vector2.one; the cached pack,
        /// its subscriptions, the layer and IsTaken are left as they are.
        /// </summary>
        public void Expose()
        {
            mId = InvalidId;
            mPackId = "NULL";
            CreatureItemId = "NULL";
            mPosition = Vector2.one;
        }

        /// <summary>
        /// Uses mData as it stands without resolving it, so this returns null until Data or
        /// UpdateTrapData has run.
        /// </summary>
        public TrapCreature GetCreature(string thePawnId)
        {
            if(mData == null)
            {
                return null;
            }

            return mData.GetCreature(thePawnId);
        }

        /// <summary>
        /// With no session, or with an unknown id, this links no pack, and SetPack then records
        /// "NULL".
        /// </summary>
        public void Set(string thePackId, Vector2 thePosition, int theLayer = 9)
        {
            Pack theItem = GameSession != null ? GameSession.Packs[thePackId] : null;
            Set(theItem, thePosition, theLayer);
        }

        /// <summary>
        /// Repositioning always clears IsTaken, even when the pack stays the same.
        /// </summary>
        public void Set(Pack thePack, Vector2 thePosition, int theLayer = 9)
        {
            mPosition = thePosition;
            mLayer = theLayer;
            IsTaken = false;
            SetPack(thePack);
        }

        /// <summary>
        /// Compares pack ids, not references, so a pack with the current id changes nothing and
        /// adds no second reference. Otherwise the old pack is released and unsubscribed before the
        /// new one is referenced and subscribed, so the trap holds at most one reference.
        /// </summary>
        public void SetPack(Pack thePack)
        {
            string aPackId = thePack != null ? thePack.Id : "NULL";
            bool anUpdate = aPackId != mPackId;
            if(anUpdate)
            {
                mPackId = aPackId;

                if(mPack != null)
                {
                    mPack.ReleaseRef();

                    mPack.ChangeEvent -= OnPackChanged;
                    mPack.DestroyEvent -= OnPackDestroy;
                }

                mPack = thePack;

                if(mPack != null)
                {
                    mPack.AddRef();

                    mPack.ChangeEvent += OnPackChanged;
                    mPack.DestroyEvent += OnPackDestroy;
                }
            }
        }

        /// <summary>
        /// A pack whose durability reaches 0 or that becomes empty is detached, which releases the
        /// trap's reference.
        /// </summary>
        private void OnPackChanged(Pack thePack)
        {
            if(thePack.Durability == 0 || thePack.IsEmpty)
            {
                SetPack(null);
            }
        }

        private void OnPackDestroy(Pack thePack)
        {
            SetPack(null);
        }

        public void UpdateData()
        {
            UpdateTrapData();
            UpdatePack();
        }

        public void UpdateTrapData()
        {
            // The cache is keyed by ItemId, which comes from the pack, so changing the pack also
            // refreshes the settings; mData is cleared first and stays null without a balance.
            if(mData != null && mData.Id == ItemId)
            {
                return;
            }

            mData = null;
            GameBalance theBalance = GameBalance;
            if(theBalance == null)
            {
                return;
            }

            mData = theBalance.Traps[ItemId];
        }

        /// <summary>
        /// Unlike SetPack, this is driven by the stored PackId. The old pack is released before the
        /// session check, so without a session mPack ends null. A newly resolved pack is referenced
        /// and subscribed just as in SetPack.
        /// </summary>
        public void UpdatePack()
        {
            if(mPack != null && mPack.Id == PackId)
            {
                return;
            }

            if(mPack != null)
            {
                mPack.ReleaseRef();

                mPack.ChangeEvent -= OnPackChanged;
                mPack.DestroyEvent -= OnPackDestroy;
                mPack = null;
            }

            IGameSession aSession = GameSession;
            if (aSession == null)
            {
                return;
            }

            mPack = aSession.Packs[PackId];
            if(mPack != null)
            {
                mPack.AddRef();
                mPack.ChangeEvent += OnPackChanged;
                mPack.DestroyEvent += OnPackDestroy;

                // This item-count check runs only when the pack is resolved here, not when it is
                // linked through SetPack.
                if(mPack.ItemCount == 0)
                {
                    mPack.Add(1);
                }
            }
        }
        //Private methods-------------------------------------------------------
    }
}//namespace Quavetro
