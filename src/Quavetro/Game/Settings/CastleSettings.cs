/*
 * A sorted list of castle definitions read from CastleSettings.txt. New entries are named
 * CASTLE_{0}, and NULL is the invalid id. It takes a GameBalance parent through IChild, and a
 * parent of any other type becomes null.
 */
using System.IO;
using Engine.Common;
using Quavetro.Game.Utils;

namespace Quavetro.Game.Settings
{
	public class CastleSettings : SortedListSettings<string, Castle>, IChild, IGameBalanceHolder
	{
		GameBalance mParent;
		
		public CastleSettings() : base() {
			FileName = "CastleSettings.txt";
		}

		object IChild.Parent {
			get { return mParent; }
			set { mParent = value as GameBalance; }
		}

		GameBalance IGameBalanceHolder.GameBalance {
			get { return mParent; }
		}

		public override string GetUniqueItemId()
		{
			return GetUniqueItemId(this, "CASTLE_{0}");
		}
		
		public override string GetInvalidItemId()
		{
			return "NULL";
		}

		public override void Load(StreamReader theReader)
		{
			base.Load(theReader);
		}

		public override void Save(StreamWriter theWriter)
		{
			base.Save(theWriter);
		}
	}
}
