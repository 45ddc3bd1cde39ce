/*
 * Keeps one flora group per location, saves a small header of versions and counts, and loads the
 * per-location flora grids alongside the groups. On session start and stop it creates or destroys
 * a FloraUpdater GameObject. Fresh worlds are built by AsyncGenerator from the flora balance
 * settings. A saved session whose file or settings version differs from the current one gets its
 * plants regenerated. Per-frame, game and hourly updates are passed to every group, but in
 * multiplayer only the server runs the game and hourly updates. GetGridData and SetGridData turn
 * the profile's per-location grid files into one text block and back.
 */
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Text;

using Engine;
using Engine.IO;
using Engine.Common;
using Engine.Storage;

using Quavetro.Game.Base;
using Quavetro.Game.Session;
using Quavetro.Game.Settings;
using Quavetro.Game.Utils;


namespace Quavetro.Game.Flora
{

public class FloraManager : LocationContainer<FloraGroup>
{
	public const string FileName = "Flora.txt";
	public const uint FileVersion = 4;


	// === datas
		private readonly FloraGridContainer mGrids = new FloraGridContainer();
		/// <summary>
		/// Null when no balance was supplied, so callers of Settings must handle a missing balance.
		/// </summary>
		public FloraSettings Settings { get { return mGameBalance == null ? null : mGameBalance.Flora; } }
		public GameBalance GameBalance { get { return mGameBalance; } }
		/// <summary>
		/// Compares the settings version saved with the world against the current flora settings. A
		/// mismatch makes OnSessionLoaded regenerate all plants.
		/// </summary>
		public bool IsSettingsVersionDifferent { get { return mSettingsVersion != Settings.FileVersion; } }
	// ===
	// === managed
		public FloraUpdater Updater;
	// ===
	// === internal
		private bool mHourCorutineRun = false;
		/// <summary>
		/// Hours received while an hourly coroutine is still running pile up here. The stored value
		/// is one more than the hours added.
		/// </summary>
		private int  mHourDelta = 1;
		/// <summary>
		/// Set from the flora settings whenever plants are generated, and written to the save
		/// header.
		/// </summary>
		private uint mSettingsVersion = 0;
	// ===
	// === externals
		private readonly GameBalance mGameBalance;
		private readonly GameSystem mGameSystem;
		private readonly CoroutineManager mCoroutines;
	// ===



	public FloraManager(GameBalance theGameBalance, GameSystem theGameSystem, CoroutineManager theCoroutines) : base(FloraManager.FileName)
	{
		mGameBalance = theGameBalance;
		mGameSystem = theGameSystem;
		mCoroutines = theCoroutines;
	}

	public override uint GetFileVersion()
	{
		return FileVersion;
	}

	/// <summary>
	/// The updater is destroyed first, then the grids are disposed and detached, then the base is
	/// disposed. This is the reverse of Expose.
	/// </summary>
	public override void Dispose()
	{
		DestroyUpdater();
		mGrids.Dispose();
		((IChild)mGrids).Parent = null;
		base.Dispose();
	}

	public override void Expose()
	{
		base.Expose();
		((IChild)mGrids).Parent = this;
		mGrids.Expose();
	}

	public override void Clear()
	{
		base.Clear();
		mGrids.Clear();
	}

	/// <summary>
	/// Fields must be read in the order WriteData writes them: file version, item count, safe flag,
	/// settings version.
	/// </summary>
	public override void ReadData(BlockReader reader)
	{
		mLoadedFileVersion = reader.ReadUInt();
		reader.TryRead(out mItemCount);
		ReadSafeFlag(reader);
		reader.TryRead(out mSettingsVersion);
	}

	public override void WriteData(BlockWriter writer)
	{
		writer.Write(GetFileVersion());
		writer.Write(Count);
		WriteSafeFlag(writer);
		writer.Write(mSettingsVersion);
	}

	public override void SetData(string strData)
	{
		// The grids are reloaded after the groups so that both come from the same profile data.
		base.SetData(strData);
		mGrids.Load();
	}

    public override bool Load()
    {
		bool aLoad = base.Load();
        mGrids.Load();
        return aLoad;
    }

	protected override void BeforeLoadItem(FloraGroup theItem)
	{
		base.BeforeLoadItem(theItem);
		// Each group is stamped with the header's file version before it loads, so it can read the
		// layout it was saved with.
		theItem.FileVersion = mLoadedFileVersion;
	}

	public override void OnStartSession(IGameSession theGameSession)
	{
		CreateUpdater();
	}

	public override void OnStopSession(IGameSession theGameSession)
	{
		DestroyUpdater();
	}

