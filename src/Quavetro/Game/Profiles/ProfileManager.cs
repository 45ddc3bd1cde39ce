/*
 * Manages fixed slots of player save profiles on disk and drives starting and stopping a game
 * session for the chosen one. The constructor builds three groups of four slots each under the
 * persistent data folder, and Load and Save pass through to every group. Starting runs an event
 * chain: the session's load event, then a scene-loader event that starts play. Stopping switches
 * to the main menu and finishes on the next scene-loader event, clearing temporary profiles and
 * the active profile. Cloud sync packs each non-temporary profile directory into a zip archive and
 * copies it to or from Steam Remote Storage, while a "_bak" directory copy serves as a local
 * backup.
 */
using System.IO;
using System.Text;
using UnityEngine;
using Engine.IO;
using Quavetro.Game.Session;
using Quavetro.Game.Base;
using DateTime = System.DateTime;
using Debug = UnityEngine.Debug;

namespace Quavetro.Game.Profiles
{

public class ProfileManager : IProfileManager
{

    public const string ProfileName = "Profile {0}";
    
    /// <summary>
    /// Each folder name takes the 1-based slot number, so slot index 0 of the single-player group
    /// lives in "Profile2_1" under ProfilesPath.
    /// </summary>
    public const string SinglePlayerPath = "Profile2_{0}";
    public const string MultiPlayerPath = "NetProfile2_{0}";
    public const string TempPlayerPath = "TempProfile2_{0}";

    public const string ProfilesDir = "Profiles";

    public static string ProfilesPath
    {
	    // Rebuilt on every read from Unity's per-user persistent data folder; downloaded archives
	    // and the profile folders named in the constructor all resolve under it.
	    get { return PathEx.Combine(Application.persistentDataPath, ProfilesDir); }
    }

    public ProfileManager(SceneLoader theSceneLoader, IGameSession theGameSession)
    {
	    mGameSession = theGameSession;
	    mSceneLoader = theSceneLoader;

	    // Each group is stored at the slot given by its type's integer value, so every type must
	    // map into 0..2 to fit the three-slot array; Load and Save rely on the same mapping when
	    // they cast 0..2 back to types.
	    ProfileGroup group = new ProfileGroup(ProfileGroup.GroupType.Begin);
	    // Display names "Profile 1" to "Profile 4" repeat in every group, so a lookup by name is
	    // only unique within one group.
	    for (int i = 0; i < 4; ++i)
	    {
		    string name = string.Format(ProfileName, i + 1);
		    string path = PathEx.Combine(ProfilesPath, string.Format(SinglePlayerPath, i + 1));
		    group.AddProfile(path, name);		
	    }
	    mProfileGroups[(int)group.Type] = group;

	    group = new ProfileGroup(ProfileGroup.GroupType.Multiplayer);
	    for (int i = 0; i < 4; ++i)
	    {
		    string name = string.Format(ProfileName, i + 1);
		    string path = PathEx.Combine(ProfilesPath, string.Format(MultiPlayerPath, i + 1));
		    group.AddProfile(path, name);
	    }
	    mProfileGroups[(int)group.Type] = group;

	    group = new ProfileGroup(ProfileGroup.GroupType.Temporary);
	    for (int i = 0; i < 4; ++i)
	    {
		    string name = string.Format(ProfileName, i + 1);
		    string path = PathEx.Combine(ProfilesPath, string.Format(TempPlayerPath, i + 1));
		    group.AddProfile(path, name);
	    }
	    mProfileGroups[(int)group.Type] = group;
    }

    public Profile ActiveProfile { get { return mActiveProfile; } }

    public bool IsMultiplayerMode
    {
	    // Any active profile outside the Begin group counts, so an active Temporary profile also
	    // reports multiplayer mode.
	    get { return mActiveProfile != null && mActiveProfile.GroupType != ProfileGroup.GroupType.Begin; }
    }

    /// <summary>
    /// Reports true when nothing is active, so a check for a created world passes when no profile
    /// is selected.
    /// </summary>
    public bool IsWorldCreated { get { return mActiveProfile == null || mActiveProfile.WorldCreated; } }

