using System;
using UnityEngine;
using Xunit;
using Quavetro.Game.Actors;
using Quavetro.Game.Bot;
using Quavetro.Game.Buildings;
using Quavetro.Game.Players;
using Tests.Castle;
using Tests.Support;

namespace Tests.Players
{
	using Kernel = Quavetro.Game.Kernel;

	// J84: a bot raiding a land it doesn't own, the landlord out of its sight: its scene AI's destroyer behaviour
	// takes the castle's built part as its target, walks up to it and hits it.
	[Collection("EngineHost")]
	public class BotBehaviourTests : IDisposable
	{
		public void Dispose()
		{
			Game.Shutdown();
		}

		[Fact]
		public void RaidingBotHitsTheCastle()
		{
			Hero.Start(ActorClass.Warrior, "click Totem1/ModeSelector", "wait 2");
			Player aHero = Game.Player;
			BotPlayer aBot = (BotPlayer)Kernel.GameSession.Actors.Bots[0];
			CastleBehaviour aBehaviour = CastleScene.Place(3.0f);
			Quavetro.Game.Buildings.Castle aCastle = aBehaviour.Castle;
			aCastle.UpCitadelLevel(aHero);
			aBehaviour.UpdateParts();
			aHero.Position = new Vector2(-40.0f, 0.0f);
			aHero.GameObject.transform.position = new Vector3(-40.0f, 0.0f, 0.0f);
			Game.Frames(2);
			int aHp = aCastle.Hp;

			aBot.MoveToLocation(aHero.Location);
			aBot.Position = new Vector2(8.0f, 0.0f);
			Game.Until(() => aBot.Behaviour != null, "the bot in the scene");

			Game.Until(() => aCastle.Hp < aHp, "the bot's blow at the castle", 900);
			Assert.Same(aCastle.Citadel.GameObject, aBot.Behaviour.Ai.Target);
		}
	}
}
