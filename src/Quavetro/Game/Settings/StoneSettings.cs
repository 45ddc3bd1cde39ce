/*
 * Defines stone types and the per-location grids where stones are placed. StoneSettings keeps
 * StoneData records sorted by string id and owns one StoneGrid per Location, built in its
 * constructor, so its Load and Clear pass through the grids after the base data. Each StoneData
 * writes its scalar fields through ReadData/WriteData and its loot list through Load/Save.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Engine.Common;
using Engine.IO;
using Engine.Storage;
using Engine.Storage.Collections;

using Quavetro.Game.Base;
using Quavetro.Game.Items;
using UnityEngine;

namespace Quavetro.Game.Settings
{
	public class StoneData : DataBlock, IOwnerId<string>, IComparable<StoneData>
	{
		string mId;
		string IOwnerId<string>.Id
		{
			get { return mId; }
			set { mId = value; }
		}

        public int RespawnTime;

        public string PrefabName;

        public int HpMax;

		public const string InvalidId = "NULL";

		public RangeI Exp = new RangeI();

		public readonly Engine.Storage.Collections.List<ItemChance> Loots = new Engine.Storage.Collections.List<ItemChance>(true);

		public string Id
		{
			get { return mId; }
		}

		/// <summary>
		/// Fields are read in the order WriteData writes them: id, respawn time, prefab name, max
		/// HP, then Exp. Changing one side alone shifts every later field.
		/// </summary>
		public override void ReadData (BlockReader reader)
		{
			base.ReadData (reader);

			mId = reader.ReadString();
            RespawnTime = reader.ReadInt();

            PrefabName = reader.ReadString();
            HpMax = reader.ReadInt();

            reader.TryRead(out Exp);
		}

		public override void WriteData (BlockWriter writer)
		{
            base.WriteData(writer);

			writer.Write(mId);
            writer.Write(RespawnTime);

			writer.Write(PrefabName);
			writer.Write(HpMax);
            
            writer.Write(Exp);
		}

        public override void Load(System.IO.StreamReader theReader)
        {
            // Loots is not part of ReadData/WriteData. It is read after the base data, matching
            // the order in Save.
            base.Load(theReader);

            Loots.Load(theReader);
        }

        public override void Save(System.IO.StreamWriter theWriter)
        {
            base.Save(theWriter);

            Loots.Save(theWriter);
        }

        public int CompareTo(StoneData obj)
        {
            // A null other sorts before this record; otherwise records are ordered by id.
            if (obj == null)
                return 1;

            return mId.CompareTo(obj.mId);
        }
	}

	public class StoneGrid : IndexedDictionary<int, StoneGridPoint>
	{
		protected readonly Location mLocation;
		public Location Location { get { return mLocation; } }

		public StoneGrid( Location theLocation ) : base( false )
		{
			mLocation = theLocation;
		}

		protected override int GetUniqueItemId ()
		{
			return GetUniqueItemId<StoneGridPoint> (this);
		}

		/// <summary>
		/// -1 marks an invalid grid point id.
		/// </summary>
		protected override int GetInvalidItemId ()
		{
			return -1;
		}

		public override void ReadData (BlockReader reader)
		{
			base.ReadData (reader);
		}

		public override void WriteData (BlockWriter writer)
		{
			base.WriteData (writer);
		}

		public StoneGridPoint GetPoint( int theId )
		{
			return Get (theId);
		}

		public bool Load( string theFilePath )
		{
			if (string.IsNullOrEmpty (theFilePath))
			{
				Debug.Log ("File path is empty");
				return false;
			}

			// A null stream means the file could not be opened, and this returns false instead of
			// throwing.
			Stream stream = FileManager.OpenRead (theFilePath);
			if(stream == null )
			{
				Debug.Log (string.Format ("File '{0}' not found!", theFilePath));
				return false;
			}

			StreamReader streamReader = new StreamReader(stream);
			Load( streamReader );
			streamReader.Close();
			return true;
		}

		public bool Save( string theFilePath )
		{
			if(string.IsNullOrEmpty(theFilePath))
			{
				Debug.Log("File path is empty");
				return false;
			}

			Stream stream = FileManager.OpenWrite(theFilePath);
			if(stream == null )
			{
				return false;
			}

			StreamWriter streamWriter = new StreamWriter(stream);
			Save( streamWriter );
			streamWriter.Close();
			return  true;
		}
	}

	public class StoneSettings : SortedListSettings<string, StoneData>
	{
		readonly System.Collections.Generic.Dictionary<int, StoneGrid> mGrids = new System.Collections.Generic.Dictionary<int, StoneGrid>();
		public System.Collections.Generic.Dictionary<int, StoneGrid> Grids
		{ 
			get { return mGrids;} 
		}



		public StoneSettings ()
		{
			FileName = "StoneSettings.txt";

			mGrids.Clear ();
			// Creates a grid for every enum value numerically from Siberia through Forest, keyed
			// by that int value.
			for( Location i = Location.Siberia; i <= Location.Forest; i++)
			{
				StoneGrid stoneGrid = new StoneGrid (i);
				mGrids.Add ((int) i, stoneGrid);
			}
		}


		public override string GetUniqueItemId ()
		{
			// The format pads the number to three digits, so 7 becomes ID_007.
			return GetUniqueItemId<StoneData> ( this, "ID_{0:000}" );
		}

		public override string GetInvalidItemId ()
		{
			return StoneData.InvalidId;
		}




		public override void Load()
		{
			base.Load ();

			foreach (StoneGrid stoneGrid in mGrids.Values)
			{
				// Each grid reads FolderPath combined with its location name plus StonesGrid.txt.
				// A grid whose file is missing returns false, and that result is ignored here.
				stoneGrid.Load (PathEx.Combine (FolderPath, Locations.GetName( stoneGrid.Location ) + "StonesGrid.txt"));
			}
		}

		public override void Clear()
		{
			base.Clear ();

			foreach (StoneGrid stoneGrid in mGrids.Values)
			{
				// Grids are emptied but stay in the dictionary, so GetGrid still finds them.
				stoneGrid.Clear();
			}
		}


		public StoneGrid GetGrid( Location theLocation)
		{
			StoneGrid list;
			// TryGetValue leaves list null for a location without a grid.
			mGrids.TryGetValue( (int)theLocation, out list );
			return list;
		}
	}
}
