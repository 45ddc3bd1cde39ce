namespace Quavetro.Game
{
	/// <summary>
	/// Whom a story is told to: one actor, a team or the whole game (Settings.Story.StoryType; the story
	/// classes and the settings both use it, so it sits in the namespace that encloses them).
	/// </summary>
	public enum StoryType
	{
		Personal,
		Team,
		Game,
	}
}
