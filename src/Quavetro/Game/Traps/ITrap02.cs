namespace Quavetro.Game.Traps
{
	/// <summary>
	/// A trap as stored by versions 1 and 2 of the traps (an item id instead of a pack).
	/// </summary>
	public interface ITrap02
	{
		string ItemId { get; set; }
	}
}
