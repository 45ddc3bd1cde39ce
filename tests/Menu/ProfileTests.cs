using System;
using System.IO;
using Xunit;
using Steamworks;
using Quavetro.Game.Actors;
using Quavetro.Game.Base;
using Quavetro.Game.Profiles;
using Quavetro.Game.UI.Forms;
using Tests.Support;

namespace Tests.Menu
{
	using Kernel = Quavetro.Game.Kernel;

	// J19, J20: the main menu's profile slots: games made in two, one deleted by holding DeleteProfile on its slot;
	// the game's exit copies the profiles to the Steam cloud, the next start reads them back (the hero's level with them).
	[Collection("EngineHost")]
	public class ProfileTests : IDisposable
	{
		public ProfileTests()
		{
			Game.Boot();
		}

		public void Dispose()
		{
			Game.Shutdown();
		}

		[Fact]
		public void OneOfTwoGamesIsDeletedByItsSlot()
		{
			Game.StartNewGame(ActorClass.Valkyrie);
			Game.Player.Experience.AddSkillExperience(SkillType.Warrior, Game.Player.Experience.GetSkillNextLevelExperience(SkillType.Warrior));
			Game.ExitToMainMenu();
			Game.Feed("click Play", "click Slot1/NewGame", "wait 30", "click WorldSettings/mOkButton", "wait 30", "click mCharacter0", "click CharacterChoice/mOkButton");
			Game.Until(() => Kernel.GameSession.Run && Game.Player != null, "second game started", 3000);
			Game.LoadScene(Locations.GetSceneName(Game.Player.Location), true);
			Game.ExitToMainMenu();
			Profile aFirst = Kernel.Profiles.GetProfile(ProfileGroup.GroupType.Begin, 0);
			Profile aSecond = Kernel.Profiles.GetProfile(ProfileGroup.GroupType.Begin, 1);
			Assert.True(aFirst.WorldCreated && aSecond.WorldCreated);

			// Let go before the delay: kept; held past it: deleted with its backup and cloud copy
			Game.Feed("click Play", "select Slot0", "action DeleteProfile 2", "wait 200");
			Assert.True(aFirst.IsCreated);
			Game.Feed("select Slot1", "action DeleteProfile 6", "wait 400");
			Assert.False(aSecond.IsCreated);
			Assert.False(Directory.Exists(aSecond.DirectoryPath) || Directory.Exists(aSecond.DirectoryPath + "_bak"));
			Assert.False(SteamRemoteStorage.FileExists(aSecond.ArchiveFileName));
			Assert.True(Directory.Exists(aFirst.DirectoryPath));

			// The game's exit makes the cloud copy; the next start, its Profiles folder gone, gets it back and lists the game left
			string aProfiles = Path.GetDirectoryName(aFirst.DirectoryPath);
			Game.Feed("click mMainMenu/Exit", "click Exit/Yes");
			Assert.True(SteamRemoteStorage.FileExists(aFirst.ArchiveFileName));
			Assert.DoesNotContain("[Exception]", Game.Log);
			Directory.Delete(aProfiles, true);
			Game.Boot(true);
			Game.Feed("click Play");
			Assert.True(Directory.Exists(aFirst.DirectoryPath));
			Assert.True(Game.MainMenu.transform.Find("mTabsContainer/Profiles/Slot0/Continue").gameObject.activeSelf);
			Assert.True(Game.MainMenu.transform.Find("mTabsContainer/Profiles/Slot1/NewGame").gameObject.activeSelf);
			Assert.Equal(1, Kernel.Profiles.GetProfile(ProfileGroup.GroupType.Begin, 0).PlayerLevel);
			Assert.DoesNotContain("[Exception]", Game.Log);
		}
	}
}
