namespace Quavetro.Game.Settings
{
	/// <summary>
	/// Ids of the characteristics (the ids of CharacteristicSettings; GECharacteristics regenerates this list).
	/// </summary>
	public enum CharacteristicType : ushort
	{
		None = ushort.MaxValue,

		HpMax = 0,
		HpMaxPercent = 1,
		SatietyMax = 2,
		Armor = 3,
		IgnoreArmor = 4,
		Damage = 5,
		DamagePercent = 6,
		DamageResistance = 7,
		DamageBlockChance = 8,
		CriticalHitChance = 9,
		CriticalHitMultiplier = 10,
		EffectChance = 11,
		BleedBlockChance = 12,
		BurningBlockChance = 13,
		PosionBlockChance = 14,
		StunningBlockChance = 15,
		BuildingDamage = 16,
		BuildingDamagePercent = 17,
		BuildingResistance = 18,
		AnimalDamage = 19,
		AnimalDamagePercent = 20,
		AnimalResistance = 21,
		InsectoidDamage = 22,
		InsectoidDamagePercent = 23,
		IncectoidResistance = 24,
		OgroideDamage = 25,
		OgroideDamagePercent = 26,
		OgroideResistance = 27,
		UndeadDamage = 28,
		UndeadDamagePercent = 29,
		UndeadResistance = 30,
		Frugality = 31,
		Laborer = 32,
	}
}
