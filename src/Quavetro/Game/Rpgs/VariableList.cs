using Engine.Common;
using Engine.Storage.Collections;
using Quavetro.Game.Settings;
using Quavetro.Game.Utils;

namespace Quavetro.Game.Rpgs
{
	/// <summary>
	/// The variables a balance record (an effect) changes, sorted by id.
	/// </summary>
	public class VariableList : SortedList<ushort, Variable>, IChild, IGameBalanceHolder
	{
		private IGameBalanceHolder mParent;

		public VariableList()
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

		public override ushort GetUniqueItemId()
		{
			return GetUniqueItemId<Variable>(this);
		}

		public override ushort GetInvalidItemId()
		{
			return Variable.InvalidId;
		}
	}
}
