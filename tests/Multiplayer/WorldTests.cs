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

	// J130, J134: the world a joining player gets; the multiplayer data saved with the host's world.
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

		// J134
		[Fact]
		public void MultiplayerDataIsSavedWithTheWorld()
		{
			Mp.Host();
			RemotePeer aBob = new RemotePeer("Bob");
			aBob.Join(Kernel.Multiplayers.LobbyID);
			aBob.ReceiveWorld();
			Kernel.Multiplayers.BanPlayer(aBob.Id);

			Assert.True(Kernel.Profiles.SaveProfile());
			string aDirectory = Kernel.Profiles.ActiveProfile.DirectoryPath;
			string[] aSettings = File.ReadAllLines(Path.Combine(aDirectory, MultiplayerGameSettings.FileName));
			Assert.Equal(Kernel.Multiplayers.gameSettings.GetSettings(), aSettings[aSettings.Length - 1]);
			Assert.EndsWith("|1|" + aBob.Id, aSettings[aSettings.Length - 1]);
			string aSession = File.ReadAllText(Path.Combine(aDirectory, MultiplayerSesssionData.FileName));
			Assert.Contains(aBob.Id + Environment.NewLine + "Bob", aSession);

			// A new settings block of the session reads them back
			MultiplayerGameSettings aLoaded = new MultiplayerGameSettings();
			((Engine.Common.IChild)aLoaded).Parent = Kernel.GameSession;
			Assert.True(aLoaded.Load());
			Assert.True(aLoaded.IsBanned(aBob.Id));
			Assert.Equal(Kernel.Multiplayers.GetSteamID(), aLoaded.players[0].ID);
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
