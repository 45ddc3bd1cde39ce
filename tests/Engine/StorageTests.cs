using System;
using System.IO;
using System.Text;
using Engine.Common;
using Engine.Geom2d;
using Engine.Storage;
using Engine.Storage.Collections;
using UnityEngine;
using Xunit;

namespace Tests.EngineLibrary
{
	public class StorageTests
	{
		#region Test data blocks

		public enum Kind : byte
		{
			None,
			Stone,
			Wood
		}

		public class Sample : DataBlock
		{
			public int Int = -7;
			public uint UInt = 4000000000;
			public ushort UShort = 65000;
			public byte Byte = 200;
			public bool Bool = true;
			public float Float = 0.1f;
			public string Text = "a b\\c\nd\re f";
			public string Empty = string.Empty;
			public string Null = null;
			public Vector2 Position = new Vector2(1.5f, -2.25f);
			public RangeI RangeI = new RangeI(3, 9);
			public RangeF RangeF = new RangeF(0.5f, 1.75f);
			public Vector2i Cell = new Vector2i(-4, 12);
			public FixFloat Fix = new FixFloat(12, 0.25f);
			public Kind Kind = Kind.Wood;
			public System.Collections.Generic.List<string> Names = new System.Collections.Generic.List<string> { "x y", "", "z" };
			public System.Collections.Generic.List<int> Numbers = new System.Collections.Generic.List<int> { 1, -2, 3 };
			public int[] Levels = { 5, 6, 7 };
			public byte[] Code = { 1, 2, 3 };

			public override void ReadData(BlockReader reader)
			{
				Int = reader.ReadInt();
				UInt = reader.ReadUInt();
				UShort = reader.ReadUShort();
				Byte = reader.ReadByte();
				Bool = reader.ReadBool();
				Float = reader.ReadFloat();
				Text = reader.ReadString();
				reader.TryRead(out Empty);
				reader.TryRead(out Null);
				Position = reader.ReadVector2();
				reader.TryRead(out RangeI);
				reader.TryRead(out RangeF);
				reader.TryRead(out Cell);
				reader.TryRead(out Fix);
				Kind = reader.ReadEnum<Kind>();
				reader.TryRead(Names);
				reader.TryRead(Numbers);
				reader.TryRead(Levels);
				reader.TryRead(Code);
			}

			public override void WriteData(BlockWriter writer)
			{
				writer.Write(Int);
				writer.Write(UInt);
				writer.Write(UShort);
				writer.Write(Byte);
				writer.Write<bool>(Bool);
				writer.Write(Float);
				writer.Write(Text);
				writer.Write(Empty);
				writer.Write(Null);
				writer.Write(Position);
				writer.Write(RangeI);
				writer.Write(RangeF);
				writer.Write(Cell);
				writer.Write(Fix);
				writer.Write(Kind);
				writer.WriteArray(Names);
				writer.WriteArray(Numbers);
				writer.WriteArray(Levels);
				writer.WriteArray(Code);
			}
		}

		public class Item : DataBlock, IOwnerId<int>, IComparable<Item>, IChild
		{
			public int Id = -1;
			public string Name = string.Empty;
			public bool Disposed;
			public object Parent;

			int IOwnerId<int>.Id { get { return Id; } set { Id = value; } }

			object IChild.Parent { get { return Parent; } set { Parent = value; } }

			public int CompareTo(Item theOther)
			{
				return Id.CompareTo(theOther.Id);
			}

			public override void Dispose()
			{
				Disposed = true;
			}

			public override void ReadData(BlockReader reader)
			{
				Id = reader.ReadInt();
				Name = reader.ReadString();
			}

			public override void WriteData(BlockWriter writer)
			{
				writer.Write(Id);
				writer.Write(Name);
			}
		}

		public class Named : DataBlock, IOwnerId<string>, IComparable<Named>
		{
			public string Id;
			public int Value;

			string IOwnerId<string>.Id { get { return Id; } set { Id = value; } }

