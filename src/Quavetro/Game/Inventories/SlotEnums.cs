namespace Quavetro.Game.Inventories
{
	/// <summary>
	/// Cells of the equipment storage.
	/// </summary>
	public enum EquipmentSlot
	{
		MeleeWeapon = 0,
		RangedWeapon = 1,
		Cleaver = 2,
		Pick = 3,
		Ammunition = 4,
		Slot1 = 5,
		Slot2 = 6,
		Slot3 = 7,
		Slot4 = 8,

		RangeWeapon = RangedWeapon,
	}

	/// <summary>
	/// Cells of the armor storage (see Inventory.GetArmorSlotId).
	/// </summary>
	public enum ArmorSlot
	{
		Hemlet = 0,
		Scapular = 1,
		Breastplate = 2,
		Belt = 3,
		Bracers = 4,
		Cuisse = 5,
		Leggings = 6,
		Shield = 7,
	}
}
