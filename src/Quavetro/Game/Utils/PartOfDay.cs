namespace Quavetro.Game.Utils
{
	/// <summary>
	/// Part of the game day (the activity period of creatures and plants; None: not defined).
	/// </summary>
	public enum PartOfDay
	{
		None,
		Any,
		Day,
		Night,
	}
}
