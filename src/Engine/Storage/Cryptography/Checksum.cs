namespace Engine.Storage.Cryptography
{
	/// <summary>
	/// Checksums of stored files. The game only imports the name (GEAchievements'
	/// using alias); no member is called, so none is written.
	/// </summary>
	public static class Checksum
	{
	}
}
