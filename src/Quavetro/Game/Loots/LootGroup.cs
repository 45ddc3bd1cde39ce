using Engine.Common;
using Engine.Storage;
using Quavetro.Game.Base;
using Quavetro.Game.Session;

using Dictionary = Engine.Storage.Collections.Dictionary<int, Quavetro.Game.Loots.Loot>;

namespace Quavetro.Game.Loots
{
	/// <summary>
	/// The loots lying in one location, kept by their ids. Its block holds the
	/// loot count and the location, the loots' blocks follow.
	/// </summary>
	public class LootGroup : Dictionary, IChild, IOwnerId<Location>
	{
		private LootManager mParent;
		private Location mLocation = Location.Unknown;

		/// <summary>
		/// Version of the file the group is read from (set by the LootManager).
		/// </summary>
		public uint FileVersion = LootManager.FileVersion;

		public LootGroup() : base(true) { }

		#region IChild, IOwnerId

		object IChild.Parent
		{
			get { return mParent; }
			set { mParent = value as LootManager; }
		}

		Location IOwnerId<Location>.Id
		{
			get { return mLocation; }
			set { mLocation = value; }
		}

		#endregion

		#region Properties

		public Location Location
		{
			get { return mLocation; }
		}

		public LootManager Parent
		{
			get { return mParent; }
		}

		public IGameSession GameSession
		{
			get { return mParent != null ? mParent.GameSession : null; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Adds an empty loot under a new id.
		/// </summary>
		public Loot AddLoot()
		{
			return Add(GetUniqueItemId());
		}

		/// <summary>
		/// Adds an empty loot under the given id (the server's one); null when the id is taken.
		/// </summary>
		public Loot Add(int theLootId)
		{
			if (theLootId == Loot.InvalidId || Contains(theLootId))
			{
				return null;
			}

			Loot aLoot = new Loot();
			((IOwnerId<int>)aLoot).Id = theLootId;
			return Add(aLoot) ? aLoot : null;
		}

		/// <summary>
		/// Removes the loot from the location, releasing its pack.
		/// </summary>
		public override bool Remove(Loot theLoot)
		{
			if (theLoot == null || !ReferenceEquals(theLoot.Parent, this))
			{
				return false;
			}

			theLoot.SetPack(null);
			return base.Remove(theLoot);
		}

		public bool TryGetLoot(int theLootId, out Loot theLoot)
		{
			return TryGetItem(theLootId, out theLoot);
		}

		public void UpdateData()
		{
			foreach (Loot aLoot in this)
			{
				aLoot.UpdateData();
			}
		}

		#endregion

		#region Dictionary

		protected override int GetUniqueItemId()
		{
			int anId = Count;
			while (Contains(anId))
			{
				anId = anId == int.MaxValue ? 0 : anId + 1;
			}
			return anId;
		}

		protected override int GetInvalidItemId()
		{
			return Loot.InvalidId;
		}

		protected override void BeforeLoadItem(Loot theItem)
		{
			theItem.FileVersion = FileVersion;
		}

		public override void ReadData(BlockReader reader)
		{
			base.ReadData(reader);
			mLocation = reader.ReadEnum<Location>();
		}

		public override void WriteData(BlockWriter writer)
		{
			base.WriteData(writer);
			writer.Write<Location>(mLocation);
		}

		#endregion
	}
}