    public string DirectoryPath
    {
	    get { return mActiveProfile != null ? mActiveProfile.DirectoryPath : string.Empty; }
    }

    public IGameSession Session { get { return mGameSession; } }

    public void Load()
    {
	    // Walks group types 0, 1 and 2 by casting the loop index; GetGroup returns null for an
	    // index outside the array.
	    for (int i = 0; i < 3; ++i)
        {
	        ProfileGroup group = GetGroup((ProfileGroup.GroupType)i);
	        if (group != null)
	        {
		        group.Load();
	        }
        }
    }

    public void Save()
    {
		for (int i = 0; i < 3; ++i)
		{
			ProfileGroup group = GetGroup((ProfileGroup.GroupType)i);
			if (group != null)
			{
				group.Save();
			}
		}
    }
    
    public void LoadFromCloud()
    {
	    // Archives must be on disk before they can be unpacked, and directories must exist before
	    // the groups load from them. UnpackProfile skips any slot whose directory already exists,
	    // so local data is not replaced by the cloud copy.
	    DownloadProfiles();
	    UnpackProfiles();
        Load();
    }
    
    public void SaveToCloud()
    {
        // PackProfile runs with its default, which deletes each profile directory after a
        // successful zip, so after this call only archives remain locally until they are unpacked
        // again.
        PackProfiles();
        UploadProfiles();
    }

    public ProfileGroup GetGroup(ProfileGroup.GroupType theGroupType)
    {
	    int idx = (int)theGroupType;
	    if (idx >= 0 && idx < mProfileGroups.Length)
	    {
		    return mProfileGroups[idx];
	    }
	    return null;
    }

    public Profile GetProfile(ProfileGroup.GroupType theGroupType, string theName)
    {
	    ProfileGroup group = GetGroup(theGroupType);
	    if (group != null)
	    {
		    return group.GetProfile(theName);
	    }
	    return null;
    }

    public bool ContainProfile(ProfileGroup.GroupType theGroupType, string theName)
    {
	    ProfileGroup group = GetGroup(theGroupType);
	    return group != null && group.GetProfile(theName) != null;
    }

    public Profile GetProfile(ProfileGroup.GroupType theGroupType, int theIndex)
    {
	    ProfileGroup group = GetGroup(theGroupType);
	    if (group != null)
	    {
		    return group.GetProfile(theIndex);
	    }
	    return null;
    }

    public bool CreateProfile(ProfileGroup.GroupType theGroupType, int theIndex, string theName)
    {
	    var profile = GetProfile(theGroupType, theIndex);
	    // Only an empty slot can be created; the slot count is fixed, so creation fills an
	    // existing Profile rather than adding one.
	    if (profile == null || profile.IsCreated)
		    return false;

	    Directory.CreateDirectory(profile.DirectoryPath);
	    profile.Name = theName;
	    profile.DateTime = DateTime.Now;
	    profile.Save();
	    return true;
    }

    public bool DestroyProfile(Profile theProfile)
    {
	    if (theProfile == null)
	    {
		    return false;
	    }

	    // Each removal step logs an IOException and moves on, so the profile is still reset and
	    // true is returned when some files could not be deleted; false comes only from a null
	    // profile.
	    if (Directory.Exists(theProfile.DirectoryPath))
	    {
		    try
		    {
			    Directory.Delete(theProfile.DirectoryPath, true);
		    }
		    catch (IOException ex)
		    {
			    Debug.LogException(ex);
		    }
	    }

	    if (!string.IsNullOrEmpty(theProfile.DirectoryPath))
	    {
		    // This is the backup folder that CommitBackup writes next to the profile directory.
		    string bakDir = theProfile.DirectoryPath + "_bak";
		    if (Directory.Exists(bakDir))
		    {
			    try
			    {
				    Directory.Delete(bakDir, true);
			    }
			    catch (IOException ex)
			    {
				    Debug.LogException(ex);
			    }
		    }
	    }

	    string zipFileName = theProfile.ArchivePath;
	    if (File.Exists(zipFileName))
	    {
		    try
		    {
			    File.Delete(zipFileName);
		    }
		    catch (IOException ex)
		    {
			    Debug.LogException(ex);
		    }
	    }

	    // Also removes the cloud archive, but only when Steam is initialized and the file exists
	    // there.
	    DestroySteamProfile(theProfile);

	    theProfile.Reset();
	    return true;
    }

