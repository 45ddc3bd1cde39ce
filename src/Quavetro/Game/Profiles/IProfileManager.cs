using Quavetro.Game.Session;

namespace Quavetro.Game.Profiles
{
	/// <summary>
	/// The player's profiles (save slots) in their groups, the active one
	/// and its files: what ProfileManager offers.
	/// </summary>
	public interface IProfileManager
	{
		Profile ActiveProfile { get; }

		bool IsMultiplayerMode { get; }

		bool IsWorldCreated { get; }

		string DirectoryPath { get; }

		IGameSession Session { get; }

		void Load();

		void Save();

		void LoadFromCloud();

		void SaveToCloud();

		ProfileGroup GetGroup(ProfileGroup.GroupType theGroupType);

		Profile GetProfile(ProfileGroup.GroupType theGroupType, string theName);

		Profile GetProfile(ProfileGroup.GroupType theGroupType, int theIndex);

		bool ContainProfile(ProfileGroup.GroupType theGroupType, string theName);

		bool CreateProfile(ProfileGroup.GroupType theGroupType, int theIndex, string theName);

		bool DestroyProfile(Profile theProfile);

		bool DestroyProfile(ProfileGroup.GroupType theGroupType, int theIndex);

		bool DestroyProfile(ProfileGroup.GroupType theGroupType, string theName);

		int IndexOf(ProfileGroup.GroupType theGroupType, Profile theProfile);

		void DestroyGroup(ProfileGroup.GroupType theGroupType);

		void SetActiveProfile(ProfileGroup.GroupType theGroupType, string theName);

		void SetActiveProfile(ProfileGroup.GroupType theGroupType, int theIndex);

		void StartProfile();

		void StartClientProfile();

		bool StopProfile();

		bool SaveProfile();

		void RemoveTemporaryProfiles();

		void PackProfiles(bool delete_files = true);

		void UnpackProfiles();

		void UploadProfiles();

		void DownloadProfiles();

		void CommitBackup();

		void RestoreBackup();
	}
}
