using System;
using UnityEngine;
using Quavetro.Game;
using Quavetro.Game.Base;
using Quavetro.Game.Buildings;
using Quavetro.Game.UI.Castle;
using Quavetro.Game.UI.Minibuilding;
using Quavetro.Game.UI.Forms;
using Engine.UI.Forms;
using Tests.Support;

namespace Tests.Castle
{
	using Kernel = Quavetro.Game.Kernel;

	// What the ground scene holds (scenes are not written): the castle object with its time bar, its "use" button,
	// doors and adit; a minibuilding's site with its button and stones; a workshop room (the "Castle" and
	// "Minibuilding" forms are their plain descriptions under src/Assets/Resources/Prefabs/UI/Forms).
	public static class CastleScene
	{
		public static CastleBehaviour Place(float theX)
		{
			GameObject aCastle = new GameObject("Castle");
			aCastle.SetActive(false);
			aCastle.transform.position = new Vector3(theX, 0.0f, 0.0f);
			CastleBehaviour aBehaviour = aCastle.AddComponent<CastleBehaviour>();

			GameObject aBar = Child(aCastle, "TimeBar");
			aBar.AddComponent<MeshRenderer>();
			GameObject aButton = Child(aCastle, "Button");
			aButton.tag = "use";
			aButton.layer = 9;
			aButton.AddComponent<BoxCollider2D>();
			GameObject aHilight = Child(aButton, "Hilight");
			Quavetro.Game.Gui.BuildingButton aMain = aButton.AddComponent<Quavetro.Game.Gui.BuildingButton>();
			Game.SetField(aMain, "mHilightObject", aHilight.transform);
			aBehaviour.button = new CastleButton();
			aBehaviour.button.timeBar = aBar.AddComponent<LoadingBar>();
			aBehaviour.button.buttonMain = aMain;

			GameObject aAdit = Child(aCastle, "Adit");
			Child(aAdit, "close_dour").AddComponent<Door>();
			aBehaviour.adit = aAdit.transform;
			Child(aCastle, "dour_close").AddComponent<Door>();
			aCastle.SetActive(true);
			Game.Frames(2);
			return aBehaviour;
		}

		/// <summary>The hero uses the castle's button (Use key): he walks up, turns to it and the castle form opens.</summary>
		public static CastleForm Open()
		{
			return Use<CastleForm>();
		}

		public static BuildingBehaviour PlaceMinibuilding(BuildingSide theSide, float theX)
		{
			GameObject aSite = new GameObject("Minibuilding" + theSide);
			aSite.SetActive(false);
			aSite.transform.position = new Vector3(theX, 0.0f, 0.0f);
			BuildingBehaviour aBehaviour = aSite.AddComponent<BuildingBehaviour>();
			GameObject aBar = Child(aSite, "TimeBar");
			aBar.AddComponent<MeshRenderer>();
			GameObject aButton = Child(aSite, "Button");
			aButton.tag = "use";
			aButton.layer = 9;
			aButton.AddComponent<BoxCollider2D>();
			Quavetro.Game.Gui.BuildingButton aMain = aButton.AddComponent<Quavetro.Game.Gui.BuildingButton>();
			Game.SetField(aMain, "mHilightObject", Child(aButton, "Hilight").transform);
			aBehaviour.button = new BuildingButton();
			aBehaviour.button.side = theSide;
			aBehaviour.button.timeBar = aBar.AddComponent<LoadingBar>();
			aBehaviour.button.buttonMain = aMain;
			aBehaviour.stone = Child(aSite, "Stones").transform;
			aSite.SetActive(true);
			Game.Frames(2);
			return aBehaviour;
		}

		/// <summary>A workshop room of the land (its kind T): the upgrade button with its time bar, the action button, the craft place.</summary>
		public static T PlaceWorkshop<T>(float theX) where T : WorkshopBehaviour
		{
			GameObject aRoom = new GameObject(typeof(T).Name);
			aRoom.SetActive(false);
			aRoom.transform.position = new Vector3(theX, 0.0f, 0.0f);
			T aBehaviour = aRoom.AddComponent<T>();
			GameObject aUpgrade = Child(aRoom, "UpgradeButton");
			aUpgrade.tag = "use";
			aUpgrade.layer = 9;
			aUpgrade.AddComponent<BoxCollider2D>();
			Quavetro.Game.Gui.BuildingButton aMain = aUpgrade.AddComponent<Quavetro.Game.Gui.BuildingButton>();
			Game.SetField(aMain, "mHilightObject", Child(aUpgrade, "Hilight").transform);
			GameObject aBar = Child(aUpgrade, "[LoadingBar]");
			aBar.AddComponent<MeshRenderer>();
			aBar.AddComponent<LoadingBar>();
			Game.SetField(aBehaviour, "mUpgradeButton", aMain);
			GameObject aAction = Child(aRoom, "ActionButton");
			aAction.tag = "use";
			aAction.layer = 9;
			aAction.AddComponent<BoxCollider2D>();
			aAction.transform.localPosition = new Vector3(1.0f, 0.0f, 0.0f);
			Game.SetField(aBehaviour, "mActionButton", aAction.AddComponent<Quavetro.Game.Gui.BuildingButton>());
			Game.SetField(aAction.GetComponent<Quavetro.Game.Gui.BuildingButton>(), "mHilightObject", Child(aAction, "Hilight").transform);
			Game.SetField(aBehaviour, "mCraftPlace", Child(aRoom, "CraftPlace").AddComponent<Quavetro.Game.Entities.CraftPlace>());
			Game.SetField(aBehaviour, "mTitleId", "JOINERY");
			aRoom.SetActive(true);
			Game.Frames(2);
			return aBehaviour;
		}

		/// <summary>The hero uses the nearest button (Use key) and the form of type T opens.</summary>
		public static T Use<T>() where T : Form
		{
			EngineHost.Feed("action Use 0.3");
			Game.Until(() => Kernel.FormManager.Get<T>() != null && Kernel.FormManager.TopForm == Kernel.FormManager.Get<T>().gameObject, typeof(T).Name);
			return Kernel.FormManager.Get<T>();
		}

		private static GameObject Child(GameObject theParent, string theName)
		{
			GameObject aChild = new GameObject(theName);
			aChild.transform.SetParent(theParent.transform, false);
			return aChild;
		}
	}
}
