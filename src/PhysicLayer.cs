/// <summary>
/// Names of the physics layers.
/// </summary>
public static class PhysicLayer
{
	public const string Ground = "Ground";
	public const string Clamp = "Clamp";
}
