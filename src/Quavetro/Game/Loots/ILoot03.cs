namespace Quavetro.Game.Loots
{
	/// <summary>
	/// A loot as stored by versions up to 3 of the loots (an item id and a count instead of a pack).
	/// </summary>
	public interface ILoot03
	{
		string ItemId { get; set; }
		int ItemCount { get; set; }
	}
}
