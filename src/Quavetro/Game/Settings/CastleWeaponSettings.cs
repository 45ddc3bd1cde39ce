/*
 * The castle weapon list, stored in CastleWeaponSettings.txt. It follows the shared ID_{0} and
 * NULL id rules and exposes its GameBalance parent under two names.
 */
using Engine.Common;
using Quavetro.Game.Utils;

namespace Quavetro.Game.Settings
{
	public class CastleWeaponSettings : BaseItemSettings<CastleWeapon>, IChild, IGameBalanceHolder
	{
		GameBalance mParent;

		public CastleWeaponSettings() : base()
		{
			FileName = "CastleWeaponSettings.txt";
		}
		
		object IChild.Parent {
			get { return mParent; }
			set { mParent = value as GameBalance; }
		}
		
		public GameBalance GameBalance {
			get { return  mParent; }
		}
		
		public GameBalance Parent {
			get { return mParent; }
		}
	}
}
