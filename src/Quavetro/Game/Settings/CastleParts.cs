/*
 * A sorted list of a castle's parts keyed by integer ids. It uses -1 as the invalid id and gets
 * new ids from the base helper.
 */
using Quavetro.Game.Utils;
using Engine.Common;
using Engine.Storage.Collections;

namespace Quavetro.Game.Settings
{
	public class CastleParts : SortedList<int, CastlePart>, IChild, IGameBalanceHolder
	{
		Castle mParent;

		public CastleParts() : base(false) {
		}

		public override int GetUniqueItemId()
		{
			return GetUniqueItemId(this);
		}

		public override int GetInvalidItemId()
		{
			return CastlePart.InvalidId;
		}

		// ------------------------------------------------------------------------
		// IChild
		// ------------------------------------------------------------------------
		
		object IChild.Parent {
			get { return mParent; }
			// A parent that is not a Castle is stored as null.
			set { mParent = value as Castle; }
		}

		public Castle Parent {
			get { return mParent; }
		}

		// ------------------------------------------------------------------------
		// Properties
		// ------------------------------------------------------------------------
		
		public GameBalance GameBalance {
			// This reads through the parent castle, so Castle.Expose must have set the parent
			// first.
			get { return mParent.GameBalance; }
		}
	}
}
