/*
 * Holds one dungeon level as several grids over the same rows and keeps them in step: blocks and
 * patches at one cell per tile, entities at two per tile, and traces and rocks at four per tile,
 * so entity column x covers rock columns 2x and 2x+1. Create sizes the grids, and ReadData calls
 * it with the stored type and size before the text body is read through Load and LoadData.
 * LoadData reads the sections in exactly the order SaveData writes them. Editing methods such as
 * MakeDoor, PutLamp, PlaceDoor and portals change the grids, then tell the attached
 * DungeonBehaviour and, in multiplayer, the session. ProcessData upgrades levels loaded from older
 * file versions, and RockFall rebuilds the rock layer from the entity grid.
 */
namespace Quavetro.Game.Dungeons
{

using UnityEngine;
using System.IO;
using System.Collections;
using Engine.Storage;
using Engine.Common;
using Engine.Geom2d;
using System;
using Quavetro.Game.Actors;
using Quavetro.Game.Utils;
using Quavetro.Game.Chests;
using System.Collections.Generic;
using Engine.IO;
using System.Linq;

public partial class Dungeon : SafeDataBlock, IOwnerId<UInt16>, IChild, IResettable, Settings.IGameBalanceHolder, IDisposable
{
	/// <summary>
	/// World size of one full tile. Y grows downward in tile space and upward in world space, so
	/// conversions negate y.
	/// </summary>
	public const float TileSizeX = 10.24f;
	public const float TileSizeY = 7.38f;
	/// <summary>
	/// Half and quarter widths, used for the entity grid and the rock and trace grids.
	/// </summary>
	public const float TileSize2X = 5.12f;
	public const float TileSize4X = 2.56f;
	public const float CellingHeigth = 4.55f;

	/// <summary>
	/// Reciprocals of the tile sizes: multiplying by TileCoefX divides by TileSizeX, since 1 /
	/// 10.24 = 0.09765625. TileCoef2X and TileCoef4X are twice and four times that value.
	/// </summary>
	public const float TileCoefX = 0.09765625f;
	public const float TileCoefY = 0.13550135f;
	public const float TileCoef2X = 0.1953125f;
	public const float TileCoef4X = 0.390625f;

	public enum Type
	{
		Dig,
		Empty,
	}

	private DungeonManager mParent = null;

	// level type
	private Type mType = Type.Empty;
	// dungeon location
	private Base.Location mLocation = Base.Location.Unknown;
	
	private int mHeight;
	private int mWidth;
	
	/// <summary>
	/// Indexed [x, y]. mEntities is Width2 wide, and mTraces is a flat Width4 × Height bit array
	/// stored row by row.
	/// </summary>
	private int[,] mBlocks = null;
	private byte[,] mPatchs = null;
	private int[,] mEntities = null;
	private System.Collections.BitArray mTraces = null;

	/// <summary>
	/// The constructor arguments are the values each container starts with for a missing key:
	/// UInt16.MaxValue for chests and null for caves and light sources.
	/// </summary>
	private readonly TileContainer<UInt16> mChests = new TileContainer<UInt16>(UInt16.MaxValue);
	private readonly TileContainer<string> mCaves = new TileContainer<string>(null);
	private readonly TileContainer<string> mLightSources = new TileContainer<string>(null);
	private readonly RockContainer mRocks = new RockContainer();
	private Settings.Dungeon mData = null;

	public UInt32 FileVersion = 4;
	private DungeonBehaviour mBehaviour = null;

	public Dungeon()
	{
		this.Expose();
	}

	/// <summary>
	/// The owner id is the location cast to UInt16, so setting it changes Location.
	/// </summary>
	System.UInt16 IOwnerId<System.UInt16>.Id
	{
		get => (UInt16)mLocation;
		set => mLocation = (Base.Location)value;
	}

	object IChild.Parent
	{
		get => mParent;
		set => mParent = value as DungeonManager;
	}

	public Type DungeonType { get => mType; }
	public Base.Location Location { get => mLocation; }

	public int Width { get => mWidth; }
	public int Height { get => mHeight; }
	/// <summary>
	/// Shifts give the entity width (×2) and the rock or trace width (×4). For example, Width 8
	/// gives 16 and 32.
	/// </summary>
	public int Width2 { get => mWidth << 1; }
	public int Width4 { get => mWidth << 2; }

	public TileContainer<string> Caves { get => mCaves; }
	public TileContainer<UInt16> Chests { get => mChests; }
	public TileContainer<string> LightSources { get => mLightSources; }
	public RockContainer Rocks { get => mRocks; }
	public Vector2 TileOffset { get => mTileOffset; }
	public Settings.Dungeon Data {
		get
		{
			// The cached settings are reused only while they belong to the current location.
			// Otherwise they are looked up again in the parent's GameBalance, or set to null when
			// there is no parent.
			if (mData != null && mData.Location == Location)
				return mData;
			GameBalance gb = GameBalance;
			if (gb == null)
			{
				mData = null;
				return mData;
			}
			mData = gb.Dungeons.GetDungeon(mLocation);
			return mData;
		}
		set => mData = value;
	}

	public DungeonBehaviour Behaviour { get => mBehaviour; set => mBehaviour = value; }
	/// <summary>
	/// Both are null until a DungeonManager is set as the parent through IChild.
	/// </summary>
	public GameBalance GameBalance { get => mParent != null ? mParent.GameBalance : null; }
	public Session.IGameSession GameSession { get => mParent != null ? mParent.GameSession : null; }
	public override UInt32 GetFileVersion()
	{
		return FileVersion;
	}

	/// <summary>
	/// Files older than version 2 carry no header, so the grids stay unallocated and the Load*
	/// methods that check for null arrays leave them untouched. Height is read before width to
	/// match WriteData.
	/// </summary>
	public override void ReadData(BlockReader reader)
	{
		base.ReadData(reader);
		if (mLoadedFileVersion >= 2)
		{
			// read level type
			Type theType;
			reader.TryReadEnum(out theType);
			int theWidth, theHeight;
			// read field size
			reader.TryRead(out theHeight);
			reader.TryRead(out theWidth);

			this.Create(theType, theWidth, theHeight);
		}
	}

	public override void WriteData(BlockWriter writer)
	{
		base.WriteData(writer);
		writer.Write(mType);
		writer.Write(mHeight);
		writer.Write(mWidth);
	}
	
