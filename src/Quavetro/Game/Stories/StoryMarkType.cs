using Quavetro.Game.Settings;

namespace Quavetro.Game.Stories
{
	/// <summary>
	/// Marks of the story messages: a comment (a plain message) goes on with the story when it is read.
	/// </summary>
	public static class StoryMarkType
	{
		public const MessageType Comment = MessageType.Message;
	}
}
