using Engine.Common;
using Quavetro.Game.Utils;

namespace Quavetro.Game.Settings
{
	/// <summary>
	/// The ammunition of the balance (arrows, cores), by item id.
	/// </summary>
	public class AmmunitionSettings : BaseItemSettings<Ammunition>, IChild, IGameBalanceHolder
	{
		private GameBalance mParent;

		public AmmunitionSettings()
		{
			FileName = "AmmunitionSettings.txt";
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