	public override void Save(StreamWriter theWriter)
	{
		base.Save(theWriter);
		SaveData(theWriter);
	}
	
	/// <summary>
	/// The tile offset is recomputed after loading because it comes from the StartDoor position in
	/// entity row 1.
	/// </summary>
	public override void Load(StreamReader theReader)
	{
		base.Load(theReader);
		LoadData(theReader);
		UpdateTileOffset();
	}

	/// <summary>
	/// Allocates new zeroed grids and empties every container. Any earlier content is dropped, so
	/// the caller fills the grids afterwards.
	/// </summary>
	public void Create(Type theType, int theWidth, int theHeight)
	{
		mType = theType;
		
		mWidth = theWidth;
		mHeight = theHeight;

		mBlocks = new int[mWidth, mHeight];
		mPatchs = new byte[mWidth, mHeight];
		mEntities = new int[Width2, mHeight];
		mTraces = new BitArray(Width4 * mHeight);

		mRocks.Clear();
		mLightSources.Clear();
		mCaves.Clear();
		mChests.Clear();
	}

	/// <summary>
	/// With the arrays set to null, the getters return their out-of-range defaults and the setters
	/// return false until Create runs again.
	/// </summary>
	public void Dispose()
	{
		mBlocks = null;
		mPatchs = null;
		mEntities = null;
		mTraces = null;

		mRocks.Clear();
		(mRocks as IChild).Parent = null;
		mCaves.Clear();
		mChests.Clear();
		mLightSources.Clear();
	}
	
	/// <summary>
	/// Called by the constructor and by Reset. It links the rock container back to this dungeon,
	/// which Dispose undoes.
	/// </summary>
	public void Expose()
	{
		ResetSafeFlag();

		mType = Type.Empty;
		mHeight = 0;
		mWidth = 0;
		mTileOffset = Vector2.zero;

		(mRocks as IChild).Parent = this;
	}

	/// <summary>
	/// Dispose must come first: it clears the rock container's parent, and Expose then sets it
	/// again.
	/// </summary>
	public void Reset()
	{
		Dispose();
		Expose();
	}

	/// <summary>
	/// FileMode.Create overwrites an existing file. Any exception is logged and swallowed, so the
	/// caller gets no failure signal.
	/// </summary>
	public void Save(string theFilePath)
	{
		StreamWriter theWriter = null;
		try
		{
			theWriter = new StreamWriter(File.Open(theFilePath, FileMode.Create, FileAccess.Write, FileShare.Write));
			Save(theWriter);
		}
		catch (Exception e)
		{
			Debug.Log(e.Message);
		}
		finally
		{
			if (theWriter != null)
				theWriter.Close();
		}
	}
	
	/// <summary>
	/// A missing file is silently ignored and leaves the current state as it was. Read errors are
	/// logged with their stack trace.
	/// </summary>
	public void Load(string theFilePath)
	{
		StreamReader theReader = null;
		try
		{
			if (File.Exists(theFilePath))
			{
				theReader = new StreamReader(File.Open(theFilePath, FileMode.Open, FileAccess.Read, FileShare.Read));
				Load(theReader);
			}
		}
		catch (Exception e)
		{
			Debug.Log(e.Message + " " + e.StackTrace);
		}
		finally
		{
			if (theReader != null)
				theReader.Close();
		}
	}

	private void LoadData(StreamReader theReader)
	{
		// Sections are separated by ' '. Each row or record is read with ReadBlock, mirroring the
		// WriteBlock calls in SaveData.
		BlockReader theSharedReader = new BlockReader(theReader, ' ');
		
		mCaves.Clear();
		mChests.Clear();
		mLightSources.Clear();
		
		// load world
		LoadBlocks(theSharedReader);

		// load patchs
		LoadPatch(theSharedReader);

		// load entity types
		LoadEntities(theSharedReader);

		// The rock container receives the loaded file version before reading, and reads straight
		// from the underlying StreamReader rather than the block reader.
		mRocks.FileVersion = mLoadedFileVersion;
		if (DungeonType == Type.Dig)
		{
			// load rocks
		LoadRocks(theReader);
		}

		// load caves
		LoadCaves(theSharedReader);

		// load traces
		LoadTraces(theSharedReader);

		// load light sources
		LoadLightSources(theSharedReader);

		// load chest
		LoadChests(theSharedReader);

		theSharedReader.Dispose();
	}

	private void SaveData(StreamWriter theWriter)
	{
		// The section order here must match LoadData exactly. Rocks are written only for Dig
		// levels, which LoadData expects as well.
		BlockWriter theSharedWriter = new BlockWriter(theWriter, ' ');

		// save world
		SaveBlocks(theSharedWriter);
		// save patchs
		SavePatchs(theSharedWriter);
		// save entity types
		SaveEntities(theSharedWriter);

		if (DungeonType == Type.Dig)
		{
			// save rocks
		SaveRocks(theWriter);
		}

		// save caves
		SaveCaves(theSharedWriter);

		// save traces
		SaveTraces(theSharedWriter);

		// save light sources
		SaveLightSources(theSharedWriter);

		// save chest
		SaveChests(theSharedWriter);

		theSharedWriter.Dispose();
	}


	/// <summary>
	/// Writes one block per row, rows from top to bottom, with columns left to right in each block.
	/// </summary>
	private void SaveBlocks(BlockWriter theWriter)
	{
		for (int i = 0; i < Height; ++i)
		{
			for (int j = 0; j < Width; ++j)
				theWriter.Write(mBlocks[j, i]);
			theWriter.WriteBlock();
		}
	}

	private void SavePatchs(BlockWriter theWriter)
	{
		for (int i = 0; i < Height; ++i)
		{
            for (int j = 0; j < Width; ++j)
				theWriter.Write(mPatchs[j, i]);
			theWriter.WriteBlock();
		}
	}

	private void SaveEntities(BlockWriter theWriter)
	{
		for (int i = 0; i < Height; ++i)
		{
			// Entity rows are twice as wide as block rows.
			for (int j = 0; j < Width2; ++j)
				theWriter.Write(mEntities[j, i]);
			theWriter.WriteBlock();
		}
	}
	
	/// <summary>
	/// Each list section is a count block followed by one block per entry: x, y and the value.
	/// </summary>
	private void SaveCaves(BlockWriter theWriter)
	{
		// save count
		theWriter.Write(mCaves.Count);
		theWriter.WriteBlock();

		// save caves
		foreach (Vector2i pos in mCaves)
		{
			theWriter.Write(pos.x);
			theWriter.Write(pos.y);
			theWriter.Write(mCaves[pos]);
			theWriter.WriteBlock();
		}
	}

