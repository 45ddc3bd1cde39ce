namespace Quavetro.Game.Rpgs
{
	/// <summary>
	/// Kind of an entity of the game world (who hits, who is hit). Cast to ushort for the balance data, to int for the network.
	/// </summary>
	public enum EntityType
	{
		Undefined = 0,
		Actor,
		Building,
		Creature,
		Plant,
		Rock,
		Stone,
		Player,
	}
}
