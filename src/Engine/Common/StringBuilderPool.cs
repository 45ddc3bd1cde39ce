using System.Collections.Generic;
using System.Text;

namespace Engine.Common
{
	//================================================================================
	// Пул временных StringBuilder'ов
	// var aBuilder = StringBuilderPool.Singleton.Allocate();
	// ...
	// StringBuilderPool.Singleton.Free(aBuilder);
	public class StringBuilderPool
	{
		public static readonly StringBuilderPool Singleton = new StringBuilderPool();

		private readonly Stack<StringBuilder> mItems = new Stack<StringBuilder>();

		//-------------------------------------------------
		public StringBuilder Allocate()
		{
			lock (mItems)
			{
				if (mItems.Count > 0) return mItems.Pop();
			}

			return new StringBuilder();
		}

		public void Free(StringBuilder theBuilder)
		{
			if (theBuilder == null) return;

			theBuilder.Length = 0;
			lock (mItems)
			{
				mItems.Push(theBuilder);
			}
		}
	}
	//================================================================================
}
