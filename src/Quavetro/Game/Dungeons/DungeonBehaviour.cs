/*
 * Builds and maintains the Unity scene objects for the dungeon held in a Dungeon model. Prefabs
 * are loaded through a cache keyed by name. A coroutine chain then instantiates wall blocks,
 * patches, doors, clamps and road colliders, light sources, traces, the player's portal and, for
 * dig dungeons, rocks, all parented under one container placed at the dungeon's tile offset.
 * Initialize must run before Load, because Load reads mDungeon's size. Blocks are streamed only
 * for rows within activeFloorRange of the player's floor, and per-floor objects are registered in
 * mFloors so UpdateFloors can switch them as the player moves; gameplay calls update both model
 * and objects and, in multiplayer, notify the session's Multiplayer service.
 */
using Engine.Components.Extenstions;
using Engine.Geom2d;
using Quavetro.Game.Actors;
using Quavetro.Game.Base;
using Quavetro.Game.Entities;
using Quavetro.Game.Fauna;
using Quavetro.Game.Players;
using Quavetro.Game.Rpgs;
using Quavetro.Game.Session;
using Quavetro.Game.Settings;
using Quavetro.Game.Utils;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Quavetro.Game.Dungeons
{
	public partial class DungeonBehaviour : MonoBehaviour
	{
		/// <summary>
		/// Services are resolved with TryResolve, so any of them may stay null; later methods check
		/// mGameSession, mGameBalance or mSceneLoader before using them.
		/// </summary>
		public DungeonBehaviour()
		{
			Engine.DContainer.TryResolve(out mGameSession);
			Engine.DContainer.TryResolve(out mSceneLoader);
			Engine.DContainer.TryResolve(out mGameBalance);
		}

		/// <summary>
		/// Size of mBlockPrefabs. Block prefab names are numbers starting at 100, so slot i holds
		/// prefab "100 + i" and the slots cover names 100 to 440.
		/// </summary>
		private const int countBlocks = 341;

		//----------------------------------------------------------------------
		// Area
		//----------------------------------------------------------------------
		#region Area

		public DungeonScene scene = null;

		/// <summary>
		/// Parent of every object built here. Load creates a new one, and SetOffsets moves it to
		/// the dungeon's TileOffset, so children are placed with local positions from the Dungeon
		/// tile helpers.
		/// </summary>
		public GameObject container = null;

		readonly GameObject[] mBlockPrefabs = new GameObject[countBlocks];

		readonly GameObject[] mPatchPreafbs = new GameObject[3];

		readonly GameObject[] mCrackPrefabs = new GameObject[3];

		readonly GameObject[] mChestPrefabs = new GameObject[13];

		GameObject mRockPrefab;

		GameObject mSigilStonePrefab;

		GameObject mTracePrefab;

		GameObject mDoorPrefab;
		GameObject mHitPrefab;
		/// <summary>
		/// Indexed [x, y] and sized Width by Height in Load; a null slot means that block has no
		/// instance, which is how StreamBlocks decides what to create.
		/// </summary>
		GameObject[,] mBlocks = null;
		/// <summary>
		/// Maps a floor (tile row y) to the objects standing on it; AddFloorObject fills it and
		/// SetActiveFloor shows or hides a whole floor at once.
		/// </summary>
		readonly System.Collections.Generic.Dictionary<int, List<GameObject>> mFloors = new System.Collections.Generic.Dictionary<int, List<GameObject>>();
		readonly TileContainer<GameObject> mRocks = new TileContainer<GameObject>();
		readonly TileContainer<GameObject> mTraces = new TileContainer<GameObject>();
		readonly TileContainer<GameObject> mCaves = new TileContainer<GameObject>();
		readonly TileContainer<GameObject> mDoors = new TileContainer<GameObject>();
		readonly TileContainer<GameObject> mPortals = new TileContainer<GameObject>();
		bool isLoading = false;
		/// <summary>
		/// Incremented at the start of every StreamBlocks pass; an older pass compares its captured
		/// copy after each yield and stops, so only the newest pass keeps editing mBlocks.
		/// </summary>
		int mStreamVersion = 0;
		int countWallBlocks = 0;
		int indexCave = 1;
		/// <summary>
		/// Set by InstallLight; while it is null IsLightOn reads false and ignores writes.
		/// </summary>
		GameObject playerLight;
		Quaternion fxRot;

		readonly System.Collections.Generic.Dictionary<string, GameObject> resources = new System.Collections.Generic.Dictionary<string, GameObject>();

		readonly IGameSession mGameSession;
		readonly GameBalance mGameBalance;
		readonly SceneLoader mSceneLoader;

		Dungeon mDungeon = null;

		/// <summary>
		/// The loaded value is cached whatever it is, so each name is loaded at most once, even
		/// when the load returned null.
		/// </summary>
		GameObject LoadPrefab(string name)
		{
			GameObject prefab;
			if (!resources.TryGetValue(name, out prefab))
			{
				prefab = Utility.LoadPrefab(name);
				resources.Add(name, prefab);
			}
			return prefab;
		}

		//----------------------------------------------------------------------
		// Properties
		//----------------------------------------------------------------------
		#region Properties

		public bool IsLightOn
		{
			get
			{
				if (playerLight != null)
				{
					return playerLight.activeSelf;
				}
				return false;
			}
			set
			{
				if (playerLight != null)
				{
					playerLight.SetActive(value);
				}
			}
		}

		public bool IsLoading
		{
			get
			{
				return isLoading;
			}
		}

		public Dungeon Dungeon
		{
			get
			{
				return mDungeon;
			}
		}

		#endregion

		#endregion

		//----------------------------------------------------------------------
		// Initialize
		//----------------------------------------------------------------------
		#region Initialize

		void OnDestroy()
		{
			// Clears the model's back reference so the Dungeon does not keep pointing at a
			// destroyed behaviour.
			if (mDungeon != null)
			{
				mDungeon.Behaviour = null;
			}
		}

		/// <summary>
		/// Initialize the specified theDungeon.
		/// </summary>
		/// <param name="theDungeon">Dungeon.</param>
		public void Initialize(Dungeon theDungeon)
		{
			// Links model and behaviour both ways; Load and every Create method depend on mDungeon
			// being set here first.
			mDungeon = theDungeon;
			if (mDungeon != null)
			{
				mDungeon.Behaviour = this;
			}
		}

		#region Offset

		void SetOffsets()
		{
			var aDungeon = Dungeon;
			if (aDungeon == null)
			{
				return;
			}
			var aOffset = aDungeon.TileOffset;
			container.transform.position = aOffset;
		}

		#endregion

		#region Load

		/// <summary>
		/// Resets all per-tile lookups and sets isLoading, which stays true until the Loading
		/// coroutine reaches its end.
		/// </summary>
		public void Load(Location theLocation)
		{
			isLoading = true;

			container = new GameObject("Container");
			mBlocks = new GameObject[mDungeon.Width, mDungeon.Height];
			mRocks.Clear();
			mTraces.Clear();
			mFloors.Clear();
			mCaves.Clear();
			mDoors.Clear();
			mPortals.Clear();

			SetOffsets();

			StartCoroutine(Loading());
		}

		/// <summary>
		/// All prefab loads run before any install step, because the Create methods instantiate
		/// cached fields such as mDoorPrefab and mTracePrefab. isLoading is cleared before
		/// InstallLight, and SceneLoaded is called only after the player light is set up.
		/// </summary>
		IEnumerator Loading()
		{
			yield return new WaitForSeconds(0.1f);

			yield return StartCoroutine(LoadCavePrefabs());
			yield return StartCoroutine(LoadLightSourcePrefabs());
			yield return StartCoroutine(LoadPatchPrefabs());
			yield return StartCoroutine(LoadCrackPrefabs());
			yield return StartCoroutine(LoadChestPrefabs());
			yield return StartCoroutine(LoadPrefabs());

			yield return StartCoroutine(InstallCaves());

			yield return StartCoroutine(StreamBlocks());
			yield return StartCoroutine(InstallPatchs());
			yield return StartCoroutine(InstallClampsAndDoors());
			yield return StartCoroutine(InstallLightSources());
			yield return StartCoroutine(InstallTraces());
			yield return StartCoroutine(InstallPortal());
			// Rocks exist only in dig dungeons; InstallRockTiles loads mRockPrefab itself.
			if (mDungeon.DungeonType == Dungeon.Type.Dig)
			{
				yield return StartCoroutine(InstallRockTiles());
			}

			isLoading = false;

			yield return StartCoroutine(InstallLight());

			this.scene.SceneLoaded();

			yield return null;
		}

		/// <summary>
		/// Only warms the cache for Cave_1 to Cave_3; the results are kept in resources, not in a
		/// field.
		/// </summary>
		IEnumerator LoadCavePrefabs()
		{
			for (var aIndex = 0; aIndex < 3; aIndex++)
			{
				var aCaveName = string.Format("Cave_{0}", aIndex + 1);
				var aCave = LoadPrefab(aCaveName);
			}
			yield return new WaitForEndOfFrame();
		}

		/// <summary>
		/// Warms the cache with "Lamp_{Id}" for each lamp setting, so CreateLightSource later finds
		/// them in resources. The whole step is skipped without GameBalance.
		/// </summary>
		IEnumerator LoadLightSourcePrefabs()
		{
			if (mGameBalance == null)
			{
				yield break;
			}
			var aLampSettings = mGameBalance.Lamps;
			for (var aIndex = 0; aIndex < aLampSettings.Count; aIndex++)
			{
				var aLampPrefabName = string.Format("Lamp_{0}", aLampSettings[aIndex].Id);
				var aLampPrefab = LoadPrefab(aLampPrefabName);
				if (aLampPrefab == null)
				{
					continue;
				}
			}
			yield return new WaitForEndOfFrame();
		}

		IEnumerator LoadPrefabs()
		{
			mHitPrefab = LoadPrefab("DungeonFoorCrack");
			mSigilStonePrefab = LoadPrefab("SigilStone");
			mTracePrefab = LoadPrefab("Trace");
			mDoorPrefab = LoadPrefab("DOUR_1");
			yield return new WaitForEndOfFrame();
		}

		/// <summary>
		/// Yields one frame after each name divisible by 3 (102, 105 … 438), spreading the 341
		/// loads over 113 frames. CreateBlock also fills empty slots lazily through GetPrefab.
		/// </summary>
		IEnumerator LoadBlockPrefabs()
		{
			int numberFirstBlock = 100;
			for (var aIndex = numberFirstBlock; aIndex < countBlocks + numberFirstBlock; aIndex++)
			{
				var aPrefabName = aIndex.ToString();
				mBlockPrefabs[aIndex - numberFirstBlock] = LoadPrefab(aPrefabName);
				if (aIndex % 3 == 0)
				{
					yield return new WaitForEndOfFrame();
				}
			}
		}

		IEnumerator LoadPatchPrefabs()
		{
			for (var aIndex = 0; aIndex < 3; aIndex++)
			{
				var aPrefabName = "JOINT_" + (aIndex + 1);
				mPatchPreafbs[aIndex] = LoadPrefab(aPrefabName);
			}
			yield return new WaitForEndOfFrame();
		}

		IEnumerator LoadCrackPrefabs()
		{
			for (int aIndex = 0; aIndex < 3; aIndex++)
			{
				var aPrefabName = "CRACK_" + (aIndex + 1);
				mCrackPrefabs[aIndex] = LoadPrefab(aPrefabName);
			}
			yield return new WaitForEndOfFrame();
		}

		/// <summary>
		/// Fills all 13 slots with CHEST_1 to CHEST_13.
		/// </summary>
		IEnumerator LoadChestPrefabs()
		{
			int aCount = mChestPrefabs.Length;
			for (var aIndex = 0; aIndex < aCount; aIndex++)
			{
				mChestPrefabs[aIndex] = LoadPrefab("CHEST_" + (aIndex + 1));
			}
			yield return new WaitForEndOfFrame();
		}

		/// <summary>
		/// Creates blocks for rows from playerFloor − range to playerFloor + range, clipped to 0 …
		/// Height−1, then destroys blocks only in the single row just above and just below that
		/// band. Example: floor 5 with range 2 creates rows 3 to 7 and clears rows 2 and 8.
		/// </summary>
		IEnumerator StreamBlocks()
		{
			var aVersion = ++mStreamVersion;
			countWallBlocks = 0;

			var aPlayerFloor = scene.GetActorFloor(null);
			var aFloorRange = scene.activeFloorRange;

			var aTopIndex = aPlayerFloor - aFloorRange;
			var aBottomIndex = aPlayerFloor + aFloorRange;

			int aY;
			for (aY = aTopIndex; aY <= aBottomIndex; aY++)
			{
				if (aY >= mDungeon.Height || aY < 0)
				{
					continue;
				}

				for (int aX = 0; aX < mDungeon.Width; aX++)
				{
					var aIndex = mDungeon.GetBlock(aX, aY);
					// Counts tiles with block index 114 into countWallBlocks, which PrintInfo
					// reads; only streamed rows are counted.
					if (aIndex == 114)
					{
						countWallBlocks++;
					}
					var aBlock = mBlocks[aX, aY];
					if (aBlock == null)
					{
						aBlock = CreateBlock(aX, aY, aIndex);
						mBlocks[aX, aY] = aBlock;
						// One frame per new block; after it, a newer pass, started for example by
						// UpdateFloors, makes this one stop.
						yield return new WaitForEndOfFrame();
						if (aVersion != mStreamVersion)
						{
							yield break;
						}
					}
				}
			}
			aY = aTopIndex - 1;
			if (aY >= 0)
			{
				for (var aX = 0; aX < mDungeon.Width; aX++)
				{
					var aObject = mBlocks[aX, aY];
					if (aObject != null)
					{
						mBlocks[aX, aY] = null;
						Destroy(aObject);
						yield return new WaitForEndOfFrame();
						if (aVersion != mStreamVersion)
						{
							yield break;
						}
					}
				}
			}

			aY = aBottomIndex + 1;
			if (aY < mDungeon.Height)
			{
				for (var aX = 0; aX < mDungeon.Width; aX++)
				{
					var aObject = mBlocks[aX, aY];
					if (aObject != null)
					{
						mBlocks[aX, aY] = null;
						Destroy(aObject);
						yield return new WaitForEndOfFrame();
						if (aVersion != mStreamVersion)
						{
							yield break;
						}
					}
				}
			}

			yield return new WaitForEndOfFrame();
		}

		/// <summary>
		/// Scans the whole grid, one frame per row. Patches are not registered in mFloors, so floor
		/// changes never hide them.
		/// </summary>
		IEnumerator InstallPatchs()
		{
			for (var aY = 0; aY < mDungeon.Height; aY++)
			{
				for (var aX = 0; aX < mDungeon.Width; aX++)
				{
					var aPatchType = mDungeon.GetPatch(aX, aY);
					if (aPatchType != PatchType.None)
					{
						SetPatch(aX, aY, aPatchType);
					}
				}
				yield return new WaitForEndOfFrame();
			}
		}

		/// <summary>
		/// Scans Width2 columns per row. A FloorBegin opens a road segment at its column. A
		/// FloorEnd, or the last column while a segment is open, closes it with a left clamp (21)
		/// and a road collider from the opening column. A FloorBegin that finds a segment already
		/// open closes that one first.
		/// </summary>
		IEnumerator InstallClampsAndDoors()
		{
			mDoors.Clear();

			var aRoadBeginX = 0;
			bool aRoadBegin = false;

			yield return new WaitForEndOfFrame();

			for (var aY = 0; aY < mDungeon.Height; aY++)
			{
				for (int aX = 0; aX < mDungeon.Width2; aX++)
				{
					var aEntityId = mDungeon.GetEntity(aX, aY);
					switch (aEntityId)
					{
						case EntityType.StartDoor:
						case EntityType.Doorway:
						case EntityType.CraftDoor:
							{
								CreateEntity(aX, aY, aEntityId);
								break;
							}
						default:
							{
								// Seed range includes Seed3, while the Crystal and Chest ranges
								// exclude SigilLast and ChestLast.
								if (aEntityId >= EntityType.Seed1 && aEntityId <= EntityType.Seed3)
								{
									CreateEntity(aX, aY, aEntityId);
								}
								else if (aEntityId >= EntityType.Crystal1 && aEntityId < EntityType.SigilLast)
								{
									CreateEntity(aX, aY, aEntityId);
								}
								else if (aEntityId >= EntityType.Chest1 && aEntityId < EntityType.ChestLast)
								{
									CreateChest(aX, aY, (int)aEntityId);
								}
								else if (aEntityId == EntityType.FloorBegin)
								{
									if (aRoadBegin)
									{
										CreateClamp(aX, aY, 21);
										CreateRoad(aRoadBeginX, aX, aY);
									}
									CreateClamp(aX, aY, (int)EntityType.FloorBegin);
									aRoadBeginX = aX;
									aRoadBegin = true;
								}
								else if (aEntityId == EntityType.FloorEnd || (aRoadBegin && aX == mDungeon.Width2 - 1))
								{
									CreateClamp(aX, aY, 21);
									CreateRoad(aRoadBeginX, aX, aY);
									aRoadBegin = false;
								}
								break;
							}
					}
				}
				yield return new WaitForEndOfFrame();
			}
		}

		/// <summary>
		/// LightSources is keyed by tile, and the value read for each key is the prefab name; one
		/// frame per light.
		/// </summary>
		IEnumerator InstallLightSources()
		{
			foreach (Vector2i aTile in mDungeon.LightSources)
			{
				CreateLightSource(aTile.x, aTile.y, mDungeon.LightSources[aTile]);
				yield return new WaitForEndOfFrame();
			}
		}

		IEnumerator InstallRockTiles()
		{
			mRockPrefab = LoadPrefab("Rock");
			for (var aY = 0; aY < mDungeon.Height; aY++)
			{
				for (int aX = 0; aX < mDungeon.Width4; aX++)
				{
					var aRock = mDungeon.GetRock(aX, aY);
					if (aRock != null)
					{
						CreateRock(aRock);
					}
				}
				yield return new WaitForEndOfFrame();
			}
		}

		IEnumerator InstallTraces()
		{
			for (var aY = 0; aY < mDungeon.Height; aY++)
			{
				for (var aX = 0; aX < mDungeon.Width4; aX++)
				{
					if (mDungeon.GetTrace(aX, aY))
					{
						CreateTrace(aX, aY);
					}
				}
				yield return new WaitForEndOfFrame();
			}
		}

		/// <summary>
		/// A portal is built only when the local player's PortalLocation equals the location the
		/// SceneLoader holds.
		/// </summary>
		IEnumerator InstallPortal()
		{
			mPortals.Clear();
			if (mGameSession != null && mSceneLoader != null)
			{
				var aPlayer = mGameSession.Actors.Player;
				if (aPlayer != null && aPlayer.PortalLocation == mSceneLoader.location)
				{
					CreatePortalObject(aPlayer.PortalTile.x, aPlayer.PortalTile.y);
				}
			}

			yield break;
		}

		/// <summary>
		/// The light's local offset is set while it is a child of the player root. Assigning
		/// transform.parent keeps world position, so reparenting it to the skeleton keeps that same
		/// world spot. Every player then gets the lit shader.
		/// </summary>
		IEnumerator InstallLight()
		{
			if (mGameSession == null)
			{
				yield break;
			}
			var aPlayer = mGameSession.Actors.Player;
			if (aPlayer == null || aPlayer.GameObject == null)
			{
				yield break;
			}
			var aGameObject = Utility.CreateInstance("PLAYER_LIGHT");
			if (aGameObject == null)
			{
				yield break;
			}

			playerLight = aGameObject;
			aGameObject.transform.parent = aPlayer.GameObject.transform;
			aGameObject.transform.localPosition = new Vector3(0f, 2.1f, -5f);

			if (aPlayer.Behaviour != null && aPlayer.Behaviour.Animator != null)
			{
				var aAnimator = aPlayer.Behaviour.Animator;
				aGameObject.transform.parent = aAnimator.SkeletonAnimation.transform;
			}

			foreach (var aActor in mGameSession.Actors.Players)
			{
				InstallShader(aActor);
			}

			yield return new WaitForEndOfFrame();
		}

		#endregion

		#endregion

		//----------------------------------------------------------------------
		// MonoBehaviour
		//----------------------------------------------------------------------

		#region MonoBehaviour

		public void CreateFloorCrack(Vector3 pos)
		{
			// The crack is neither parented to container nor registered per floor, so floor
			// switching does not affect it.
			if (mHitPrefab != null)
			{
				GameObject aHitObject = Instantiate(mHitPrefab);
				aHitObject.transform.position = pos;
			}
		}

		#endregion

		//----------------------------------------------------------------------
		// Methods
		//----------------------------------------------------------------------
		#region Methods

		public bool PutLamp(string theLampId, Vector2 thePosition)
		{
			// Converts the world position to a 2x tile. Returns false when there is no dungeon or
			// the model refuses the tile; otherwise it records the lamp in the model, builds it,
			// and broadcasts it in multiplayer.
			var aDungeon = Dungeon;
			if (aDungeon == null)
			{
				return false;
			}
			var aTilePos = aDungeon.GetTilePos2X(thePosition);
			if (mDungeon.CanPutLightSource(aTilePos.x, aTilePos.y))
			{
				var aPrefabName = string.Format("Lamp_{0}", theLampId);
				mDungeon.PlaceLightSource(aTilePos.x, aTilePos.y, aPrefabName);
				CreateLightSource(aTilePos.x, aTilePos.y, aPrefabName);

				if (mGameSession.IsMultiplayer)
				{
					mGameSession.Multiplayer.DungeonPlaceLamp(aTilePos, aPrefabName);
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Destroys only the scene object; the model's rock and the mRocks entry are left as they
		/// are.
		/// </summary>
		public bool DestroyRock(int x, int y)
		{
			if (mRocks[x, y] == null)
			{
				return false;
			}
			Destroy(mRocks[x, y].gameObject);
			return true;
		}

		/// <param name="theRockObject"></param>
		/// <param name="thePlayer">Player to override, if =null then main player will set</param>
		public void HitByRock(GameObject theRockObject, Player thePlayer = null)
		{
			// The player is hit by the rock's entity first. Then the rock's Hp decides the branch:
			// at zero or below, only the local player updates the rock structure and broadcasts
			// the dig. Above zero, dig FX play and, for the local player in multiplayer, the hit
			// is broadcast. Rocks whose behaviour already shows 0 Hp are ignored.
			if (mGameSession == null || theRockObject == null)
			{
				return;
			}
			var aPlayer = mGameSession.Actors.Player;
			if (thePlayer == null)
			{
				thePlayer = aPlayer;
			}
			var aBehaviour = theRockObject.GetComponentInChildren<RockBehaviour>();
			if (aBehaviour == null || aBehaviour.Hp == 0)
			{
				return;
			}
			IHpOwner aHpOwner = aBehaviour as IHpOwner;
			// hit player
			thePlayer.Hit(aHpOwner.Entity);
			// hit rock
			var aRock = aBehaviour.Rock;
			if (aRock == null)
			{
				return;
			}
			if (aRock.Hp <= 0)
			{
				if (thePlayer == aPlayer)
				{
					mDungeon.UpdateRockStructure(aRock.TilePos.x, aRock.TilePos.y, thePlayer);
					if (mGameSession.IsMultiplayer)
					{
						mGameSession.Multiplayer.DungeonDigRock(aRock.TilePos);
					}
				}
			}
			else
			{
				if (aRock.Behaviour)
				{
					// fxPos and fxRot are stored in fields because PlayLeftFX and PlayRightFX take
					// no arguments.
					fxPos = aRock.Behaviour.transform.position;
					fxRot = aRock.Behaviour.transform.rotation;
					if (thePlayer.IsOnVisibleScene())
					{
						// A player standing to the right of the rock gets the left-side effect,
						// otherwise the right-side one; nothing plays when the player is off the
						// visible scene.
						if (thePlayer.Position.x > aRock.Behaviour.transform.position.x)
						{
							PlayLeftFX();
						}
						else
						{
							PlayRightFX();
						}
					}
				}
				if (thePlayer == aPlayer && mGameSession.IsMultiplayer)
				{
					mGameSession.Multiplayer.DungeonHitByRock(aRock.TilePos);
				}
			}
		}

		private void PlayLeftFX()
		{
			Utility.CreateInstance("LeftDigFX", fxPos, fxRot);
		}

		private void PlayRightFX()
		{
			Utility.CreateInstance("RightDigFX", fxPos, fxRot);
		}

		public void OnPlayerFloorChanged(int thePlayerFloor)
		{
			UpdateFloors();
			CheckFloorRockEdge(thePlayerFloor);
		}

		/// <summary>
		/// Starts a fresh streaming pass, which makes any running pass stop, and switches floor
		/// visibility at once without waiting for the stream.
		/// </summary>
		public void UpdateFloors()
		{
			StartCoroutine(StreamBlocks());
			UpdateFloors(scene.GetActorFloor(null), scene.activeFloorRange);
		}

		/// <summary>
		/// Example: floor 5 with range 2 activates floors 3 to 7 and hides 2 and 8; floors further
		/// out keep whatever state they had.
		/// </summary>
		private void UpdateFloors(int thePlayerFloor, int theFloorRange)
		{
			var aFloorRange = theFloorRange;
			var aCenterFloor = thePlayerFloor;
			var aBottomFloor = aCenterFloor - aFloorRange;
			var aTopFloor = aCenterFloor + aFloorRange;

			for (int aFloor = aBottomFloor; aFloor <= aTopFloor; aFloor++)
			{
				SetActiveFloor(aFloor, true);
			}
			// Clear edges
			SetActiveFloor(aBottomFloor - 1, false);
			SetActiveFloor(aTopFloor + 1, false);
		}

		/// <summary>
		/// Returns false when nothing was registered for that floor; null entries are skipped.
		/// </summary>
		private bool SetActiveFloor(int theFloor, bool theValue)
		{
			List<GameObject> aObjects;
			if (!mFloors.TryGetValue(theFloor, out aObjects))
			{
				return false;
			}
			foreach (var aObject in aObjects)
			{
				if (aObject != null)
				{
					aObject.SetActive(theValue);
				}
			}
			return true;
		}

		/// <summary>
		/// Only players in the loader's current location get the "Spine/Skeleton Lit" shader and
		/// their skeleton moved to local z 4.
		/// </summary>
		public void InstallShader(Player thePlayer)
		{
			if (mSceneLoader != null && thePlayer.Location == mSceneLoader.location && thePlayer.Transform != null)
			{
				var aCharacter = thePlayer.Transform.GetComponent<ActorBehaviour>();
				if (aCharacter != null && aCharacter.Animator != null)
				{
					var aAnimator = aCharacter.Animator;
					// set player shader
					aAnimator.SkeletonAnimation.SetCustomShader(0, Shader.Find("Spine/Skeleton Lit"));
					aAnimator.SkeletonAnimation.transform.localPosition = new Vector3(0, 0, 4);
				}
			}
		}

		/// <summary>
		/// The ratio is counted 114 blocks over the full grid. Example: 30 counted on a 10 by 20
		/// grid logs Walls = 15% and Ways = 85%.
		/// </summary>
		private void PrintInfo()
		{
			var aCountBlocks = mDungeon.Width * mDungeon.Height;
			var aWaysAndWallsRatio = (float)countWallBlocks / aCountBlocks;
			Debug.Log("Walls = " + aWaysAndWallsRatio * 100 + "%");
			Debug.Log("Ways = " + (1 - aWaysAndWallsRatio) * 100 + "%");
		}
		#endregion
		/// <summary>
		/// Rocks sit on the 4x tile grid, are named Rock_y_x, and are not registered in mFloors;
		/// their edge collider is set as soon as the behaviour is initialized.
		/// </summary>
		public void CreateRock(Rock theRock)
		{
			var aGameObject = Instantiate(mRockPrefab);
			aGameObject.name = string.Format("Rock_{0}_{1}", theRock.TilePos.y, theRock.TilePos.x);
			aGameObject.transform.parent = container.transform; ;
			mRocks[theRock.TilePos] = aGameObject;
			aGameObject.transform.localPosition = Dungeon.GetTileLocation4X(theRock.TilePos.x, theRock.TilePos.y, 1);
			var aBehaviour = aGameObject.GetComponentInChildren<RockBehaviour>();
			if (aBehaviour != null)
			{
				aBehaviour.Initialize(theRock);
				CheckRockEdge(theRock.TilePos.x, theRock.TilePos.y);
			}
		}

		/// <summary>
		/// Traces are stored per tile and per floor, so they start active or hidden according to
		/// the player's current floor.
		/// </summary>
		public GameObject CreateTrace(int theX, int theY)
		{
			GameObject aGameObject = null;
			aGameObject = Instantiate(mTracePrefab);
			if (aGameObject == null)
			{
				return null;
			}
			aGameObject.name = string.Format("Trace_{0}_{1}", theY, theX);
			aGameObject.transform.parent = container.transform; ;
			mTraces[theX, theY] = aGameObject;
			aGameObject.transform.localPosition = Dungeon.GetTileLocation4X(theX, theY, 1);
			if (aGameObject != null)
			{
				AddFloorObject(theY, aGameObject);
			}
			return aGameObject;
		}

		/// <summary>
		/// Does nothing when the model already has a trace there; otherwise builds and fades in a
		/// new one, marks the model, and notifies multiplayer.
		/// </summary>
		public void LeaveTrace(Vector2i thePosition)
		{
			if (!mDungeon.GetTrace(thePosition.x, thePosition.y))
			{
				GameObject aGameObject = CreateTrace(thePosition.x, thePosition.y);
				if (aGameObject != null)
				{
					TraceBehaviour aBehavoiur = aGameObject.GetComponentInChildren<TraceBehaviour>();
					if (aBehavoiur != null)
					{
						aBehavoiur.FadeIn();
					}
				}
				mDungeon.SetTrace(thePosition.x, thePosition.y, true);
				if (GM.IsMultiplayer())
				{
					mGameSession.Multiplayer.LeaveTrace(thePosition);
				}
			}
		}

		/// <summary>
		/// Rechecks every 4x column of the given row, so edge colliders follow the player after a
		/// floor change.
		/// </summary>
		void CheckFloorRockEdge(int theFloor)
		{
			var aDungeon = Dungeon;
			if (mGameSession == null || mGameSession.Actors.Player == null || aDungeon == null)
			{
				return;
			}
			for (var aIndex = 0; aIndex < aDungeon.Width4; aIndex++)
			{
				CheckRockEdge(aIndex, theFloor);
			}
		}

		/// <summary>
		/// Edge rocks block from one side only. A RightEdge collider is on while the player is left
		/// of the rock, a LeftEdge one while the player is at or right of it. Example: player x 3
		/// and rock x 5 enable RightEdge and disable LeftEdge.
		/// </summary>
		void CheckRockEdge(int theX, int theY)
		{
			var aDungeon = Dungeon;
			if (mGameSession == null || aDungeon == null)
			{
				return;
			}
			var aPlayer = mGameSession.Actors.Player;
			if (aPlayer == null)
			{
				return;
			}
			var aRock = aDungeon.GetRock(theX, theY);
			if (aRock == null || (aRock.Type != RockType.LeftEdge && aRock.Type != RockType.RightEdge))
			{
				return;
			}
			var aRockObject = mRocks[theX, theY];
			if (aRockObject == null)
			{
				return;
			}
			var aCollider = aRockObject.GetComponent<Collider2D>();
			if (aCollider == null)
			{
				return;
			}
			var aMin = aPlayer.Position.x;
			var aMax = aRockObject.transform.position.x;
			aCollider.enabled = (aMin < aMax && aRock.Type == RockType.RightEdge) || (aMin >= aMax && aRock.Type == RockType.LeftEdge);
		}

		private void SetPatch(int x, int y, PatchType thePatchType)
		{
			// PatchType values 1 to 3 select JOINT_1 to JOINT_3 in slots 0 to 2.
			var aGameObject = Instantiate(mPatchPreafbs[(byte)thePatchType - 1]);
			aGameObject.name = string.Format("PATCH_{0}_{1}", x, y);
			aGameObject.transform.parent = container.transform; ;
			aGameObject.transform.localPosition = Dungeon.GetTileLocation(x, y, 4.7f);
		}

		/// <summary>
		/// Doors, seed cracks and sigil stones are built here and registered per floor. Other
		/// entity values build nothing.
		/// </summary>
		public void CreateEntity(int x, int y, EntityType theEntityId)
		{
			if (mGameSession == null)
			{
				return;
			}
			var aDungeon = Dungeon;
			GameObject aGameObject = null;
			EntityType aEntityId = theEntityId;
			if (aEntityId == EntityType.StartDoor || aEntityId == EntityType.Doorway || aEntityId == EntityType.CraftDoor)
			{
				aGameObject = Instantiate(mDoorPrefab);

				DungeonDoor aDungeonDoor = aGameObject.GetComponentInChildren<DungeonDoor>();
				if (aEntityId == EntityType.StartDoor || aEntityId == EntityType.CraftDoor)
				{
					aDungeonDoor.Create();
				}

				if (aDungeon.GetEntity(x, y) == EntityType.StartDoor)
				{
					// A start door leads out of the dungeon when the player moves up through it.
					aDungeonDoor.MoveUpEvent += scene.GеtOutOfDungeon;
				}
				else
				{
					// Ordinary doors link with doors directly above (y − 1) and below (y + 1):
					// this door's up event and the upper door's down event, and the reverse.
					// Checking both sides lets a door link whether it is created before or after
					// its neighbour.
					GameObject aNeighborUp = GetDoor(new Vector2i(x, y - 1));
					if (aNeighborUp != null)
					{
						aDungeonDoor.MoveUpEvent += scene.OnDoorMoveUp;
						DungeonDoor aDungeonDoorUp = aNeighborUp.GetComponentInChildren<DungeonDoor>();
						if (aDungeonDoorUp != null)
						{
							aDungeonDoorUp.MoveDownEvent += scene.OnDoorMoveDown;
						}
					}

					GameObject aNeighborDown = GetDoor(new Vector2i(x, y + 1));
					if (aNeighborDown != null)
					{
						aDungeonDoor.MoveDownEvent += scene.OnDoorMoveDown;
						DungeonDoor aDungeonDoorDown = aNeighborDown.GetComponentInChildren<DungeonDoor>();
						if (aDungeonDoorDown != null)
						{
							aDungeonDoorDown.MoveUpEvent += scene.OnDoorMoveUp;
						}
					}
				}

				aDungeonDoor.SetActionRange(0.08f);
				aDungeonDoor.PlayerTurnIsRequired = true;
				aDungeonDoor.Initialize(x, y);
				aGameObject.name = string.Format("DOUR_{0}_{1}", x, y);
				aGameObject.transform.parent = container.transform;
				aGameObject.transform.localPosition = Dungeon.GetTileLocation2X(x, y, 4.8f);
				mDoors.SetValue(x, y, aGameObject);
			}
			else if (aEntityId >= EntityType.Seed1 && aEntityId <= EntityType.Seed3)
			{
				// Seed1, Seed2 and Seed3 select CRACK_1 to CRACK_3.
				aGameObject = Instantiate(mCrackPrefabs[aEntityId - EntityType.Seed1]);
				aGameObject.name = string.Format("CRACK_{0}_{1}", x, y);
				aGameObject.transform.parent = container.transform;
				aGameObject.transform.localPosition = Dungeon.GetTileLocation2X(x, y, 4.9f);
			}
			else if (aEntityId >= EntityType.Crystal1 && aEntityId < EntityType.SigilLast)
			{
				aGameObject = Instantiate(mSigilStonePrefab);
				aGameObject.name = string.Format("SIGIL_{0}_{1}", x, y);
				aGameObject.transform.parent = container.transform;
				aGameObject.transform.localPosition = Dungeon.GetTileLocation2X(x, y, 4.8f);
				SigilStone aSigilStone = aGameObject.GetComponent<SigilStone>();
				aSigilStone.Set("ID_" + (EntityType.Necklace + (int)aEntityId), x, y);
				// When collected, the stone calls back here to drop the sigil from the model.
				aSigilStone.onGetSigil = GetSigil;
			}
			if (aGameObject != null)
			{
				AddFloorObject(y, aGameObject);
			}
		}

		/// <summary>
		/// Finds the object by the SIGIL_x_y name CreateEntity gave it; GameObject.Find returns
		/// only active objects. The model entry is removed either way.
		/// </summary>
		public void RemoveSigil(int x, int y)
		{
			var aName = string.Format("SIGIL_{0}_{1}", x, y);
			GameObject aItem = GameObject.Find(aName);
			if (aItem != null)
			{
				Destroy(aItem);
			}
			mDungeon.RemoveSigil(x, y);
		}

		void GetSigil(int x, int y)
		{
			mDungeon.RemoveSigil(x, y);
		}

		void CraftDour(int x, int y)
		{
			mDungeon.SetEntity(x, y, EntityType.CraftDoor);
		}

		/// <summary>
		/// The instance is named after its prefab. Prefabs whose name does not start with "Lamp_"
		/// get their firefly swarm settings from GameBalance.
		/// </summary>
		public void CreateLightSource(int theX, int theY, string thePrefabName)
		{
			if (mGameBalance == null)
			{
				return;
			}
			var aPrefab = LoadPrefab(thePrefabName);
			if (aPrefab == null)
			{
				return;
			}
			var aGameObject = Instantiate(aPrefab);
			if (aGameObject == null)
			{
				return;
			}
			aGameObject.name = thePrefabName;
			aGameObject.transform.parent = container.transform;
			aGameObject.transform.localPosition = Dungeon.GetTileLocation2X(theX, theY, 4.8f);
			if (thePrefabName.StartsWith("Lamp_"))
			{
			}
			else
			{
				var aSwarmBehavour = aGameObject.GetComponentInChildren<FireflySwarmBehaviour>();
				if (aSwarmBehavour != null)
				{
					var aSetting = mGameBalance.FaunaOther.FireflySwarm;
					if (aSetting != null)
					{
						aSwarmBehavour.Expose(aSetting.Count.GetValue(), aSetting.MinSpeed, aSetting.MaxSpeed, aSetting.LightAreaRadius);
					}
				}
			}
			AddFloorObject(theY, aGameObject);
		}

		/// <summary>
		/// The portal is registered per floor and per tile, so DestroyPortalObject can find it
		/// again.
		/// </summary>
		public void CreatePortalObject(int theX, int theY)
		{
			var aPrefabName = "Portal";
			var aPortal = Utility.CreateInstance(aPrefabName, container);
			if (aPortal == null)
			{
				return;
			}
			aPortal.name = aPrefabName;
			aPortal.transform.localPosition = Dungeon.GetTileLocation2X(theX, theY, 4.8f);
			AddFloorObject(theY, aPortal);
			mPortals.SetValue(theX, theY, aPortal);
		}

		/// <summary>
		/// Returns false when no portal is stored at that tile; otherwise unregisters, destroys and
		/// clears it.
		/// </summary>
		public bool DestroyPortalObject(int theX, int theY)
		{
			var aPortal = mPortals.GetValue(theX, theY);
			if (aPortal == null)
			{
				return false;
			}
			RemoveFloorObject(theY, aPortal);
			Destroy(aPortal);
			mPortals.SetValue(theX, theY, null);
			return true;
		}

		/// <summary>
		/// A 1 by 5.4 collider on layer 18; only numbers 20 and 21 get an offset, right and left
		/// respectively.
		/// </summary>
		private void CreateClamp(int x, int y, int number)
		{
			GameObject aClamp = new GameObject(string.Format("Clamp_{0}_{1}", x, y));
			aClamp.AddComponent<BoxCollider2D>();
			aClamp.GetComponent<BoxCollider2D>().size = new Vector2(1, 5.4f);
			if (number == 20)//right
			{
				aClamp.GetComponent<BoxCollider2D>().offset = new Vector2(4.5f, -2.7f);
			}
			if (number == 21)//left
			{
				aClamp.GetComponent<BoxCollider2D>().offset = new Vector2(0.7f, -2.7f);
			}
			aClamp.transform.parent = container.transform;
			aClamp.transform.localPosition = Dungeon.GetTileLocation2X(x, y, 4.8f);
			aClamp.layer = 18;
		}

		/// <summary>
		/// Collider between two clamps. Example: x1 = 2, x2 = 6 gives width 4 × 5.12 − 2.56 = 17.92
		/// and offset x 4 × 5.12 / 2 + 2.56 = 12.8 at y −5.12, placed at x1's tile with z 20 and
		/// named after x2.
		/// </summary>
		private void CreateRoad(int x1, int x2, int y)
		{
			GameObject aRoad = new GameObject(string.Format("ROAD_{0}_{1}", x2, y));
			aRoad.AddComponent<BoxCollider2D>();
			aRoad.GetComponent<BoxCollider2D>().size = new Vector2((x2 - x1) * 5.12f - 2.56f, 0.5f);
			aRoad.GetComponent<BoxCollider2D>().offset = new Vector2((x2 - x1) * 5.12f / 2 + 2.56f, -5.12f); ;
			aRoad.transform.parent = container.transform;
			aRoad.transform.localPosition = Dungeon.GetTileLocation2X(x1, y, 20);
			aRoad.tag = "Road";
			aRoad.layer = 19;
		}

		/// <summary>
		/// Entity value minus 201 picks the slot, so 201 selects CHEST_1; the chest gets its
		/// content from the model's Chests at that tile.
		/// </summary>
		private void CreateChest(int x, int y, int number)
		{
			int aIndex = number - 201;
			var aGameObject = Instantiate(mChestPrefabs[aIndex]);
			aGameObject.name = string.Format("CHEST_{0}_{1}", x, y);
			aGameObject.transform.parent = container.transform;
			aGameObject.transform.localPosition = Dungeon.GetTileLocation2X(x, y, 4.75f);
			DungeonChest aChest = aGameObject.GetComponent<DungeonChest>();
			if (aChest != null)
			{
				aChest.Initialize(this.Dungeon.Location, mDungeon.Chests.GetValue(new Vector2i(x, y)));
			}
		}

		/// <summary>
		/// The block number minus 100 picks the slot. Example: block 114 uses slot 14, loading
		/// prefab "114" on first use.
		/// </summary>
		private GameObject CreateBlock(int x, int y, int number)
		{
			var aName = number.ToString();
			var aPrefab = GetPrefab(mBlockPrefabs, number - 100, aName);
			var aObject = Instantiate(aPrefab);
			aObject.name = string.Format("{0}_{1}", x, y);
			aObject.transform.parent = container.transform;
			aObject.transform.localPosition = Dungeon.GetTileLocation(x, y, 0);
			return aObject;
		}

		/// <summary>
		/// Empty slots are filled lazily from the cache and kept for later calls; an index beyond
		/// the array logs and returns null.
		/// </summary>
		GameObject GetPrefab(GameObject[] thePrefabs, int theIndex, string thePrefabName)
		{
			if (thePrefabs == null || theIndex >= thePrefabs.Length)
			{
				Debug.Log(string.Format("Invalid Params! GetPrefab({0}, {1}, {2})", thePrefabs, theIndex, thePrefabName));
				return null;
			}
			var aPrefab = thePrefabs[theIndex];
			if (aPrefab == null)
			{
				aPrefab = LoadPrefab(thePrefabName);
				thePrefabs[theIndex] = aPrefab;
				return aPrefab;
			}
			return aPrefab;
		}

		/// <summary>
		/// The object starts active only when its floor lies between playerFloor − range and
		/// playerFloor + range. Example: player on 5 with range 2 shows floor 7 and hides floors 8
		/// and 2.
		/// </summary>
		bool AddFloorObject(int theFloor, GameObject theGameObject)
		{
			List<GameObject> aObjects;
			if (!mFloors.TryGetValue(theFloor, out aObjects))
			{
				aObjects = new List<GameObject>();
				mFloors.Add(theFloor, aObjects);
			}
			aObjects.Add(theGameObject);

			var aPlayerFloor = scene.GetActorFloor(null);
			var aFloorRange = scene.activeFloorRange;
			theGameObject.SetActive(theFloor <= aPlayerFloor + aFloorRange && !(theFloor < (aPlayerFloor - aFloorRange)));

			return true;
		}

		/// <summary>
		/// Creates an empty list for an unknown floor and always returns true.
		/// </summary>
		bool RemoveFloorObject(int theFloor, GameObject theGameObject)
		{
			List<GameObject> aObjects;
			if (!mFloors.TryGetValue(theFloor, out aObjects))
			{
				aObjects = new List<GameObject>();
				mFloors.Add(theFloor, aObjects);
			}
			aObjects.Remove(theGameObject);
			return true;
		}

		public bool TryGetCaveObject(int theTileX, int theTileY, out GameObject theGameObject)
		{
			return mCaves.TryGetValue(theTileX, theTileY, out theGameObject);
		}

		public GameObject GetDoor(Vector2i theTilePos)
		{
			return mDoors.GetValue(theTilePos);
		}
	}
}
