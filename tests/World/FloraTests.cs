using System;
using System.IO;
using System.Linq;
using Xunit;
using Quavetro.Game.Actors;
using Quavetro.Game.Flora;
using Tests.Support;
using FloraGroup = Quavetro.Game.Flora.FloraGroup;
using Plant = Quavetro.Game.Flora.Plant;

namespace Tests.World
{
	using Kernel = Quavetro.Game.Kernel;

	// Flora from the start (Siberia: trees at x -30 and 30, berry bushes at -10 and 10; its wolves kept out): the world's plants
	// in the scene, growing over the hours, harvested, felled, withered by drought
	[Collection("EngineHost")]
	public class FloraTests : IDisposable
	{
		public FloraTests()
		{
			Tests.Players.Hero.Start(ActorClass.Warrior);
		}

		public void Dispose()
		{
			Game.Shutdown();
		}

		/** Left to the bush at x -10, the Use key held: the hero turns to it, picks its fruit and turns back. */
		private static readonly string[] Harvest = { "action MoveLeft 2.5", "wait 480", "action Use 3", "wait 200" };

		private static FloraGroup Plants
		{
			get { return Kernel.GameSession.Flora.Get(Game.Player.Location); }
		}

		private static Plant At(float theX)
		{
			return Plants.Cast<Plant>().First(thePlant => thePlant.Position.x == theX);
		}

		// J99, J101, J100: the new world plants Siberia as the balance's flora groups say and saves them; the plants stand in the
		// scene's "FloraContainer" with the behaviour of their type; the young bush grows a level each level's hours and starts over
		[Fact]
		public void PlantsShowInTheSceneAndGrowWithTheHours()
		{
			Assert.True(File.Exists(Path.Combine(Kernel.GameSession.DirectoryPath, FloraManager.FileName)));
			Assert.True(File.Exists(Path.Combine(Kernel.GameSession.DirectoryPath, "CDSiberiaFloraGrid.txt")));
			Assert.Equal(2, Plants.Cast<Plant>().Count(thePlant => thePlant.DataId == "ID_5001"));
			Assert.Equal(2, Plants.Cast<Plant>().Count(thePlant => thePlant.DataId == "ID_5002"));
			Game.Until(() => Plants.Cast<Plant>().All(thePlant => thePlant.Instatiated), "the plants in the scene");
			Assert.Equal("FloraContainer", At(-30).GameObject.transform.parent.name);
			Assert.IsType<PlantCutting>(At(-30).Behaviour);
			Assert.IsType<PlantCollecting>(At(10).Behaviour);

			Plant aBush = At(10);
			World.Hours(6);
			Assert.Equal(2, aBush.Level);
			World.Hours(6);
			Assert.Equal(1, aBush.Level);
		}

		// J102, J117: at the ripe bush the Use key held harvests its pack (berries, experience; it starts over); the Make key held at
		// the tree grown over its hours (the starting cleaver) fells it for its wood; it grows again after its respawn time
		[Fact]
		public void RipeBushIsHarvestedAndTreeFelled()
		{
			int aBerries = Game.Player.GetItemCount("ID_20");
			Game.Feed(Harvest);
			Assert.InRange(Game.Player.GetItemCount("ID_20") - aBerries, 1, 2);
			Assert.InRange(Game.Player.Experience.GetSkillExperience(SkillType.Woodcutter), 1, 2);
			Assert.Equal(1, At(-10).Level);

			World.Hours(12);
			Game.Feed("action MoveLeft 4.5", "wait 330", "action MoveLeft 0.3", "wait 30", "action Make 20");
			Game.Until(() => Game.Player.GetItemCount("ID_10") > 0, "the wood", 1500);
			Game.Until(() => At(-30).Dead && !At(-30).Instatiated, "the felled tree gone");
			World.Hours(25);
			Assert.True(At(-30).Borned);
			Assert.Equal(1, At(-30).Level);
			Assert.Equal("Tree_1", At(-30).LevelData.NormalPrefabName);
			Assert.Equal(At(-30).HpMax, At(-30).Hp);
			Assert.DoesNotContain("[Exception]", Game.Log);
		}

		// J100, J149: the drought of the team's ultimatum (a day on, left undone: it expires in a minute of play) withers the land's plants;
		// the withered bush gives its withered loot by the Use key
		[Fact]
		public void DroughtWithersThePlants()
		{
			int aBerries = Game.Player.GetItemCount("ID_20");
			World.Hours(24);
			Game.Until(() => Kernel.GameSession.Lands.Get(Game.Player.HomeLand).Drought, "the ultimatum's drought", 4200);
			Assert.All(Plants, thePlant => Assert.Equal(PlantState.Wizen, thePlant.State));

			Game.Feed(Harvest);
			Assert.Equal(1, Game.Player.GetItemCount("ID_525"));
			Assert.Equal(aBerries, Game.Player.GetItemCount("ID_20"));
			// J155, J27: the game log names the item by its name key
			Assert.Contains(Quavetro.Game.UI.Forms.GameForm.GetGameLog().GetComponentsInChildren<Quavetro.Game.UI.Game.GameLogMessageView>(), theView => theView.MessageText == "Received: 1 x Ore");
			Assert.DoesNotContain("[Exception]", Game.Log);
		}
	}
}
