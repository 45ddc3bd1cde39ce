using System;

namespace Quavetro.Game.Base
{
	/// <summary>
	/// The lands and their locations (see Locations).
	/// </summary>
	public static class Lands
	{
		/// <summary>
		/// The land of the index (a totem, a bot's home): Siberia, Stone, Swamp, Forest, Town; Unknown past them.
		/// </summary>
		public static Land Get(int theIndex)
		{
			return theIndex >= 0 && theIndex < (int)Land.Count ? (Land)theIndex : Land.Unknown;
		}

		/// <summary>
		/// The land of the name (Unknown when there is none).
		/// </summary>
		public static Land Parse(string theName)
		{
			Land aLand;
			if (!string.IsNullOrEmpty(theName) && Enum.TryParse(theName.Trim(), true, out aLand))
				return aLand;

			return Land.Unknown;
		}

		/// <summary>
		/// The ground location of the land (the town for the town).
		/// </summary>
		public static Location GetGround(this Land theLand)
		{
			switch (theLand)
			{
				case Land.Siberia: return Location.Siberia;
				case Land.Stone: return Location.Stone;
				case Land.Swamp: return Location.Swamp;
				case Land.Forest: return Location.Forest;
				case Land.Town: return Location.Town;
				default: return Location.Unknown;
			}
		}

		public static Location GetGround(int theLand)
		{
			return GetGround(Get(theLand));
		}

		public static Location GetWorkshop(Land theLand)
		{
			return Locations.GetWorkshop(GetGround(theLand));
		}

		public static Location GetGrave(Land theLand)
		{
			return Locations.GetGrave(GetGround(theLand));
		}

		/// <summary>
		/// The hair colour of the people born in the land.
		/// </summary>
		public static Hair.Color GetHairColor(Land theLand)
		{
			switch (theLand)
			{
				case Land.Siberia: return Hair.Color.White;
				case Land.Stone: return Hair.Color.Black;
				case Land.Swamp: return Hair.Color.Brown;
				case Land.Forest: return Hair.Color.Yellow;
				default: return Hair.Color.Black;
			}
		}

		/// <summary>
		/// The localization id of the land's name.
		/// </summary>
		public static string GetTextId(Land theLand)
		{
			return Locations.GetTextId(GetGround(theLand));
		}
	}
}
