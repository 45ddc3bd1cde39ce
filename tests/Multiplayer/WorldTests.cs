using System;
using System.IO;
using System.IO.Compression;
using Steamworks;
using Xunit;
using Quavetro.Game.Base;
using Quavetro.Game.Buildings;
using Quavetro.Game.Profiles;
using Quavetro.Game.Utils;
using Tests.Support;

namespace Tests.Multiplayer
{
	using Kernel = Quavetro.Game.Kernel;

	// J130, J134: the world a joining player gets; the multiplayer data saved with the host's world and continued.
	[Collection("EngineHost")]
	public class WorldTests : IDisposable
	{
		public void Dispose()
		{
			Game.Shutdown();
		}

		// J130
		[Fact]
		public void WorldSnapshotIsSentInPartsAndUnpackedIntoTheManagers()
		{
			Mp.Host();
			RemotePeer aBob = new RemotePeer("Bob");
			aBob.Join(Kernel.Multiplayers.LobbyID);
			byte[] aWorld = aBob.ReceiveWorld();

			// The packed file, sent in 32 KB parts
			string aName = MultiplayerUpdater.WorldDataFileName(aBob.NetworkId);
			Assert.Equal(File.ReadAllBytes(Path.Combine(ProfileManager.ProfilesPath, aName)), aWorld);
			Assert.Equal((aWorld.Length + 32767) / 32768, aBob.Packets.FindAll(p => p.Key == P2P_PacketType.SaveFilePart).Count);
			string aBuildings = Entry(aWorld, "Buildings.txt");
			Assert.Equal(Kernel.GameSession.Buildings.GetData(), aBuildings);
			Assert.NotEmpty(Entry(aWorld, "Pawns.txt"));
			Assert.NotEmpty(Entry(aWorld, "MultiplayerSession.txt"));

			// The host's world goes on; unpacked as the joining game does, the snapshot gives the managers its data back
			Building aBuilding = Kernel.GameSession.Buildings.GetGroup(Game.Player.HomeLand).GetMiniBuilding(BuildingSide.Right);
			BuildingType aBefore = aBuilding.Type;
			aBuilding.CreateBuilding(BuildingType.Mill);
			Assert.NotEqual(aBuildings, Kernel.GameSession.Buildings.GetData());

			MultiplayerUpdater aUpdater = Kernel.Multiplayers.updater;
			aUpdater.SendWorldDataFileStart(aName, aWorld.Length);
			aUpdater.SendWorldDataFilePart(aWorld, aWorld.Length, 0);
			aUpdater.SendWorldDataFileEnd(aName);
			Assert.Equal(aBuildings, Kernel.GameSession.Buildings.GetData());
			Assert.Equal(aBefore, Kernel.GameSession.Buildings.GetGroup(Game.Player.HomeLand).GetMiniBuilding(BuildingSide.Right).Type);
		}

		// J134: the host's exit to the main menu saves Bob's data with its world; the slot's continue at the next start
		// hosts the game again from it
		[Fact]
		public void MultiplayerDataIsSavedAndTheHostedGameContinues()
		{
			Mp.Host();
			RemotePeer aBob = new RemotePeer("Bob");
			aBob.Join(Kernel.Multiplayers.LobbyID);
			aBob.ReceiveWorld();
			string aDirectory = Kernel.Profiles.ActiveProfile.DirectoryPath;
			Game.ExitToMainMenu();

			string aSettings = File.ReadAllText(Path.Combine(aDirectory, MultiplayerGameSettings.FileName));
			Assert.Contains("|" + aBob.Id + "|0|Berserk|", aSettings);
			Assert.Contains(aBob.Id + Environment.NewLine + "Bob", File.ReadAllText(Path.Combine(aDirectory, MultiplayerSesssionData.FileName)));

			Game.Boot(true);
			Game.Feed("click Multiplayer", "click Host", "click Slot0/Continue");
			Mp.Until<Quavetro.Game.UI.Forms.WorldSettingsDialog>();
			Game.Feed("click WorldSettings/mOkButton");
			Game.Until(() => Kernel.GameSession.Run && Game.Player != null, "session continued", 3000);
			Assert.Contains("Load all profile data...", Game.Log);
			Assert.Equal(aSettings.Trim().Split('\n')[1], Kernel.Multiplayers.gameSettings.GetSettings());
		}

		// J134: a player of the saved game (run B's next start) rejoins Hal's continued game: the lobby's data, his saved land
		// and class in it, comes as he enters, so the world settings' OK joins at once (no class chosen)
		[Fact]
		public void SavedPlayerRejoinsTheContinuedGame()
		{
			Game.Boot();
			CSteamID aMe = Kernel.Multiplayers.GetSteamID();
			RemotePeer aHal = new RemotePeer("Hal");
			CSteamID aLobby = aHal.OpenLobby("0|2|" + aHal.Id + "|0|Warrior|" + aMe + "|0|Berserk|2|2|2|2|0", "2|" + aHal.Id + "|" + aMe, true);

			Game.Feed("click Multiplayer", "click Join", "wait 2", "click joinButton", "wait 2", "text mPassword secret", "click ServerPasswordDialog/Yes");
			Mp.Until<Quavetro.Game.UI.Forms.WorldSettingsDialog>();
			Game.Feed("wait 2", "click WorldSettings/mOkButton", "wait 2");
			Assert.Contains("Joining game " + aHal.Id, Game.Log);
			aHal.Accept(3);
			Game.Frames(3);
			Assert.Contains("Connected to server! ID = 3", Game.Log);
			Assert.DoesNotContain("[Exception]", Game.Log);
		}

		private static string Entry(byte[] theZip, string theName)
		{
			using (ZipArchive aZip = new ZipArchive(new MemoryStream(theZip)))
			{
				foreach (ZipArchiveEntry aEntry in aZip.Entries)
				{
					if (aEntry.Name == theName)
					{
						using (StreamReader aReader = new StreamReader(aEntry.Open()))
						{
							return aReader.ReadToEnd();
						}
					}
				}
			}
			return null;
		}
	}
}
