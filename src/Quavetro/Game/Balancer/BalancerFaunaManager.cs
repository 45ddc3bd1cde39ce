using Engine.Common;
using Quavetro.Game.Fauna;
using Quavetro.Game.Utils;

namespace Quavetro.Game.Balancer
{
	/// <summary>
	/// The creatures of the balancer scene: the game's own fauna manager
	/// (troop and creature ids, the updater that puts the mob group on the
	/// scene), without the game system object, which the balancer has none of.
	/// </summary>
	public class BalancerFaunaManager : FaunaManager
	{
		public BalancerFaunaManager(GameBalance theGameBalance, CoroutineManager theCoroutines)
			: base(theGameBalance, null, theCoroutines)
		{
		}
	}
}
