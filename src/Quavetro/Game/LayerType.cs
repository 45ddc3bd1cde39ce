namespace Quavetro.Game
{
	/// <summary>
	/// Physics layers set from code.
	/// </summary>
	public enum LayerType
	{
		Wall = 31,
	}
}
