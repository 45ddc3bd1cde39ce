namespace Quavetro.Game.Settings
{
	/// <summary>
	/// Kind of a creature (QueenSlug is the last real kind, Other stands for the rest).
	/// </summary>
	public enum CreatureType
	{
		None,
		Bear,
		Wolf,
		Boar,
		Bizon,
		Rabbit,
		Hedgehog,
		Chicken,
		Sheep,
		Rat,
		Troll,
		Yotun,
		Spider,
		Skeleton,
		Zombie,
		Priest,
		QueenSlug,
		Other,
	}

	/// <summary>
	/// Class of a creature (damages and resistances depend on it).
	/// </summary>
	public enum CreatureClass
	{
		Animal,
		Insectoid,
		Ogroid,
		Undead,
		Other,
	}

	/// <summary>
	/// How a creature treats the players.
	/// </summary>
	public enum CreatureBehaviours
	{
		AGRESSIVE,
		NO_AGRESSIVE,
		PASSIVE_AGRESSIVE,
	}

	/// <summary>
	/// What a troop goes for.
	/// </summary>
	public enum TargetType
	{
		None,
		Castle,
	}
}
