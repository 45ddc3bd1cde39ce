using Engine.Storage;
using Quavetro.Game.Rpgs;

namespace Quavetro.Game.Settings
{
	/// <summary>
	/// A level of a hero class: the skill points (sum of the skill levels)
	/// it takes and the characteristics the hero gets on it.
	/// </summary>
	public class ActorLevel : CharacteristicList
	{
		public int Experience;

		public override void ReadData(BlockReader reader)
		{
			base.ReadData(reader);
			reader.TryRead(out Experience);
		}

		public override void WriteData(BlockWriter writer)
		{
			base.WriteData(writer);
			writer.Write(Experience);
		}
	}
}
