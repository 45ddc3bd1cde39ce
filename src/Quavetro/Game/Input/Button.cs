namespace Quavetro.Game.Input
{
	/// <summary>
	/// Digital actions of the Steam controller action set; the names are the action names of the set,
	/// the first ones in the order of the game's Rewired action ids.
	/// </summary>
	public enum Button
	{
		Use,
		Defence,
		Attack,
		Make,
		Pickup,
		MoveLeft,
		MoveRight,
		MoveUp,
		MoveDown,
		Teleport,
		Inventory,
		Hero,
		Tasks,
		CallDragon,
		ChangeWeapon,
		HotKey1,
		HotKey2,
		HotKey3,
		HotKey4,
		HotKey5,
		HotKey6,
		HotKey7,
		Chat,
		Skills,
		Journal,
		DungeonMap,
		Menu,
	}
}