	private void SaveLightSources(BlockWriter theWriter)
	{
		// save count
		theWriter.Write(mLightSources.Count);
		theWriter.WriteBlock();

		// save light sources
		foreach (Vector2i pos in mLightSources)
		{
			theWriter.Write(pos.x);
			theWriter.Write(pos.y);
			theWriter.Write(mLightSources[pos]);
			theWriter.WriteBlock();
		}
	}

	private void SaveChests(BlockWriter theWriter)
	{
		// save count
		theWriter.Write(mChests.Count);
		theWriter.WriteBlock();

		// save chests
		foreach (Vector2i pos in mChests)
		{
			theWriter.Write(pos.x);
			theWriter.Write(pos.y);
			theWriter.Write(mChests[pos]);
			theWriter.WriteBlock();
		}
	}

	/// <summary>
	/// Each trace is written as 1 or 0, Width4 values per row.
	/// </summary>
	private void SaveTraces(BlockWriter theWriter)
	{
		for (int i = 0; i < Height; ++i)
		{
			for (int j = 0; j < Width4; ++j)
			{
				Boolean theTraceValue = GetTrace(j, i);
				theWriter.Write(theTraceValue ? 1 : 0);
			}
			theWriter.WriteBlock();
		}
	}
	
	/// <summary>
	/// Reads row by row to mirror SaveBlocks. It returns without reading when Create has not run,
	/// so the stream is not advanced.
	/// </summary>
	private void LoadBlocks(BlockReader theReader)
	{
		if (mBlocks == null)
			return;

		for (int i = 0; i < Height; ++i)
		{
			theReader.ReadBlock();
			for (int j = 0; j < Width; ++j)
				mBlocks[j, i] = theReader.ReadInt();
		}
	}

	private void LoadPatch(BlockReader theReader)
	{
		if (mPatchs == null)
			return;

		for (int i = 0; i < Height; ++i)
		{
			theReader.ReadBlock();
			for (int j = 0; j < Width; ++j)
				mPatchs[j, i] = theReader.ReadByte();
		}
	}

	private void LoadEntities(BlockReader theReader)
	{
		if (mEntities == null)
			return;

		for (int i = 0; i < Height; ++i)
		{
			theReader.ReadBlock();
			for (int j = 0; j < Width2; ++j)
			{
				int theEntityType = theReader.ReadInt();
				mEntities[j, i] = theEntityType;
			}
		}
	}

	private void LoadRocks(StreamReader theReader)
	{
		mRocks.Load(theReader);
	}

	private void SaveRocks(StreamWriter theWriter)
	{
		mRocks.Save(theWriter);
	}
	
	/// <summary>
	/// Stored entries are added to the container as they are read. LoadData clears the container
	/// first, so only saved entries remain.
	/// </summary>
	private void LoadCaves(BlockReader theReader)
	{
		// load count
		theReader.ReadBlock();
		Int32 theCount = theReader.ReadInt();
		for (Int32 i = 0; i < theCount; ++i)
		{
			theReader.ReadBlock();
			Vector2i pos = new Vector2i();
			pos.x = theReader.ReadInt();
			pos.y = theReader.ReadInt();
			string theId = theReader.ReadString();
			mCaves.SetValue(pos, theId);
		}
	}

	private void LoadLightSources(BlockReader theReader)
	{
		// load count
		theReader.ReadBlock();
		Int32 theCount = theReader.ReadInt();
		for (Int32 i = 0; i < theCount; ++i)
		{
			theReader.ReadBlock();
			Vector2i pos = new Vector2i();
			pos.x = theReader.ReadInt();
			pos.y = theReader.ReadInt();
			string theName = theReader.ReadString();
			
			// Names starting with "ID" get the "Lamp_" prefix, giving the same prefab name form
			// that PutLamp stores.
			if (theName.StartsWith("ID"))
				theName = "Lamp_" + theName;

			mLightSources.SetValue(pos, theName);
		}
	}

	private void LoadChests(BlockReader theReader)
	{
		// load count
		theReader.ReadBlock();
		Int32 theCount = theReader.ReadInt();
		for (Int32 i = 0; i < theCount; ++i)
		{
			theReader.ReadBlock();
			Vector2i pos = new Vector2i();
			pos.x = theReader.ReadInt();
			pos.y = theReader.ReadInt();
			UInt16 theChestId = theReader.ReadUShort();
			mChests.SetValue(pos, theChestId);
		}
	}

	/// <summary>
	/// Any non-zero value loads as true.
	/// </summary>
	private void LoadTraces(BlockReader theReader)
	{
		if (mTraces == null)
			return;
		
		for (int i = 0; i < Height; ++i)
		{
			theReader.ReadBlock();
			for (int j = 0; j < Width4; ++j)
				SetTrace(j, i, theReader.ReadInt() == 0 ? false : true);
		}
	}

	public void Update(float theDelta)
	{
		mRocks.Update(theDelta);
	}

	/// <summary>
	/// Upgrades data loaded from an older file version. It does nothing when the version matches or
	/// when there are no settings. Reading Data here also fills mData, which the steps below use
	/// directly.
	/// </summary>
	public void ProcessData()
	{
		if (!IsFileVersionDefferent || Data == null)
			return;
		// Before version 2, a cave id not listed in the settings is replaced by a random listed id
		// other than UniqueCaveId. The while loop needs at least one such id in Data.Caves to
		// finish.
		if (mLoadedFileVersion < 2)
		{
			// Positions are copied first because SetCave writes into the container being
			// enumerated.
			Vector2i[] aCavePositions = mCaves.ToArray();
			foreach (Vector2i pos in aCavePositions)
			{
				string curCaveId = GetCave(pos.x, pos.y);
				if (mData.Caves.Contains(curCaveId))
					continue;
				curCaveId = mData.UniqueCaveId;
				while (curCaveId == mData.UniqueCaveId)
				{
					int index = UnityEngine.Random.Range(0, mData.Caves.Count);
					curCaveId = mData.Caves[index];
				}
				SetCave(pos.x, pos.y, curCaveId);
			}
		}

		// Before version 3, Dig levels are upgraded by running the same rock steps as RockFall on
		// the loaded rocks, and then restoring the HP of every rock.
		if (mLoadedFileVersion < 3 && mType == Type.Dig)
		{
			MakeVoidsInRocks();
			SmoothRocks();
			FillOreVeins();
			UpdateRocksHp();
		}
	}

