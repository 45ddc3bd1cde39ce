using System;
using System.Reflection;
using Steamworks;
using Xunit;
using Quavetro.Game.Actors;
using Quavetro.Game.UI.Forms;
using Tests.Support;

namespace Tests.Multiplayer
{
	using Kernel = Quavetro.Game.Kernel;

	// J16: a game started from a Steam invite (run B's `-- 3600 +connect_lobby <id>`) joins that lobby from the main menu,
	// without the server list.
	[Collection("EngineHost")]
	public class InviteTests : IDisposable
	{
		private static readonly FieldInfo sCommandLine = typeof(Environment).GetField("s_commandLineArgs", BindingFlags.NonPublic | BindingFlags.Static);
		private readonly object mCommandLine = sCommandLine.GetValue(null);

		public void Dispose()
		{
			sCommandLine.SetValue(null, mCommandLine);
			Game.Shutdown();
		}

		[Fact]
		public void InvitedGameJoinsTheLobbyOfItsCommandLine()
		{
			// Hal's game hosts before this one starts, as Steam starts it with his lobby's id
			CSteamID aMe = SteamStandIn.CurrentUser;
			CSteamID aHal = SteamStandIn.AddUser("Hal");
			SteamStandIn.CurrentUser = aHal;
			SteamMatchmaking.CreateLobby(ELobbyType.k_ELobbyTypePublic, 8);
			SteamMatchmaking.RequestLobbyList();
			CSteamID aLobby = SteamMatchmaking.GetLobbyByIndex(0);
			SteamMatchmaking.SetLobbyData(aLobby, "name", "Hal World");
			SteamMatchmaking.SetLobbyData(aLobby, "creator", aHal.ToString());
			SteamMatchmaking.SetLobbyData(aLobby, "max_players", "8");
			SteamMatchmaking.SetLobbyData(aLobby, "settings", "0|1|" + aHal + "|0|Warrior|2|2|2|2|0");
			SteamMatchmaking.SetLobbyData(aLobby, "players", "1|" + aHal);
			SteamStandIn.CurrentUser = aMe;
			sCommandLine.SetValue(null, new[] { "Player.dll", "3600", "+connect_lobby", aLobby.m_SteamID.ToString() });

			Game.Start();
			Mp.Until<WorldSettingsDialog>();
			Assert.Equal(aLobby, Kernel.Multiplayers.LobbyID);
			SteamStandIn.CurrentUser = aHal;
			SteamMatchmaking.SetLobbyData(aLobby, "settings", "0|2|" + aHal + "|0|Warrior|" + aMe + "|0|Undefined|2|2|2|2|0");
			SteamMatchmaking.SetLobbyData(aLobby, "players", "2|" + aHal + "|" + aMe);
			SteamStandIn.CurrentUser = aMe;
			Game.Feed("wait 2", "click WorldSettings/mOkButton");
			Mp.Until<CharacterChoiceForm>();
			Game.Feed("click mCharacter" + (int)ActorClass.Shaman, "click CharacterChoice/mOkButton", "wait 2");
			Assert.Contains("Joining game " + aHal, Game.Log);
			Assert.DoesNotContain("[Exception]", Game.Log);
		}
	}
}
