// Input action ids used by the player behaviours and the menus (Rewired action ids, see RewiredActions).

/// <summary>
/// Buttons of the player's slot behaviours.
/// </summary>
public static class ButtonSlot
{
	public const int Use = RewiredActions.Use;
	public const int Shield = RewiredActions.Defence;
}

/// <summary>
/// Movement buttons of the soul (the dead player).
/// </summary>
public static class GameInput
{
	public const int MoveLeft = RewiredActions.MoveLeft;
	public const int MoveRight = RewiredActions.MoveRight;
	public const int TargetMove = RewiredActions.Mouse0;
}

/// <summary>
/// Button of the attack behaviour.
/// </summary>
public static class ButtonType
{
	public const int Action = RewiredActions.Attack;
}

/// <summary>
/// Buttons of the move, make and mining behaviours (cast to byte by the callers).
/// </summary>
public enum ActionParam
{
	MakeButton = RewiredActions.Make,
	MoveLeft = RewiredActions.MoveLeft,
	MoveRight = RewiredActions.MoveRight,
	Movement = RewiredActions.Mouse0,
}

/// <summary>
/// Buttons of the main map.
/// </summary>
public static class GameButtons
{
	public const int MenuButton = RewiredActions.ExitMenu;
	public const int Back = RewiredActions.Close;
	public const int Ok = RewiredActions.UISubmit;
}

/// <summary>
/// Buttons of the main menu.
/// </summary>
public static class InputButton
{
	public const int MenuActionCancel = RewiredActions.ExitMenu;
	public const int MenuActionConfirm = RewiredActions.Close;
}
