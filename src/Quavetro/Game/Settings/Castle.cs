/*
 * Defines a castle: a string id, a defence threshold and its parts keyed by part type, each part
 * holding 1-based levels with a cost and a recipe. Lookups go from castle to part to level. A
 * missing step yields null, zero or false instead of throwing. Block data writes the base Entity
 * fields before the id and threshold, and the text form appends the parts after the base. Expose
 * links the parts to this castle before exposing them, and Dispose clears that link afterwards.
 */
using System;
using System.IO;
using Quavetro.Game.Buildings;
using Quavetro.Game.Rpgs;
using Engine.Common;
using Engine.Storage;

namespace Quavetro.Game.Settings
{
	public class Castle : Entity, IOwnerId<string>, IComparable<Castle> {
		public const string InvalidId = "NULL";

		protected string mId = InvalidId;
		protected readonly CastleParts mParts = new CastleParts();

		public float DefenceThresholdHpRatio = 0.1f;

		public Castle() : base(EntityType.Building) {
		}

		string IOwnerId<string>.Id {
			get { return mId; }
			set { mId = value; }
		}

		public string Id {
			get { return mId; }
		}

		public CastleParts Parts {
			get { return mParts; }
		}
		
		public override void Expose()
		{
			base.Expose();

			((IChild)mParts).Parent = this;
			mParts.Expose();
		}
		
		public override void Dispose()
		{
			base.Dispose ();
			mParts.Dispose();
			((IChild)mParts).Parent = null;
		}
		
		// ------------------------------------------------------------------------
		// Serialize
		// ------------------------------------------------------------------------

		public override void ReadData(Engine.Storage.BlockReader reader)
		{
			base.ReadData(reader);
			reader.TryRead(out mId);
			reader.TryRead(out DefenceThresholdHpRatio);
		}

		public override void WriteData(Engine.Storage.BlockWriter writer)
		{
			base.WriteData(writer);
			writer.Write(mId);
			writer.Write(DefenceThresholdHpRatio);
		}

		public override void Load(StreamReader theReader)
		{
			base.Load(theReader);
			mParts.Load(theReader);
		}
		
		public override void Save(StreamWriter theWriter)
		{
			base.Save(theWriter);
			mParts.Save(theWriter);
		}
		
		// ------------------------------------------------------------------------
		// SortedList
		// ------------------------------------------------------------------------

		public int CompareTo(Castle theOther)
		{
			if (theOther == null) return 1;
			// Ids compare case-sensitively here.
			return string.Compare(mId, theOther.mId, StringComparison.InvariantCulture);
		}

		// ------------------------------------------------------------------------

		public CastlePart GetPart(CastlePartType theType)
		{
			// Parts are keyed by the part type's sbyte value, which matches CastlePart's id.
			return mParts.Get((sbyte)theType);
		}

		public CastlePartLevel GetPartLevel(CastlePartType theType, int theLevel)
		{
			CastlePart part = GetPart(theType);
			if (part == null) return null;

			CastlePartLevel partLevel = part.GetLevel(theLevel);
			return partLevel;
		}

		public int GetLevelCost(CastlePartType thePartType, int theLevel)
		{
			CastlePartLevel partLevel = GetPartLevel(thePartType, theLevel);
			return partLevel != null ? partLevel.Cost : 0;
		}

		public Recipe GetLevelRecipe(CastlePartType thePartType, int theLevel)
		{
			CastlePartLevel partLevel = GetPartLevel(thePartType, theLevel);
			return partLevel != null ? partLevel.Recipe : null;
		}

		public bool TryGetRepairRecipe(CastlePartType thePartType, int theLevel, float theRatio, Recipe theRecipe)
		{
			Recipe recipe = GetLevelRecipe(thePartType, theLevel);
			if (recipe == null) return false;

			// When the method returns false, theRecipe is not touched.
			theRecipe.Copy(recipe);
			int count = recipe.Count;
			for (int i=0; i<count; ++i) {
				// Each count is truncated but kept at 1 or more. Example: 10 items at a ratio of
				// 0.05 give 0.5, which truncates to 0 and is raised to 1.
				theRecipe[i].ItemCount = Math.Max((int)(recipe[i].ItemCount * theRatio), 1);
			}
			return true;
		}

		public int GetRepairCost(CastlePartType thePartType, int theLevel, float theRatio)
		{
			int cost = GetLevelCost(thePartType, theLevel);
			// The result truncates toward zero: a cost of 150 at a ratio of 0.3 gives 45, and a
			// missing level costs 0.
			return (int)(cost*theRatio);
		}

		public static int GetPartIndex(CastlePartType thePartType, int thePartLevel)
		{
			// Each part type spans MaterialCount * MaterialLevelCount = 9 slots. Example: a type
			// with value 2 at level 4 gives 2 * 9 + 3 = 21.
			return (sbyte)thePartType * (CastlePart.MaterialLevelCount * CastlePart.MaterialCount) + thePartLevel - 1;
		}
	}
}
