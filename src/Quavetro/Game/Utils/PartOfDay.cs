namespace Quavetro.Game.Utils
{
	/// <summary>
	/// Part of the game day (the activity period of creatures and plants; None: not defined, the same as Any: at any time).
	/// </summary>
	public enum PartOfDay
	{
		None,
		Any = None,
		Day,
		Night,
	}
}
