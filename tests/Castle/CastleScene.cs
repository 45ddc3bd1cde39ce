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

	// What the ground scene and the form prefabs of the castle and the minibuildings hold (scenes and prefabs
	// are not written): the castle object with its time bar, its "use" button, doors and adit; a minibuilding's
	// site with its button and stones; the "Castle" and "Minibuilding" forms with their menu items.
	public static class CastleScene
	{
		private static readonly Type[] sMenuItems =
		{
			typeof(CastleTowerMenuItem), typeof(CastleAmmunitionMenuItem), typeof(CastleAmmunitionMenuItem), typeof(CastleHeaderMenuItem),
			typeof(CastleBuildMenuItem), typeof(CastleBuildMenuItem), typeof(CastleBuildMenuItem), typeof(CastleMenuItem)
		};

		public static CastleBehaviour Place(float theX)
		{
			FormPrefab();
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

		public static void FormPrefab()
		{
			string aPath = global::Engine.UI.FormManager.FormPath + "/" + CastleForm.PrefabName;
			GameObject aPrefab = Resources.Load<GameObject>(aPath);
			if (aPrefab.GetComponent<CastleForm>() != null)
			{
				return;
			}
			CastleForm aForm = aPrefab.AddComponent<CastleForm>();
			CastleMenuItem[] aItems = new CastleMenuItem[sMenuItems.Length];
			for (int i = 0; i < aItems.Length; i++)
			{
				// a nested prefab: its own fields get placeholder parts too
				GameObject aItem = Resources.Load<GameObject>(aPath + "/" + (CastleForm.MenuItems)i);
				aItem.transform.SetParent(aPrefab.transform, false);
				aItems[i] = (CastleMenuItem)aItem.AddComponent(sMenuItems[i]);
				Game.SetField(aItems[i], "mType", (CastleForm.MenuItems)i);
				if (aItems[i] is CastleBuildMenuItem)
				{
					Game.SetField(aItems[i], "mDescriptionIds", new string[] { "CASTLE_" + ((CastleForm.MenuItems)i).ToString().ToUpperInvariant() + "_DESCRIPTION" });
				}
			}
			Game.SetField(aForm, "mMenuItems", aItems);
		}

		/// <summary>The hero uses the castle's button (Use key): he walks up, turns to it and the castle form opens.</summary>
		public static CastleForm Open()
		{
			return Use<CastleForm>();
		}

		public static BuildingBehaviour PlaceMinibuilding(BuildingSide theSide, float theX)
		{
			MinibuildingFormPrefab();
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

		public static void MinibuildingFormPrefab()
		{
			string aPath = global::Engine.UI.FormManager.FormPath + "/" + MinibuildingForm.PrefabName;
			GameObject aPrefab = Resources.Load<GameObject>(aPath);
			if (aPrefab.GetComponent<MinibuildingForm>() != null)
			{
				return;
			}
			MinibuildingForm aForm = aPrefab.AddComponent<MinibuildingForm>();
			MinibuildingMenuItem[] aItems = new MinibuildingMenuItem[4];
			for (int i = 0; i < aItems.Length; i++)
			{
				MinibuildingForm.MenuItems aType = (MinibuildingForm.MenuItems)i;
				GameObject aItem = Resources.Load<GameObject>(aPath + "/" + aType);
				aItem.transform.SetParent(aPrefab.transform, false);
				aItems[i] = aItem.AddComponent<MinibuildingMenuItem>();
				aItems[i].Type = aType == MinibuildingForm.MenuItems.Repair ? MinibuildingMenuItem.Types.Repair : MinibuildingMenuItem.Types.Build;
				aItems[i].Index = i;
			}
			Game.SetField(aForm, "mMenuItems", aItems);
			// the products' list: the template item first, its copies after it
			GameObject aProducts = Resources.Load<GameObject>(aPath + "/Products");
			aProducts.transform.SetParent(aPrefab.transform, false);
			GameObject aProduct = Resources.Load<GameObject>(aPath + "/Products/Product");
			aProduct.transform.SetParent(aProducts.transform, false);
			aProduct.AddComponent<MinibuildingProductItem>();
			Game.SetField(aForm, "mProductMenuObject", aProduct);
			string[] aTitles = new string[10];
			for (int i = 0; i < aTitles.Length; i++)
			{
				aTitles[i] = "MINIBUILDING_TITLE_" + i;
			}
			Game.SetField(aForm, "mTitleIds", aTitles);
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
