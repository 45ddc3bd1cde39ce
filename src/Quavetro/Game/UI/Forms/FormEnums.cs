namespace Quavetro.Game.UI.Forms
{
	/// <summary>
	/// Input actions of the profile, server list and server settings forms (Rewired action ids, see RewiredActions).
	/// </summary>
	public enum GRInputAction
	{
		Destroy = RewiredActions.DeleteProfile,
		Start = RewiredActions.StartProfile,
		UI_ACCEPT = RewiredActions.UISubmit,
		UI_LEFT = RewiredActions.KeybordSelectorLeft,
		UI_RIGHT = RewiredActions.KeybordSelectorRight,
		UI_BUTTON_L = RewiredActions.ServerRefresh,
		UI_BUTTON_R = RewiredActions.ServerConnect,
		UI_BUTTON_U = RewiredActions.ServerModeLeft,
		UI_BUTTON_D = RewiredActions.ServerModeRight,
	}

	/// <summary>
	/// Who may join a server (the index of the server type selector).
	/// </summary>
	public enum ServerType
	{
		Public,
		Friends,
	}
}
