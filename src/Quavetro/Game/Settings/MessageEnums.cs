namespace Quavetro.Game.Settings
{
	/// <summary>
	/// Kind of a story message. A plain message is also called Generic, Magic or Normal by its users
	/// (the story goes on when its dialog is closed).
	/// </summary>
	public enum MessageType
	{
		Undefined,
		Message,
		Task,
		Ultimatum,

		Generic = Message,
		Magic = Message,
		Normal = Message,
	}

	/// <summary>
	/// The thought of a character: a plain message.
	/// </summary>
	public static class GameMessageType
	{
		public const MessageType Thought = MessageType.Message;
	}

	/// <summary>
	/// Kind of an ultimatum.
	/// </summary>
	public enum UltimatumType
	{
		SkeletonAttack,
		DeathPrice,
		Drought,
		ShopPrice,
	}
}
