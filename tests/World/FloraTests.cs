using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Quavetro.Game.Actors;
using Quavetro.Game.Flora;
using Quavetro.Game.Settings;
using Tests.Support;
using FloraGroup = Quavetro.Game.Flora.FloraGroup;
using Plant = Quavetro.Game.Flora.Plant;

namespace Tests.World
{
	using Kernel = Quavetro.Game.Kernel;

	// Flora: plants from the balance, in the scene, growing over the day cycle, harvested, felled, withered by drought
	[Collection("EngineHost")]
	public class FloraTests : IDisposable
	{
		public FloraTests()
		{
			World.Start();
		}

		public void Dispose()
		{
			Game.Shutdown();
		}

		private static FloraGroup HeroGroup
		{
			get { return Kernel.GameSession.Flora.Get(Game.Player.Location); }
		}

		private static Plant First(PlantType theType)
		{
			foreach (Plant aPlant in HeroGroup)
			{
				if (aPlant.Type == theType)
				{
					return aPlant;
				}
			}
			return null;
		}

		// Game hours pass, one by one
		private static void Hours(int theHours)
		{
			for (int i = 0; i < theHours; i++)
			{
				Kernel.GameSession.GameTimer.Update(Kernel.GameSession.GameTimer.HourLength);
				Game.Frames(3);
			}
		}

		// The hero walks off (plants the heroes see are left as they are), the plant shows in the scene
		private static void Show(Plant thePlant)
		{
			Game.Player.Position = new Vector2(60.0f, 0.0f);
			Game.Player.GameObject.transform.position = new Vector3(60.0f, 0.0f, 0.0f);
			Game.Until(() => thePlant.Instatiated && thePlant.GameObject.activeSelf, "the plant in the scene", 600);
		}

		// A bush at its ripe level (the second)
		private static Plant RipeBush()
		{
			Plant aBush = First(PlantType.Collecting);
			if (aBush.Level == 1)
			{
				Hours(6);
			}
			Assert.Equal(2, aBush.Level);
			return aBush;
		}

		// J99: a new world plants its locations as the balance's flora groups say, and saves them
		[Fact]
		public void NewWorldPlantsTheBalancesFlora()
		{
			Assert.Equal(4, HeroGroup.Count);
			Assert.Equal(2, HeroGroup.Cast<Plant>().Count(thePlant => thePlant.DataId == "ID_5001"));
			Assert.Equal(2, HeroGroup.Cast<Plant>().Count(thePlant => thePlant.DataId == "ID_5002"));
			Assert.All(HeroGroup, thePlant => Assert.Equal(thePlant.HpMax, thePlant.Hp));
			Assert.True(File.Exists(Path.Combine(Kernel.GameSession.DirectoryPath, FloraManager.FileName)));
		}

		// J101: the plants enter the scene in the "FloraContainer", each with the behaviour of its type and its level's view
		[Fact]
		public void PlantsEnterTheSceneInTheFloraContainer()
		{
			Plant aTree = First(PlantType.Cutting);
			Plant aBush = First(PlantType.Collecting);
			Game.Until(() => aTree.Instatiated && aBush.Instatiated, "the plants in the scene");

			Assert.Equal("FloraContainer", aTree.GameObject.transform.parent.name);
			Assert.IsType<PlantCutting>(aTree.Behaviour);
			Assert.IsType<PlantCollecting>(aBush.Behaviour);
			Assert.NotNull(aTree.GameObject.transform.Find("obj"));
		}

		// J100: a plant grows a level each level's duration of game hours; the last level starts over
		[Fact]
		public void PlantsGrowThroughTheirLevelsOverTheDay()
		{
			Plant aBush = RipeBush();

			Hours(6);
			Assert.Equal(1, aBush.Level);
			Hours(3);
			Assert.Equal(1, aBush.Level);
			Hours(3);
			Assert.Equal(2, aBush.Level);
		}

		// J102: a ripe bush is harvested for its pack: berries and experience, and it starts growing again
		[Fact]
		public void HarvestedBushGivesItsPack()
		{
			Plant aBush = RipeBush();
			Show(aBush);
			int aBerries = Game.Player.GetItemCount("ID_20");

			Assert.True(aBush.Behaviour.Collect());

			Assert.InRange(Game.Player.GetItemCount("ID_20") - aBerries, 1, 2);
			Assert.InRange(Game.Player.Experience.GetSkillExperience(SkillType.Woodcutter), 1, 2);
			Assert.Equal(1, aBush.Level);
			Assert.False(aBush.Behaviour.Collect());
		}

		// J102, J100: a grown tree hit down falls, gives its wood and dies; it grows again after its respawn time
		[Fact]
		public void FelledTreeGivesWoodAndGrowsBack()
		{
			Plant aTree = First(PlantType.Cutting);
			if (aTree.Level == 1)
			{
				Hours(12);
			}
			Show(aTree);

			for (int i = 0; i < 50 && aTree.Hp > 0; i++)
			{
				Game.Player.Hit(aTree);
				Game.Frames(2);
			}
			Game.Until(() => Game.Player.GetItemCount("ID_10") > 0, "the wood");
			Assert.InRange(Game.Player.GetItemCount("ID_10"), 2, 3);
			Assert.InRange(Game.Player.Experience.GetSkillExperience(SkillType.Woodcutter), 1, 3);
			Game.Until(() => aTree.Dead && !aTree.Instatiated, "the felled tree gone", 1200);

			Hours(1);
			Assert.False(aTree.Borned);
			Hours(24);
			Assert.True(aTree.Borned);
			Assert.False(aTree.Dead);
			Assert.Equal(1, aTree.Level);
		}

		// J100, J149: a drought on the land withers its plants and stops their growth; a withered bush gives its withered loot
		[Fact]
		public void DroughtWithersThePlants()
		{
			Plant aBush = RipeBush();
			Show(aBush);
			int aBerries = Game.Player.GetItemCount("ID_20");

			Kernel.GameSession.Lands.Get(Game.Player.HomeLand).StartDrought();

			Assert.All(HeroGroup, thePlant => Assert.Equal(PlantState.Wizen, thePlant.State));
			Hours(6);
			Assert.Equal(2, aBush.Level);
			Assert.True(aBush.Behaviour.Collect());
			Assert.Equal(1, Game.Player.GetItemCount("ID_525"));
			Assert.Equal(aBerries, Game.Player.GetItemCount("ID_20"));
		}
	}
}
