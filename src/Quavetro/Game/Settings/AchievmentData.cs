using Engine.Storage;

namespace Quavetro.Game.Settings
{
	/// <summary>
	/// An achievment of the balance: the count (value) its statistic must reach.
	/// </summary>
	public class AchievmentData : DataBlock
	{
		public AchievmentType type;

		public int value;

		public override void ReadData(BlockReader reader)
		{
			base.ReadData(reader);
			type = reader.ReadEnum<AchievmentType>();
			reader.TryRead(out value);
		}

		public override void WriteData(BlockWriter writer)
		{
			base.WriteData(writer);
			writer.Write(type);
			writer.Write(value);
		}
	}
}
