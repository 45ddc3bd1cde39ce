/*
 * Describes one building type for the settings list: a string id, localization keys, a prefab
 * prefix, per-level data and source-to-product pairs. Block data carries the four strings ahead of
 * the base Entity fields. The text Load and Save write the base first, then Levels, then Products,
 * and reading must follow the same order. Expose and Dispose link and unlink Levels to this
 * building as their parent. Buildings sort by id, ignoring case.
 */
using System;
using System.IO;
using Engine.Common;
using Engine.Storage;
using Engine.Storage.Collections;
using Quavetro.Game.Rpgs;

namespace Quavetro.Game.Settings
{
	public class Building : Entity, IOwnerId<string>, IComparable<Building> {
		public const string InvalidId = "NULL";

		string mId = InvalidId;

		public readonly EntityLevels<BuildingLevel> Levels   = new EntityLevels<BuildingLevel>();
		public readonly List<BuildingProduct>       Products = new List<BuildingProduct>(true);

		public string NameId = string.Empty;
		public string DescriptionId = string.Empty;
		public string PefabNamePrefix = string.Empty;

		public Building() : base(EntityType.Building) {
		}

		/// <summary>
		/// The explicit setter lets an owning collection assign the id, while the public Id stays
		/// read-only.
		/// </summary>
		string IOwnerId<string>.Id {
			get { return mId; }
			set { mId = value; }
		}
		
		public string Id {
			get { return mId; }
		}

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
			reader.TryRead(out mId);
			reader.TryRead(out NameId);
			reader.TryRead(out DescriptionId);
			reader.TryRead(out PefabNamePrefix);
			base.ReadData (reader);
		}

		public override void WriteData(Engine.Storage.BlockWriter writer)
		{
			writer.Write(mId);
			writer.Write(NameId);
			writer.Write(DescriptionId);
			writer.Write(PefabNamePrefix);
			base.WriteData (writer);
		}
		
		public override void Load(StreamReader theReader)
		{
			base.Load(theReader);
			Levels.Load(theReader);
			Products.Load(theReader);
		}
		
		public override void Save(StreamWriter theWriter)
		{
			base.Save(theWriter);
			Levels.Save(theWriter);
			Products.Save(theWriter);
		}

		public string[] GetResourceIds()
		{
			// Returns the source ids in list order; duplicates in Products stay duplicated.
			string[] dest = new string[Products.Count];
			for (int i=0; i<Products.Count; ++i)
				dest[i] = Products[i].SourceId;
			return dest;
		}

		public string GetProductId(string theResourceId)
		{
			// The first product whose SourceId matches wins; no match gives an empty string.
			for (int i=0; i<Products.Count; ++i)
			{
				BuildingProduct product = Products[i];
				if (theResourceId == product.SourceId)
					return product.ProductId;
			}
			return string.Empty;
		}

		// ------------------------------------------------------------------------
		// IComparable
		// ------------------------------------------------------------------------

		public int CompareTo(Building theOther)
		{
			// A null other makes this one compare as greater. Ids compare case-insensitively, so
			// id_2 and ID_2 are equal.
			if (theOther == null) return 1;
			return string.Compare(mId, theOther.mId, true, System.Globalization.CultureInfo.InvariantCulture);
		}
		
		// ------------------------------------------------------------------------
	}
}
