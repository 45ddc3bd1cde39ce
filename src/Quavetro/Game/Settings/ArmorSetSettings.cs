using Engine.Common;
using Quavetro.Game.Utils;

namespace Quavetro.Game.Settings
{
	/// <summary>
	/// The armor sets of the balance (armors worn together give a bonus).
	/// </summary>
	public class ArmorSetSettings : BaseItemSettings<ArmorSet>, IChild, IGameBalanceHolder
	{
		private GameBalance mParent;

		public ArmorSetSettings()
		{
			FileName = "ArmorSetSettings.txt";
		}

		object IChild.Parent
		{
			get { return mParent; }
			set { mParent = value as GameBalance; }
		}

		public GameBalance GameBalance
		{
			get { return mParent; }
		}
	}
}
