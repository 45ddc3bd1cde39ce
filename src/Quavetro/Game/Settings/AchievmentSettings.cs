using System.Collections;
using System.Collections.Generic;
using System.IO;
using Engine.Storage;

namespace Quavetro.Game.Settings
{
	/// <summary>
	/// The achievments of the balance, by type.
	/// </summary>
	public class AchievmentSettings : BaseSettings
	{
		/// <summary>
		/// The achievments: enumerated in file order, found by type in Achievments.
		/// Its block holds their count, their blocks follow.
		/// </summary>
		public class Table : DataBlock, IEnumerable<AchievmentData>
		{
			public readonly Dictionary<AchievmentType, AchievmentData> Achievments = new Dictionary<AchievmentType, AchievmentData>();

			private readonly List<AchievmentData> mItems = new List<AchievmentData>();

			private int mItemCount;

			public void Add(AchievmentData theData)
			{
				AchievmentData anOld;
				if (Achievments.TryGetValue(theData.type, out anOld))
				{
					mItems.Remove(anOld);
				}
				Achievments[theData.type] = theData;
				mItems.Add(theData);
			}

			public void Clear()
			{
				Achievments.Clear();
				mItems.Clear();
			}

			public IEnumerator<AchievmentData> GetEnumerator()
			{
				return mItems.GetEnumerator();
			}

			IEnumerator IEnumerable.GetEnumerator()
			{
				return mItems.GetEnumerator();
			}

			public override void ReadData(BlockReader reader)
			{
				base.ReadData(reader);
				mItemCount = reader.ReadInt();
			}

			public override void WriteData(BlockWriter writer)
			{
				base.WriteData(writer);
				writer.Write(mItems.Count);
			}

			public override void Load(StreamReader theReader)
			{
				Clear();
				base.Load(theReader);
				for (int i = 0; i < mItemCount; ++i)
				{
					AchievmentData aData = new AchievmentData();
					aData.Load(theReader);
					Add(aData);
				}
			}

			public override void Save(StreamWriter theWriter)
			{
				base.Save(theWriter);
				for (int i = 0; i < mItems.Count; ++i)
				{
					mItems[i].Save(theWriter);
				}
			}
		}

		public readonly Table data = new Table();

		public AchievmentSettings()
		{
			FileName = "AchievmentSettings.txt";
		}

		public AchievmentData GetAchievmentData(AchievmentType theType)
		{
			AchievmentData aData;
			data.Achievments.TryGetValue(theType, out aData);
			return aData;
		}

		public override void Load(StreamReader theReader)
		{
			data.Load(theReader);
		}

		public override void Save(StreamWriter theWriter)
		{
			data.Save(theWriter);
		}
	}
}
