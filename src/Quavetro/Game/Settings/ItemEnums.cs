namespace Quavetro.Game.Settings
{
	/// <summary>
	/// Kind of an item.
	/// </summary>
	public enum ItemType
	{
		Unknown,
		Resource,
		Armor,
		Ammunition,
		Weapon,
		CastleWeapon,
		Potion,
		Trap,
		Eat,
		Food,
		Lamp,
		Scroll,
		Pet,
		Sigil,
		Creature,
		Door,
		Seed,
	}

	/// <summary>
	/// Rarity of an item.
	/// </summary>
	public enum ItemRarity
	{
		Common,
		Uncommon,
		Rare,
		Mythic,
		Legendary,
	}

	/// <summary>
	/// How an item wears out: not at all (Permananet) or by use (Breakable).
	/// </summary>
	public enum DurabilityType
	{
		None,
		Permananet,
		Breakable,
	}

	/// <summary>
	/// Durability of the source item of a building's production.
	/// </summary>
	public static class ProgressType
	{
		public const DurabilityType None = DurabilityType.None;
	}

	/// <summary>
	/// Kind of an armor (in the order of the armor slots).
	/// </summary>
	public enum ArmorType
	{
		Hemlet,
		Scapular,
		Breasplate,
		Belt,
		Bracers,
		Cuisse,
		Leggings,
		Shield,
	}

	/// <summary>
	/// Kind of a weapon or a tool.
	/// </summary>
	public enum WeaponType
	{
		Unknown,
		Sword,
		Axe,
		Mace,
		Bow,
		Gun,
		Cleaver,
		Pick,
	}

	/// <summary>
	/// How a weapon attacks.
	/// </summary>
	public enum AttackType
	{
		Unknown,
		Melee,
		Ranged,
	}

	/// <summary>
	/// Kind of the ammunition of a ranged weapon.
	/// </summary>
	public enum AmmunitionType
	{
		None,
		Arrow,
		Core,
	}

	/// <summary>
	/// Kind of a scroll.
	/// </summary>
	public enum ScrollType
	{
		None,
	}

	/// <summary>
	/// Kind of a recipe (a craft place shows the recipes of its kind).
	/// </summary>
	public enum RecipeType
	{
		Other,
	}
}
