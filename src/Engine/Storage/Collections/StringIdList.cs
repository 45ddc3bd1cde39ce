using System;
using Engine.Common;

namespace Engine.Storage.Collections
{
	/// <summary>
	/// A SortedList whose items are named by string ids ("ID_0", "ID_1"... for new ones).
	/// </summary>
	public class StringIdList<T> : SortedList<string, T> where T : DataBlock, IComparable<T>, IOwnerId<string>, new()
	{
		public StringIdList(bool theOwn)
			: base(theOwn)
		{
		}

		public override string GetUniqueItemId()
		{
			return GetUniqueItemId(this, "ID_{0}");
		}

		public override string GetInvalidItemId()
		{
			return null;
		}
	}
}
