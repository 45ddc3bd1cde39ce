using System;
using System.IO;
using UnityEngine;
using Xunit;
using Quavetro.Game.Actors;
using Quavetro.Game.Fauna;
using Quavetro.Game.Loots;
using Quavetro.Game.Settings;
using Tests.Support;
using Creature = Quavetro.Game.Fauna.Creature;
using Troop = Quavetro.Game.Fauna.Troop;

namespace Tests.World
{
	using Kernel = Quavetro.Game.Kernel;

	// Fauna: troops from the balance, creatures in the scene and their AI, death, respawn
	[Collection("EngineHost")]
	public class FaunaTests : IDisposable
	{
		public FaunaTests()
		{
			World.Start();
		}

		public void Dispose()
		{
			Game.Shutdown();
		}

		private static Group HeroGroup
		{
			get { return Kernel.GameSession.Fauna.GetGroup(Game.Player.Location); }
		}

		// The first live wolf of the hero's location (the balance's troop ID_6001)
		private static Creature Wolf()
		{
			foreach (Troop aTroop in HeroGroup)
			{
				if (aTroop.DataId == "ID_6001" && aTroop.Count > 0)
				{
					return aTroop.GetCreature(0);
				}
			}
			return null;
		}

		// A creature of a temporary troop near the hero, the location's own creatures gone
		private static Creature Spawn(string theCreatureId, float theX)
		{
			foreach (Troop aLocal in HeroGroup)
			{
				aLocal.Die();
			}
			Troop aTroop = Kernel.GameSession.Fauna.CreateTemporaryTroop(Game.Player.Location, new Vector2(theX, 0), theCreatureId, 1, FaunaManager.TempTroopID);
			Creature aCreature = aTroop.GetCreature(0);
			Game.Until(() => aCreature.Instatiated, theCreatureId + " in the scene");
			return aCreature;
		}

		// J87: a new world places the balance's troops on its locations and saves them
		[Fact]
		public void NewWorldPlacesTroopsFromTheBalance()
		{
			Creature aWolf = Wolf();
			Assert.NotNull(aWolf);
			Assert.Equal("ID_2001", aWolf.DataId);
			Assert.Equal(30, aWolf.Hp);
			Assert.True(aWolf.Parent.Borned);
			Assert.True(File.Exists(Path.Combine(Kernel.GameSession.DirectoryPath, FaunaManager.FileName)));
		}

		// J92: the born creatures of the location enter the scene as their "[E]" prefab, with the AI their data names
		[Fact]
		public void CreaturesEnterTheSceneWithTheirAi()
		{
			Creature aWolf = Wolf();
			Game.Until(() => aWolf.Instatiated, "the wolf in the scene");

			GameObject aObject = aWolf.GameObject;
			Assert.Equal("Wolf", aObject.name);
			Assert.Equal("FaunaContainer", aObject.transform.parent.name);
			Assert.NotNull(aObject.GetComponent<WolfAI>());
			Assert.True(aObject.GetComponent<WolfAI>().IsRun);
		}

		// J94, J95: an aggressive skeleton catches the hero in its range and hits him
		[Fact]
		public void SkeletonAttacksTheHeroInRange()
		{
			Creature aSkeleton = Spawn("ID_2002", 5.0f);
			Assert.IsType<OvergroundSkeletonAI>(aSkeleton.Behaviour.Ai);

			int aHp = Game.Player.Hp;
			Game.Until(() => Game.Player.Hp < aHp, "the skeleton's blow", 600);
			Assert.Same(Game.Player.GameObject, aSkeleton.Behaviour.Ai.Target);
			Assert.True(Mathf.Abs(aSkeleton.Position.x - Game.Player.Position.x) <= aSkeleton.AttackDistance);
		}

		// J95: a rabbit runs away from the hero
		[Fact]
		public void RabbitFleesFromTheHero()
		{
			Creature aRabbit = Spawn("ID_2004", 3.0f);

			Game.Frames(120);
			Assert.Same(Game.Player.GameObject, aRabbit.Behaviour.Ai.Target);
			Assert.True(aRabbit.Position.x > 5.0f);
		}

		// J93: the hero kills a wolf: experience, gold, the kill counted, its loot dropped, the body fades away
		[Fact]
		public void KilledCreatureGivesExperienceAndLoot()
		{
			Creature aWolf = Wolf();
			Game.Until(() => aWolf.Instatiated, "the wolf in the scene");
			int aMoney = Game.Player.Money;

			for (int i = 0; i < 50 && !aWolf.Dead; i++)
			{
				Game.Player.Hit(aWolf);
				Game.Frames(2);
			}

			Assert.True(aWolf.Dead);
			Assert.InRange(Game.Player.Experience.GetSkillExperience(SkillType.Warrior), 5, 10);
			Assert.InRange(Game.Player.Money, aMoney + 1, aMoney + 5);
			Assert.Equal(1, Kernel.GameSession.Statistics.KillCount(Game.Player.HomeLand, CreatureType.Wolf));
			LootGroup aLoots = Kernel.GameSession.Loots.GetGroup(Game.Player.Location);
			Assert.Contains(aLoots, theLoot => theLoot.Pack != null && theLoot.Pack.ItemId == "ID_36");
			Game.Until(() => !aWolf.Instatiated, "the body faded");
		}

		// J89: a dead troop waits its respawn time (an hour) and is born again
		[Fact]
		public void DeadTroopRespawnsAfterItsTime()
		{
			Creature aWolf = Wolf();
			Troop aTroop = aWolf.Parent;
			aWolf.Die();

			Kernel.GameSession.GameTimer.Update(Kernel.GameSession.GameTimer.HourLength);
			Game.Frames(60);
			Assert.False(aTroop.Borned);
			Assert.Equal(1, aTroop.Count);
			Assert.False(aTroop.Dead);

			Kernel.GameSession.GameTimer.Update(Kernel.GameSession.GameTimer.HourLength);
			Game.Frames(10);
			Assert.True(aTroop.Borned);
			Game.Until(() => aTroop.Instantiated, "the reborn wolf in the scene", 600);
		}

		// J90: with no hero on the location, a raider's simple AI advances it on the land's castle
		[Fact]
		public void OffScreenRaiderAdvancesOnTheCastle()
		{
			World.EnterDungeon();
			Troop aTroop = Kernel.GameSession.Fauna.CreateTemporaryTroop(Game.Player.HomeLocation, new Vector2(-40.0f, 0.0f), "ID_2002", 1, FaunaManager.TempTroopID);
			Creature aRaider = aTroop.GetCreature(0);

			Game.Frames(300);

			Assert.False(aRaider.Instatiated);
			Assert.True(aRaider.Ai.Run);
			Assert.InRange(aRaider.Position.x, -35.0f, -20.0f);
		}
	}
}
