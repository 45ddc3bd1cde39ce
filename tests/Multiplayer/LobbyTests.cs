using System;
using UnityEngine.Networking;
using Steamworks;
using Xunit;
using Quavetro.Game.UI;
using Quavetro.Game.Utils;
using Tests.Support;

namespace Tests.Multiplayer
{
	using Kernel = Quavetro.Game.Kernel;

	// J126, J40: the Steam lobby the host's game creates, as another player's server list finds it; a player banned from it or removed.
	[Collection("EngineHost")]
	public class LobbyTests : IDisposable
	{
		public void Dispose()
		{
			Game.Shutdown();
		}

		// J126: the lobby of run A's lines as another player's list reads it
		[Fact]
		public void CreatedLobbyIsListedWithItsSettings()
		{
			Mp.Host();
			RemotePeer aBob = new RemotePeer("Bob");
			LobbyData aLobby = null;
			aBob.As(() =>
			{
				SteamMatchmaking.RequestLobbyList();
				SteamAPI.RunCallbacks();
				aLobby = Kernel.Multiplayers.GetLobbyData(SteamMatchmaking.GetLobbyByIndex(0));
			});

			Assert.Equal(Kernel.Multiplayers.LobbyID, aLobby.ID);
			Assert.EndsWith(" World", aLobby.name);
			Assert.Equal("secret", aLobby.password);
			Assert.Equal(new int[] { 8, 1, 5555 }, new int[] { aLobby.numPlayersMax, aLobby.numPlayers, aLobby.hostPort });
			Assert.Equal(Kernel.Multiplayers.GetSteamID(), aLobby.ownerID);
			Assert.Equal(Kernel.Version.GetShort(), aLobby.gameVersion);
			Assert.False(aLobby.isBanned);
		}

		// J40: the host bans Bob in the diplomacy sheet (his class's place in his team, the ban, Yes)
		[Fact]
		public void BannedPlayerIsKickedAndCannotJoinAgain()
		{
			RemotePeer aBob;
			// Bob's game hears it is banned
			Assert.True(KickedBy("ButtonBan", out aBob));

			// The lobby as Bob's server list sees it: banned, not joinable
			LobbyData aLobby = null;
			bool aJoinable = true;
			aBob.As(() =>
			{
				aLobby = Kernel.Multiplayers.GetLobbyData(Kernel.Multiplayers.LobbyID);
				aJoinable = Kernel.Multiplayers.IsServerJoinable(aLobby);
			});
			Assert.True(aLobby.isBanned);
			Assert.False(aJoinable);
		}

		// J40: the host removes Bob in the diplomacy sheet (its remove, Yes): Bob's game hears it is kicked, not banned
		[Fact]
		public void RemovedPlayerIsKicked()
		{
			RemotePeer aBob;
			Assert.False(KickedBy("ButtonDelete", out aBob));
			Assert.DoesNotContain("[Exception]", Game.Log);
		}

		/// <summary>Bob joined the hosted game; the host picks him in the diplomacy sheet and presses theButton, then Yes.
		/// Whether Bob's game hears it is banned (the kick's RPC names him).</summary>
		private static bool KickedBy(string theButton, out RemotePeer theBob)
		{
			Mp.Host();
			theBob = new RemotePeer("Bob");
			theBob.Join(Kernel.Multiplayers.LobbyID);
			theBob.ReceiveWorld();

			Game.Feed("action Journal", "wait 2", "click mTabs/Diplomacy", "wait 2", "click Team1/Player2", "wait 1", "click " + theButton, "wait 2", "click YesNoDialog/Yes", "wait 2");
			theBob.Pump();

			NetworkReader aKick = theBob.ReceivedRpcs("RpcDeletePlayer")[0];
			Assert.Equal(theBob.Id.ToString(), aKick.ReadString());
			return aKick.ReadBoolean();
		}
	}
}
