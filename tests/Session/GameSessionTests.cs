using System;
using System.IO;
using Xunit;
using Quavetro.Game.Actors;
using Tests.Support;

namespace Tests.Session
{
	using Kernel = Quavetro.Game.Kernel;

	// J9, J10: the game session started by a new game, ticked, autosaved, stopped; its save and load.
	[Collection("EngineHost")]
	public class GameSessionTests : IDisposable
	{
		public void Dispose()
		{
			Game.Shutdown();
		}

		[Fact]
		public void NewGameSessionStartsTicksAutosavesAndStops()
		{
			Game.Boot();
			Game.StartNewGame(ActorClass.Warrior);

			Assert.True(Kernel.GameSession.Run);
			Assert.NotNull(Game.Player.Behaviour);
			float aTime = Kernel.GameSession.GameTimer.Time;
			Game.Frames(60);
			Assert.True(Kernel.GameSession.GameTimer.Time > aTime);

			// 20 minutes of play
			string aProfileFile = Kernel.Profiles.ActiveProfile.Path;
			File.Delete(aProfileFile);
			Kernel.GameSession.Update(20 * 60.0f);
			Assert.True(File.Exists(aProfileFile));

			// the land's castle, whose door is updated every 30 frames, placed on each frame of that period: one of them updates in
			// the frame the exit's fade ends (the session stopped, the castle's parts cleared)
			for (int i = 0; i < 30; i++)
			{
				Game.Feed(Tests.Castle.CastleScene.Castle[..^1]);
			}
			Game.ExitToMainMenu();
			Assert.False(Kernel.GameSession.Run);
			Assert.Null(Kernel.Profiles.ActiveProfile);
		}

		[Fact]
		public void SavedGameLoadsTheSameWorld()
		{
			Tests.Players.Hero.Start(ActorClass.Shaman);
			Game.Player.Money = 1234;
			Game.Player.Hp = Game.Player.HpMax - 7;
			Game.Frames(120);
			string aDirectory = Kernel.Profiles.ActiveProfile.DirectoryPath;
			Game.ExitToMainMenu();
			float aTime = Kernel.GameSession.GameTimer.Time;
			Assert.True(File.Exists(Path.Combine(aDirectory, "Pawns.txt")));
			Assert.True(File.Exists(Path.Combine(aDirectory + "_bak", "Profile.txt")));

			Game.Boot(true);
			Game.StartSavedGame();

			Assert.Contains("Load all profile data...", Game.Log);
			Assert.Equal(ActorClass.Shaman, Game.Player.ActorClass);
			Assert.Equal(1234, Game.Player.Money);
			Assert.Equal(Game.Player.HpMax - 7, Game.Player.Hp);
			Assert.InRange(Kernel.GameSession.GameTimer.Time, aTime, aTime + 0.1f);
		}

		[Fact]
		public void DamagedSaveFileIsNotPlayed()
		{
			Game.Boot();
			Game.StartNewGame(ActorClass.Warrior);
			Game.ExitToMainMenu();
			string aPawns = Path.Combine(Kernel.Profiles.GetProfile(Quavetro.Game.Profiles.ProfileGroup.GroupType.Begin, 0).DirectoryPath, "Pawns.txt");
			File.WriteAllText(aPawns, "damaged");

			Game.Feed("click Play", "click Slot0/Continue", "wait 300");

			// The broken file is reported, the world is not played, the profile is marked for its backup
			Assert.Contains("Pawns.txt' is broken", Game.Log);
			Assert.Contains("!mPlayers.CheckSafeFlag()", Game.Log);
			Assert.False(Kernel.GameSession.Run);
			Assert.True(Kernel.Profiles.ActiveProfile.RestoreBackup);
		}
	}
}
