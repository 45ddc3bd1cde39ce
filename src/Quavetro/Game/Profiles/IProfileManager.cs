namespace Quavetro.Game.Profiles
{
	/// <summary>
	/// The player's profiles (save slots): the interface ProfileManager declares.
	/// </summary>
	public interface IProfileManager
	{
	}
}
