namespace Quavetro.Game.Input
{
	/// <summary>
	/// Input axes (Rewired action ids, see RewiredActions).
	/// </summary>
	public static class InputMap
	{
		public const int HorizontalArrow = RewiredActions.UIHorizontal;
		public const int VerticalArrow = RewiredActions.UIVertical;
	}
}
