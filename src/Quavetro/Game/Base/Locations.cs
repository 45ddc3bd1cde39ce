using System;

namespace Quavetro.Game.Base
{
	/// <summary>
	/// Relations between the locations and the lands. Each of the four lands has a ground location
	/// (the village with its castle) and under it a workshop, three dungeons (left LD, right RD, center CD,
	/// the last one entered from the workshop), a witch cave, a grave and an old portal. The town's land holds
	/// the town with its arena, altar and shop.
	/// </summary>
	public static class Locations
	{
		// Locations of the lands, indexed by land
		private static readonly Location[] sGrounds = { Location.Siberia, Location.Stone, Location.Swamp, Location.Forest };
		private static readonly Location[] sWorkshops = { Location.WorkshopSiberia, Location.WorkshopStone, Location.WorkshopSwamp, Location.WorkshopForest };
		private static readonly Location[] sLeftDungeons = { Location.LDSiberia, Location.LDStone, Location.LDSwamp, Location.LDForest };
		private static readonly Location[] sRightDungeons = { Location.RDSiberia, Location.RDStone, Location.RDSwamp, Location.RDForest };
		private static readonly Location[] sCenterDungeons = { Location.CDSiberia, Location.CDStone, Location.CDSwamp, Location.CDForest };
		private static readonly Location[] sWitchcaves = { Location.WitchcaveSiberia, Location.WitchcaveStone, Location.WitchcaveSwamp, Location.WitchcaveForest };
		private static readonly Location[] sGraves = { Location.GraveSiberia, Location.GraveStone, Location.GraveSwamp, Location.GraveForest };
		private static readonly Location[] sOldportals = { Location.OldportalSiberia, Location.OldportalStone, Location.OldportalSwamp, Location.OldportalForest };

		// Lands in the order of the world ring, going right: Siberia, Stone, Forest, Swamp
		private static readonly Land[] sRing = { Land.Siberia, Land.Stone, Land.Forest, Land.Swamp };

		private const string DungeonSceneName = "Dungeon";

		#region Names

		/// <summary>
		/// The name of the location (its enum name).
		/// </summary>
		public static string GetName(Location theLocation)
		{
			return theLocation.ToString();
		}

		public static string GetName(int theLocation)
		{
			return GetName((Location)theLocation);
		}

		/// <summary>
		/// The name of the scene of the location: all dungeons share one scene, the others have their own.
		/// </summary>
		public static string GetSceneName(Location theLocation)
		{
			return IsDungeon(theLocation) ? DungeonSceneName : GetName(theLocation);
		}

		/// <summary>
		/// The localization id of the location's name.
		/// </summary>
		public static string GetTextId(Location theLocation)
		{
			return GetSceneName(theLocation).ToUpper() + "_SCENE_NAME";
		}

		/// <summary>
		/// The location of the name (Unknown when there is none).
		/// </summary>
		public static Location Parse(string theName)
		{
			Location aLocation;
			if (!string.IsNullOrEmpty(theName) && Enum.TryParse(theName.Trim(), true, out aLocation))
				return aLocation;

			return Location.Unknown;
		}

		#endregion

		#region Lands

		/// <summary>
		/// The land the location belongs to (Unknown for the menus, the main map and Asgard).
		/// </summary>
		public static Land GetLand(Location theLocation)
		{
			if (IsTown(theLocation))
				return Land.Town;

			int aLand = IndexOf(theLocation);
			return aLand >= 0 ? (Land)aLand : Land.Unknown;
		}

		/// <summary>
		/// The id of the land the location belongs to.
		/// </summary>
		public static int GetId(Location theLocation)
		{
			return (int)GetLand(theLocation);
		}

		/// <summary>
		/// The ground of the land on the left of the location's land.
		/// </summary>
		public static Location GetLeftLand(Location theLocation)
		{
			return GetNeighbour(theLocation, -1);
		}

