namespace Quavetro.Game.Settings
{
	/// <summary>
	/// Ids of the variables (the ids of VariableSettings; GEVariables regenerates this list).
	/// </summary>
	public enum VariableType : ushort
	{
		None = ushort.MaxValue,

		Hp = 0,
		Satiety = 1,
		Common = 2,
	}
}
