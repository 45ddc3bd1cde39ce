namespace Quavetro.Game.Storages
{
	/// <summary>
	/// A cell as stored by version 0 of the storages (an item id and a count instead of a pack).
	/// </summary>
	public interface ICell00
	{
		string ItemId { get; set; }
		int ItemCount { get; set; }
	}
}
