namespace Assets.Scripts.Quavetro.Game.ContexTip
{
	/// <summary>
	/// Context actions of the game menus (Rewired action ids, see RewiredActions).
	/// </summary>
	public enum GameContextActions
	{
		GameOverviewStart = RewiredActions.DeleteProfile,
	}
}
