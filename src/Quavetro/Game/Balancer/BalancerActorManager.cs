using Quavetro.Game.Actors;
using Quavetro.Game.Audio;
using Quavetro.Game.Utils;

namespace Quavetro.Game.Balancer
{
	/// <summary>
	/// The actors of the balancer scene: the game's own actor manager
	/// (bots are created, levelled, equipped and removed as in the game),
	/// without the game system object, which the balancer has none of.
	/// </summary>
	public class BalancerActorManager : ActorManager
	{
		public BalancerActorManager(GameBalance theGameBalance, SoundManager theSoundManager,
			UISoundManager theUISoundManager, SceneLoader theSceneLoader)
			: base(theGameBalance, theSoundManager, theUISoundManager, theSceneLoader, null)
		{
		}
	}
}