			public int CompareTo(Named theOther)
			{
				return string.CompareOrdinal(Id, theOther.Id);
			}

			public override void ReadData(BlockReader reader)
			{
				reader.TryRead(out Id);
				reader.TryRead(out Value);
			}

			public override void WriteData(BlockWriter writer)
			{
				writer.Write(Id);
				writer.Write(Value);
			}
		}

		public class ItemList : SortedList<int, Item>
		{
			public ItemList() : base(true) { }

			public override int GetUniqueItemId() { return GetUniqueItemId(this); }

			public override int GetInvalidItemId() { return -1; }
		}

		public class ItemMap : Dictionary<int, Item>
		{
			public ItemMap() : base(true) { }

			protected override int GetUniqueItemId() { return GetUniqueItemId<Item>(this); }

			protected override int GetInvalidItemId() { return -1; }
		}

		public class IndexedItems : IndexedDictionary<int, Item>
		{
			public IndexedItems() : base(false) { }

			protected override int GetUniqueItemId() { return GetUniqueItemId<Item>(this); }

			protected override int GetInvalidItemId() { return -1; }
		}

		/// <summary>
		/// A session-like file: version, safe flag, then a dictionary of items.
		/// Load(path) follows the callers (Dungeon, Profile): false when the file is
		/// missing, exceptions of a damaged file caught.
		/// </summary>
		public class Session : SafeDataBlock
		{
			public readonly ItemMap Items = new ItemMap();

			public override uint GetFileVersion() { return 3; }

			public override void Load(StreamReader theReader)
			{
				base.Load(theReader);
				Items.Load(theReader);
			}

			public override void Save(StreamWriter theWriter)
			{
				base.Save(theWriter);
				Items.Save(theWriter);
			}

			public bool Load(string thePath)
			{
				if (!File.Exists(thePath))
					return false;
				try
				{
					using (StreamReader aReader = new StreamReader(thePath))
					{
						Load(aReader);
					}
					return true;
				}
				catch (Exception)
				{
					ResetSafeFlag();
					return false;
				}
			}
		}

		#endregion

		#region Helpers

		private static string Save(DataBlock theBlock)
		{
			return theBlock.GetData();
		}

		private static T Load<T>(string theText) where T : DataBlock, new()
		{
			T aBlock = new T();
			aBlock.SetData(theText);
			return aBlock;
		}

		private static Item NewItem(int theId, string theName)
		{
			return new Item { Id = theId, Name = theName };
		}

		#endregion

		[Fact]
		public void DataBlockReadsBackEveryWrittenValue()
		{
			Sample aSource = new Sample();
			foreach (char aSeparator in new[] { ' ', '.', ';' })
			{
				MemoryStream aStream = new MemoryStream();
				StreamWriter aWriter = new StreamWriter(aStream);
				aSource.Save(aWriter, aSeparator);
				aWriter.Flush();
				aStream.Position = 0;
				string aText = new StreamReader(aStream).ReadToEnd();
				Assert.Single(aText.Split('\n', StringSplitOptions.RemoveEmptyEntries));

				Sample aCopy = new Sample { Int = 0, Text = null, Empty = null, Null = "x", Kind = Kind.None, Levels = new int[3], Code = new byte[3] };
				aCopy.Names.Clear();
				aCopy.Load(new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(aText))), aSeparator);

