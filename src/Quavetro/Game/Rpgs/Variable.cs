using System;
using System.Text;
using Engine.Common;
using Engine.Storage;
using Quavetro.Game.Settings;
using Quavetro.Game.Utils;

namespace Quavetro.Game.Rpgs
{
	/// <summary>
	/// Current value of a variable of an entity (Hp, Satiety ...) or the change an effect makes to it.
	/// The id is the VariableType; the description (limits, rate) is the balance's Settings.Variable.
	/// </summary>
	public class Variable : DataBlock, IChild, IOwnerId<ushort>, IComparable<Variable>
	{
		public const ushort InvalidId = ushort.MaxValue;

		private IGameBalanceHolder mParent;
		private Settings.Variable mData;
		private ushort mId = InvalidId;
		private FixFloat mValue = FixFloat.Zero;

		object IChild.Parent
		{
			get { return mParent; }
			set { mParent = value as IGameBalanceHolder; }
		}

		ushort IOwnerId<ushort>.Id
		{
			get { return mId; }
			set { mId = value; }
		}

		public ushort Id
		{
			get { return mId; }
		}

		public VariableType Type
		{
			get { return (VariableType)mId; }
		}

		public FixFloat Value
		{
			get { return mValue; }
			set { mValue = value; }
		}

		public GameBalance GameBalance
		{
			get { return mParent != null ? mParent.GameBalance : null; }
		}

		public Settings.Variable Data
		{
			get
			{
				if (mData != null && mData.Id == mId)
				{
					return mData;
				}

				var aGameBalance = GameBalance;
				mData = aGameBalance != null ? aGameBalance.Variables.Get(mId) : null;
				return mData;
			}
		}

		public override void ReadData(BlockReader reader)
		{
			string aName;
			reader.TryRead(out aName);
			mId = VariableCache.GetValue(aName);
			reader.TryRead(out mValue);
		}

		public override void WriteData(BlockWriter writer)
		{
			writer.Write(VariableCache.GetName(mId));
			writer.Write(mValue);
		}

		public int CompareTo(Variable theOther)
		{
			if (theOther == null)
			{
				return 1;
			}

			return mId.CompareTo(theOther.mId);
		}

		/// <summary>
		/// "+5 Health" as the tooltips of effects show it.
		/// </summary>
		public StringBuilder GetTextEx(StringBuilder theBuffer)
		{
			var aData = Data;
			if (aData != null)
			{
				return aData.FormatEx(theBuffer, mValue);
			}

			return theBuffer.Append(mValue.Int).Append(' ').Append(Type);
		}
	}
}
