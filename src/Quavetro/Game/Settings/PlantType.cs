namespace Quavetro.Game.Settings
{
	/// <summary>
	/// How a plant is harvested.
	/// </summary>
	public enum PlantType
	{
		Unknown,
		Cutting,
		Collecting,
		Picking,
	}
}
