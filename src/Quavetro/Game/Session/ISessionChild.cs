using Engine.Common;

namespace Quavetro.Game.Session
{
	/// <summary>
	/// A part of the game session (a manager). The session is its parent
	/// (IChild.Parent), exposes and disposes it with itself (IResettable) and
	/// tells it when the play starts and stops.
	/// </summary>
	public interface ISessionChild : IChild, IResettable
	{
		IGameSession GameSession { get; }

		void OnStartSession(IGameSession theGameSession);

		void OnStopSession(IGameSession theGameSession);
	}
}
