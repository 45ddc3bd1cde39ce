/*
 * Defines workshops, each a named list of recipes, and the settings list that keeps them sorted by
 * name.
 */
using System;

using Engine.Common;
using Engine.Storage;
using Engine.Storage.Collections;

using Quavetro.Game.Utils;

namespace Quavetro.Game.Settings
{
	public class Workshop : List<Recipe>, IComparable<Workshop>, IOwnerId<string>
	{
		string mName = string.Empty;
		string IOwnerId<string>.Id
		{
			get { return mName; }
			set { mName = value; }
		}

		public string Name
		{
			get { return mName; }
		}

		public override void ReadData (BlockReader reader)
		{
			// Recipes are read before the name, matching the order in WriteData.
			base.ReadData (reader);

			reader.TryRead (out mName);
		}

		public override void WriteData (BlockWriter writer)
		{
			base.WriteData (writer);

			writer.Write (mName);
		}

		public int CompareTo( Workshop theOther )
		{
			// Uses invariant culture so the order does not change with the machine's locale.
			return string.Compare (mName, theOther.mName, StringComparison.InvariantCulture);
		}
	}

	public class WorkshopSettings : SortedListSettings<string, Workshop>, IChild
	{
		GameBalance mParent;

		object IChild.Parent
		{
			get { return mParent; }
			set { mParent = value as GameBalance; }
		}

		public const string InvalidId = "NULL";

		public WorkshopSettings ()
		{
			FileName = "WorkshopSettings.txt";
		}

		public override string GetUniqueItemId ()
		{
			// New ids take the form Workshop followed by a number, such as Workshop3. NULL is
			// reserved as the invalid id.
			return GetUniqueItemId<Workshop> (this, "Workshop{0}");
		}

		public override string GetInvalidItemId ()
		{
			return InvalidId;
		}
	}
}
