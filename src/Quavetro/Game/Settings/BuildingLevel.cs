/*
 * One level of a building: a description key, manufacture limits and times, and the recipe,
 * layered on a characteristic list. Block data writes the four fields before the base data. The
 * text form writes the base first and appends the recipe, so readers must keep both orders.
 */
using System.IO;
using Engine.Storage;
using Engine.Common;
using Quavetro.Game.Rpgs;

namespace Quavetro.Game.Settings
{
	public class BuildingLevel : CharacteristicList
	{
		public string KeyDescription = string.Empty;
		public Recipe Recipe = new Recipe();

		public int ProductMax            = 1;
		public int ManufactureDuration   = 0;
		public int ManufactureExperience = 0;

		public BuildingLevel() {
		}
		
		// ------------------------------------------------------------------------
		// Serialize
		// ------------------------------------------------------------------------

		public override void ReadData (Engine.Storage.BlockReader reader)
		{
			reader.TryRead(out KeyDescription);
			reader.TryRead(out ProductMax);
			reader.TryRead(out ManufactureDuration);
			reader.TryRead(out ManufactureExperience);
			base.ReadData (reader);
		}

		public override void WriteData (Engine.Storage.BlockWriter writer)
		{
			writer.Write(KeyDescription);
			writer.Write(ProductMax);
			writer.Write(ManufactureDuration);
			writer.Write(ManufactureExperience);
			base.WriteData (writer);
		}

		public override void Load(StreamReader theReader) {
			base.Load (theReader);
			// The recipe travels only in the text form, not in the block data.
			Recipe.Load(theReader);
		}
		
		public override void Save(StreamWriter theWriter) {
			base.Save (theWriter);
			Recipe.Save(theWriter);
		}
		
		// ------------------------------------------------------------------------
	}
}