	public void UpdateDataState()
	{
		mRocks.UpdateDataState();
	}
	
	/// <summary>
	/// All grid accessors treat a null grid or out-of-range coordinates the same way: getters
	/// return a default (0, PatchType.None, EntityType.Floor or false) and setters return false.
	/// </summary>
	public int GetBlock(int theX, int theY)
	{
		if (mBlocks == null || theX >= mWidth || theX < 0 || theY >= mHeight || theY < 0)
			return 0;
		return mBlocks[theX, theY];
	}

	public bool SetBlock(int theX, int theY, int theBlockType)
	{
		if (mBlocks == null || theX >= mWidth || theX < 0 || theY >= mHeight || theY < 0)
			return false;
		mBlocks[theX, theY] = theBlockType;
		return true;
	}

	public PatchType GetPatch(int theX, int theY)
	{
		if (mPatchs == null || theX >= mWidth || theX < 0 || theY >= mHeight || theY < 0)
			return PatchType.None;
		return (PatchType)mPatchs[theX, theY];
	}

	public bool SetPatch(int theX, int theY, PatchType thePatchType)
	{
		if (mPatchs == null || theX >= mWidth || theX < 0 || theY >= mHeight || theY < 0)
			return false;
		mPatchs[theX, theY] = (byte)thePatchType;
		return true;
	}

	/// <summary>
	/// Out of range counts as Floor, so door and portal checks treat tiles beyond the grid as open
	/// floor.
	/// </summary>
	public EntityType GetEntity(int theX, int theY)
	{
		if (mEntities == null || theX >= Width2 || theX < 0 || theY >= mHeight || theY < 0)
			return EntityType.Floor;
		return (EntityType)mEntities[theX, theY];
	}

	public EntityType GetEntity(Engine.Geom2d.Vector2i theTilePos)
	{
		if (mEntities == null || theTilePos.x >= Width2 || theTilePos.x < 0 || theTilePos.y >= mHeight || theTilePos.y < 0)
			return EntityType.Floor;
		return (EntityType)mEntities[theTilePos.x, theTilePos.y];
	}

	public bool SetEntity(int theX, int theY, EntityType theType)
	{
		if (mEntities == null || theX >= Width2 || theX < 0 || theY >= mHeight || theY < 0)
			return false;
		mEntities[theX, theY] = (int)theType;
		return true;
	}

	public Rock GetRock(int theX, int theY)
	{
		return mRocks.Get(theX, theY);
	}

	public Rock GetRock(Vector2i theTilePos)
	{
		return mRocks.Get(theTilePos);
	}
	
	public bool SetRockType(int theX, int theY, RockType theType)
	{
		if (mRocks == null)
			return false;

		Rock theRock = mRocks.Get(theX, theY);
		if (theRock == null)
			return false;
		theRock.Type = theType;
		return true;
	}

	public bool GetTrace(int theX, int theY)
	{
		if (mTraces == null || theX >= Width4 || theX < 0 || theY >= mHeight || theY < 0)
			return false;
		// Example: Width 8 gives Width4 32, so trace (5, 2) is bit 2 × 32 + 5 = 69.
		return mTraces[theY * Width4 + theX];
	}

	public bool SetTrace(int theX, int theY, bool theValue)
	{
		if (mTraces == null || theX >= Width4 || theX < 0 || theY >= mHeight || theY < 0)
			return false;
		mTraces.Set(theY * Width4 + theX, theValue);
		return true;
	}

	public string GetLightSource(int theX, int theY)
	{
		string theName;
		if (!mLightSources.TryGetValue(new Vector2i(theX, theY), out theName))
			theName = string.Empty;
		return theName;
	}

	/// <summary>
	/// Requires Create to have run. It writes every block cell with the fixed value 114 and clears
	/// every patch.
	/// </summary>
	public void FillBlocks()
	{
		for (int i = 0; i < mHeight; ++i)
		{
			for (int j = 0; j < mWidth; ++j)
			{
				mBlocks[j, i] = 114;
				mPatchs[j, i] = (byte)PatchType.None;
			}
		}
	}

	/// <summary>
	/// x and y index the entity grid directly and must lie inside it. Only entities from Sigil1 up
	/// to but not including SigilTower are removed.
	/// </summary>
	public bool RemoveSigil(int x, int y)
	{
		EntityType theType = (EntityType)mEntities[x, y];
		if (theType < EntityType.Sigil1 || theType >= EntityType.SigilTower)
			return false;
		// The sigil becomes FloorEnd when the tile below is Floor, and FloorBegin otherwise. On
		// the bottom row it becomes FloorBegin.
		if (y < Height - 1)
		{
		if (mEntities[x, y + 1] == (int)EntityType.Floor)
			mEntities[x, y] = (int)EntityType.FloorEnd;
		else
			mEntities[x, y] = (int)EntityType.FloorBegin;
		} else 
			mEntities[x, y] = (int)EntityType.FloorBegin;
		return true;
	}

	/// <summary>
	/// Sets every entity in the row to Floor. Width * 2 equals Width2.
	/// </summary>
	public void DigFloor(int theFloor)
	{
		int end = Width * 2;
		for (int i = 0; i < end; ++i)
			mEntities[i, theFloor] = (int)EntityType.Floor;
	}

	/// <summary>
	/// Scans the row from a randomly chosen end and stops at the first column where a door can be
	/// made.
	/// </summary>
	public void MakeDoor(int theFloor)
	{
		if (UnityEngine.Random.Range(0, 2) == 0)
		{
			for (int i = 0; i < Width2; ++i)
				if (MakeDoor(new Vector2i(i, theFloor)))
					break;
		}
		else
		{
			for (int i = Width2 - 1; i >= 0; --i)
				if (MakeDoor(new Vector2i(i, theFloor)))
					break;
		}
	}

	private void AddActorMinnerExp(int theDepth, Actor theActor)
	{
		if (theActor == null || Data == null)
			return;
		// Example: digExp 20, depth 25 and expRatioDepth 3 give 20 + 25 / 10 × 3 = 26, because the
		// integer division rounds 2.5 down to 2.
		int aExpValue = Data.digExp.GetValue();

		// Experience for dig deppth.
		aExpValue += theDepth / 10 * Data.expRatioDepth;

		var theExp = theActor.Experience;
		theExp.AddSkillExperience(SkillType.Miner, aExpValue, true);
	}

