using Engine.Common;
using Engine.Storage.Collections;
using Quavetro.Game.Settings;
using Quavetro.Game.Utils;

namespace Quavetro.Game.Rpgs
{
	/// <summary>
	/// Variables of an entity by id. A variable is made when first set. Each new value passes
	/// the owner's range check (Hp within 0..HpMax ...) and a real change raises ChangeEvent.
	/// </summary>
	public class VariableMap : IndexedDictionary<ushort, Variable>, IChild, IGameBalanceHolder
	{
		public delegate void VariableEventHandler(VariableMap theVariables, Variable theVariable);

		public delegate FixFloat RangeCheckHandler(VariableMap theVariables, Variable theVariable, FixFloat theValue);

		private IGameBalanceHolder mParent;
		private VariableEventHandler mChangeEvent;
		private RangeCheckHandler mRangeCheckHandler;

		public VariableMap()
			: base(true)
		{
		}

		object IChild.Parent
		{
			get { return mParent; }
			set { mParent = value as IGameBalanceHolder; }
		}

		public GameBalance GameBalance
		{
			get { return mParent != null ? mParent.GameBalance : null; }
		}

		public event VariableEventHandler ChangeEvent
		{
			add
			{
				mChangeEvent -= value;
				mChangeEvent += value;
			}
			remove { mChangeEvent -= value; }
		}

		protected override ushort GetUniqueItemId()
		{
			return GetUniqueItemId<Variable>(this);
		}

		protected override ushort GetInvalidItemId()
		{
			return Variable.InvalidId;
		}

		public override void Dispose()
		{
			mChangeEvent = null;
			mRangeCheckHandler = null;
			base.Dispose();
		}

		public void SetRangeCkeckHandler(RangeCheckHandler theHandler)
		{
			mRangeCheckHandler = theHandler;
		}

		public FixFloat GetValue(ushort theId)
		{
			var aVariable = Get(theId);
			return aVariable != null ? aVariable.Value : FixFloat.Zero;
		}

		public FixFloat GetValue(VariableType theType)
		{
			return GetValue((ushort)theType);
		}

		public bool SetValue(ushort theId, FixFloat theValue)
		{
			var aVariable = Get(theId);
			if (aVariable == null)
			{
				aVariable = new Variable();
				((IOwnerId<ushort>)aVariable).Id = theId;
				if (!Add(aVariable))
				{
					return false;
				}
			}

			if (mRangeCheckHandler != null)
			{
				theValue = mRangeCheckHandler(this, aVariable, theValue);
			}

			if (aVariable.Value != theValue)
			{
				aVariable.Value = theValue;

				if (mChangeEvent != null)
				{
					mChangeEvent(this, aVariable);
				}
			}

			return true;
		}

		public bool SetValue(VariableType theType, FixFloat theValue)
		{
			return SetValue((ushort)theType, theValue);
		}

		public bool AddValue(ushort theId, float theValue)
		{
			return SetValue(theId, GetValue(theId) + theValue);
		}

		public bool AddValue(VariableType theType, float theValue)
		{
			return AddValue((ushort)theType, theValue);
		}

		public bool AddValue(ushort theId, FixFloat theValue)
		{
			var aValue = GetValue(theId);
			return SetValue(theId, new FixFloat(aValue.Int + theValue.Int, aValue.Frac + theValue.Frac));
		}

		public bool RemoveValue(VariableType theType, int theValue)
		{
			return SetValue(theType, GetValue(theType) - (FixFloat)theValue);
		}

		/// <summary>
		/// Zero every value, quietly (effects sum their changes anew each frame).
		/// </summary>
		public void ResetValues()
		{
			for (int i = 0; i < Count; ++i)
			{
				GetByIndex(i).Value = FixFloat.Zero;
			}
		}
	}
}
