namespace Engine.Storage
{
	/// <summary>
	/// Settings that load themselves from and save themselves to their own file.
	/// </summary>
	public interface ISettings
	{
		void Load();

		void Save();
	}
}
