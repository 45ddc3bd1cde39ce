using Quavetro.Game.Actors;
using Quavetro.Game.Audio;
using Quavetro.Game.Base;
using Quavetro.Game.Utils;

namespace Quavetro.Game.Balancer
{
	/// <summary>
	/// The actors of the balancer scene: the game's own actor manager, without
	/// the game system object, which the balancer has none of. Its actors are
	/// fighters only: they get an inventory, their characteristics and full
	/// variables, but no story line, journal, mail box or statistic (the
	/// balancer session has none of those managers).
	/// </summary>
	public class BalancerActorManager : ActorManager, IActorManager
	{
		public BalancerActorManager(GameBalance theGameBalance, SoundManager theSoundManager,
			UISoundManager theUISoundManager, SceneLoader theSceneLoader)
			: base(theGameBalance, theSoundManager, theUISoundManager, theSceneLoader, null)
		{
		}

		public new Actor CreateActor(string theName, ActorType theActorType, Land theLand, ActorClass theActorClass = ActorClass.Warrior)
		{
			Actor anActor = null;
			if (theActorType == ActorType.Player)
			{
				anActor = AddPlayer(theName, theLand, theActorClass);
			}
			else if (theActorType == ActorType.Bot)
			{
				anActor = AddBot(theName, theLand, theActorClass);
			}
			if (anActor != null)
			{
				anActor.CreateInventory();
				anActor.UpdateCharacteristics();
				anActor.SetVariablesToMax();
			}
			return anActor;
		}
	}
}