	/// <summary>
	/// Order matters here: UpdateRockStructure looks up this rock at its own tile and changes its
	/// neighbours only while the rock is still in the container, so the rock is removed last.
	/// </summary>
	public void RockDestroyNotify(Rock theRock, Actor theActor)
	{
		if (theRock == null)
			return;
		// Neighbour rocks should also change their type
		theRock.DropLoot(theActor);
		AddActorMinnerExp(theRock.TilePos.y, theActor);
		UpdateRockStructure(theRock.TilePos.x, theRock.TilePos.y);
		mRocks.Remove(theRock);
	}
	/// <summary>
	/// A Wall next to the removed rock becomes an edge facing the gap. A neighbour that already was
	/// the opposite edge had no other rock beside it, so it dies instead. theActor is not used.
	/// </summary>
	public void UpdateRockStructure(int theTileX, int theTileY, Actor theActor = null)
	{
		Rock iRock = GetRock(theTileX, theTileY);
		Rock aRockRight = GetRock(theTileX + 1, theTileY);
		Rock aRockLeft = GetRock(theTileX - 1, theTileY);
		if (iRock != null && aRockRight != null && aRockRight.Type == RockType.Wall)
			aRockRight.Type = RockType.RightEdge;
		if (iRock != null && aRockLeft != null && aRockLeft.Type == RockType.Wall)
			aRockLeft.Type = RockType.LeftEdge;

		if (iRock != null && aRockRight != null && aRockRight.Type == RockType.LeftEdge)
			aRockRight.Die();

		if (iRock != null && aRockLeft != null && aRockLeft.Type == RockType.RightEdge)
			aRockLeft.Die();
	}

	public bool CanPlaceDoorInTile(int theX, int theY)
	{
		// Doors may go on Floor and BumpyFloor, including tiles outside the grid, which GetEntity
		// reports as Floor.
		return GetEntity(theX, theY) == EntityType.Floor || GetEntity(theX, theY) == EntityType.BumpyFloor;
	}

	public bool IsDoorInTile(int theX, int theY)
	{
		return GetEntity(theX, theY) == EntityType.Doorway;
	}

	/// <summary>
	/// A tile that already has a door is accepted only if the tile above or below can take one. A
	/// new door also needs a free or doored tile above or below.
	/// </summary>
	public bool MakeDoor(Vector2i theTilePos)
	{
		if (IsDoorInTile(theTilePos.x, theTilePos.y))
		{
			// If tile already has door, check to see if neighbouring tiles do.
			if (!CanPlaceDoorInTile(theTilePos.x, theTilePos.y + 1) && !CanPlaceDoorInTile(theTilePos.x, theTilePos.y - 1))
				return false;
		}
		else
		{
			// If we're trying to place a new door, check the tiles adjacent to this one for door space.
			if (!CanPlaceDoorInTile(theTilePos.x, theTilePos.y))
				return false;
			// Make sure we haven't blocked off an area entirely.
			if (!CanPlaceDoorInTile(theTilePos.x, theTilePos.y + 1)
				&& !CanPlaceDoorInTile(theTilePos.x, theTilePos.y - 1)
				&& !IsDoorInTile(theTilePos.x, theTilePos.y + 1)
				&& !IsDoorInTile(theTilePos.x, theTilePos.y - 1))
				return false;
		}

		// Tries the tile, then the one above, then the one below. PlaceDoor skips any of them that
		// is not floor. GameSession must be non-null at this point.
		Vector2i aDoorPos = theTilePos;

		// We could place a door at this position, so do it.
		PlaceDoor(aDoorPos);
		aDoorPos.y = aDoorPos.y - 1;
		PlaceDoor(aDoorPos);
		aDoorPos.y = aDoorPos.y + 2;
		PlaceDoor(aDoorPos);

		if (GameSession.IsMultiplayer)
			GameSession.Multiplayer.MakeDoor(theTilePos.x, theTilePos.y);
		return true;
	}

	/// <summary>
	/// In Dig levels, the two rock cells under this entity column, 2x and 2x+1, are destroyed
	/// before the doorway is set.
	/// </summary>
	public bool PlaceDoor(Vector2i theTile)
	{
		if (!CanPlaceDoorInTile(theTile.x, theTile.y))
			return false;
		// Also we've got to replace the rocks.
		if (DungeonType == Type.Dig)
		{
			Rock aRockLeft = mRocks.Get(theTile.x * 2, theTile.y);
			if (aRockLeft != null)
				aRockLeft.Die();
			Rock aRockRight = mRocks.Get(theTile.x * 2 + 1, theTile.y);
			if (aRockRight != null)
				aRockRight.Die();
		}
		SetEntity(theTile.x, theTile.y, EntityType.Doorway);
		if (mBehaviour != null)
			mBehaviour.CreateEntity(theTile.x, theTile.y, EntityType.Doorway);
		return true;
	}

	/// <summary>
	/// The world position is converted to entity-grid (2X) coordinates. The stored value is the
	/// prefab name, "Lamp_" plus the id.
	/// </summary>
	public bool PutLamp(string theLampId, Vector2 thePosition)
	{
		Vector2i aPos = GetTilePos2X(thePosition);
		
		if (CanPutLightSource(aPos.x,aPos.y))
		{
			string aPrefabName = "Lamp_" + theLampId;
			PlaceLightSource(aPos.x, aPos.y, aPrefabName);
			if (mBehaviour != null)
				mBehaviour.CreateLightSource(aPos.x, aPos.y, aPrefabName);
			if (GameSession.IsMultiplayer)
				GameSession.Multiplayer.DungeonPlaceLamp(aPos, aPrefabName);
			return true;
		}
		return false;
	}

	public void PlaceLightSource(int theX, int theY, string thePrefabName)
	{
		mLightSources.SetValue(theX, theY, thePrefabName);
	}

	/// <summary>
	/// Changes only the entity and its view object. theActor is not used.
	/// </summary>
	public bool OpenPortal(Vector2i theTilePos, Actor theActor)
	{
		if (!CanOpenPortal(theTilePos.x, theTilePos.y))
			return false;
		SetEntity(theTilePos.x, theTilePos.y, EntityType.Portal);
		if (mBehaviour != null)
			mBehaviour.CreatePortalObject(theTilePos.x, theTilePos.y);
		return true;
	}