	public override void OnSessionLoaded(IGameSession theGameSession)
	{
		base.OnSessionLoaded(theGameSession);

		// A save written with another file or settings version has its plants regenerated before
		// any group refreshes its state.
		if (IsFileVersionDefferent || IsSettingsVersionDifferent)
		{
			RegeneratePlants();
		}

		foreach (FloraGroup aGroup in this)
		{
			aGroup.UpdateDataState();
		}
	}

	/// <summary>
	/// Builds a new flora world. It creates one group per location listed in the flora settings and
	/// generates that group's plants, yielding once per group so the work is spread over frames.
	/// The settings version is stored so later loads can detect changes.
	/// </summary>
	public override IEnumerator AsyncGenerator()
	{
		yield return base.AsyncGenerator();

		Clear();
		mGrids.Load();
		// With no balance the generator stops after clearing, leaving no groups.
		GameBalance aGameBalance = GameBalance; if (aGameBalance == null) yield break;
		mSettingsVersion = Settings.FileVersion;
		FloraSettings aFlora = aGameBalance.Flora;
		for (int anIndex = aFlora.Count - 1; anIndex >= 0; anIndex--)
		{
			Quavetro.Game.Settings.FloraGroup aGroupData = aFlora.GetByIndex(anIndex);
			if (aGroupData == null) continue;

			FloraGroup aGroup = CreateLocation(aGroupData.Location);
			if (aGroup == null)
				continue;

			aGroup.GeneratePlants();
			yield return null;
		}
	}

	/// <summary>
	/// Loops backwards from the last index and skips empty slots.
	/// </summary>
	public void Update(float theDelta)
	{
		for (int anIndex = Count - 1; anIndex >= 0; anIndex--)
		{
			FloraGroup aGroup = GetByIndex(anIndex); if (aGroup == null) continue;
			aGroup.Update(theDelta);
		}
	}

	public void GameUpdateGroups(float theDelta)
	{
		for (int anIndex = Count - 1; anIndex >= 0; anIndex--)
		{
			FloraGroup aGroup = GetByIndex(anIndex); if (aGroup == null) continue;
			aGroup.GameUpdate(theDelta);
		}
	}

	/// <summary>
	/// In multiplayer, only the server forwards the step to the multiplayer system and clients do
	/// nothing. In single player the groups are updated directly.
	/// </summary>
	public void GameUpdate(float theDelta)
	{
		if (Kernel.GameSession.IsMultiplayer)
		{
			if (Kernel.Multiplayers.IsServer())
			{
				Kernel.Multiplayers.UpdateFlora(theDelta);
			}
		}
		else
		{
			GameUpdateGroups(theDelta);
		}
	}

	/// <summary>
	/// At most one hourly coroutine runs at a time; extra hours are saved and passed to the next
	/// run. For example, while a run is active, calls with 2 and 3 raise mHourDelta from 1 to 6.
	/// The next idle call with 1 then starts a run for 6 - 1 + 1 = 6 hours and resets mHourDelta to
	/// 1.
	/// </summary>
	public void HourUpdate(int theDelta)
	{
		if (Kernel.GameSession.IsMultiplayer && !Kernel.GameSession.Multiplayer.IsServer())
			return;

		if (mHourCorutineRun)
		{
			mHourDelta += theDelta;
			return;
		}

		mCoroutines.Start(AsyncHourUpdate(mHourDelta - 1 + theDelta));
		mHourDelta = 1;
	}

    /// <summary>
    /// Runs each group's hourly update as a nested coroutine, one after another, with the flag set
    /// for the whole run.
    /// </summary>
    private IEnumerator AsyncHourUpdate(int theHours)
    {
        mHourCorutineRun = true;
		for (int anIndex = Count; anIndex >= 0; anIndex--)
		{
			FloraGroup aGroup = GetByIndex(anIndex);
			if (aGroup == null) continue;

            yield return aGroup.HourUpdate(theHours);
        }
        mHourCorutineRun = false;
    }

    /// <summary>
    /// Records the current settings version first, so the save header matches the plants generated
    /// here.
    /// </summary>
    public void RegeneratePlants()
	{
		mSettingsVersion = Settings.FileVersion;

		foreach (FloraGroup aGroup in this)
		{
			aGroup.GeneratePlants();
		}
	}

	public Quavetro.Game.Settings.FloraGrid GetGrid(Location theLocation)
	{
		return mGrids.GetGrid(theLocation);
	}

	public Plant GetPlant(Location theLocation, ushort thePlantId)
	{
		FloraGroup aGroup = Get(theLocation);
		if (aGroup != null)
			return aGroup.GetPlant(thePlantId);

		return null;
	}

	public void CreateUpdater()
	{
		if (Updater == null)
		{
			var aGameObject = new UnityEngine.GameObject("FloraUpdater");
			aGameObject.AddComponent<FloraUpdater>();
			Updater = aGameObject.GetComponent<FloraUpdater>();
			aGameObject.transform.parent = mGameSystem.SystemObject.transform;
		}
	}