    public bool DestroyProfile(ProfileGroup.GroupType theGroupType, int theIndex)
    {
	    return DestroyProfile(GetProfile(theGroupType, theIndex));
    }

    public bool DestroyProfile(ProfileGroup.GroupType theGroupType, string theName)
    {
	    return DestroyProfile(GetProfile(theGroupType, theName));
    }

    public int IndexOf(ProfileGroup.GroupType theGroupType, Profile theProfile)
    {
	    ProfileGroup group = GetGroup(theGroupType);
			if (group != null)
			{
				return group.IndexOf(theProfile);
			}

			return -1;
    }

    public void DestroyGroup(ProfileGroup.GroupType theGroupType)
    {
	    ProfileGroup group = GetGroup(theGroupType);
	    if (group != null)
	    {
		    // Every slot in the group is passed, created or not.
		    foreach (var profile in group)
		    {
			    DestroyProfile(profile);
		    }
	    }
    }

    public void SetActiveProfile(ProfileGroup.GroupType theGroupType, string theName)
    {
	    var profile = GetProfile(theGroupType, theName);
	    // An uncreated or missing slot is rejected and the previous active profile stays in place;
	    // only a log line marks the failure.
	    if (profile != null && profile.IsCreated)
	    {
		    mActiveProfile = profile;
	    }
	    else
	    {
		    Debug.Log(string.Format("Profile '{0}' not found", theName));
	    }
    }

    public void SetActiveProfile(ProfileGroup.GroupType theGroupType, int theIndex)
    {
	    var profile = GetProfile(theGroupType, theIndex);
	    if (profile != null && profile.IsCreated)
	    {
		    mActiveProfile = profile;
	    }
	    else
	    {
		    Debug.Log(string.Format("Profile Index='{0}' not found", theIndex));
	    }
    }

    public void StartProfile()
    {
        if (mGameSession == null || ActiveProfile == null || !ActiveProfile.IsCreated)
        {
            return;
        }

        // The handler detaches itself on entry, so each call fires it once. Subscribing before
        // AsyncLoad means a load that completes straight away is still seen.
        mGameSession.LoadEvent += OnStartProfile;
        mGameSession.AsyncLoad();
    }

    public void StartClientProfile()
    {
	    if (mGameSession == null || ActiveProfile == null)
	    {
		    return;
	    }

	    // Skips both the asynchronous load and the IsCreated check: the session is marked loaded
	    // and the same start path runs at once.
	    mGameSession.SessionLoaded();
	    OnStartProfile(mGameSession);
    }

    public bool StopProfile()
    {
        if (mActiveProfile == null || mGameSession == null || mGameSession.Run == false)
        {
            return false;
        }

        // some tweak, we must switch to menu scene for stopping profile. we can block call through this.
        if (false == mSceneLoader.SwitchToScene(Location.MainMenu))
        {
            return false;
        }

        // OnStopProfile runs on the loader's next LoadingBegin, which follows the menu switch
        // accepted above.
        mSceneLoader.LoadingBegin += OnStopProfile;
        return true;
    }

    public bool SaveProfile()
    {
        if (mActiveProfile == null || mGameSession == null || mGameSession.Run == false || mActiveProfile.WorldCreated == false)
        {
            return false;
        }

        // The session saves its own data first. The profile then copies a player summary into its
        // metadata: home land, class, level, name, portal fragments and current day. The directory
        // is copied to the backup only after the profile file is written, so the backup reflects
        // this save.
        mGameSession.Save();

        mActiveProfile.DateTime = DateTime.Now;
        mActiveProfile.Land = mGameSession.Actors.Player.HomeLand;
        mActiveProfile.ActorClass = mGameSession.Actors.Player.ActorClass;
        mActiveProfile.PlayerLevel = mGameSession.Actors.Player.Experience.Level;
        mActiveProfile.PlayerName = mGameSession.Multiplayer.GetValidPersonalName();
        mActiveProfile.FragmentCount = mGameSession.Actors.Player.Team.PortalFragmentCount;
        mActiveProfile.PlayTime = mGameSession.GameTimer.CurrentDay;
        mActiveProfile.Save();
        
        CommitBackup();
        return true;
    }

