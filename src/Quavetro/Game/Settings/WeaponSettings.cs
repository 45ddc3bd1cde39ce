/*
 * Holds the weapon item settings, stored in WeaponSettings.txt, and links them to the parent
 * GameBalance, which both GameBalance and Parent return.
 */
using Engine.Storage.Collections;


using Engine.Common;

using Quavetro.Game.Items;
using Quavetro.Game.Utils;

namespace Quavetro.Game.Settings
{
	public class WeaponSettings : BaseItemSettings<Weapon>, IChild, IGameBalanceHolder
	{
		GameBalance mParent;
		object IChild.Parent
		{
			get { return mParent; }
			set { mParent = value as GameBalance; }
		}

		public GameBalance GameBalance
		{
			get { return mParent; }
		}

		public WeaponSettings ()
		{
			FileName = "WeaponSettings.txt";
		}

		public GameBalance Parent
		{
			get { return mParent; }
		}
	}
}
