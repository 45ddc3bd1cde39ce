using System;
using System.Collections.Generic;
using UnityEngine;
using Engine.UI;
using Quavetro.Game.Settings;
using Quavetro.Game.UI;
using Quavetro.Game.UI.Forms;
using Quavetro.Game.UI.Game;
using Quavetro.Game.UI.Hero;
using Tests.Support;
using Assets.Scripts.Quavetro.Game.ContexTip;

namespace Tests.Hud
{
	// The parts of the game's UI prefabs that the jobs use (prefabs are engine assets that are not written,
	// they load as blank placeholders): the tests put them into the placeholder before the form is first made,
	// as the prefab designer did.
	public static class Prefabs
	{
		private static int sParts;

		/// <summary>The placeholder prefab of a form, carrying its form class (its null fields get blank children).</summary>
		public static T Form<T>(string thePrefabName) where T : Component
		{
			GameObject aPrefab = Resources.Load<GameObject>(FormManager.FormPath.TrimEnd('/') + "/" + thePrefabName);
			T aForm = aPrefab.GetComponent<T>();
			return aForm != null ? aForm : aPrefab.AddComponent<T>();
		}

		/// <summary>A child of a prefab holding the given components (a blank engine asset: its null fields get blank children too).</summary>
		public static GameObject Part(Component theParent, string theName, params Type[] theComponents)
		{
			GameObject aPart = Resources.Load<GameObject>("Parts/" + theName + "#" + (++sParts));
			aPart.name = theName;
			foreach (Type aType in theComponents)
			{
				aPart.AddComponent(aType);
			}
			aPart.transform.SetParent(theParent.transform, false);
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
			Game.Field<TMPro.TMP_InputField>(aForm, "mChatInput").gameObject.SetActive(false);
			Cells(Game.Field<HotPanel>(aForm, "mHotPanel"), 10);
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
		/// potions in the four hot slots, the item tooltip) and armour slots; the inventory's context actions
		/// (equip and sort keys, the tip of the equip key); the skill bars; the diplomacy's team panel; the
		/// journal's record etalon and message panels.
		/// </summary>
		public static HeroForm Hero()
		{
			HeroForm aForm = Form<HeroForm>(HeroForm.PrefabName);
			InventoryPanel aInventory = Game.Field<InventoryPanel>(aForm, "mInventoryPanel");
			Game.SetField(aForm, "mSheets", new GameObject[]
			{
				Game.Field<Component>(aForm, "mTutorialPanel").gameObject, Game.Field<Component>(aForm, "mJournalPanel").gameObject,
				Game.Field<Component>(aForm, "mSkillPanel").gameObject, aInventory.gameObject,
				Game.Field<Component>(aForm, "mDiplomacyPanel").gameObject, Part(aForm, "SettingsSheet")
			});

			Bags(Game.Field<BagsView>(aInventory, "mBagsView"));

			EquipmentView aEquipment = Game.Field<EquipmentView>(aInventory, "mEquipmentView");
			CellView[] aSlots = Cells(aEquipment, 9, ItemType.Weapon);
			Game.SetField(aSlots[4].GetComponent<CellFilterType>(), "mItemTypes", new List<ItemType> { ItemType.Ammunition });
			for (int i = 5; i < aSlots.Length; i++)
			{
				Game.SetField(aSlots[i].GetComponent<CellFilterType>(), "mItemTypes", new List<ItemType> { ItemType.Food, ItemType.Potion });
			}
			Cells(Game.Field<ArmorsView>(aInventory, "mArmorsView"), 8, ItemType.Armor);

			// The skill sheet's bars, one a skill (progress with its end, selector, name label)
			SkillPanel aSkills = Game.Field<SkillPanel>(aForm, "mSkillPanel");
			Type aDecoratorType = typeof(SkillPanel).Assembly.GetType("Quavetro.Game.UI.Hero.DecoratorSkill");
			Array aDecorators = Array.CreateInstance(aDecoratorType, (int)Quavetro.Game.Actors.SkillType.Count);
			for (int i = 0; i < aDecorators.Length; i++)
			{
				GameObject aBar = Part(aSkills, "Skill" + i);
				Part(Part(aBar.transform, "Progress", typeof(UnityEngine.UI.Image)).transform, "End", typeof(UnityEngine.UI.Image));
				Part(aBar.transform, "Selector", typeof(UnityEngine.UI.Image), typeof(CanvasGroup));
				Game.SetField(Part(aBar.transform, "Label", typeof(TMPro.TextMeshProUGUI), typeof(Engine.UI.TextLabel)).GetComponent<Engine.UI.TextLabel>(), "mTextId", "SKILL_LEVEL");
				object aDecorator = Activator.CreateInstance(aDecoratorType, true);
				Game.SetField(aDecorator, "SkillGO", aBar);
				aDecorators.SetValue(aDecorator, i);
			}
			Game.SetField(aSkills, "mDecoratorSkills", aDecorators);

			// The diplomacy sheet's first team panel (the sheet makes the other three from it): its totem, bars,
			// labels, a place a hero class, the teams' style
			GameObject aTeam = Part(Part(Game.Field<DiplomacyPanelNew>(aForm, "mDiplomacyPanel"), "WindowTeams").transform, "Team1", typeof(DiplomacyTeam));
			GameObject aTotems = Part(aTeam.transform, "Totems");
			Part(aTotems.transform, "View", typeof(UnityEngine.UI.Image));
			Part(aTotems.transform, "Highlight", typeof(UnityEngine.UI.Image));
			foreach (string aName in new string[] { "panel_top", "panel_select", "panel_selectPlayer" })
			{
				Part(aTeam.transform, aName, typeof(UnityEngine.UI.Image));
			}
			foreach (string aName in new string[] { "TeamDescription", "TeamLevel", "TeamPortalFragments" })
			{
				Part(aTeam.transform, aName, typeof(Engine.UI.TextLabel));
			}
			for (int i = 0; i < (int)Quavetro.Game.Actors.ActorClass.Count; i++)
			{
				Part(Part(aTeam.transform, "Player" + i, typeof(DiplomacyPlayer)).transform, "Shadow");
			}
			StyleDiplomacyTeam aStyle = ScriptableObject.CreateInstance<StyleDiplomacyTeam>();
			aStyle.spritesLandBanners = new Sprite[4];
			aStyle.spritesLandBannersInactive = new Sprite[4];
			aStyle.colorTeam = new Color[] { Color.red, Color.green, Color.white, Color.yellow };
			Game.SetField(aTeam.GetComponent<DiplomacyTeam>(), "styleDiplomacyTeam", aStyle);

			// The journal's record etalon and its message's panels
			JournalPanel aJournal = Game.Field<JournalPanel>(aForm, "mJournalPanel");
			Game.Field<GameObject>(aJournal, "mJournalRecordEtalon").AddComponent<JournalRecord>();
			JournalMessage aMessage = Game.Field<JournalMessage>(aJournal, "mJournalMessage");
			Game.SetField(aMessage, "mMessagePanel", Part(aMessage, "MessagePanel", typeof(Quavetro.Game.UI.Message.MessagePanel)).GetComponent<Quavetro.Game.UI.Message.MessagePanel>());
			Game.SetField(aMessage, "mTaskPanel", Part(aMessage, "TaskPanel", typeof(TaskPanel)).GetComponent<TaskPanel>());
			Game.SetField(aMessage, "mUltimatumPanel", Part(aMessage, "UltimatumPanel", typeof(Quavetro.Game.UI.Message.UltimatumPanel)).GetComponent<Quavetro.Game.UI.Message.UltimatumPanel>());

			// The item tooltip of the equipment slots
			PackTooltip aTooltip = Part(aForm, "PackTooltip", typeof(PackTooltip), typeof(Quavetro.Game.UI.Components.CanvasGroupFader)).GetComponent<PackTooltip>();
			Game.SetField(aForm.gameObject.AddComponent<PackTooltipRef>(), "mTooltip", aTooltip);
			foreach (CellView aSlot in aSlots)
			{
				PackTooltipOwner aOwner = aSlot.gameObject.AddComponent<PackTooltipOwner>();
				Game.SetField(aOwner, "mTooltip", aTooltip);
				Game.SetField(aOwner, "mCellView", aSlot);
			}

			// The inventory's context actions (equip, sort) and their tips
			aForm.gameObject.AddComponent<InventoryActions>();
			Game.SetField(aForm.gameObject.AddComponent<ContextActions>(), "mActions", new ContextAction[] { Action<ContextAction>(RewiredActions.Equip), Action<ContextAction>(RewiredActions.Sort) });
			ContextTip aTip = Action<ContextTip>(RewiredActions.Equip);
			Game.SetField(aTip, "mText", "EQUIP");
			Game.SetField(aForm.gameObject.AddComponent<ContextTips>(), "mTips", new ContextTip[] { aTip });
			aForm.gameObject.AddComponent<ContextTipPanel>();
			return aForm;
		}

		private static T Action<T>(int theAction) where T : ContextComponentBase, new()
		{
			T aAction = new T();
			Game.SetField(aAction, "mAction", theAction);
			Game.SetField(aAction, "mFilterEvent", new ContextActionEvent());
			if (aAction is ContextAction)
			{
				Game.SetField(aAction, "mActionEvent", new ContextActionEvent());
			}
			return aAction;
		}

		/// <summary>The shop form: 16 cells of the shop's stock.</summary>
		public static ShopForm Shop()
		{
			ShopForm aForm = Form<ShopForm>("Shop");
			Cells(Game.Field<Quavetro.Game.UI.Shop.Shopfront>(aForm, "mAmmunitionPanel"), 16);
			return aForm;
		}

		/// <summary>The chests form: 16 cells of the chest and the bags.</summary>
		public static ChestsForm Chests()
		{
			ChestsForm aForm = Form<ChestsForm>(ChestsForm.PrefabName);
			Cells(Game.Field<StorageView>(aForm, "mStorageComponent"), 16);
			Bags(Game.Field<BagsView>(aForm, "mBagsView"));
			return aForm;
		}

		/// <summary>The craft form: its recipe list's etalon item with its state images (disabled, locked, hidden).</summary>
		public static CraftForm Craft()
		{
			CraftForm aForm = Form<CraftForm>(CraftForm.PrefabName);
			Quavetro.Game.UI.Craft.CraftRecipeListItem aEtalon = Game.Field<Quavetro.Game.UI.Craft.CraftRecipeListItem>(Game.Field<Quavetro.Game.UI.Craft.CraftRecipeList>(aForm, "mRecipeList"), "mEtalon");
			Part(aEtalon, "Disable");
			Part(aEtalon, "Lock");
			Part(aEtalon, "Hide");
			aEtalon.gameObject.SetActive(false);
			return aForm;
		}
	}
}
