/*
 * One castle part: a part type that doubles as its integer id, its characteristics, and a list of
 * levels reached by 1-based number. Block data writes the type before the base data, while the
 * text form appends the levels after the base. Parts are ordered by the numeric value of their
 * type.
 */
using System;
using System.IO;
using Quavetro.Game.Buildings;
using Quavetro.Game.Rpgs;
using Engine.Common;
using Engine.Storage;

namespace Quavetro.Game.Settings
{
	public class CastlePart : CharacteristicList, IComparable<CastlePart>, IOwnerId<int>
	{
		/// <summary>
		/// Together with MaterialLevelCount, this sets the number of slots per part type in
		/// Castle.GetPartIndex.
		/// </summary>
		public const int MaterialCount      = 3;
		public const int MaterialLevelCount = 3;
		/// <summary>
		/// CastleParts returns this as its invalid id.
		/// </summary>
		public const int InvalidId          = -1;

		CastlePartType mPartType = CastlePartType.Unknown;

		public readonly CastlePartLevels Levels = new CastlePartLevels();

		public CastlePart() {
		}

		int IOwnerId<int>.Id {
			get { return (sbyte)mPartType; }
			// The id is stored through an sbyte cast, so only values in the sbyte range come back
			// unchanged.
			set { mPartType = (CastlePartType)(sbyte)value; }
		}

		public CastlePartType PartType {
			get { return mPartType; }
			set { mPartType = value; }
		}

		// ------------------------------------------------------------------------
		// OWNERSHIP
		// ------------------------------------------------------------------------
		
		public override void Expose()
		{
			base.Expose();

			((IChild)Levels).Parent = this;
			Levels.Expose();
		}

		public override void Dispose()
		{
			Levels.Dispose ();
			((IChild)Levels).Parent = null;
			
			base.Dispose ();
		}

		// ------------------------------------------------------------------------
		// Serialize
		// ------------------------------------------------------------------------

		public override void ReadData(Engine.Storage.BlockReader reader)
		{
			reader.TryReadEnum<CastlePartType>(out mPartType);
			base.ReadData(reader);
		}

		public override void WriteData(Engine.Storage.BlockWriter writer)
		{
			writer.Write<CastlePartType>(mPartType);
			base.WriteData(writer);
		}

		public override void Load(StreamReader theReader) {
			base.Load(theReader);
			Levels.Load(theReader);
		}
		
		public override void Save(StreamWriter theWriter) {
			base.Save(theWriter);
			Levels.Save(theWriter);
		}
		
		// ------------------------------------------------------------------------
		
		public CastlePartLevel GetLevel(int theLevel)
		{
			// Level 1 maps to index 0. Level 0, or a level past Levels.Count, gives null.
			int index = theLevel - 1;
			if (index < 0 || index >= Levels.Count) {
				return null;
			}
			return Levels[index];
		}

		public int CompareTo(CastlePart theOther)
		{
			int x = (sbyte)PartType;
			return x.CompareTo((sbyte)theOther.PartType);
		}
	}
}
