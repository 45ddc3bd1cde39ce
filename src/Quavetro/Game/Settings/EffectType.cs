namespace Quavetro.Game.Settings
{
	/// <summary>
	/// Kind of an effect (a hit may add one; each kind has its own block chance).
	/// </summary>
	public enum EffectType
	{
		None,
		Unknown,
		Bleed,
		Burning,
		Poison,
		Stunning,
		Common,
	}
}
