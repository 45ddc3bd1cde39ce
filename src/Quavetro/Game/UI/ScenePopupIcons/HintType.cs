namespace Quavetro.Game.UI.ScenePopupIcons
{
	/// <summary>
	/// Conditions shown by the popup icons over buildings and castles.
	/// </summary>
	public enum HintType
	{
		Production,
		Take,
		Repair,
		NoArrow,
	}
}
