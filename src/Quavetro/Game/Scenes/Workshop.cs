/*
 * Sets up the home workshop scene. Awake runs the base wind setup, moves the second start position
 * onto the portal's first child, and then configures the doors, the portal and the trophies from
 * session state. The upper door leads to the ground of the current location. The dungeon door
 * works only when the player owns the current land. Each trophy is shown once enough creatures of
 * its kind were killed in that land. DoorOpen lets other code animate either door by its ID.
 */
using System.Collections;
using Quavetro.Game.Base;
using Quavetro.Game.Entities;
using Engine;
using Engine.Attributes;
using Engine.UI;
using UnityEngine;
using Quavetro.Game.Utils;
using Quavetro.Game.Settings;
using Quavetro.Game.Session;
using Trophy = Quavetro.Game.Entities.Trophy;


namespace Quavetro.Game.Scenes
{
	public class Workshop : SceneBehaviour
	{
		public Transform dour;
		public Transform dungeonDoor;
		public Transform alchemy;
		public Transform kitchen;
		public Transform joinery;
		public Transform smithy;
		public Transform skeleton;
		[SerializeField, FieldName("Trophy Rat")] Trophy mTrophyRat;
		[SerializeField, FieldName("Trophy Boar")] Trophy mTrophyBoar;
		[SerializeField, FieldName("Trophy Bear")] Trophy mTrophyBear;
		[SerializeField, FieldName("Trophy Bizon")] Trophy mTrophyBizon;
		[SerializeField, FieldName("Trophy Wolf")] Trophy mTrophyWolf;
		[SerializeField, FieldName("Trophy Spider")] Trophy mTrophySpider;
		[SerializeField, FieldName("Trophy Porcupine")] Trophy mTrophyPorcupine;
		[SerializeField, FieldName("Trophy Sheep")] Trophy mTrophySheep;
		[SerializeField, FieldName("Portal")] private GameObject mPortal;

		private SceneSettings mSceneSettings;
		private readonly GameBalance mGameBalance;

		public Workshop()
		{
			DContainer.TryResolve<GameBalance>(out mGameBalance);
		}

		protected override void Awake()
		{
			base.Awake();

			mSceneSettings = GetComponent<SceneSettings>();
			if (mSceneSettings != null && mPortal != null)
			{
				// This needs the serialized startPlayerPosition array to have at least two
				// entries, and the portal to have a child. It runs before Initialize may hide the
				// portal.
				mSceneSettings.startPlayerPosition[1] = mPortal.transform.GetChild(0).position;
			}

			Initialize();
		    UpdateCameraEffect();
		}

	    private void UpdateCameraEffect()
	    {
	        if (mSceneCamera == null)
	            return;

	        var imageEffect = mSceneCamera.GetComponent<ImageEffect>();
            if (imageEffect != null)
	        {
	            // The image effect on the shared scene camera is set to 0.5 intensity whenever the
	            // workshop wakes.
	            imageEffect.intensity = 0.5f;
	        }
	    }
		private void Initialize()
		{
			if (dour)
			{
				Door door = dour.GetComponent<Door>();
				if (door != null)
				{
					door.UpLocation = Locations.GetGround(Kernel.SceneLoader.location);
					door.DoorID = GameDoorID.UpperWorld;
				}
			}

			if (dungeonDoor)
			{
				Door door = dungeonDoor.GetComponent<Door>();
				if (door != null)
				{
					Collider2D collider = dungeonDoor.GetComponent<Collider2D>();
					Land land = Locations.GetLand(Kernel.SceneLoader.location);
					// When the player does not own the land, the door is untagged and both the
					// Door component and its collider are disabled. The DoorID is still set below
					// in both cases.
					if (mGameSession.Actors.Player.OwnsLand(land))
					{
						door.UpLocation = Locations.GetCenterDungeon(Kernel.SceneLoader.location);
						door.enabled = true;

						if (collider != null)
						{
							collider.enabled = true;
						}
					}
					else
					{
						Debug.Log("Door disabled");
						dungeonDoor.gameObject.tag = "Untagged";
						door.enabled = false;
						if (collider != null)
						{
							collider.enabled = false;
						}
					}
					door.DoorID = GameDoorID.Dungeon;
				}
			}
			
			if (mGameSession != null)
			{
				Players.Player player = mGameSession.Actors.Player;
				if (player != null && mPortal != null)
				{
					// The portal is shown only when the player has a portal location recorded,
					// that is, when PortalLocation is not Location.Unknown.
					bool currPosIsPortal = player.PortalLocation == Location.Unknown;
					mPortal.SetActive(!currPosIsPortal);
				}
			}
			
			InitTrophies();
		}
		/// <summary>
		/// IDs other than UpperWorld and Dungeon leave doorObj null, so the call does nothing. The
		/// true argument is passed to both Open and Close.
		/// </summary>
		public override void DoorOpen(GameDoorID doorId, bool open)
		{
			Transform doorObj = null;
			if (doorId == GameDoorID.UpperWorld)
			{
				doorObj = dour;
			}
			else if (doorId == GameDoorID.Dungeon)
			{
				doorObj = dungeonDoor;
			}
			
			if (doorObj != null)
			{
				Door door = doorObj.GetComponent<Door>();
				if(door != null)
				{
					if (open)
					{
						door.Open(true);
					}
					else
					{
						door.Close(true);
					}
				}
			}
		}
		private void GoToStoneScene(Location nameScene)
		{
			StartCoroutine(PlayerFade(nameScene));
		}
		/// <summary>
		/// The scene switch waits 0.01 seconds before it runs, so it happens in a later frame than
		/// the request.
		/// </summary>
		private IEnumerator PlayerFade(Location nameScene)
		{
			yield return new WaitForSeconds(0.01f);
			Kernel.SceneLoader.SwitchToScene(nameScene);
		}

		/// <summary>
		/// Porcupine trophy is tied to CreatureType.Hedgehog. The others map by matching name.
		/// </summary>
		void InitTrophies ()
		{
			InitTrophy(CreatureType.Wolf, mTrophyWolf);
			InitTrophy(CreatureType.Bizon, mTrophyBizon);
			InitTrophy(CreatureType.Bear, mTrophyBear);
			InitTrophy(CreatureType.Boar, mTrophyBoar);
			InitTrophy(CreatureType.Rat, mTrophyRat);
			InitTrophy(CreatureType.Spider, mTrophySpider);
			InitTrophy(CreatureType.Hedgehog, mTrophyPorcupine);
			InitTrophy(CreatureType.Sheep, mTrophySheep);
		}
		
		/// <summary>
		/// Kill counts are per land and per creature type. For example, needing 10 wolves with 12
		/// killed shows the trophy, while 9 killed hides it. A required count of 0 shows it always.
		/// Null trophy slots are skipped.
		/// </summary>
		void InitTrophy (CreatureType theCreatureType, Trophy theTrophy)
		{
			if (theTrophy == null)
				return;

			int aCurKillCount = mGameSession.Statistics.KillCount(Locations.GetLand(Kernel.SceneLoader.location), theCreatureType);
			int aNeedKillCount = mGameBalance.Trophies.GetCreatureCount(theCreatureType);
			theTrophy.Visibility = aCurKillCount >= aNeedKillCount;
		}
	}
}
