namespace Quavetro.Game.Session
{
	/// <summary>
	/// A part of the game session that is kept in a file of the profile:
	/// loaded and saved with the session.
	/// </summary>
	public interface ISessionData
	{
		bool Load();

		bool Save();

		void OnSessionLoaded(IGameSession theGameSession);

		void OnSessionSaving(IGameSession theGameSession);

		bool CheckSafeFlag();
	}
}
