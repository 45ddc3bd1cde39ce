/*
 * Pairs a source resource id with the product id a building makes from it, stored as two strings
 * with the source first.
 */
using Engine.Storage;
using Quavetro.Game.Rpgs;

namespace Quavetro.Game.Settings
{
	public class BuildingProduct : DataBlock {
		public string SourceId  = string.Empty;
		public string ProductId = string.Empty;
		
		public BuildingProduct() {
		}

		public override void ReadData(BlockReader reader)
		{
			SourceId = reader.ReadString();
			ProductId = reader.ReadString();
		}

		public override void WriteData(BlockWriter writer)
		{
			writer.Write(SourceId);
			writer.Write(ProductId);
		}
	}
}
