namespace Quavetro.Game
{
	/// <summary>
	/// Input actions of the game screen (Rewired action ids, see RewiredActions).
	/// </summary>
	public static class Buttons
	{
		public const int Cancel = RewiredActions.UICancel;
		public const int ConsoleUp = RewiredActions.ChatHistoryUp;
		public const int ConsoleDown = RewiredActions.ChatHistoryDown;
		public const int Settings = RewiredActions.ExitMenu;
		public const int UIClose = RewiredActions.Close;
		public const int Chat = RewiredActions.Chat;

		public const int EquipmentSlot1 = RewiredActions.HotKey1;
		public const int EquipmentSlot2 = RewiredActions.HotKey2;
		public const int EquipmentSlot3 = RewiredActions.HotKey3;
		public const int EquipmentSlot4 = RewiredActions.HotKey4;
		public const int ChangeWeapon = RewiredActions.ChangeWeapon;

		// Inventory cell actions: Double uses the cell, with Drop held it drops it, with Select held it moves the stack
		public const int Drop = RewiredActions.Drop;
		public const int Double = RewiredActions.Activate;
		public const int Select = RewiredActions.MoveFullStak;

		public const int Journal = RewiredActions.Journal;
		public const int Skills = RewiredActions.Skills;
		public const int Inventory = RewiredActions.Inventory;
		public const int Tutorial = RewiredActions.Tutorial;
		public const int TeleportToCastle = RewiredActions.Teleport;
		public const int TeleportBack = RewiredActions.Teleport;
		public const int Dragon = RewiredActions.CallDragon;
		public const int UICharacter = RewiredActions.Hero;
		public const int DungeonMap = RewiredActions.DungeonMap;
	}
}
