/*
 * Holds Trap item settings, saved to and loaded from TrapSettings.txt.
 */
using Engine.Storage.Collections;

namespace Quavetro.Game.Settings
{
	public class TrapSettings : BaseItemSettings<Trap>
	{
		public TrapSettings ()
		{
			FileName = "TrapSettings.txt";
		}
	}
}
