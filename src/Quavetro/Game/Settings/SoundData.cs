using Engine.Common;
using Engine.Storage;

namespace Quavetro.Game.Settings
{
	/// <summary>
	/// A sound played on a scene (an ambient sound or a music track), with the
	/// pause (seconds) before the next one. The indexes are the editor's
	/// selection in its lists (-1: not looked up yet) and are not stored.
	/// </summary>
	public class SoundData : DataBlock
	{
		public int indexScene = -1;

		public int indexSound = -1;

		public string sceneName = string.Empty;

		public string soundName = string.Empty;

		public RangeI pauseDuration = new RangeI(0, 0);

		public override void ReadData(BlockReader reader)
		{
			base.ReadData(reader);
			sceneName = reader.ReadString() ?? string.Empty;
			soundName = reader.ReadString() ?? string.Empty;
			reader.TryRead(out pauseDuration);
			indexScene = -1;
			indexSound = -1;
		}

		public override void WriteData(BlockWriter writer)
		{
			base.WriteData(writer);
			writer.Write(sceneName);
			writer.Write(soundName);
			writer.Write(pauseDuration);
		}
	}
}
