using System;
using Engine.Common;
using Engine.Storage;
using UnityEngine;
using Quavetro.Game.Packs;
using Quavetro.Game.Session;

namespace Quavetro.Game.Loots
{
	/// <summary>
	/// An item pack lying on the ground of a location. The loot keeps the pack
	/// by id (holding a reference on it) with its place, view set and layer.
	/// It lives LifeTime seconds of play; then, or when its pack is gone, it is
	/// no longer live and the LootManager removes it.
	/// Versions up to 3 stored an item id and count instead of a pack (ILoot03);
	/// LootManager.Convert turns them into packs.
	/// </summary>
	public class Loot : DataBlock, IChild, IOwnerId<int>, ILoot03, IDisposable
	{
		public const int InvalidId = -1;
		public const float LifeTime = 1200.0f;

		#region Fields

		private LootGroup mParent;
		private int mId = InvalidId;
		private string mPackId = Pack.InvalidId;
		private int mItemCount;
		private Vector2 mPosition = Vector2.zero;
		private int mViewSet;
		private int mLayer = 9;
		private float mTime;
		private Pack mPack;
		private LootBehaviour mBehaviour;

		/// <summary>
		/// Set by the multiplayer server while a player takes the loot.
		/// </summary>
		public bool IsTaken;

		/// <summary>
		/// Version of the file the loot is read from (set by its group).
		/// </summary>
		internal uint FileVersion = LootManager.FileVersion;

		#endregion

		#region IChild, IOwnerId, ILoot03

		object IChild.Parent
		{
			get { return mParent; }
			set { mParent = value as LootGroup; }
		}

		int IOwnerId<int>.Id
		{
			get { return mId; }
			set { mId = value; }
		}

		string ILoot03.ItemId
		{
			get { return mPackId; }
			set { mPackId = value; }
		}

		int ILoot03.ItemCount
		{
			get { return mItemCount; }
			set { mItemCount = value; }
		}

		#endregion

		#region Properties

		public int Id
		{
			get { return mId; }
		}

		public LootGroup Parent
		{
			get { return mParent; }
		}

		public IGameSession GameSession
		{
			get { return mParent != null ? mParent.GameSession : null; }
		}

		public Pack Pack
		{
			get
			{
				UpdatePack();
				return mPack;
			}
		}

		public Vector2 Position
		{
			get { return mPosition; }
		}

		public int Layer
		{
			get { return mLayer; }
		}

		public string PrefabName
		{
			get { return Pack != null ? mPack.LootName : string.Empty; }
		}

		public bool IsLive
		{
			get { return mTime < LifeTime && Pack != null && !mPack.IsEmpty; }
		}

		public LootBehaviour Behaviour
		{
			get { return mBehaviour; }
			set { mBehaviour = value; }
		}

		#endregion

		#region Methods

		public void Set(string thePackId, Vector2 thePosition, int theViewSet, int theLayer)
		{
			IGameSession aSession = GameSession;
			Set(aSession != null ? aSession.Packs[thePackId] : null, thePosition, theViewSet, theLayer);
		}

		public void Set(Pack thePack, Vector2 thePosition, int theViewSet, int theLayer)
		{
			mPosition = thePosition;
			mViewSet = theViewSet;
			mLayer = theLayer;
			mTime = 0.0f;
			IsTaken = false;
			SetPack(thePack);
		}

		/// <summary>
		/// Puts the pack in the loot, releasing the reference on the previous one.
		/// </summary>
		public void SetPack(Pack thePack)
		{
			if (ReferenceEquals(thePack, mPack) && (thePack != null || mPackId == Pack.InvalidId))
			{
				return;
			}

			if (mPack != null)
			{
				Pack aPack = mPack;
				DetachPack();
				aPack.ReleaseRef();
			}

			mPackId = thePack != null ? thePack.Id : Pack.InvalidId;
			AttachPack(thePack);
		}

		public void Update(float theDelta)
		{
			mTime += theDelta;
		}

		public void UpdateData()
		{
			UpdatePack();
		}

		/// <summary>
		/// Finds the pack by its id in the session packs when it is not taken yet.
		/// </summary>
		public void UpdatePack()
		{
			if (mPack != null && mPack.Id == mPackId)
			{
				return;
			}

			if (mPack != null)
			{
				Pack aPack = mPack;
				DetachPack();
				aPack.ReleaseRef();
			}

			IGameSession aSession = GameSession;
			if (aSession == null || mPackId == Pack.InvalidId)
			{
				return;
			}

			AttachPack(aSession.Packs[mPackId]);
		}

		public override void ReadData(BlockReader reader)
		{
			mId = reader.ReadInt();
			mPackId = reader.ReadString();
			if (FileVersion <= 3)
			{
				mItemCount = reader.ReadInt();
			}
			mPosition = reader.ReadVector2();
			if (reader.Eob)
			{
				return;
			}
			mViewSet = reader.ReadInt();
			mLayer = reader.ReadInt();
			if (reader.Eob)
			{
				return;
			}
			mTime = reader.ReadFloat();
		}

		public override void WriteData(BlockWriter writer)
		{
			writer.Write(mId);
			writer.Write(mPackId);
			writer.Write(mPosition);
			writer.Write(mViewSet);
			writer.Write(mLayer);
			writer.Write(mTime);
		}

		public override void Expose()
		{
			mId = InvalidId;
			mPackId = Pack.InvalidId;
			mItemCount = 0;
			mPosition = Vector2.zero;
			mViewSet = 0;
			mLayer = 9;
			mTime = 0.0f;
			IsTaken = false;
		}

		/// <summary>
		/// Forgets the pack and the behaviour; the reference on the pack stays with the saved data.
		/// </summary>
		public override void Dispose()
		{
			DetachPack();
			mBehaviour = null;
		}

		#endregion

		#region Private

		private void AttachPack(Pack thePack)
		{
			mPack = thePack;
			if (mPack != null)
			{
				mPack.AddRef();
				mPack.DestroyEvent += OnPackDestroy;
			}
		}

		private void DetachPack()
		{
			if (mPack != null)
			{
				mPack.DestroyEvent -= OnPackDestroy;
				mPack = null;
			}
		}

		private void OnPackDestroy(Pack thePack)
		{
			DetachPack();
			mPackId = Pack.InvalidId;
		}

		#endregion
	}
}
