/*
 * Holds the team prize settings: a prize chance stored through ReadData/WriteData, and a
 * collection of item packs saved after the base stream data.
 */
using System.IO;

using Engine.Storage;
using Engine.Storage.Collections;

using Quavetro.Game.Items;

namespace Quavetro.Game.Settings
{
	public class TeamSettings : BaseSettings
	{
		public int PrizeChance = 50;

		readonly List<ItemPack> mPrizeCollection = new List<ItemPack> (true);
		public List<ItemPack> PrizeCollection { get { return mPrizeCollection; } }

		public TeamSettings ()
		{
			FileName = "TeamSettings.txt";
		}

		public override void ReadData (BlockReader reader)
		{
			reader.TryRead (out PrizeChance);
		}

		public override void WriteData (BlockWriter writer)
		{
			writer.Write (PrizeChance);
		}

		public override void Load(StreamReader theReader)
		{
			// The base data comes first and the prize collection after it, the same order Save
			// writes them.
			base.Load(theReader);

			mPrizeCollection.Load( theReader );
		}

		public override void Save(StreamWriter theWriter)
		{
			base.Save(theWriter);

			mPrizeCollection.Save( theWriter );
		}
	}
}
