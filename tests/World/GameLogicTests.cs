using System;
using System.IO;
using Xunit;
using Quavetro.Game.Fauna;
using Quavetro.Game.Settings;
using Quavetro.Game.Statistics;
using Quavetro.Game.UI.Forms;
using Steamworks;
using Tests.Support;
using Troop = Quavetro.Game.Fauna.Troop;

namespace Tests.World
{
	using Kernel = Quavetro.Game.Kernel;

	// The game's logic over the days: day-start awards to Steam's achievements, the horde of the night
	[Collection("EngineHost")]
	public class GameLogicTests : IDisposable
	{
		public GameLogicTests()
		{
			World.Start();
		}

		public void Dispose()
		{
			Game.Shutdown();
		}

		// Game time to the start of the theDay's day (theHour)
		internal static void To(int theDay, int theHour)
		{
			float aHours = (theDay - Kernel.GameSession.GameTimer.CurrentDay) * Kernel.GameSession.GameTimer.HourCount + theHour - Kernel.GameSession.GameTimer.DayHour;
			Kernel.GameSession.GameTimer.Update(aHours * Kernel.GameSession.GameTimer.HourLength + 0.01f);
			Game.Frames(3);
		}

		// J124, J93: the hero's kill of a wolf is counted; each day's start counts the days into Steam's stats and the achievement
		// is reached at its threshold (10); the statistics saved on leaving are read back at the next start
		[Fact]
		public void KillsAndDaysAreCountedAchievedAndReadBack()
		{
			bool anEarned;
			int aDays;
			Game.Feed(World.WolfFight);
			Game.Until(() => Kernel.GameSession.Statistics.KillCount(Game.Player.HomeLand, CreatureType.Wolf) == 1, "the wolf's kill counted", 900);
			To(10, 0);
			Assert.True(SteamUserStats.GetAchievement("ID_6031", out anEarned));
			Assert.False(anEarned);

			To(11, 0);

			Assert.True(SteamUserStats.GetStat("ID_6031s", out aDays));
			Assert.Equal(10, aDays);
			Assert.True(SteamUserStats.GetAchievement("ID_6031", out anEarned));
			Assert.True(anEarned);
			Game.ExitToMainMenu();
			Assert.True(File.Exists(Path.Combine(Game.PersistentPath, "Profiles", "Profile2_1", StatisticManager.FileName)));
			Game.StartSavedGame();
			Assert.Equal(1, Kernel.GameSession.Statistics.KillCount(Game.Player.HomeLand, CreatureType.Wolf));
		}

		// J91, J90: the night before a horde day the warning comes (the event log's words, then the horde's start); the horde night sends the horde's troop at the land's horde point;
		// with the hero away its skeleton moves off-screen
		[Fact]
		public void HordeWarningComesTheNightBeforeTheHorde()
		{
			int aPeriod = Kernel.GameBalance.Different.HordePeriod;
			To(aPeriod - 1, Kernel.GameSession.GameTimer.DayHourCount);
			Assert.Contains("Horde warning start", Game.Log);
			Assert.NotNull(Kernel.FormManager.Get<HordeWarningForm>());
			Assert.DoesNotContain("Horde start", Game.Log);
			Quavetro.Game.UI.EventLog.EventLogPanel aLog = Kernel.FormManager.Get<GameForm>().EventLogPanel;
			Assert.StartsWith("The horde comes in ", Game.Field<Quavetro.Game.UI.Game.GameLogMessageView>(aLog, "mHordeMessage").MessageText);

			To(aPeriod, Kernel.GameSession.GameTimer.DayHourCount);

			Assert.Contains("Horde start", Game.Log);
			Assert.Equal("The horde is on its way!", Game.Field<Quavetro.Game.UI.Game.GameLogMessageView>(aLog, "mLastMessage").MessageText);
			Troop aHorde = null;
			foreach (Troop aTroop in Kernel.GameSession.Fauna.GetGroup(Game.Player.HomeLocation))
			{
				if (aTroop.DataId == "ID_4000")
				{
					aHorde = aTroop;
				}
			}
			Assert.True(aHorde.Temporary);
			Assert.True(aHorde.Borned);
			Quavetro.Game.Fauna.Creature aSkeleton = aHorde.GetCreature(0);
			Assert.Equal("ID_2002", aSkeleton.DataId);

			// the hero goes up to the workshop: the skeleton goes on off-screen by its simple AI
			Game.Feed(Tests.Castle.CastleScene.ToWorkshop);
			UnityEngine.Vector2 aAt = aSkeleton.Position;
			Game.Frames(300);
			Assert.False(aSkeleton.Instatiated);
			Assert.True(aSkeleton.Ai.Run);
			Assert.NotEqual(aAt, aSkeleton.Position);
		}

		// J94, J95, J93: the horde's skeleton comes at the hero at its point (x -40) and hits him; his held Attack kills it
		[Fact]
		public void HordeSkeletonFightsTheHeroAndDies()
		{
			To(Kernel.GameBalance.Different.HordePeriod, Kernel.GameSession.GameTimer.DayHourCount);
			int aHp = Game.Player.Hp;
			Game.Feed("action MoveLeft 9.3", "wait 700", "action Attack 10");
			Game.Until(() => (aHp = Math.Min(aHp, Game.Player.Hp)) > 0 && Kernel.GameSession.Statistics.KillCount(Game.Player.HomeLand, CreatureType.Skeleton) == 1, "the skeleton killed", 1200);
			Assert.True(aHp < Game.Player.HpMax);
		}
	}
}
