using Engine.Common;
using Quavetro.Game.Utils;

namespace Quavetro.Game.Settings
{
	/// <summary>
	/// The armors of the balance, by item id.
	/// </summary>
	public class ArmorSettings : BaseItemSettings<Armor>, IChild, IGameBalanceHolder
	{
		private GameBalance mParent;

		public ArmorSettings()
		{
			FileName = "ArmorSettings.txt";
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
