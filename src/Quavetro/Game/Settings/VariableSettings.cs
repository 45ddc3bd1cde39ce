/*
 * Defines variables looked up by a ushort id that doubles as a VariableType value, and the sorted
 * settings list that holds them. VariableCache maps enum names to ids and falls back to
 * ushort.MaxValue for unknown names. Each Variable reaches the game balance and its localization
 * through its parent VariableSettings. It also formats a signed value with green or red color tags
 * for display.
 */
using System;
using System.Text;

using Engine.Common;
using Engine.Storage;
using Engine.Storage.Collections;
using Engine.Localization;

using Quavetro.Game.Utils;

namespace Quavetro.Game.Settings
{
	public static class VariableCache
	{
		public static readonly EnumCache<VariableType> Cache = new EnumCache<VariableType>();

		/// <summary>
		/// Returns Variable.InvalidId when the name is not a VariableType member.
		/// </summary>
		public static ushort GetValue( string theName )
		{
			int value;
			if( Cache.TryGetValue( theName, out value ) )
				return (ushort) value;

			return Variable.InvalidId;
		}

		public static string GetName( ushort theValue )
		{
			return Cache.GetName( theValue );
		}
	}

	public class Variable : DataBlock, IOwnerId<ushort>, IComparable<Variable>, IChild
	{
		/// <summary>
		/// Set through IChild. The as cast leaves the parent null when given anything other than
		/// VariableSettings, and then GameBalance and Localization are null too.
		/// </summary>
		VariableSettings mParent;
		object IChild.Parent
		{
			get { return mParent; }
			set { mParent = value as VariableSettings; }
		}

		ushort mId = Variable.InvalidId;
		ushort IOwnerId<ushort>.Id
		{
			get { return mId; }
			set { mId = value; }
		}

		public const ushort InvalidId = ushort.MaxValue;

		public ushort Id
		{
			get { return mId; }
		}

		public VariableType Type
		{
			get { return (VariableType) Id; }
		}

		public string Name = string.Empty;
		public string TextId = string.Empty;

		public ushort MaxCharId = ushort.MaxValue;
		public ushort RateCharId = ushort.MaxValue;

		public string Text
		{
			// Without a localization the id is shown in braces, e.g. TextId hp gives {hp}.
			get { return Localization != null ? Localization.Get( TextId ) : "{" + TextId + "}"; }
		}


		public GameBalance GameBalance
		{
			get { return mParent != null ? mParent.Parent : null; }
		}

		public VariableSettings Parent
		{
			get { return mParent; }
		}

		public ILocalization Localization
		{
			get { return GameBalance != null ? GameBalance.Localization : null; }
		}

		public override void ReadData (BlockReader reader)
		{
			reader.TryRead( out mId );
			reader.TryRead( out Name );
			reader.TryRead( out TextId );

			string tempName;
			reader.TryRead( out tempName );
			// Characteristics are stored by name in the file and turned into ids here. WriteData
			// converts them back to names.
			MaxCharId = CharacteristicCache.GetValue( tempName );

			reader.TryRead( out tempName );
			RateCharId = CharacteristicCache.GetValue( tempName );
		}

		public override void WriteData (BlockWriter writer)
		{
			writer.Write( mId );
			writer.Write( Name );
			writer.Write( TextId );

			writer.Write( CharacteristicCache.GetName( MaxCharId ) );
			writer.Write( CharacteristicCache.GetName( RateCharId ) );
		}

		public int CompareTo (Variable theOther)
		{
			if (theOther == null)
				return 1;

			return mId.CompareTo( theOther.mId );
		}

		public StringBuilder Format( StringBuilder theBuffer, int theValue )
		{
			theBuffer.Append (Text);
			theBuffer.Append (": ");
			// Zero is shown without color or sign. Positive values get a green plus sign and
			// negatives a red tag, e.g. 5 gives Text: <#00FF00>+5</color>.
			if (theValue == 0) 
			{
				theBuffer.Append (theValue);
			} 
			else if (theValue > 0) 
			{
				theBuffer.Append ("<#00FF00>+").Append (theValue).Append ("</color>");
			} 
			else 
			{
				theBuffer.Append ("<#FF0000>").Append (theValue).Append ("</color>");
			}

			return theBuffer;
		}

		public StringBuilder FormatEx( StringBuilder theBuffer, FixFloat theValue )
		{
			// Unlike Format, the value comes first and the text after. The sign test uses the
			// FixFloat before it is cast to int for display.
			if (theValue == (FixFloat)0) 
			{
				theBuffer.Append ((int)theValue);
			} 
			else if (theValue > (FixFloat)0) 
			{
				theBuffer.Append ("<#00FF00>+").Append ((int)theValue).Append ("</color>");
			} 
			else 
			{
				theBuffer.Append ("<#FF0000>").Append ((int)theValue).Append ("</color>");
			}
			theBuffer.Append (" ");
			theBuffer.Append (Text);

			return theBuffer;
		}
	}

	public class VariableSettings : SortedListSettings<ushort, Variable>, IChild
	{
		GameBalance mParent;

		object IChild.Parent
		{
			get { return mParent; }
			set { mParent = value as GameBalance; }
		}

		public VariableSettings ()
		{
			FileName = "VariableSettings.txt";
		}

		public GameBalance Parent
		{
			get { return mParent; }
		}

		public override ushort GetUniqueItemId ()
		{
			return GetUniqueItemId<Variable> (this);
		}

		public override ushort GetInvalidItemId ()
		{
			return Variable.InvalidId;
		}
	}
}