	public void DestroyUpdater()
	{
		if (Updater != null)
		{
			UnityEngine.Object.Destroy(Updater.gameObject);
			Updater = null;
		}
	}

	/// <summary>
	/// The output is the location count, then for each location its name, the count of its grid
	/// lines and those lines. For example, location A with three non-empty lines and location B
	/// with no file gives "2", "A", "3", three lines, "B", "0". With no active profile the result
	/// is an empty string.
	/// </summary>
	public string GetGridData()
	{
		StringBuilder data = new StringBuilder();
		string[] locNames = Kernel.GameBalance.Flora.GetAllNames();
		if (Kernel.Profiles.ActiveProfile != null)
		{
			data.AppendLine(locNames.Length.ToString());
			for (int i = 0; i < locNames.Length; i++)
			{
				string pathFileName = PathEx.Combine(Kernel.Profiles.ActiveProfile.DirectoryPath, locNames[i] + "FloraGrid.txt");
				data.AppendLine(locNames[i]);

				if (!File.Exists(pathFileName))
				{
					data.AppendLine("0");
				}
				else
				{
					using (StreamReader theReader = new StreamReader(pathFileName))
					{
						// The content is split on both CR and LF with empty entries dropped, so
						// blank lines and line-ending style are not kept.
						string[] lines = theReader.ReadToEnd().TrimEnd().Split(new char[] {'\n', '\r'}, System.StringSplitOptions.RemoveEmptyEntries);
						data.AppendLine(lines.Length.ToString());
						foreach (string s in lines)
						{
							data.AppendLine(s);
						}


						theReader.Close();
					}
				}
				


			}
		}


		return data.ToString();
		
	}

	/// <summary>
	/// Reads the layout that GetGridData writes and writes each location's lines to its grid file
	/// in the active profile directory, replacing the file.
	/// </summary>
	public void SetGridData(string data)
	{
		if (Kernel.Profiles.ActiveProfile != null)
		{
			var aEncoding = new UTF8Encoding();
			var stream = new MemoryStream(aEncoding.GetBytes(data));
			StreamReader reader = new StreamReader(stream);
			int locationCount = int.Parse(reader.ReadLine());
			for (int i = 0; i < locationCount; i++)
			{
				string locName = reader.ReadLine();
				string pathFileName = PathEx.Combine(Kernel.Profiles.ActiveProfile.DirectoryPath, locName + "FloraGrid.txt");
				int gridCount = int.Parse(reader.ReadLine());

				// For a location whose path falls outside the profile directory, its counted lines
				// are still read and discarded, so the reader stays aligned with the next
				// location's header.
				if (!IsInsideDirectory(Kernel.Profiles.ActiveProfile.DirectoryPath, pathFileName))
				{
					for (int j = 0; j < gridCount; j++)
					{
						reader.ReadLine();
					}
					continue;
				}
				
				using (StreamWriter sw = new StreamWriter(pathFileName))
                {
					for (int j = 0; j < gridCount; j++)
                    {
                    sw.WriteLine(reader.ReadLine());

    				}

	 				sw.Close();
				}



			}
		}
	}

	/// <summary>
	/// Both paths are made absolute, and the base gets a trailing separator so a sibling such as
	/// "profile2" does not match "profile". An empty directory means the current directory. The
	/// comparison is ordinal and case-sensitive.
	/// </summary>
	private static bool IsInsideDirectory(string theDirectory, string thePath)
	{
		string aBase = Path.GetFullPath(string.IsNullOrEmpty(theDirectory) ? "." : theDirectory);
		if (!aBase.EndsWith(Path.DirectorySeparatorChar.ToString()) && !aBase.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
			aBase += Path.DirectorySeparatorChar;
		string aFull = Path.GetFullPath(thePath);
		return aFull.StartsWith(aBase, System.StringComparison.Ordinal);
	}

	public bool RemovePlants(Location theLocation)
	{
		FloraGroup aGroup = Get(theLocation);
		if (aGroup == null)
			return false;

		aGroup.RemovePlants();
		return true;
	}

	public void Wither(Location theLocation)
	{
		FloraGroup aGroup = Get(theLocation);
		if (aGroup == null)
			return;

		aGroup.Wither();
	}

	public bool RespawnPlants(Location theLocation)
	{
		FloraGroup aGroup = Get(theLocation);
		if (aGroup == null)
			return false;

		aGroup.RespawnPlants();
		return true;
	}

	/// <summary>
	/// Always returns true, even when there are no groups.
	/// </summary>
	public bool RemoveAllPlants()
	{
		foreach (FloraGroup aGroup in this)
		{
			aGroup.RemovePlants();
		}

		return true;
	}

	public bool RespawnAllPlants()
	{
		foreach (FloraGroup aGroup in this)
		{
			aGroup.RespawnPlants();
		}

		return true;
	}

}

}
