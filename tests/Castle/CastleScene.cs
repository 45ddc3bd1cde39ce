using System.Collections.Generic;
using UnityEngine;
using Quavetro.Game.Buildings;
using Tests.Support;

namespace Tests.Castle
{
	// The input lines of a run that place what the ground scene holds (scenes are not written) beside the hero (x 0):
	// the castle, a minibuilding's site, a workshop room, the kitchen's boiler; the way up to the workshop, its chests and rooms; and the hero's use of the object before him.
	public static class CastleScene
	{
		/** The castle at x 3: its time bar, its "use" button, the adit's and the castle's doors; its repair hint icon. */
		public static readonly string[] Castle =
		{
			"place CastleBehaviour 3 0 Castle", "set timeBar: MeshRenderer", "set buttonMain: GameObject.tag = use", "set buttonMain: GameObject.layer = 9",
			"set buttonMain: BoxCollider2D", "set adit/close_dour: Door", "set dour_close: Door", "set Icons/Repair: SpriteRenderer", "set Icons: CastlePopupIcons",
			"set Icons: CastlePopupIcons.castleBehaviour = ..", "set Icons: CastlePopupIcons.spriteHits[0].Type = Repair", "set Icons: CastlePopupIcons.spriteHits[0].Sprite = Repair", "wait 5"
		};

		/** The left minibuilding's site at x 3: its time bar and "use" button; its hint icons (repair and take). */
		public static readonly string[] Minibuilding =
		{
			"place BuildingBehaviour 3 0 MinibuildingLeft", "set timeBar: MeshRenderer", "set buttonMain: GameObject.tag = use", "set buttonMain: GameObject.layer = 9",
			"set buttonMain: BoxCollider2D", "set Icons/Repair: SpriteRenderer", "set Icons/Take: SpriteRenderer", "set Icons: BuildingPopupIcons",
			"set Icons: BuildingPopupIcons.buildingBehaviour = ..", "set Icons: BuildingPopupIcons.spriteHits[0].Type = Repair", "set Icons: BuildingPopupIcons.spriteHits[0].Sprite = Repair",
			"set Icons: BuildingPopupIcons.spriteHits[1].Type = Take", "set Icons: BuildingPopupIcons.spriteHits[1].Sprite = Take", "wait 5"
		};

		/** The joinery at x 3: its upgrade button with the time bar, its action button at x -4, its craft place. */
		public static readonly string[] Joinery =
		{
			"place JoineryBehaviour 3 0 Joinery", "set JoineryBehaviour.mTitleId = JOINERY", "set mUpgradeButton: GameObject.tag = use", "set mUpgradeButton: GameObject.layer = 9",
			"set mUpgradeButton: BoxCollider2D", "set mUpgradeButton/[LoadingBar]: LoadingBar", "set mUpgradeButton/[LoadingBar]: MeshRenderer", "set mActionButton: GameObject.tag = use",
			"set mActionButton: GameObject.layer = 9", "set mActionButton: BoxCollider2D", "set mActionButton: Transform.localPosition = -7, 0", "wait 5"
		};

		/** The kitchen cave's boiler at x 1. */
		public static readonly string[] Kitchen =
		{
			"place KitchenCaveBehaviour 1 0 Kitchen", "set boiler: BoxCollider2D", "set boiler: GameObject.tag = use", "set boiler: GameObject.layer = 9", "wait 5"
		};

		/** The door at x 2 up to the land's workshop (Siberia's), the MoveUp key at it, the workshop scene with the hero. */
		public static readonly string[] ToWorkshop =
		{
			"place Door 2 0 WorkshopDoor", "set GameObject.tag = door", "set GameObject.layer = 9", "set BoxCollider2D", "set Door.UpLocation = WorkshopSiberia",
			"wait 5", "action MoveUp", "wait 300", "place SceneSettings 0 0", "set SceneSettings.showGamePerson = true", "wait 100"
		};

		/** The workshop's big chest (id 0) at x 1. */
		public static readonly string[] BigChest =
		{
			"place ChestBehaviour 1 0 BigChest", "set ChestBehaviour.mChestId = 0", "set chest: GameObject.tag = use", "set chest: GameObject.layer = 9", "set chest: BoxCollider2D", "wait 5"
		};

		/** The workshop's first chest place (id 1, its recipe ID_800) at x 1. */
		public static readonly string[] ChestPlace =
		{
			"place ChestPlace 1 0 ChestPlace1", "set ChestPlace.mChestId = 1", "set ChestPlace.recipeID = ID_800", "set craftPointer: GameObject.tag = use",
			"set craftPointer: GameObject.layer = 9", "set craftPointer: BoxCollider2D", "wait 5"
		};

		/** The safe room at x 1 (the safe: chest 8): its valve and door; the skeleton room at x -8: its handle and letter. */
		public static readonly string[] SafeAndSkeletonRooms =
		{
			"place SafeRoom 1 0 SafeRoom", "set SafeRoom.mChestId = 8", "set SafeRoom.rotateTime = 0.5", "set SafeRoom.openTime = 0.5", "set valve: BoxCollider2D",
			"set valve: InteractiveElement", "set valve: GameObject.tag = use", "set valve: GameObject.layer = 9", "set objDour: BoxCollider2D", "set objDour: InteractiveElement",
			"place SkeletonRoom -8 0 SkeletonRoom", "set mHandleTrigger: BoxCollider2D", "set mHandleTrigger: GameObject.tag = use", "set mHandleTrigger: GameObject.layer = 9",
			"set mLetterTrigger: BoxCollider2D", "set mLetterTrigger: GameObject.tag = use", "set mLetterTrigger: GameObject.layer = 9", "wait 5"
		};

		/** The Use key at the nearest object, twice: a use whose form stays open leaves that object ignored until the key is pressed again. */
		public static readonly string[] Use = { "action Use 0.3", "wait 30", "action Use 0.3", "wait 120" };

		/** A minibuilding's site by its lines at theX. */
		public static BuildingBehaviour PlaceMinibuilding(BuildingSide theSide, float theX)
		{
			Game.Feed(At(Minibuilding, theX, "set BuildingBehaviour.button.side = " + theSide));
			return Object.FindObjectOfType<BuildingBehaviour>();
		}

		private static string[] At(string[] theLines, float theX, string theSet)
		{
			List<string> aLines = new List<string>(theLines);
			aLines[0] = aLines[0].Replace(" 3 0 ", " " + theX.ToString(System.Globalization.CultureInfo.InvariantCulture) + " 0 ");
			if (theSet != null)
			{
				aLines.Insert(1, theSet);
			}
			return aLines.ToArray();
		}
	}
}