	public bool ClosePortal(Vector2i theTilePos)
	{
		if (GetEntity(theTilePos.x, theTilePos.y) != EntityType.Portal)
			return false;
		// Like RemoveSigil, the restored tile is FloorEnd when the tile below is Floor, and
		// FloorBegin otherwise.
		EntityType aFloor = GetEntity(theTilePos.x, theTilePos.y + 1);
		SetEntity(theTilePos.x, theTilePos.y, aFloor != EntityType.Floor ? EntityType.FloorBegin : EntityType.FloorEnd);
		if (mBehaviour != null)
			mBehaviour.DestroyPortalObject(theTilePos.x, theTilePos.y);
		return true;
	}

	private string GetPath(string name)
	{
		// Builds the profile-directory path to a ".txt" file with the given name.
		return PathEx.Combine(Kernel.Profiles.DirectoryPath, name + ".txt");
	}

	public bool SetCave(int theTileX, int theTileY, string theId)
	{
		mCaves[theTileX, theTileY] = theId;
		return true;
	}

	/// <summary>
	/// On a miss this returns whatever TryGetValue leaves in the out value. TryGetCave returns an
	/// empty string instead, together with false.
	/// </summary>
	public string GetCave(int theTileX, int theTileY)
	{
		Vector2i thePos = new Vector2i(theTileX, theTileY);
		string theId;
		mCaves.TryGetValue(thePos, out theId);
		return theId;
	}

	public bool TryGetCave(int theTileX, int theTileY, out string theId)
	{
		Vector2i thePos = new Vector2i(theTileX, theTileY);
		if (!mCaves.TryGetValue(thePos, out theId))
		{
			theId = string.Empty;
			return false;
		}
		return true;
	}

	/// <summary>
	/// Uses the full-tile conversion and looks one row above the position first. It then searches
	/// that row outward, one step left and one step right at a time, for 20 steps. The first hit
	/// wins, checking the left side before the right side at each step.
	/// </summary>
	public bool FindChest(Vector2 thePosition, out UInt16 theChestId)
	{
		Vector2i aCenter = GetTilePos(thePosition);
		aCenter.y--;
		if (Chests.TryGetValue(aCenter, out theChestId))
			return true;

		// search in range of 20 tiles
		const int signRadius = 20;
		Vector2i aPos1 = aCenter;
		Vector2i aPos2 = aCenter;
		for (int i = 0; i < signRadius; ++i)
		{
			if (Chests.TryGetValue(aPos1, out theChestId))
				return true;
			if (Chests.TryGetValue(aPos2, out theChestId))
				return true;
			aPos1.x--;
			aPos2.x++;
		}

		return false;
	}
	
