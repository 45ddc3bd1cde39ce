namespace Quavetro.Game.Flora
{
	/// <summary>
	/// Plant events that are sent to the other players.
	/// </summary>
	public enum PlantEvent
	{
		Hit,
		Grow,
		Born,
		Kill,
		Respawn,
		Collect,
		TryCollect,
		Shake,
		TryShake,
		Fall,
		TryFall,
	}

	/// <summary>
	/// State of a plant: normal or withered.
	/// </summary>
	public enum PlantState
	{
		Normal,
		Wizen,
	}
}
