using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Engine.UI;
using Quavetro.Game.Settings;
using Quavetro.Game.UI;
using Quavetro.Game.UI.Forms;
using Quavetro.Game.UI.Game;
using Quavetro.Game.UI.Hero;
using Tests.Support;

namespace Tests.Hud
{
	// The parts of the game's UI prefabs that the jobs use (prefabs are engine assets that are not written,
	// they load as blank placeholders): the tests put them into the placeholder before the form is first made,
	// as the prefab designer did.
	public static class Prefabs
	{
		private const BindingFlags cFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		/// <summary>The placeholder prefab of a form, carrying its form class (its null fields get blank children).</summary>
		public static T Form<T>(string thePrefabName) where T : Component
		{
			GameObject aPrefab = Resources.Load<GameObject>(FormManager.FormPath.TrimEnd('/') + "/" + thePrefabName);
			T aForm = aPrefab.GetComponent<T>();
			return aForm != null ? aForm : aPrefab.AddComponent<T>();
		}

		/// <summary>A field of a form or view, by name.</summary>
		public static T Get<T>(object theTarget, string theField)
		{
			for (Type aType = theTarget.GetType(); aType != null; aType = aType.BaseType)
			{
				FieldInfo aField = aType.GetField(theField, cFields);
				if (aField != null)
				{
					return (T)aField.GetValue(theTarget);
				}
			}
			throw new ArgumentException(theField);
		}

		/// <summary>A child of a prefab holding the given components (inert until the prefab is instantiated).</summary>
		public static GameObject Part(Component theParent, string theName, params Type[] theComponents)
		{
			GameObject aPart = new GameObject(theName);
			aPart.SetActive(false);
			foreach (Type aType in theComponents)
			{
				aPart.AddComponent(aType);
			}
			aPart.transform.SetParent(theParent.transform, false);
			aPart.SetActive(true);
			return aPart;
		}

		/// <summary>theCount cells (CellView, CellTransfer, a CellFilterType for theTypes if given) under theView, in order.</summary>
		public static CellView[] Cells(StorageView theView, int theCount, params ItemType[] theTypes)
		{
			CellView[] aCells = new CellView[theCount];
			for (int i = 0; i < theCount; i++)
			{
				GameObject aCell = theTypes.Length > 0
					? Part(theView, "Cell" + i, typeof(CellView), typeof(CellTransfer), typeof(CellFilterType))
					: Part(theView, "Cell" + i, typeof(CellView), typeof(CellTransfer));
				if (theTypes.Length > 0)
				{
					Game.SetField(aCell.GetComponent<CellFilterType>(), "mItemTypes", new List<ItemType>(theTypes));
				}
				aCells[i] = aCell.GetComponent<CellView>();
			}
			Game.SetField(theView, "mCells", aCells);
			return aCells;
		}

		/// <summary>
		/// The HUD: the chat input starts hidden; the hot panel's ten slots (equipment 0-8, the armour's lamp).
		/// </summary>
		public static GameForm Hud()
		{
			GameForm aForm = Form<GameForm>(GameForm.PrefabName);
			Get<TMPro.TMP_InputField>(aForm, "mChatInput").gameObject.SetActive(false);
			Cells(Get<HotPanel>(aForm, "mHotPanel"), 10);
			return aForm;
		}

		/// <summary>The bags of a bags view: weapons, armours, food, consumables, resources; 8 cells each, taking their bag's item types.</summary>
		public static void Bags(BagsView theBags)
		{
			ItemType[][] aBagTypes = new ItemType[][]
			{
				new ItemType[] { ItemType.Weapon, ItemType.Ammunition, ItemType.CastleWeapon },
				new ItemType[] { ItemType.Armor },
				new ItemType[] { ItemType.Food, ItemType.Potion },
				new ItemType[] { ItemType.Scroll, ItemType.Sigil, ItemType.Trap, ItemType.Pet, ItemType.Lamp, ItemType.Creature, ItemType.Door, ItemType.Seed },
				new ItemType[] { ItemType.Resource, ItemType.Eat },
			};
			BagView[] aBagViews = new BagView[aBagTypes.Length];
			for (int i = 0; i < aBagViews.Length; i++)
			{
				aBagViews[i] = Part(theBags, "Bag" + i, typeof(BagView)).GetComponent<BagView>();
				Cells(aBagViews[i], 8, aBagTypes[i]);
			}
			Game.SetField(theBags, "mBagViews", aBagViews);
		}

		/// <summary>
		/// The hero screen: its six sheets; the inventory's bags, equipment slots (weapons; ammunition; food and
		/// potions in the four hot slots) and armour slots.
		/// </summary>
		public static HeroForm Hero()
		{
			HeroForm aForm = Form<HeroForm>(HeroForm.PrefabName);
			InventoryPanel aInventory = Get<InventoryPanel>(aForm, "mInventoryPanel");
			Game.SetField(aForm, "mSheets", new GameObject[]
			{
				Get<Component>(aForm, "mTutorialPanel").gameObject, Get<Component>(aForm, "mJournalPanel").gameObject,
				Get<Component>(aForm, "mSkillPanel").gameObject, aInventory.gameObject,
				Get<Component>(aForm, "mDiplomacyPanel").gameObject, Part(aForm, "SettingsSheet")
			});

			Bags(Get<BagsView>(aInventory, "mBagsView"));

			EquipmentView aEquipment = Get<EquipmentView>(aInventory, "mEquipmentView");
			CellView[] aSlots = Cells(aEquipment, 9, ItemType.Weapon);
			Game.SetField(aSlots[4].GetComponent<CellFilterType>(), "mItemTypes", new List<ItemType> { ItemType.Ammunition });
			for (int i = 5; i < aSlots.Length; i++)
			{
				Game.SetField(aSlots[i].GetComponent<CellFilterType>(), "mItemTypes", new List<ItemType> { ItemType.Food, ItemType.Potion });
			}
			Cells(Get<ArmorsView>(aInventory, "mArmorsView"), 8, ItemType.Armor);
			return aForm;
		}

		/// <summary>The shop form: 16 cells of the shop's stock.</summary>
		public static ShopForm Shop()
		{
			ShopForm aForm = Form<ShopForm>("Shop");
			Cells(Get<Quavetro.Game.UI.Shop.Shopfront>(aForm, "mAmmunitionPanel"), 16);
			return aForm;
		}

		/// <summary>The chests form: 16 cells of the chest and the bags.</summary>
		public static ChestsForm Chests()
		{
			ChestsForm aForm = Form<ChestsForm>(ChestsForm.PrefabName);
			Cells(Get<StorageView>(aForm, "mStorageComponent"), 16);
			Bags(Get<BagsView>(aForm, "mBagsView"));
			return aForm;
		}

		/// <summary>The craft form: its recipe list's etalon item with its state images (disabled, locked, hidden).</summary>
		public static CraftForm Craft()
		{
			CraftForm aForm = Form<CraftForm>(CraftForm.PrefabName);
			Quavetro.Game.UI.Craft.CraftRecipeListItem aEtalon = Get<Quavetro.Game.UI.Craft.CraftRecipeListItem>(Get<Quavetro.Game.UI.Craft.CraftRecipeList>(aForm, "mRecipeList"), "mEtalon");
			Part(aEtalon, "Disable");
			Part(aEtalon, "Lock");
			Part(aEtalon, "Hide");
			aEtalon.gameObject.SetActive(false);
			return aForm;
		}
	}
}