	/// <summary>
	/// The slot must hold no lamp. In Dig levels, the rock cells 2x−1, 2x and 2x+1 must also be
	/// empty. x / 2 maps the entity column to its block column, and the block is checked in the row
	/// above.
	/// </summary>
	public bool CanPutLightSource(int theX, int theY)
	{
		string theName = mLightSources[theX, theY];

		if (string.IsNullOrEmpty(theName))
		{
			if (DungeonType == Type.Dig && 
				(GetRock(theX * 2 - 1, theY) != null || GetRock(theX * 2, theY) != null || GetRock(theX * 2 + 1, theY) != null))
				return false;

			// No lamp on the center of a cave archway.
			BlockType theBlockType = (BlockType)GetBlock(theX / 2, theY - 1);
			if (theBlockType == BlockType.LeftCaveArc ||
					theBlockType == BlockType.RightCaveArc)
				return false;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Same rock and archway checks as for lamps, except that only rock cells 2x and 2x+1 are
	/// checked. The tile itself must also be floor.
	/// </summary>
	public bool CanOpenPortal(int theX, int theY)
	{
		if (DungeonType == Type.Dig && 
			(GetRock(theX * 2, theY) != null || GetRock(theX * 2 + 1, theY) != null))
			return false;

		BlockType theBlockType = (BlockType)GetBlock(theX / 2, theY - 1);
		if (theBlockType == BlockType.LeftCaveArc ||
				theBlockType == BlockType.RightCaveArc)
			return false;
		return (GetEntity(theX, theY) == EntityType.Floor || GetEntity(theX, theY) == EntityType.BumpyFloor);
	}
	
	/// <summary>
	/// Each non-null neighbour list is a condition that the neighbour's block must appear in it. A
	/// null list means that side is not checked. A cell of theBlockType is replaced only when every
	/// given condition holds, which is when countVariants ends at 0.
	/// </summary>
	public void TryReplaceBlock(int theBlockType, int theNewBlockType, int[] blockLeft, int[] blockRight, int[] blockDown, int[] blockUp, int countIteration)
	{
		// Border rows and columns are skipped. Replacements are written in place during a pass, so
		// later cells in the same pass already see them. countIteration repeats the whole scan.
		for (int c = 0; c < countIteration; ++c)
		for (int i = 1; i < Height - 1; ++i)
		{
			for (int j = 1; j < Width - 1; ++j)
			{
				if (GetBlock(j, i) == theBlockType)
				{
					int countVariants = 0;

					if (blockLeft != null)
					{
						countVariants++;
						for (int n=0; n<blockLeft.Length; ++n)
							if (GetBlock(j-1, i) == blockLeft[n])
							{
								countVariants--;
								break;
							}
					}

					if (blockRight != null)
					{
						countVariants++;
						for (int n = 0; n < blockRight.Length; ++n)
							if (GetBlock(j + 1, i) == blockRight[n])
							{
								countVariants--;
								break;
							}
					}

					if (blockDown != null)
					{
						countVariants++;
						for (int n = 0; n < blockDown.Length; ++n)
							if (GetBlock(j, i + 1) == blockDown[n])
							{
								countVariants--;
								break;
							}
					}

					if (blockUp != null)
					{
						countVariants++;
						for (int n = 0; n < blockUp.Length; ++n)
							if (GetBlock(j, i - 1) == blockUp[n])
							{
								countVariants--;
								break;
							}
					}

					if (countVariants == 0)
						mBlocks[j, i] = theNewBlockType;
				}
			}
		}
	}

    /// <summary>
    /// Looks in entity row 1 for the first StartDoor. A door at column 3 gives an offset of 3 ×
    /// 5.12 + 2.56 = 17.92, which becomes x = −17.92, so the door's centre lands at world x 0. With
    /// no StartDoor, x stays 0. Every GetTilePos* and instance GetTileLocation* call depends on
    /// this offset.
    /// </summary>
    public void UpdateTileOffset()
    {
        float theOffset = 0;
        for (int i = 0; i < Width2; ++i)
        {
            if (GetEntity(i, 1) == EntityType.StartDoor)
            {
				theOffset = i * TileSize2X + TileSize4X;
                break;
            }
        }
		mTileOffset.x = -theOffset;
		mTileOffset.y = TileSizeY + 1.32f;
    }

    public Vector2i GetTilePos(Vector2 thePosition)
	{
        Vector2i theTilePos;
		// The cast truncates toward zero. Example: with offset (0, 8.70), position (20.48, −3)
		// gives x = 20.48 × 0.09765625 = 2 and y = 11.70 × 0.1355 ≈ 1.58, which becomes 1.
		theTilePos.x = (int)((thePosition.x - mTileOffset.x) * TileCoefX);
		theTilePos.y = (int)(-(thePosition.y - mTileOffset.y) * TileCoefY);
		return theTilePos;
	}

	public Vector2i GetTilePos2X(Vector2 thePosition)
	{
		Vector2i theTilePos;
		theTilePos.x = (int)((thePosition.x - mTileOffset.x) * TileCoef2X);
		theTilePos.y = (int)(-(thePosition.y - mTileOffset.y) * TileCoefY);
		return theTilePos;
	}

	public Vector2i GetTilePos4X(Vector2 thePosition)
	{
		Vector2i theTilePos;
		theTilePos.x = (int)((thePosition.x - mTileOffset.x) * TileCoef4X);
		theTilePos.y = (int)(-(thePosition.y - mTileOffset.y) * TileCoefY);
		return theTilePos;
	}

	/// <summary>
	/// The static versions place tiles without the dungeon's tile offset. The instance versions
	/// below add it, so they invert GetTilePos*.
	/// </summary>
	public static Vector3 GetTileLocation(int x, int y, float z)
	{
		return new Vector3(x * TileSizeX, -y * TileSizeY, z);
	}

	public static Vector3 GetTileLocation2X(int x, int y, float z)
	{
		return new Vector3(x * TileSize2X, -y * TileSizeY, z);
	}

	public static Vector3 GetTileLocation4X(float x, float y, float z)
	{
		return new Vector3(x * TileSize4X, -y * TileSizeY, z);
	}

	public Vector2 GetTileLocation(Vector2i thePos)
	{
		return new Vector2(thePos.x * TileSizeX + mTileOffset.x, -thePos.y * TileSizeY + mTileOffset.y);
	}

	public Vector2 GetTileLocation2X(Vector2i thePos)
	{
		return new Vector2(thePos.x * TileSize2X + mTileOffset.x, -thePos.y * TileSizeY + mTileOffset.y);
	}

	public Vector2 GetTileLocation4X(Vector2i thePos)
	{
		return new Vector2(thePos.x * TileSize4X + mTileOffset.x, -thePos.y * TileSizeY + mTileOffset.y);
	}

	/// <summary>
	/// Gives the same row as the y part of GetTilePos.
	/// </summary>
	public int GetFloor(Vector2 thePosition)
	{
		return (int)(-(thePosition.y - mTileOffset.y) * TileCoefY);
	}

	public int GetRockHpMax(int theFloor)
	{
		if (mData == null) return 10;
		// Interpolates linearly with depth, multiplying before the integer division. Example: Min
		// 10, Max 50, Height 20 and floor 5 give 10 + 40 × 5 / 20 = 20. It returns 10 when no
		// settings are cached, and reads mData without refreshing it.
		return mData.MinRockHp + (mData.MaxRockHp - mData.MinRockHp) * theFloor / Height;
	}
	
	public void ClearRocks()
	{
		mRocks.Clear();
	}

	/// <summary>
	/// Floor and BumpyFloor get both rock cells of the entity column. FloorBegin gets only the
	/// right cell (2x+1), and FloorEnd gets only the left cell (2x).
	/// </summary>
	public void FillRocks()
	{
		for (int y = 0; y < Height; ++y)
			for (int x = 0; x < Width2; ++x)
			{
				EntityType theType = GetEntity(x, y);
				if (theType == EntityType.Floor || theType == EntityType.BumpyFloor)
				{
					Rock r = Rocks.CreateItem(x * 2, y);
					r.Type = RockType.Wall;
					r = Rocks.CreateItem(x * 2 + 1, y);
					r.Type = RockType.Wall;
				}
				else if (theType == EntityType.FloorBegin)
				{
					Rock r = Rocks.CreateItem(x * 2 + 1, y);
					r.Type = RockType.Wall;
				}
				else if (theType == EntityType.FloorEnd)
				{
					Rock r = Rocks.CreateItem(x * 2, y);
					r.Type = RockType.Wall;
				}
					
			}
	}

	/// <summary>
	/// Sigils, big doors and lamps clear a run of rock cells centred on the entity's left rock
	/// cell. Example: radius 5 at x 4 starts at 8 − 2 = 6 and removes cells 6 to 10. Random.Range
	/// with int arguments excludes its upper bound, so the radius is 3 to 8, or 8 to 11 for big
	/// doors.
	/// </summary>
	public void MakeVoidsInRocks()
	{
		for (int y = 0; y < Height; ++y)
			for (int x = 0; x < Width2; ++x)
			{			
				EntityType theType = GetEntity(x, y);
				string theLightSource = GetLightSource(x, y);
				if ((theType >= EntityType.Sigil1 && theType <= EntityType.SigilTower) || 
					(theType >= EntityType.BigDoorLeft && theType <= EntityType.BigDoorRight) ||
					(string.IsNullOrEmpty(theLightSource) == false))
				{
					int radius = UnityEngine.Random.Range(3, 9);
					if (theType >= EntityType.BigDoorLeft && theType <= EntityType.BigDoorRight)
						radius = UnityEngine.Random.Range(8, 12);
					Vector2i pos = new Vector2i(x * 2, y);
					pos.x = pos.x - radius / 2;
					for (int i = 0; i < radius; ++i)
					{
						Rocks.Remove(pos);
						pos.x++;
					}
				}
			}
	}

    /// <summary>
    /// Scans each rock row for runs. The first rock of a run becomes RightEdge, and when a gap ends
    /// a run of at least three, the run's last rock becomes LeftEdge. Runs shorter than three are
    /// removed.
    /// </summary>
    public void SmoothRocks()
	{
		for (int y = 0; y < Height; ++y)
		{
			int count = 0;
			Rock lastRock = null;
			Rock nextRock = null;
			for (int x = 0; x < Width4; ++x)
			{
				nextRock = GetRock(x, y);
				if (nextRock == null)
				{
					if (count < 3) // removing very short walls.
					{
						for (int i = 0; i < count; ++i)
							Rocks.Remove(x - 1 - i, y);
					}
					else if (lastRock != null)
						lastRock.Type = RockType.LeftEdge;
					count = 0;
				}
				else
				{
					if (count == 0)
						nextRock.Type = RockType.RightEdge;

					count++;
				}
				lastRock = nextRock;
			}
		}
	}
	
	/// <summary>
	/// First requires an ore entry with OreType.None and throws without one. Every rock visited
	/// first gets that default ore and full HP.
	/// </summary>
	public void FillOreVeins()
	{
		if (Data.OreDistribution.Count == 0)
			return;

		List<LinkedList<Rock>> aRockLists = new List<LinkedList<Rock>>();
		float aStepH = 1.0f / Height;
		
		var aOreChances = Data.OreDistribution.VeinChances;
		Settings.Ore aDefaultOre = Data.OreDistribution.First(theOre => theOre.OreType == OreType.None);

		for (int y = 0; y < Height; ++y)
		{
			// The depth ratio runs from 0 at the top row towards 1 at the bottom. Only ores whose
			// DepthRange contains it can form veins in this row.
			float aDepthRatio = y * aStepH;
			aRockLists.Clear();
			LinkedList<Rock> aCurrentList = null;
			// Groups neighbouring rocks in the row into runs. A gap starts a new run. The scan
			// stops one column before Width4.
			for (int x = 0; x < Width4 - 1; ++x)
			{
				Rock r = GetRock(x, y);
				if (r != null)
				{
					if (aCurrentList == null)
					{
						aCurrentList = new LinkedList<Rock>();
						aRockLists.Add(aCurrentList);
					}
					aCurrentList.AddLast(r);
					r.OreId = aDefaultOre.Id;
					r.RestoreHp();
				}
				else
					aCurrentList = null;
			}

			// calculate ore veins factors.
			if (aRockLists.Count == 0)
				continue;

			System.Collections.Generic.IEnumerable<Settings.Ore> aOres =
				from theOre in Data.OreDistribution
				where theOre.DepthRange.Contains(aDepthRatio)
				select theOre;

			if (!aOres.Any())
				continue;

			// Each entry in VeinChances allows one more vein in the row. The roll is 1 to 99, and
			// the first roll above its chance ends the row. Example: with chances [80, 40] and
			// rolls 55 then 55, one vein is placed.
			for (int index = 0; index < aOreChances.Count; ++index)
			{
				Settings.Ore theOre = Settings.Ore.GetOreByChance(aOres);
				if (theOre == null)
					break;

				int aChance = UnityEngine.Random.Range(1, 100);
				
				if (aChance > aOreChances[index])
					break;
				
				int aVeinLength = theOre.Length.GetValue();
				var aBigLists = from theList in aRockLists
								where theList.Count >= aVeinLength
								select theList;
				
				// Prefers the shortest run that can hold the whole vein. Otherwise it uses the
				// longest run and paints only as many rocks as that run has.
				if (aBigLists.Any())
					// test only locations where we can have a full vein
					aCurrentList = aBigLists.Aggregate((theMin, theNext) => { return theMin.Count > theNext.Count ? theNext : theMin; });
				else
					// there no locations with length that equals ore vein length, so try to find a big one.
					aCurrentList = aRockLists.Aggregate((theMax, theNext) => { return theMax.Count < theNext.Count ? theNext : theMax; });

				int aLength = Math.Min(aCurrentList.Count, aVeinLength);
				bool isLeft = UnityEngine.Random.Range(0, 100) % 2 == 0;
				// Paints from a random end. The iterator moves on before the painted node is
				// removed, so those rocks leave the run and later veins cannot paint over them.
				var aIter = isLeft ? aCurrentList.First : aCurrentList.Last;
				var aIterPrev = aIter;
				for (int i = 0; i < aLength; ++i)
				{
					if (aIter == null)
						break;
					Rock r = aIter.Value;
					r.OreId = theOre.Id;
					r.RestoreHp();
					aIter = isLeft ? aIter.Next : aIter.Previous;
					aCurrentList.Remove(aIterPrev);
					aIterPrev = aIter;
				}
			}
		}
	}

	public void UpdateRocksHp()
	{
		for (int y = 0; y < Height; ++y)
			for (int x = 0; x < Width4; ++x)
			{
				Rock r = GetRock(x, y);
				if (r != null)
					r.RestoreHp();
			}
	}

	/// Отвалить все породы, полностью пересчитать коллизии породы и перегенерировать жилы полезных ископаемых.
	public bool RockFall()
	{
		// Steps run in order: clear, rebuild from entities, cut voids, shape edges and drop short
		// walls, then assign ores.
		if (DungeonType == Type.Empty)
			return false;
		ClearRocks();
		FillRocks();
		MakeVoidsInRocks();
		SmoothRocks();
		FillOreVeins();
		return true;
	}

	public int GetChestLevel(int theTileY)
	{
		if (Data == null)
			return 0;

		// Splits the height evenly across the chest levels. Example: 4 levels and Height 20 put
		// row 7 at 28 / 20 = 1. The clamp keeps rows at or below Height on the last level.
		int p = theTileY * mData.Chests.Length / Height;
		return Mathf.Min(mData.Chests.Length - 1, p);
	}

	/// <summary>
	/// Empties each chest in this location's group and refills it from the level for its row. Ids
	/// with no chest in the group are skipped. GameSession must be non-null here.
	/// </summary>
	public bool RefereshChests()
	{
		if (Data == null || mData.Chests.Length == 0)
			return false;
		Group group = GameSession.Chests.GetGroup(Location);
		foreach (Vector2i pos in mChests)
		{
			UInt16 theId = mChests.GetValue(pos);
			Chest theChest = group.GetChest(theId);
			if (theChest == null)
				continue;
			int theLevel = GetChestLevel(pos.y);
			theChest.RemoveAllItems();
			theChest.Fill(mData.Chests[theLevel]);
		}
		return true;
	}
}

}
