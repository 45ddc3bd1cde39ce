using Quavetro.Game.Utils;

namespace Quavetro.Data
{
	/// <summary>
	/// Activity periods of the plants (a plant's ActivityPeriod is a PartOfDay).
	/// </summary>
	public static class PlantActivityPeriod
	{
		public const PartOfDay All = PartOfDay.Any;
	}
}
