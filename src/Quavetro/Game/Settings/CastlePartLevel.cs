/*
 * One level of a castle part: its material and material level, a description key, a
 * build-experience range, weapon and ammo ids, and a recipe whose cost serves as the level cost.
 * It reaches the game balance through its parent level list. It uses that balance's localization
 * to build Description, with EvalTag replacing tags. Block data writes the base first and then
 * these fields. The text form adds the characteristics and then the recipe after the base.
 */
using System.IO;
using UnityEngine;
using Engine.Common;
using Engine.Storage;
using Engine.Localization;
using Quavetro.Game.Buildings;
using Quavetro.Game.Rpgs;
using Quavetro.Game.Utils;

namespace Quavetro.Game.Settings
{
	public class CastlePartLevel : DataBlock, IChild, IGameBalanceHolder
	{
		CastlePartLevels mParent;
		
		CastlePartMaterial mMaterial      = CastlePartMaterial.None;

		int mMaterialLevel;

		public string DescriptionId = string.Empty;
		
		RangeI mBuildExperience = RangeI.Zero;

		readonly Recipe mRecipe = new Recipe();
		readonly CharacteristicList mCharacteristics = new CharacteristicList();
		
		public string WeaponId      = "NULL";
		public string WeaponAmmmoId1 = "NULL";
		public string WeaponAmmmoId2 = "NULL";

		/// <summary>
		/// Both constructors make this level the parent of its characteristics list.
		/// </summary>
		public CastlePartLevel() {
			((IChild)mCharacteristics).Parent = this;
		}
		
		public CastlePartLevel(CastlePartMaterial theMaterial, int theMaterialLevel) {
			mMaterial         = theMaterial;
			mMaterialLevel    = theMaterialLevel;
			((IChild)mCharacteristics).Parent = this;
		}
		
		// ------------------------------------------------------------------------
		// IChild
		// ------------------------------------------------------------------------
		
		object IChild.Parent {
			get { return mParent; }
			// Any parent other than a CastlePartLevels is stored as null, which also makes
			// GameBalance and Localization null.
			set { mParent = value as CastlePartLevels; }
		}
		
		public CastlePartLevels Parent {
			get { return mParent; }
		}
		
		// ------------------------------------------------------------------------
		// Properties
		// ------------------------------------------------------------------------
		
		public GameBalance GameBalance {
			get { return mParent != null ? mParent.GameBalance : null; }
		}

		public CharacteristicList Characteristics {
			get { return mCharacteristics; }
		}

		public int Cost
		{
			// Cost has no field of its own; reading or setting it goes through the recipe.
			get { return Recipe.Cost; }
			set { Recipe.Cost = value; }
		}

		public RangeI BuildExperience {
			get { return mBuildExperience;	}
		}
		
		public Recipe Recipe {
			get { return mRecipe; }
		}

		public int MaterialLevel {
			get { return mMaterialLevel; }
			set { mMaterialLevel = value; }
		}

		public CastlePartMaterial Material {
			get { return mMaterial; }
			set { mMaterial = value; }
		}

		public string Description
		{
			get {
				ILocalization loc = Localization;
				// Without localization the text is empty, and the tag processor still runs on it.
				string text = loc != null ? loc.Get(DescriptionId) : string.Empty;
				return TagProccessor.ProccessText(text, EvalTag);
			}
		}
		
		public ILocalization Localization {
			get {
				GameBalance gameBalance = GameBalance;
				return gameBalance != null ? gameBalance.Localization : null;
			}
		}
		
		// ------------------------------------------------------------------------
		// Serialize
		// ------------------------------------------------------------------------

		public override void ReadData(Engine.Storage.BlockReader reader)
		{
			base.ReadData(reader);

			// ReadData and WriteData must keep the same field order, so a new field has to go at
			// the same place in both.
			reader.TryReadEnum<CastlePartMaterial>(out mMaterial);
			reader.TryRead(out mMaterialLevel);
			reader.TryRead(out DescriptionId);
			reader.TryRead(out mBuildExperience);

			reader.TryRead(out WeaponId);
			reader.TryRead(out WeaponAmmmoId1);
			reader.TryRead(out WeaponAmmmoId2);
		}

		public override void WriteData(Engine.Storage.BlockWriter writer)
		{
			base.WriteData(writer);

			writer.Write<CastlePartMaterial>(mMaterial);
			writer.Write(mMaterialLevel);
			writer.Write(DescriptionId);
			writer.Write(BuildExperience);

			writer.Write(WeaponId);
			writer.Write(WeaponAmmmoId1);
			writer.Write(WeaponAmmmoId2);
		}

		public override void Load(StreamReader theReader) {
			base.Load(theReader);
			mCharacteristics.Load(theReader);
			mRecipe.Load(theReader);
		}

		public override void Save(StreamWriter theWriter) {
			base.Save(theWriter);
			mCharacteristics.Save(theWriter);
			mRecipe.Save(theWriter);
		}
		
		// ------------------------------------------------------------------------

		public bool EvalTag(string theTag, out string theText) {
			theText = string.Empty;
			// MaxHealth is the only tag handled, and 0 is passed as the HpMax fallback. Example:
			// with an HpMax of 250 the tag yields "250".
			if (theTag == "MaxHealth") {
				int hpmax = mCharacteristics.GetIntValue(CharacteristicType.HpMax, 0);
				theText = hpmax.ToString();
				return true;
			}
			// Any other tag returns false with empty text.
			return false;
		}
	}
}