    // Start profile after session loaded.
    void OnStartProfile(IGameSession theSession)
    {
        theSession.LoadEvent -= OnStartProfile;

	    // A failed data check flags the profile for restore and stops it; OnStopProfile then
	    // copies the "_bak" directory back over the profile directory.
	    if (theSession.CheckDataState() == false)
	    {
		    mActiveProfile.RestoreBackup = true;
		    StopProfile();
            return;
	    }

        if (mGameSession.SwitchToPlayerScene() == false)
        {
            return;
        }

        // The chain continues once the player scene begins loading, and OnGameSessionStart starts
        // the session.
        mSceneLoader.LoadingBegin += OnGameSessionStart;
    }

    // Stop profile when menu scene loaded.
    void OnStopProfile(SceneLoader theLoader)
    {
        theLoader.LoadingBegin -= OnStopProfile;

        // RestoreBackup reads ActiveProfile, so it must run before the active profile is cleared
        // at the end.
        mGameSession.StopGameSession();
        RemoveTemporaryProfiles();

	    if (mActiveProfile.RestoreBackup)
	    {
		    mActiveProfile.RestoreBackup = false;
		    RestoreBackup();
	    }

        mActiveProfile = null;
    }

    // Start gameplay session when player scene loaded.
    void OnGameSessionStart(SceneLoader theLoader)
    {
        theLoader.LoadingBegin -= OnGameSessionStart;
        mGameSession.StartSession();
    }

    public void RemoveTemporaryProfiles()
    {
	    DestroyGroup(ProfileGroup.GroupType.Temporary);
    }

    public void PackProfiles(bool delete_files = true)
    {
        foreach (var group in mProfileGroups)
        {
	        // Temporary profiles are never packed; UnpackProfiles, UploadProfiles and
	        // DownloadProfiles skip the Temporary group in the same way.
	        if (group.Type == ProfileGroup.GroupType.Temporary)
	        {
		        continue;
	        }

	        foreach (var profile in group)
	        {
		        PackProfile(profile);
	        }
        }
    }
    
    public static bool PackProfile(Profile theProfile, bool theDeleteSource = true)
    {
		if (!Directory.Exists(theProfile.DirectoryPath))
		{
			Debug.LogWarningFormat("Can't pack profile data, profile directory '{0}' not found!", theProfile.DirectoryName);
			return false;
		}

	    string archiveFile = theProfile.ArchivePath;
	    if (File.Exists(archiveFile))
	    {
		    File.Delete(archiveFile);
	    }

	    Ionic.Zip.ZipFile zip = null;

	    try
	    {
		    // Entry names are written as UTF-8, matching the read options in UnpackProfile so
		    // non-ASCII file names survive the round trip.
		    zip = new Ionic.Zip.ZipFile(archiveFile, Encoding.UTF8);
		    zip.AddDirectory(theProfile.DirectoryPath);
            zip.Save();
	    }
	    catch (System.Exception e)
	    {
            Debug.LogWarningFormat("PackProfile('{0}') Exception Msg='{1}' Stack={2} !",
                archiveFile, e.Message, e.StackTrace);
            return false;
	    }
	    finally
        {
            if (zip != null)
            {
                zip.Dispose();
            }
        }

	    // The source directory is removed only after the zip saved without an exception; a failed
	    // pack returns false earlier and keeps the directory.
	    if (theDeleteSource)
	    {
		    // remove directory with game data;
		    Directory.Delete(theProfile.DirectoryPath, true);
	    }

	    return true;
    }

    public void UnpackProfiles()
    {
        foreach (var group in mProfileGroups)
        {
	        if (group.Type == ProfileGroup.GroupType.Temporary)
	        {
		        continue;
	        }

	        foreach (var profile in group)
	        {
		        UnpackProfile(profile);
	        }
        }
    }

