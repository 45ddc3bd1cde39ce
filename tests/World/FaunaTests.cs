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

	// Fauna from the start: the world's troops, their creatures in the hero's location, a fight, death and respawn
	[Collection("EngineHost")]
	public class FaunaTests : IDisposable
	{
		public void Dispose()
		{
			Game.Shutdown();
		}

		// J87, J88, J92, J94, J95, J93, J117, J89: the new world's wolves (saved with their grids) run in Siberia with their AI;
		// the hero walks to a pack, a wolf bites him, his held Attack kills it: experience, gold, the kill counted, its pelt dropped;
		// the dead troop is born again after its respawn time and comes out once he walks off
		[Fact]
		public void WolvesFightTheHeroDieAndAreBornAgain()
		{
			World.Start();
			Assert.True(File.Exists(Path.Combine(Kernel.GameSession.DirectoryPath, FaunaManager.FileName)));
			Assert.True(File.Exists(Path.Combine(Kernel.GameSession.DirectoryPath, "CDSiberiaRespawnEnemyGrid.txt")));
			Group aGroup = Kernel.GameSession.Fauna.GetGroup(Game.Player.Location);
			Creature aWolf = aGroup.GetByIndex(0).GetCreature(0);
			Game.Until(() => aWolf.Instatiated, "the wolves in the scene");
			Assert.Equal("FaunaContainer", aWolf.GameObject.transform.parent.name);
			Assert.True(aWolf.GameObject.GetComponent<WolfAI>().IsRun);
			int aMoney = Game.Player.Money;
			int aHp = Game.Player.Hp;

			Game.Feed(World.WolfFight);
			Game.Until(() => (aHp = Math.Min(aHp, Game.Player.Hp)) > 0 && (aWolf = Dead(aGroup)) != null, "a wolf killed", 900);

			Assert.True(aHp < Game.Player.HpMax);
			Assert.InRange(Game.Player.Experience.GetSkillExperience(SkillType.Warrior), 5, 10);
			Assert.InRange(Game.Player.Money, aMoney + 1, aMoney + 5);
			Assert.Equal(1, Kernel.GameSession.Statistics.KillCount(Game.Player.HomeLand, CreatureType.Wolf));
			Assert.Contains(Kernel.GameSession.Loots.GetGroup(Game.Player.Location), theLoot => theLoot.Pack != null && theLoot.Pack.ItemId == "ID_36");
			Game.Until(() => !aWolf.Instatiated, "the body faded");
			Troop aTroop = aWolf.Parent;
			for (int i = 0; i < 4 && (aTroop.Dead || !aTroop.Borned); i++)
			{
				World.Hours(1);
				Game.Frames(60);
			}
			Assert.True(aTroop.Borned);
			Game.Until(() => aTroop.Instantiated, "the reborn wolf in the scene", 600);
			Assert.DoesNotContain("[Exception]", Game.Log);
		}

		// J98: a scene's beehive (its swarm's bees from their prefab) stings the hero who walks into its range; its bees fly about
		[Fact]
		public void BeehiveStingsTheHeroInItsRange()
		{
			Tests.Players.Hero.Start(ActorClass.Warrior);
			Game.Feed("place Beehive 6 0 Hive", "set Effect:", "set Beehive.countBee = 3, 3", "set Beehive.aggressiveDistance = 6", "wait 5");
			Bee aBee = UnityEngine.Object.FindObjectOfType<Bee>();
			Vector3 aFlight = aBee.transform.position;

			Game.Feed("action MoveRight 1.5");
			Game.Until(() => Game.Player.Hp < Game.Player.HpMax, "the bees' sting", 1500);
			Assert.NotEqual(aFlight, aBee.transform.position);
		}

		private static Creature Dead(Group theGroup)
		{
			foreach (Troop aTroop in theGroup)
			{
				for (int i = 0; i < aTroop.Count; i++)
				{
					if (aTroop.GetCreature(i).Dead)
					{
						return aTroop.GetCreature(i);
					}
				}
			}
			return null;
		}
	}
}
