namespace Quavetro.Game.Settings
{
	/// <summary>
	/// Type of the value of a characteristic.
	/// </summary>
	public enum CharValueType
	{
		Int,
		Float,
	}

	/// <summary>
	/// Unit of measurement of a characteristic.
	/// </summary>
	public enum CharacteristicUom
	{
		Unit,
		Percent,
		UnitsPerSecond,
	}
}