    bool UnpackProfile(Profile theProfile)
    {
	    string archiveFile = theProfile.ArchivePath;
	    if (false == File.Exists(archiveFile))
	    {
		    return false;
	    }

	    // An existing directory takes priority over the archive, so unpacking never replaces local
	    // data. A zero-length archive is also refused before the zip library is asked to read it.
	    if (Directory.Exists(theProfile.DirectoryPath))
	    {
		    Debug.LogFormat("Can't unpack profile data, profile directory '{0}' already exist!", theProfile.DirectoryName);
		    return false;
	    }

	    var fileInfo = new FileInfo(archiveFile);
	    if (fileInfo.Length == 0)
	    {
		    Debug.LogWarningFormat("UnpackProfile('{0}') Archive file is empty!", theProfile.ArchivePath);
		    return false;
	    }

	    Ionic.Zip.ZipFile zip = null;
	    Stream fileStream = null;
	    try
	    {
			fileStream = File.OpenRead(archiveFile);
		    zip = Ionic.Zip.ZipFile.Read(fileStream, new Ionic.Zip.ReadOptions { Encoding = Encoding.UTF8 });
		    // Files already present in the target are overwritten without prompting.
		    zip.ExtractAll(theProfile.DirectoryPath, Ionic.Zip.ExtractExistingFileAction.OverwriteSilently);
	    }
	    catch (System.Exception e)
	    {
            Debug.LogWarningFormat("UnpackProfile('{0}') Exception! Message '{1}' stack:{2}", 
                archiveFile, e.Message, e.StackTrace);
		    return false;
	    }
	    finally
	    {
		    if (zip != null)
		    {
			    zip.Dispose();
		    }
		    else if (fileStream != null)
		    {
			    fileStream.Dispose();
		    }
	    }

	    return true;
    }

    public void UploadProfiles()
    {
        foreach (var group in mProfileGroups)
        {
	        if (group.Type == ProfileGroup.GroupType.Temporary)
	        {
		        continue;
	        }

	        foreach (var profile in group)
	        {
		        UploadProfile(profile);
	        }
        }
    }

    bool UploadProfile(Profile theProfile)
    {
	    if (theProfile == null)
	    {
		    return false;
	    }

	    var cloudFileName = theProfile.ArchiveFileName;
	    
	    // Cloud transfer needs Steam to be initialized; otherwise the slot is skipped with a
	    // warning.
	    if (false == SteamManager.Initialized)
	    {
		    Debug.LogWarningFormat(
			    "Profiles:UploadProfile('{0}') Steam is not initialized",
			    cloudFileName);
		    return false;
	    }

	    // The local archive is found by the archive's file name under ProfilesPath, and that same
	    // name is the key in Steam Remote Storage.
	    string localFile = PathEx.Combine(ProfilesPath, cloudFileName);
	    if (false == File.Exists(localFile))
	    {
		    Debug.LogFormat(
			    "Profiles:UploadProfile('{0}') File archive is not exist",
			    localFile);
		    return false;
	    }

	    FileStream fs = null;
	    int count = 0;
	    byte[] bytes = null;
	    try
	    {
		    fs = File.OpenRead(localFile);
		    // The whole archive is read into memory and its length cast to int, and that count is
		    // the size handed to FileWrite.
		    count = (int)fs.Length;
		    bytes = new byte[count];
		    fs.Read(bytes, 0, count);
		    fs.Close();
	    }
	    catch (System.Exception e)
	    {
		    Debug.LogWarningFormat(
			    "Profiles:UploadProfile('{0}') Exception='{1}'", 
			    localFile, e.Message);
		    return false;
	    }
	    finally
	    {
		    if (fs != null)
		    {
			    fs.Close();
		    }
	    }

	    return Steamworks.SteamRemoteStorage.FileWrite(cloudFileName, bytes, count);
    }

    public void DownloadProfiles()
    {
	    // DownloadProfile writes archives straight into this folder, so it must exist first.
	    if (!Directory.Exists(ProfilesPath))
	    {
		    Directory.CreateDirectory(ProfilesPath);
	    }

	    foreach (var group in mProfileGroups)
        {
	        if (group.Type == ProfileGroup.GroupType.Temporary)
	        {
		        continue;
	        }

	        foreach (var profile in group)
			{
				DownloadProfile(profile);
			}
        }
    }

