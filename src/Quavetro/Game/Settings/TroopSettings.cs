/*
 * Keeps troop definitions keyed by string id in TroopSettings.txt. New ids follow the ID_0000
 * pattern, and "NULL" means no troop.
 */
using Quavetro.Game.Fauna;

namespace Quavetro.Game.Settings
{
	public class TroopSettings : SortedListSettings<string, Troop>
	{
		public TroopSettings ()
		{
			FileName = "TroopSettings.txt";
		}

		public override string GetUniqueItemId ()
		{
			return GetUniqueItemId<Troop> (this, "ID_{0:0000}");
		}

		public override string GetInvalidItemId ()
		{
			return "NULL";
		}

		public Troop GetTroop( string theId )
		{
			// The invalid id returns null without a lookup.
			if (theId == "NULL")
				return null;
			
			return Get (theId);
		}
	}
}