		/// <summary>
		/// The ground of the land on the right of the location's land.
		/// </summary>
		public static Location GetRightLand(Location theLocation)
		{
			return GetNeighbour(theLocation, 1);
		}

		#endregion

		#region Locations of the same land

		public static Location GetGround(Location theLocation)
		{
			return IsTown(theLocation) ? Location.Town : Get(sGrounds, theLocation);
		}

		public static Location GetWorkshop(Location theLocation)
		{
			return Get(sWorkshops, theLocation);
		}

		public static Location GetGrave(Location theLocation)
		{
			return Get(sGraves, theLocation);
		}

		public static Location GetWitchcave(Location theLocation)
		{
			return Get(sWitchcaves, theLocation);
		}

		public static Location GetOldportal(Location theLocation)
		{
			return Get(sOldportals, theLocation);
		}

		public static Location GetLeftDungeon(Location theLocation)
		{
			return Get(sLeftDungeons, theLocation);
		}

		public static Location GetRightDungeon(Location theLocation)
		{
			return Get(sRightDungeons, theLocation);
		}

		public static Location GetCenterDungeon(Location theLocation)
		{
			return Get(sCenterDungeons, theLocation);
		}

		/// <summary>
		/// The dungeon of the index, in the order of the dungeon locations (LDSiberia ... CDForest).
		/// </summary>
		public static Location GetDungeonByIndex(int theIndex)
		{
			if (theIndex < 0 || theIndex > (int)Location.CDForest - (int)Location.LDSiberia)
				return Location.Unknown;

			return (Location)((int)Location.LDSiberia + theIndex);
		}

		#endregion

		#region Kinds

		/// <summary>
		/// A land's ground: the village with the castle.
		/// </summary>
		public static bool IsGound(this Location theLocation)
		{
			return theLocation >= Location.Siberia && theLocation <= Location.Forest;
		}

		public static bool IsWorkshop(Location theLocation)
		{
			return theLocation >= Location.WorkshopSiberia && theLocation <= Location.WorkshopForest;
		}

		public static bool IsDungeon(this Location theLocation)
		{
			return theLocation >= Location.LDSiberia && theLocation <= Location.CDForest;
		}

		/// <summary>
		/// Under a land's ground: the workshop, the dungeons, the witch cave, the grave and the old portal.
		/// </summary>
		public static bool IsUnderGround(Location theLocation)
		{
			return IndexOf(theLocation) >= 0 && !IsGound(theLocation);
		}

		/// <summary>
		/// The dragon may be called only on a land's ground.
		/// </summary>
		public static bool IsDragonLocation(Location theLocation)
		{
			return IsGound(theLocation);
		}

		#endregion

		#region Helpers

		private static bool IsTown(Location theLocation)
		{
			return theLocation >= Location.Town && theLocation <= Location.Shop;
		}

		// Index of the location's land, -1 when the location belongs to no land
		private static int IndexOf(Location theLocation)
		{
			Location[][] aTables = { sGrounds, sWorkshops, sLeftDungeons, sRightDungeons, sCenterDungeons, sWitchcaves, sGraves, sOldportals };
			foreach (Location[] aTable in aTables)
			{
				int anIndex = Array.IndexOf(aTable, theLocation);
				if (anIndex >= 0)
					return anIndex;
			}
			return -1;
		}

		private static Location Get(Location[] theTable, Location theLocation)
		{
			int aLand = IndexOf(theLocation);
			return aLand >= 0 ? theTable[aLand] : Location.Unknown;
		}

		private static Location GetNeighbour(Location theLocation, int theStep)
		{
			int aLand = IndexOf(theLocation);
			if (aLand < 0)
				return Location.Unknown;

			int aRingIndex = Array.IndexOf(sRing, (Land)aLand);
			int aNeighbour = (aRingIndex + theStep + sRing.Length) % sRing.Length;
			return sGrounds[(int)sRing[aNeighbour]];
		}

		#endregion
	}
}