    bool DownloadProfile(Profile theProfile)
    {
	    if (theProfile == null)
	    {
		    return false;
	    }

	    var cloudFileName = theProfile.ArchiveFileName;
	    
	    if (false == SteamManager.Initialized)
	    {
		    Debug.LogWarningFormat(
			    "Profiles:DownloadProfile('{0}') Steam is not initialized",
			    cloudFileName);
		    return false;
	    }

	    if (false == Steamworks.SteamRemoteStorage.FileExists(cloudFileName))
	    {
		    Debug.LogFormat(
			    "Profiles:DownloadProfile('{0}') File is not exist in the cloud",
			    cloudFileName);
		    return false;
	    }

	    // The buffer is sized by the cloud file's reported size. A read that returns fewer bytes
	    // counts as failure, and nothing is written locally.
	    int count = Steamworks.SteamRemoteStorage.GetFileSize(cloudFileName);
	    byte[] bytes = new byte[count];
	    int cloudCount = Steamworks.SteamRemoteStorage.FileRead(cloudFileName, bytes, count);

	    if (cloudCount < count)
	    {
		    Debug.LogWarningFormat(
			    "Profiles:DownloadProfile('{0}') Error while reading from the cloud file",
			    cloudFileName);
		    return false;		
	    }

	    string localFile = PathEx.Combine(ProfilesPath, cloudFileName);

	    // FileMode.Create truncates any existing local archive before the downloaded bytes are
	    // written.
	    var fs = File.Open(localFile, FileMode.Create, FileAccess.Write, FileShare.Write);
	    fs.Write(bytes, 0, count);
	    fs.Close();

	    return true;
    }
    
    void DestroySteamProfile(Profile theProfile)
    {
	    var cloudFileName = theProfile.ArchiveFileName;

	    // Without Steam or a stored file nothing happens, so a local-only destroy still succeeds.
	    if (SteamManager.Initialized &&
	        Steamworks.SteamRemoteStorage.FileExists(cloudFileName))
	    {
		    Steamworks.SteamRemoteStorage.FileDelete(cloudFileName);
	    }
    }

    public void CommitBackup()
    {
	    Profile profile = ActiveProfile;
	    if (profile != null)
	    {
		    // The backup is a sibling directory named with a "_bak" suffix, refreshed by each
		    // successful SaveProfile.
		    CopyDir(profile.DirectoryPath, profile.DirectoryPath + "_bak");
	    }
    }

    public void RestoreBackup()
    {
	    Profile profile = ActiveProfile;
	    if (profile != null)
	    {
		    CopyDir(profile.DirectoryPath + "_bak", profile.DirectoryPath );
	    }
    }

    /// <summary>
    /// Copies recursively and overwrites same-named files. Files that exist only in the destination
    /// are left, so restoring a backup does not remove files created after it was taken.
    /// </summary>
    public static void CopyDir(string sourcePath, string destinationPath)
    {
        sourcePath = PathEx.GetPath(sourcePath);
        destinationPath = PathEx.GetPath(destinationPath);

        // A missing source logs and returns before the destination directory is created.
        if (!Directory.Exists(sourcePath))
        {
            Debug.Log(string.Format("Directory '{0}' not found!", sourcePath));
            return;
        }

        Directory.CreateDirectory(destinationPath);

        foreach (string file in Directory.GetFiles(sourcePath))
        {
            string destPathName = PathEx.Combine(destinationPath, Path.GetFileName(file));
            File.Copy(file, destPathName, true);
        }

        foreach (string subFolder in Directory.GetDirectories(sourcePath))
        {
            CopyDir(subFolder, PathEx.Combine(destinationPath, Path.GetFileName(subFolder)));
        }
    }

	/// <summary>
	/// Three slots, indexed by the integer value of each group type.
	/// </summary>
	private readonly ProfileGroup[] mProfileGroups = new ProfileGroup[3];

	/// <summary>
	/// Null whenever no profile is selected. It is set only through SetActiveProfile with a created
	/// profile and cleared by OnStopProfile.
	/// </summary>
	private Profile mActiveProfile;
	private readonly IGameSession mGameSession;
	private readonly SceneLoader mSceneLoader;
}

} // Profiles