				Assert.Equal(aSource.Int, aCopy.Int);
				Assert.Equal(aSource.UInt, aCopy.UInt);
				Assert.Equal(aSource.UShort, aCopy.UShort);
				Assert.Equal(aSource.Byte, aCopy.Byte);
				Assert.Equal(aSource.Bool, aCopy.Bool);
				Assert.Equal(aSource.Float, aCopy.Float);
				Assert.Equal(aSource.Text, aCopy.Text);
				Assert.Equal(string.Empty, aCopy.Empty);
				Assert.Null(aCopy.Null);
				Assert.Equal(aSource.Position, aCopy.Position);
				Assert.Equal(aSource.RangeI, aCopy.RangeI);
				Assert.Equal(aSource.RangeF.Min, aCopy.RangeF.Min);
				Assert.Equal(aSource.RangeF.Max, aCopy.RangeF.Max);
				Assert.Equal(aSource.Cell, aCopy.Cell);
				Assert.Equal(aSource.Fix, aCopy.Fix);
				Assert.Equal(aSource.Kind, aCopy.Kind);
				Assert.Equal(aSource.Names, aCopy.Names);
				Assert.Equal(aSource.Numbers, aCopy.Numbers);
				Assert.Equal(aSource.Levels, aCopy.Levels);
				Assert.Equal(aSource.Code, aCopy.Code);
			}
		}

		[Fact]
		public void TryReadStopsAtEndOfBlockAndOnBadValues()
		{
			BlockReader aReader = new BlockReader(new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes("12 abc Stone\n"))), ' ');
			Assert.True(aReader.ReadBlock());
			Assert.Equal(3, aReader.BufferLength);

			int aValue;
			Assert.True(aReader.TryRead(out aValue));
			Assert.Equal(12, aValue);
			Assert.False(aReader.TryRead(out aValue));
			aReader.RevertBuffer();
			Assert.Equal("abc", aReader.ReadString());
			Kind aKind;
			Assert.True(aReader.TryReadEnum(out aKind));
			Assert.Equal(Kind.Stone, aKind);
			Assert.True(aReader.Eob);
			string aText;
			Assert.False(aReader.TryRead(out aText));
			Assert.Throws<EndOfStreamException>(() => aReader.ReadInt());
			Assert.False(aReader.ReadBlock());
		}

		[Fact]
		public void VersionAndSafeFlagAreStoredFirst()
		{
			Session aSession = new Session();
			aSession.Items.Add(NewItem(5, "five"));
			string aText = Save(aSession);
			Assert.Equal(new[] { "3 Correct", "1", "5 five", "" }, aText.Split('\n'));

			Session aCopy = Load<Session>(aText);
			Assert.Equal(3u, aCopy.LoadedFileVersion);
			Assert.False(aCopy.IsFileVersionDefferent);
			Assert.True(aCopy.CheckSafeFlag());
			Assert.Equal("five", aCopy.Items.Get(5).Name);

			Session anOld = Load<Session>("2 Broken\n0\n");
			Assert.True(anOld.IsFileVersionDefferent);
			Assert.False(anOld.CheckSafeFlag());
		}

		[Fact]
		public void ListsReadBackTheirItems()
		{
			global::Engine.Storage.Collections.List<Item> aList = new global::Engine.Storage.Collections.List<Item>(true);
			aList.Add(NewItem(2, "two words"));
			aList.Add(NewItem(1, "one"));
			global::Engine.Storage.Collections.List<Item> aCopy = Load<global::Engine.Storage.Collections.List<Item>>(Save(aList));
			Assert.Equal(2, aCopy.Count);
			Assert.Equal("two words", aCopy[0].Name);
			Assert.Equal(1, aCopy.GetByIndex(1).Id);
			Assert.Same(aCopy, aCopy[0].Parent);

			Item aRemoved = aList[0];
			aList.RemoveAt(0);
			Assert.True(aRemoved.Disposed);
			Assert.Null(aRemoved.Parent);

			ItemList aSorted = new ItemList();
			aSorted.Add(NewItem(7, "seven"));
			aSorted.Add(NewItem(0, "zero"));
			aSorted.Sort();
			ItemList aSortedCopy = Load<ItemList>(Save(aSorted));
			Assert.Equal(new[] { 0, 7 }, new[] { aSortedCopy.GetByIndex(0).Id, aSortedCopy.GetByIndex(1).Id });
			Assert.Equal("seven", aSortedCopy.Get(7).Name);
			Assert.Equal(1, aSortedCopy.FindId(7));
			Assert.Equal(1, aSortedCopy.GetUniqueItemId());

			StringIdList<Named> aNamed = new StringIdList<Named>(true);
			aNamed.Add(new Named { Id = "attack", Value = 3 });
			aNamed.Add(new Named { Id = aNamed.GetUniqueItemId(), Value = 4 });
			StringIdList<Named> aNamedCopy = new StringIdList<Named>(true);
			aNamedCopy.SetData(Save(aNamed));
			Assert.Equal(3, aNamedCopy.Get("attack").Value);
			Assert.Equal(4, aNamedCopy.Get("ID_0").Value);

			global::Engine.Storage.Collections.Array<int> anArray = new global::Engine.Storage.Collections.Array<int>(3);
			anArray[1] = 42;
			global::Engine.Storage.Collections.Array<int> anArrayCopy = new global::Engine.Storage.Collections.Array<int>(0);
			anArrayCopy.SetData(Save(anArray));
			Assert.Equal(3, anArrayCopy.Count);
			Assert.Equal(42, anArrayCopy[1]);
		}

		[Fact]
		public void DictionariesReadBackTheirItems()
		{
			ItemMap aMap = new ItemMap();
			Assert.True(aMap.Add(NewItem(4, "four")));
			Item aDuplicate = NewItem(4, "other four");
			Assert.True(aMap.Add(aDuplicate));
			Assert.Equal(0, aDuplicate.Id);
			Assert.False(new ItemMap().Add(aDuplicate));

			ItemMap aCopy = Load<ItemMap>(Save(aMap));
			Assert.Equal(2, aCopy.Count);
			Assert.Equal("four", aCopy[4].Name);
			Assert.Equal("other four", aCopy.GetByIndex(1).Name);
			Assert.True(aCopy.Remove(4));
			Assert.False(aCopy.Contains(4));

			IndexedItems anIndexed = new IndexedItems();
			anIndexed.Add(NewItem(9, "nine"));
			anIndexed.Add(NewItem(3, "three"));
			IndexedItems anIndexedCopy = Load<IndexedItems>(Save(anIndexed));
			System.Collections.Generic.IList<Item> aList = anIndexedCopy;
			Assert.Equal(2, aList.Count);
			Assert.Equal("nine", aList[0].Name);
			Assert.Equal(3, aList[1].Id);
			Item aThree = anIndexedCopy.Get(3);
			anIndexedCopy.Clear();
			Assert.False(aThree.Disposed);
		}

		[Fact]
		public void DamagedFileTakesTheErrorPath()
		{
			Session aSession = new Session();
			aSession.Items.Add(NewItem(1, "one"));
			aSession.Items.Add(NewItem(2, "two"));
			string aText = Save(aSession);
			string[] aLines = aText.Split('\n');

			// A truncated file misses item blocks: the load throws.
			string aTruncated = aLines[0] + "\n" + aLines[1] + "\n" + aLines[2] + "\n";
			Assert.Throws<EndOfStreamException>(() => Load<Session>(aTruncated));
			// A value that doesn't parse where one is required throws too.
			Assert.Throws<FormatException>(() => Load<Session>(aText.Replace("\n2\n", "\ntwo\n")));

			// Callers catch it: Load(path) is false and the data is marked not safe.
			string aPath = Path.Combine(Path.GetTempPath(), "storage-test-" + Guid.NewGuid().ToString("N") + ".txt");
			try
			{
				File.WriteAllText(aPath, aTruncated);
				Session aLoaded = new Session();
				Assert.False(aLoaded.Load(aPath));
				Assert.False(aLoaded.CheckSafeFlag());

				File.WriteAllText(aPath, string.Empty);
				Assert.False(new Session().Load(aPath));

				File.WriteAllText(aPath, aText);
				Assert.True(aLoaded.Load(aPath));
				Assert.True(aLoaded.CheckSafeFlag());
			}
			finally
			{
				File.Delete(aPath);
			}

			// A missing file: false, nothing loaded.
			Session aMissing = new Session();
			Assert.False(aMissing.Load(aPath));
			Assert.Equal(0, aMissing.Items.Count);
		}
	}
}
