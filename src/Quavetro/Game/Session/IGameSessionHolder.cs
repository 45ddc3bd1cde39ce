namespace Quavetro.Game.Session
{
	/// <summary>
	/// An object that knows the game session it belongs to.
	/// </summary>
	public interface IGameSessionHolder
	{
		IGameSession GameSession { get; }
	}
}
