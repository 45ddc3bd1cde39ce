namespace Quavetro.Game.Actors
{
	/// <summary>
	/// Kind of actor a multiplayer entity stands for.
	/// </summary>
	public enum EntityActorType
	{
		Player,
		Bot,
	}
}
