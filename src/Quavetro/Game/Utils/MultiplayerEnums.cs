namespace Quavetro.Game.Utils
{
	/// <summary>
	/// Game events sent between the players of a multiplayer session (sent as an int).
	/// </summary>
	public enum MultiplayerEvent
	{
		// Pawns and players
		PAWN_CREATE,
		PAWN_SET_DEAD,
		PLAYER_HIT,
		PLAYER_ADD_MONEY,
		PLAYER_SET_MONEY,
		PLAYER_SET_DEATH_COST,
		PLAYER_SET_DRAGON_AVAILABLE,
		PLAYER_SET_DRAGON_CHARGE,
		PLAYER_SET_FARM_EPIDEMY,
		PLAYER_SET_LOSER,
		PLAYER_SET_PET,
		PLAYER_SET_SHOP_BONUS,
		ADD_PLAYER_EXPERIENCE,
		SET_PLAYER_EXPERIENCE,
		TREE_SKILL_ADD,
		SET_ACTIVE_WEAPON,
		SET_WEAPON,
		SET_WEAPON_ARROW,
		SET_AMMUNITION,
		SET_BOT_AMMUNITION,
		BOT_RESPAWN,
		BOT_TIMELINE_KEY,
		CALL_DRAGON,
		CHAT_MESSAGE,
		STATS_ADD_KILL,

		// Buildings and castles
		BUILDING_CREATE,
		BUILDING_REMOVE,
		BUILDING_HIT,
		BUILDING_REPAIR,
		BUILDING_UPGRADE,
		BUILDING_BUTTON_ENABLE,
		BUILDING_BUTTON_PRESS,
		MANUFACTURE_UPDATE,
		WORKSHOP_SET_LEVEL,
		CRAFT_SHOW,
		INVENTORY_CRAFT,
		CASTLE_HIT,
		CASTLE_REPAIR,
		CHEST_OPEN,
		CHEST_CLOSE,
		DOOR_OPEN,
		DOOR_CLOSE,
		TEMP_INVENTORY_ADD,
		TEMP_INVENTORY_REMOVE,

		// Loot
		LOOT_CREATE_ENEMY,
		LOOT_DROP,
		LOOT_KILL,
		LOOT_REMOVE,
		LOOT_TAKE,
		LOOT_TAKE_FAILED,

		// Plants
		PLANT_BORN,
		PLANT_GROW,
		PLANT_UPDATE,
		PLANT_HIT,
		PLANT_KILL,
		PLANT_RESPAWN,
		PLANT_START_COLLECT,
		PLANT_TRY_COLLECT,
		PLANT_COLLECT,
		PLANT_TRY_SHAKE,
		PLANT_SHAKE,
		PLANT_TRY_FALL,
		PLANT_FALL,

		// Traps and troops
		TRAP_CATCH,
		TRAP_KILL,
		TRAP_REMOVE,
		TRAP_TAKE,
		TRAP_TAKE_FAILED,
		TROOP_TEMP_CREATE,
		TROOP_RESPAWN,
		TROOP_REMOVE,

		// Stories, tasks and ultimatums
		STORY_START,
		STORY_STOP,
		STORY_TASK_ACTIVATE,
		ULTIMATUM_START,
		ULTIMATUM_STOP,
		ULTIMATUM_TASK_ACTIVATE,
		ADD_SINGLE_TASK,
		TASK_COMPLETE,
		TASK_CANCEL,

		// World
		WIND_INIT,
		SKELETON_ROOM_TRIGGER,
		START_PRIESTS,
		WIN_PRIESTS,
		WIN_LAND,
	}

	/// <summary>
	/// What a land (totem) of a multiplayer world holds; the selector index of a totem is cast to it.
	/// </summary>
	public enum MultiplayerWorldMode
	{
		Close,
		Empty = Close,
		Ai,
		Players,
	}

	/// <summary>
	/// Events of a task or an ultimatum.
	/// </summary>
	public enum MultiplayerTaskEvent
	{
		Activate,
		Complete,
		Cancel,
	}

	/// <summary>
	/// Ids of the network messages (UNet message types, above the engine's own).
	/// </summary>
	public enum NetworkMessageType : short
	{
		PLAYER_ID = UnityEngine.Networking.MsgType.Highest + 1,
		PLAYER_IDS,
		PLAYER_DATA,
		INIT_DATA,
		INIT_DATA_RECEIVED,
		EVENT,
		SERVER_EVENT,
	}

	/// <summary>
	/// Events that are not sent to the others while blocked (set while applying the same event from the network).
	/// </summary>
	[System.Flags]
	public enum BlockEventID
	{
		Hit = 1 << 0,
		EffectStart = 1 << 1,
		CreatureDie = 1 << 2,
		JournalRecordCreate = 1 << 3,
		JournalRecordDestroy = 1 << 4,
		JournalRecordExpire = 1 << 5,
		MailBoxLetterCreate = 1 << 6,
		MailBoxLetterDestroy = 1 << 7,
		TellerEvent = 1 << 8,
		ContinueStoryLine = 1 << 9,
		ContinueStoryTeller = 1 << 10,
	}

	/// <summary>
	/// Building buttons shared between the players.
	/// </summary>
	public enum MP_BuildingButton
	{
		MiniBuildingLeft,
		MiniBuildingRight,
		Castle,
		Alchemy,
		Joinery,
		Kitchen,
		Smithy,
		Count,
	}

	/// <summary>
	/// Commands sent through the lobby chat (sent as an int).
	/// </summary>
	public enum ChatCommandID
	{
		REFRESH_LOBBY,
		SELECT_TOTEM,
		SET_WORLD_MODE,
		SERVER_READY,
	}

	/// <summary>
	/// Kinds of the Steam P2P packets (sent as an int before the data).
	/// </summary>
	public enum P2P_PacketType
	{
		Data,
		ClientConnect,
		ClientConnected,
		Ping,
		PingResponse,
		SaveFilePart,
	}

	/// <summary>
	/// Errors of the Steam P2P networking.
	/// </summary>
	public enum P2P_Error
	{
		SendFailed,
	}
}
