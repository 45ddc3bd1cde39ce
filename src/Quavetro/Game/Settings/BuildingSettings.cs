/*
 * A sorted list of building definitions read from FoodBuildingSettings.txt, with a GameBalance
 * parent assigned through IChild. GetBuildingData looks up a building by its type name and returns
 * one of its 1-based levels. GetRepairRecipe scales a placed building's level recipe by the health
 * it has lost.
 */
using System;
using System.IO;
using UnityEngine;
using Quavetro.Game.Utils;
using Quavetro.Game.Rpgs;
using Quavetro.Game.Buildings;
using Engine.Common;
using Engine.Storage.Collections;

namespace Quavetro.Game.Settings
{
	public class BuildingSettings : SortedListSettings<string, Building>, IChild, IGameBalanceHolder {
		public GameBalance mParent;

		public readonly string keyRemove = "REQ_DEL_B";
		public readonly string keyRepair = "REQ_FIX_B";

		public readonly string[] NameIds = new string[] {"GREEN_TITLE", "SHEEP_TITLE", "COOP_TITLE",};
		public readonly string[] DescriptionIds = new string[] {"GREEN_DESCRIPTION", "SHEEP_DESCRIPTION", "COOP_DESCRIPTION"};

		public readonly string FrogItemId = "ID_526";

		public BuildingSettings() : base() {
			FileName = "FoodBuildingSettings.txt";
		}
		
		object IChild.Parent {
			get { return mParent; }
			// A parent that is not a GameBalance is stored as null.
			set { mParent = value as GameBalance; }
		}
		
		GameBalance IGameBalanceHolder.GameBalance {
			get { return mParent; }
		}
		
		public GameBalance Parent {
			get { return mParent; }
		}

		public override string GetUniqueItemId()
		{
			return GetUniqueItemId(this, "ID_{0}");
		}

		public override string GetInvalidItemId()
		{
			return "NULL";
		}
		
		public override void Load(StreamReader theReader)
		{
			base.Load(theReader);
		}
		
		public override void Save(StreamWriter theWriter)
		{
			base.Save(theWriter);
		}

		public BuildingLevel GetBuildingData(BuildingType theType, int theLevel)
		{
			// Levels are 1-based, so 0 and negative values log a warning and give null.
			if (theLevel < 1) {
				UnityEngine.Debug.LogWarning("Invalid Index!");
				return null;
			}

			// The lookup key is the enum member's name.
			Building info = Get(theType.ToString());
			if (info == null) {
				UnityEngine.Debug.LogWarning("Invalid building id");
				return null;
			}
			return info.Levels.GetLevel(theLevel);
		}

		public Recipe GetRepairRecipe(Quavetro.Game.Buildings.Building building)
		{
			if (building == null)
				return null;
			Recipe recipe = building.LevelData != null ? building.LevelData.Recipe : null;
			if (recipe == null)
				return null;

			// Example: an HpRatio of 0.75 gives a ratio of 0.25, and an ItemCount of 10 becomes 2
			// after 2.5 is truncated. A fully healthy building gets zero counts.
			float ratio = 1.0f - building.HpRatio;
			Recipe result = new Recipe(recipe);
			
			int count = recipe.Count;
			for (int i = 0; i < count; ++i) {
				result[i].ItemCount = (int)(recipe[i].ItemCount * ratio);
			}
			return result;
		}
	}
}
