/*
 * Keeps a networked game session in step across peers. It tracks a connection state, packs the
 * host's world state into a zip archive and sends it in 32 KB chunks so a joining client can
 * rebuild its session from it. It also routes numbered multiplayer events to handlers.
 * SendServerEvent handles requests the server has to settle, such as loot and trap pickup, chest
 * and building-button locks, and hits on castles, buildings and plants, and often rebroadcasts the
 * outcome. SendEvent applies those broadcasts on each peer, and many of its handlers skip events
 * whose sender is the local network ID. Scene ownership and dungeon floor ranges are recomputed on
 * the server whenever players enter, leave or disconnect, and SetMultiplayerManager has to run
 * before any method that uses the manager.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using UnityEngine;
using UnityEngine.Networking;
using Ionic.Zip;
using Engine.IO;
using Engine.Common;
using Quavetro.Game.Actors;
using Quavetro.Game.Base;
using Quavetro.Game.Bot;
using Quavetro.Game.Buildings;
using Quavetro.Game.Chests;
using Quavetro.Game.Fauna;
using Quavetro.Game.Flora;
using Quavetro.Game.Loots;
using Quavetro.Game.Players;
using Quavetro.Game.Profiles;
using Quavetro.Game.Rpgs;
using Quavetro.Game.Scenes;
using Quavetro.Game.Settings;
using Quavetro.Game.Traps;
using Quavetro.Game.UI.Forms;
using Building = Quavetro.Game.Buildings.Building;
using Creature = Quavetro.Game.Fauna.Creature;
using Plant = Quavetro.Game.Flora.Plant;
using Trap = Quavetro.Game.Traps.Trap;
using Troop = Quavetro.Game.Fauna.Troop;
using Workshop = Quavetro.Game.Scenes.Workshop;
using Actor = Quavetro.Game.Actors.Actor;

namespace Quavetro.Game.Utils
{
	/// <summary>
	/// Unity networking component that holds per-session multiplayer state, namely the connection
	/// state, the world-transfer buffer, building-button locks and pending local callbacks, and
	/// dispatches incoming events to private handlers.
	/// </summary>
	public class MultiplayerUpdater : NetworkBehaviour
	{
		/// <summary>
		/// Connection lifecycle. IsConnected is true only in LOADING and RUNNING, so Update, the
		/// land and scene hooks and both event dispatchers do nothing in the other states.
		/// </summary>
		public enum ServerStateID
		{
			NONE,
			STARTING,
			CONNECTING,
			LOADING,
			RUNNING,
			PAUSE,
			ERROR
		}

		/// <summary>
		/// Manager supplied by SetMultiplayerManager. Update skips ticking it while it is null, and
		/// the other methods that use it expect it to be set.
		/// </summary>
		private MultiplayerManager mm;
		private ServerStateID serverState = ServerStateID.NONE;

		public ServerStateID ServerState
		{
			get { return serverState; }
			set { serverState = value; }
		}

		public bool IsConnected
		{
			get { return serverState == ServerStateID.LOADING || serverState == ServerStateID.RUNNING; }
		}

		/// <summary>
		/// True only once GenerateWorld has finished setup and set RUNNING; during LOADING the
		/// session already counts as connected but not as running.
		/// </summary>
		public bool IsRunning
		{
			get { return serverState == ServerStateID.RUNNING; }
		}

		public int viewID;
		/// <summary>
		/// Receive-side transfer state: SendWorldDataFileStart sets the name and allocates the
		/// buffer, SendWorldDataFilePart fills it at offsets, and SendWorldDataFileEnd writes and
		/// unpacks it, so the calls must come in that order.
		/// </summary>
		string worldDataFile;
		byte[] worldDataFileContents;

		/// <summary>
		/// Server-side lock table for building buttons. It is keyed by scene (a Location cast to
		/// int), and each value has seven slots indexed by MP_BuildingButton. A slot holds the
		/// network ID of the player currently using that button, or -1 when free. Only the scenes
		/// added in the constructor have entries, so buttons in any other scene are never locked.
		/// </summary>
		Dictionary<int, int[]> 		buildingButtons = new Dictionary<int, int[]>();
		/// <summary>
		/// Local callback waiting for the server's answer to a button request; a non-null value
		/// means a request is still outstanding and a second press is refused.
		/// </summary>
		SimpleAction				onBuildingButtonPress;
		/// <summary>
		/// Button whose window the local player has open, paired with onBuildingWindowClose, which
		/// closes that window when another player is granted the same button.
		/// </summary>
		MP_BuildingButton			buildingButton;
		SimpleAction				onBuildingWindowClose;
		/// <summary>
		/// Local chest callbacks stored by OnChestOpen and invoked by ChestOpen when the server's
		/// verdict arrives; they are kept until the next OnChestOpen replaces them.
		/// </summary>
		SimpleAction				onChestOpen;
		SimpleAction				onChestOpenFail;

		/// <summary>
		/// Registers the eight scenes that have lockable building buttons, seven slots each. The
		/// new arrays are zero-filled, so ClearBuildingButtonsState must follow; otherwise every
		/// slot would read as held by network ID 0.
		/// </summary>
		public MultiplayerUpdater()
		{
			buildingButtons.Add(11, new int[7]);
			buildingButtons.Add(19, new int[7]);
			buildingButtons.Add(8, new int[7]);
			buildingButtons.Add(16, new int[7]);
			buildingButtons.Add(9, new int[7]);
			buildingButtons.Add(17, new int[7]);
			buildingButtons.Add(10, new int[7]);
			buildingButtons.Add(18, new int[7]);
			ClearBuildingButtonsState();
		}

		public void SetMultiplayerManager(MultiplayerManager m)
		{
			mm = m;
		}

		/// <summary>
		/// Unity per-frame hook: forwards the frame's delta time to the manager only while
		/// connected and a manager is set.
		/// </summary>
		public void Update()
		{
			if (IsConnected && mm != null)
			{
				mm.Update(UnityEngine.Time.deltaTime);
			}
		}

		/// <summary>
		/// Full reset for leaving a session: state back to NONE, all scene and actor handlers
		/// unhooked, registered player-updater objects destroyed and every button lock freed.
		/// </summary>
		public void Clear()
		{
			serverState = ServerStateID.NONE;
			RemoveEventHandlers();
			ClearPlayers();
			ClearBuildingButtonsState();
		}

		/// <summary>
		/// Locks a button (state false stores the player's ID) or releases it (state true stores
		/// -1). The scene comes from the player's current location rather than from a parameter,
		/// and unknown players or scenes missing from the table leave the table unchanged.
		/// </summary>
		void EnableBuildingButton(int player_id, MP_BuildingButton id, bool state)
		{
			UnityEngine.Debug.Log(string.Format("EnableBuildingButton {0} {1} {2}", id, player_id, state));
			MultiplayerPlayerData p = Kernel.Multiplayers.FindPlayer(player_id);
			if (p == null)
			{
				return;
			}
			Player player = p.player;
			int scene = (int)player.Location;
			if (buildingButtons.ContainsKey(scene))
			{
				UnityEngine.Debug.Log("OK");
				buildingButtons[scene][(int)id] = (state) ? -1 : player_id;
			}
		}

		/// <summary>
		/// Decides whether player_id may take the button. A slot already held by the caller is
		/// freed and granted; a free slot is granted; an owner that cannot be found is granted
		/// without freeing the slot; an owner with no Player or in another location has the slot
		/// freed and the caller is granted. Only an owner still in this scene blocks. Example: the
		/// slot holds 5 and player 5 has moved on, so a request from 7 frees the slot and returns
		/// true.
		/// </summary>
		bool IsBuildinButtonEnabled(int scene, MP_BuildingButton id, int player_id)
		{
			if (buildingButtons.ContainsKey(scene))
			{
				int owner = buildingButtons[scene][(int)id];
				if (owner == player_id)
				{
					owner = -1;
					buildingButtons[scene][(int)id] = -1;
				}
				if (owner != -1)
				{
					MultiplayerPlayerData p = Kernel.Multiplayers.FindPlayer(owner);
					if (p == null)
					{
						return true;
					}
					Player player = p.player;
					if (player == null || player.Location != (Location)scene)
					{
						buildingButtons[scene][(int)id] = -1;
						return true;
					}
					return false;
				}
				return true;
			}
			return true;
		}

		/// <summary>
		/// Marks every slot of every registered scene as free (-1).
		/// </summary>
		void ClearBuildingButtonsState()
		{
			foreach (var pair in buildingButtons)
			{
				for (int i = 0; i < pair.Value.Length; ++i)
				{
					pair.Value[i] = -1;
				}
			}
		}

		/// <summary>
		/// Re-registers the manager's player events, then reloads the MultiplayerPlayerUpdater on
		/// each registered object; destroyed objects and objects without that component are
		/// skipped.
		/// </summary>
		public void Reload()
		{
			mm.SetPlayerEvents();
			foreach (var p in playerUpdaters)
			{
				if (p != null)
				{
					MultiplayerPlayerUpdater pu = p.GetComponent<MultiplayerPlayerUpdater>();
					if (pu != null)
					{
						pu.Reload();
					}
				}
			}
		}

		/// <summary>
		/// Server only. Rebuilds the archive for this player and sends the first chunk at offset 0;
		/// SendWorldDataFile sends one chunk per call, so the rest of the file needs further calls
		/// with larger offsets.
		/// </summary>
		public void SendDataToPlayer(int playerId)
		{
			if (!mm.IsServer())
			{
				return;
			}
			PackWorldData(playerId);
			SendWorldDataFile(playerId, 0);
		}

		/// <summary>
		/// Writes the text state of each session subsystem to its own file in a temporary folder,
		/// zips that folder into the per-player archive named by WorldDataFileName, then deletes
		/// the folder. Folder and archive names include the player ID, so packs for different
		/// players do not overwrite each other. The file names must match the ones
		/// SendWorldDataFileEnd reads back.
		/// </summary>
		void PackWorldData(int playerId = 0)
		{
			UnityEngine.Debug.Log("PackWorldData");
			string world = PathEx.Combine(Kernel.Profiles.ActiveProfile.DirectoryPath, "Temp_" + playerId);
			// Any folder left from an earlier pack is removed so stale files never end up in the
			// archive.
			if (Directory.Exists(world))
			{
				Directory.Delete(world, true);
			}
			Directory.CreateDirectory(world);

			SaveWorldData("dungeons.txt", Kernel.GameSession.Dungeons.GetDungeonsData(), world);
			SaveWorldData("dungeonGrids.txt", Kernel.GameSession.Dungeons.GetGridData(), world);
			SaveWorldData("floraGrids.txt", Kernel.GameSession.Flora.GetGridData(), world);
			SaveWorldData("Teams.txt", Kernel.GameSession.Teams.GetData(), world);
			SaveWorldData("Stories.txt", Kernel.GameSession.Stories.GetData(), world);
			SaveWorldData("MailBoxes.txt", Kernel.GameSession.MailBoxes.GetData(), world);
			SaveWorldData("Journals.txt", Kernel.GameSession.Journals.GetData(), world);
			SaveWorldData("DayCycle.txt", Kernel.GameSession.GameTimer.GetData(), world);
			SaveWorldData("Packs.txt", Kernel.GameSession.Packs.GetData(), world);
			SaveWorldData("Inventories2.txt", Kernel.GameSession.Inventories.GetData(), world);
			SaveWorldData("Chests.txt", Kernel.GameSession.Chests.GetData(), world);
			SaveWorldData("Storages.txt", Kernel.GameSession.Storages.GetData(), world);
			SaveWorldData("Traps.txt", Kernel.GameSession.Traps.GetData(), world);
			SaveWorldData("Flora.txt", Kernel.GameSession.Flora.GetData(), world);
			SaveWorldData("Enemy.txt", Kernel.GameSession.Fauna.GetData(), world);
			SaveWorldData("Lands.txt", Kernel.GameSession.Lands.GetData(), world);
			SaveWorldData("Buildings.txt", Kernel.GameSession.Buildings.GetData(), world);
			SaveWorldData("Pawns.txt", Kernel.GameSession.Actors.GetData(), world);
			SaveWorldData("statistics.txt", Kernel.GameSession.Statistics.GetData(), world);
			SaveWorldData("Loot.txt", Kernel.GameSession.Loots.GetData(), world);
			SaveWorldData("MultiplayerSession.txt", mm.SessionData.GetData(), world);

			// The archive goes to ProfilesPath rather than the profile folder. An existing archive
			// is deleted first so the ZipFile does not carry over entries from the previous pack.
			string archive = PathEx.Combine(ProfileManager.ProfilesPath, MultiplayerUpdater.WorldDataFileName(playerId));
			if(File.Exists(archive))
			{
				File.Delete(archive);
			}
			ZipFile zip = new ZipFile(archive);
			// Adds the folder's files at the archive root, which is where the receiver's
			// LoadWorldData calls look for them after extraction.
			zip.AddDirectory(world);		
			zip.Save();
			Directory.Delete(world, true);
		}

		/// <summary>
		/// Creates or overwrites one state file with the given text.
		/// </summary>
		void SaveWorldData(string file_name, string data, string path)
		{
			StreamWriter w = new StreamWriter(PathEx.Combine(path, file_name));
			w.Write(data);
			w.Close();
		}

		/// <summary>
		/// Returns a whole state file as text; a missing file makes StreamReader throw.
		/// </summary>
		string LoadWorldData(string file_name, string path)
		{
			UnityEngine.Debug.Log("Loading " + file_name);
			StreamReader w = new StreamReader(PathEx.Combine(path, file_name));
			string res = w.ReadToEnd();
			w.Close();
			return res;
		}

		/// <summary>
		/// Archive name shared by sender and receiver, e.g. player 3 gives "net_data_3.nfh"; the
		/// default 0 gives "net_data_0.nfh".
		/// </summary>
		public static string WorldDataFileName(int playerId = 0)
		{
			return "net_data_" + playerId + ".nfh";
		}

		/// <summary>
		/// Sends one chunk of the player's archive. The whole file is read on every call, and the
		/// packet is the int offset, the int chunk length and the int total size followed by the
		/// chunk bytes. It does nothing if the player is unknown or the archive does not exist.
		/// </summary>
		public void SendWorldDataFile(int playerId, int offset)
		{
			MultiplayerPlayerData p = mm.FindPlayer(playerId);
			if (p == null)
			{
				return;
			}
			string archive = PathEx.Combine(ProfileManager.ProfilesPath, MultiplayerUpdater.WorldDataFileName(playerId));
			if (!File.Exists(archive))
			{
				UnityEngine.Debug.Log("Error: " + archive + " not found!");
				return;
			}
			byte[] file = File.ReadAllBytes(archive);
			int totalSize = file.Length;
			UnityEngine.Debug.Log("Sending save file " + totalSize + " bytes offset " + offset);
			const int BLOCK_SIZE = 32768;
			// Chunk length is a full 32768 bytes while more than that remains past offset,
			// otherwise the remainder. Example for a 100000-byte file: offsets 0, 32768 and 65536
			// send 32768 bytes each, and offset 98304 sends 1696.
			int block = (offset < file.Length - BLOCK_SIZE) ? BLOCK_SIZE : (file.Length - offset);
			// The 2 KB starting capacity is only a hint; the stream grows to hold the full chunk.
			MemoryStream stream = new MemoryStream(1024 * 2);
			BinaryWriter w = new BinaryWriter(stream);

			w.Write(offset);
			w.Write(block);
			w.Write(totalSize);
			w.Write(file, offset, block);
			byte[] res = stream.ToArray();
			// The packet is addressed to p.ID from the player record, not to the playerId
			// parameter.
			mm.SendP2PPacket(p.ID, P2P_PacketType.SaveFilePart, res, res.Length, 0);
		}

		/// <summary>
		/// Receive side: remembers the archive name and allocates a buffer of the announced total
		/// size; it must run before any part arrives.
		/// </summary>
		public void SendWorldDataFileStart(string file_name, int size)
		{
			UnityEngine.Debug.Log("Receiving " + file_name + " " + size + " bytes");
			worldDataFile = file_name;
			worldDataFileContents = new byte[size];
		}

		/// <summary>
		/// Receive side, after all parts: writes the buffer to ProfilesPath under the announced
		/// name, unzips it into a "Temp" folder, hands each file to its subsystem's SetData, then
		/// deletes the folder. Files are read by name, so the order here need not match
		/// PackWorldData. If a file is missing the load stops there, with the earlier subsystems
		/// already replaced.
		/// </summary>
		public void SendWorldDataFileEnd(string file_name)
		{
			if (!Directory.Exists(ProfileManager.ProfilesPath))
			{
				Directory.CreateDirectory(ProfileManager.ProfilesPath);
			}

			string archive = PathEx.Combine(ProfileManager.ProfilesPath, worldDataFile);
			File.WriteAllBytes(archive, worldDataFileContents);

			// A leftover extraction folder is cleared so only this archive's files are read.
			string world = PathEx.Combine(ProfileManager.ProfilesPath, "Temp");
			if (Directory.Exists(world))
			{
				Directory.Delete(world, true);
			}
			Directory.CreateDirectory(world);
			string zipPath = archive;
			ZipFile zip = new ZipFile(zipPath);
			zip.ExtractAll(world);
			zip.Dispose();

			Kernel.GameSession.Dungeons.SetDungeonsData(LoadWorldData("dungeons.txt", world));
			Kernel.GameSession.Dungeons.SetGridData(LoadWorldData("dungeonGrids.txt", world));
			Kernel.GameSession.Flora.SetGridData(LoadWorldData("floraGrids.txt", world));
			Kernel.GameSession.Teams.SetData(LoadWorldData("Teams.txt", world));
			Kernel.GameSession.MailBoxes.SetData(LoadWorldData("MailBoxes.txt", world));
			Kernel.GameSession.Stories.SetData(LoadWorldData("Stories.txt", world));
			Kernel.GameSession.Journals.SetData(LoadWorldData("Journals.txt", world));
			Kernel.GameSession.GameTimer.SetData(LoadWorldData("DayCycle.txt", world));
			Kernel.GameSession.Packs.SetData(LoadWorldData("Packs.txt", world));
			Kernel.GameSession.Storages.SetData(LoadWorldData("Storages.txt", world));
			Kernel.GameSession.Inventories.SetData(LoadWorldData("Inventories2.txt", world));
			Kernel.GameSession.Chests.SetData(LoadWorldData("Chests.txt", world));
			Kernel.GameSession.Traps.SetData(LoadWorldData("Traps.txt", world));
			Kernel.GameSession.Flora.SetData(LoadWorldData("Flora.txt", world));
			Kernel.GameSession.Fauna.SetData(LoadWorldData("Enemy.txt", world));
			// Runs right after the fauna data is replaced and before lands, buildings and actors
			// are loaded.
			Kernel.GameSession.Fauna.Grids.Load();
			Kernel.GameSession.Lands.SetData(LoadWorldData("Lands.txt", world));
			Kernel.GameSession.Buildings.SetData(LoadWorldData("Buildings.txt", world));
			Kernel.GameSession.Actors.SetData(LoadWorldData("Pawns.txt", world));
			Kernel.GameSession.Statistics.SetData(LoadWorldData("statistics.txt", world));
			Kernel.GameSession.Loots.SetData(LoadWorldData("Loot.txt", world));
			mm.SessionData.SetData(LoadWorldData("MultiplayerSession.txt", world));
			Directory.Delete(world, true);
		}

		/// <summary>
		/// Copies data_size bytes from the start of data into the buffer at data_offset. The log
		/// prints offset plus size as the count received so far, which matches only when parts
		/// arrive in order; a range past the buffer end makes BlockCopy throw.
		/// </summary>
		public void SendWorldDataFilePart(byte[] data, int data_size, int data_offset)
		{
			UnityEngine.Debug.Log("Receiving " + worldDataFile + " " + (data_size + data_offset) + " / " + worldDataFileContents.Length + " bytes");
			System.Buffer.BlockCopy(data, 0, worldDataFileContents, data_offset, data_size);
		}
		
		/// <summary>
		/// Handles a lost peer. For a player index inside Players other than 0, it removes the
		/// player's view, flags the record as disconnected and, on the server, reassigns ownership
		/// of that player's scene. The server broadcasts the disconnect for any player_id, even
		/// when the index check fails.
		/// </summary>
		public void OnPlayerDisconnected(int player_id)
		{
			int index = Kernel.Multiplayers.GetPlayerIndex(player_id);
			if (index > 0 && index < Kernel.GameSession.Actors.Players.Count)
			{
				HidePlayer(Kernel.GameSession.Actors.Players[index], true);
				MultiplayerPlayerData p = Kernel.Multiplayers.FindPlayer(player_id);
				if (p != null)
				{
					p.isDisconnected = true;
				}
				if (mm.IsServer())
					FindSceneOwner((int)(Kernel.GameSession.Actors.Players[index].Location), player_id);
			}
			if (mm.IsServer())
				mm.playerUpdater.CallCmdShowPlayerDisconnected(player_id);
		}

		/// <summary>
		/// Unhooks the scene-fade and actor land and location handlers. Removing a handler that was
		/// never added is a no-op in C#, so this can run before any SetEventHandlers.
		/// </summary>
		public void RemoveEventHandlers()
		{
			Kernel.SceneLoader.FadeOutBegin -= OnPlayerSceneLeave;
			Kernel.SceneLoader.FadeInEnd -= OnPlayerSceneEnter;

			foreach (var p in Kernel.GameSession.Actors.Players)
			{
				p.LandAdded -= OnPlayerLandAddedAdd;
				p.LandRemoved -= OnPlayerLandRemovedRemove;
			}

			foreach (var bot in Kernel.GameSession.Actors.Bots)
			{
				bot.LocationChanged -= OnBotSceneChange;
				bot.LandAdded -= OnBotLandAddedAdd;
				bot.LandRemoved -= OnBotLandRemovedRemove;
			}
		}
		
		/// <summary>
		/// Removes before adding so repeated calls never subscribe twice, which would send every
		/// land change or scene move more than once.
		/// </summary>
		public void SetEventHandlers()
		{
			RemoveEventHandlers();
			Kernel.SceneLoader.FadeOutBegin += OnPlayerSceneLeave;
			Kernel.SceneLoader.FadeInEnd += OnPlayerSceneEnter;

			foreach (var p in Kernel.GameSession.Actors.Players)
			{
				p.LandAdded += OnPlayerLandAddedAdd;
				p.LandRemoved += OnPlayerLandRemovedRemove;
			}

			foreach (var bot in Kernel.GameSession.Actors.Bots)
			{
				bot.LocationChanged += OnBotSceneChange;
				bot.LandAdded += OnBotLandAddedAdd;
				bot.LandRemoved += OnBotLandRemovedRemove;
			}
		}

		/// <summary>
		/// Same remove-then-add pattern for a single player's land events.
		/// </summary>
		public void SetEventHandlers(Player player)
		{
			player.LandAdded -= OnPlayerLandAddedAdd;
			player.LandAdded += OnPlayerLandAddedAdd;
			player.LandRemoved -= OnPlayerLandRemovedRemove;
			player.LandRemoved += OnPlayerLandRemovedRemove;
		}

		/// <summary>
		/// Index of the actor in the Bots list by reference, or -1 when it is not a bot; the index
		/// is the bot ID sent over the network.
		/// </summary>
		int GetBotID(Actor p)
		{
			for (int i = 0; i < Kernel.GameSession.Actors.Bots.Count; ++i)
			{
				if (Kernel.GameSession.Actors.Bots[i] == p)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Maps an actor to a network ID. The local player gives the local network ID; any other
		/// actor is looked up in Players and its index is mapped through FindPawn. The result is -1
		/// when the actor is not found or its index has no player data.
		/// </summary>
		int GetPlayerID(Actor p)
		{
			int playerId = -1;
			if (p == Kernel.GameSession.Actors.Player)
			{
				playerId = Kernel.Multiplayers.GetNetworkID();
			}
			else
			{
				for (int i = 0; i < Kernel.GameSession.Actors.Players.Count; ++i)
				{
					if (Kernel.GameSession.Actors.Players[i] == p)
					{
						MultiplayerPlayerData pd = Kernel.Multiplayers.FindPawn(i);
						if (pd == null)
						{
							return -1;
						}
						playerId = pd.networkID;
					}
				}
			}
			return playerId;
		}

		/// <summary>
		/// Forwards a land gain as a command, but only when the actor resolves to a known player
		/// and the session is connected.
		/// </summary>
		void OnPlayerLandAddedAdd(Actor p, Land land_id)
		{
			int playerId = GetPlayerID(p);
			if (playerId == -1)
			{
				return;
			}
			UnityEngine.Debug.Log(string.Format("OnPlayerLandAddedAdd {0} {1}", playerId, land_id));
			MultiplayerPlayerData pd = Kernel.Multiplayers.FindPlayer(playerId);
			if (pd == null)
			{
				return;
			}
			if (IsConnected)
			{
				mm.playerUpdater.CallCmdAddLand(playerId, (int)land_id);
			}
		}

		/// <summary>
		/// Mirror of OnPlayerLandAddedAdd for land losses.
		/// </summary>
		void OnPlayerLandRemovedRemove(Actor p, Land land_id)
		{
			int playerId = GetPlayerID(p);
			if (playerId == -1)
			{
				return;
			}
			UnityEngine.Debug.Log(string.Format("OnPlayerLandRemovedRemove {0} {1}", playerId, land_id));
			MultiplayerPlayerData pd = Kernel.Multiplayers.FindPlayer(playerId);
			if (pd == null)
			{
				return;
			}
			if (IsConnected)
			{
				mm.playerUpdater.CallCmdRemoveLand(playerId, (int)land_id);
			}
		}

		/// <summary>
		/// Bot land gains are sent with the bot's index in Bots as its ID; actors that are not bots
		/// are ignored.
		/// </summary>
		void OnBotLandAddedAdd(Actor p, Land land_id)
		{
			int botId = GetBotID(p);
			if (botId == -1)
			{
				return;
			}
			UnityEngine.Debug.Log(string.Format("OnBotAddLand {0} {1}", botId, land_id));
			if (IsConnected)
			{
				mm.playerUpdater.CallCmdBotAddLand(botId, (int)land_id);
			}
		}

		void OnBotLandRemovedRemove(Actor p, Land land_id)
		{
			int botId = GetBotID(p);
			if (botId == -1)
			{
				return;
			}
			UnityEngine.Debug.Log(string.Format("OnBotLandRemovedRemove {0} {1}", botId, (Location)land_id));
			if (IsConnected)
			{
				mm.playerUpdater.CallCmdBotRemoveLand(botId, (int)land_id);
			}
		}

		void UpdateMainMapFlags()
		{
			var sceneSettings = Kernel.GameSystem.SceneSettings;
			if (sceneSettings == null)
			{
				return;
			}
			var mainMap = sceneSettings.GetComponent<MainMap>();
			if (mainMap == null)
			{
				return;
			}
		}

		/// <summary>
		/// Runs at the end of the scene fade-in and reports the local player's network ID, new
		/// location and position.
		/// </summary>
		void OnPlayerSceneEnter(SceneLoader theLoader)
		{
			UnityEngine.Debug.Log("OnPlayerSceneEnter");
			if (IsConnected)
			{
				mm.playerUpdater.CallCmdSceneEnter(mm.GetNetworkID(), (int)theLoader.location, Kernel.GameSession.Actors.Player.Position);
			}
		}

		/// <summary>
		/// Reports a bot's move with its index, new and previous location, and the local network ID
		/// as sender.
		/// </summary>
		void OnBotSceneChange(Actor data, Location prev_scene)
		{
			UnityEngine.Debug.Log("OnBotSceneChange " + data.Location.ToString() + " " + prev_scene.ToString());
			int botId = -1;
			for (int i = 0; i < Kernel.GameSession.Actors.Bots.Count; ++i)
			{
				if (Kernel.GameSession.Actors.Bots[i] == data)
				{
					botId = i;
					break;
				}
			}
			if (botId != -1)
			{
				if (IsConnected)
				{
					mm.playerUpdater.CallCmdBotSceneChange(botId, (int)data.Location, (int)prev_scene, mm.GetNetworkID());
				}
			}
		}

		/// <summary>
		/// Runs at the start of the scene fade-out. Leaving for the main menu sends nothing.
		/// UpdatePosition runs before the send so the command carries the position at the moment of
		/// leaving.
		/// </summary>
		void OnPlayerSceneLeave(SceneLoader theLoader)
		{
			if (theLoader.NextLocation == Location.MainMenu)
			{
				return;
			}

			Player player = Kernel.GameSession.Actors.Player;
			player.UpdatePosition();
			if (IsConnected)
			{
				mm.playerUpdater.CallCmdSceneLeave(mm.GetNetworkID(), (int)theLoader.NextLocation, (int)theLoader.location, player.Position);
			}
		}

		void SendWorldData(string id, string data)
		{
		}

		/// <summary>
		/// Objects registered through AddPlayerUpdater; Reload calls into them and ClearPlayers
		/// destroys them.
		/// </summary>
		List<GameObject> playerUpdaters = new List<GameObject>();

		public void AddPlayerUpdater(GameObject player)
		{
			playerUpdaters.Add(player);
		}

		void ClearPlayers()
		{
			foreach (var p in playerUpdaters)
			{
				Destroy(p);
			}
			playerUpdaters.Clear();
		}

		/// <summary>
		/// Hiding destroys the player's view object. Showing creates a view only when none exists
		/// and the manager can resolve the player's ID, using the "Player" prefab for the local
		/// network ID and "PlayerPeople" otherwise. The Soul object, if any, is toggled in both
		/// cases.
		/// </summary>
		public void HidePlayer(Player p, bool hide)
		{
			if(hide)
			{
				if(p.Transform != null)
				{
					Destroy(p.Transform.gameObject);
				}
			}
			else
			{
				int playerId = -1;
				bool playerIsLocal = false;
				if (p.Transform == null && mm.FindPlayerID(p, out playerId, out playerIsLocal))
				{
					UnityEngine.Debug.Log("Instantiate player " + playerId);
					Kernel.GameSession.Actors.InstatiatePlayer(p, playerId == mm.GetNetworkID() ? "Player" : "PlayerPeople");
				}
			}
			if(p.Soul != null)
			{
				p.Soul.gameObject.SetActive(!hide);
			}
		}

		/// <summary>
		/// Finishes setting up a freshly created world: marks the profile's world as created, gives
		/// the local player its starting lands, hooks the event handlers and starts the profile.
		/// RUNNING is set last, after all of that.
		/// </summary>
		public void GenerateWorld()
		{
			UnityEngine.Debug.Log("GenerateWorld");
			Profile profile = Kernel.Profiles.ActiveProfile;
			if (profile != null)
			{
				profile.WorldCreated = true;
			}

			MultiplayerPlayerData p = mm.FindPlayer(mm.GetNetworkID());
			if (p != null)
			{
				mm.InitPlayerLands(p);
			}
			SetEventHandlers();
			OnGameReady();

			serverState = ServerStateID.RUNNING;
		}

		/// <summary>
		/// The server starts the regular profile and clients start a client profile; the loading
		/// text is turned off in both cases.
		/// </summary>
		public void OnGameReady()
		{
			if (mm.IsServer())
			{
				Kernel.Profiles.StartProfile();
			}
			else
			{
				Kernel.Profiles.StartClientProfile();
			}
			Kernel.Multiplayers.EnableLoadingText(false, true);
		}

		/// <summary>
		/// Refreshes a remote player's view after a weapon change by invalidating its ActorView
		/// state. Players without a view are skipped, and the received values are not stored here.
		/// </summary>
		void SetActiveWeapon(int weapon_type, int player_id)
		{
			Player p = GetPlayer(player_id);
			if (p == null)
			{
				return;
			}

            if (p.Transform != null)
			{
				ActorBehaviour pav = p.Transform.GetComponent<ActorBehaviour>();
				if (pav != null && pav.ActorView != null)
				{
					pav.ActorView.InvalidateState();
				}
			}
		}

		/// <summary>
		/// Same view refresh as SetActiveWeapon.
		/// </summary>
		void SetWeapon(int type, string id, int player_id)
		{
			Player p = GetPlayer(player_id);
			if (p == null)
			{
				return;
			}

			if (p.Transform != null)
			{
				ActorBehaviour pav = p.Transform.GetComponent<ActorBehaviour>();
				if (pav != null && pav.ActorView != null)
				{
					pav.ActorView.InvalidateState();
				}
			}
		}

		/// <summary>
		/// Same view refresh as SetActiveWeapon.
		/// </summary>
		void SetWeaponArrow(string id, int player_id)
		{
			Player p = GetPlayer(player_id);
			if (p == null)
			{
				return;
			}

			if (p.Transform != null)
			{
				ActorBehaviour pav = p.Transform.GetComponent<ActorBehaviour>();
				if (pav != null && pav.ActorView != null)
				{
					pav.ActorView.InvalidateState();
				}
			}
		}

		/// <summary>
		/// Logs the change and refreshes the player's view as SetActiveWeapon does.
		/// </summary>
		void SetAmmunition(int type, string id, int player_id)
		{
			UnityEngine.Debug.Log(string.Format("SetAmmunition {0} {1} player {2}", (ArmorType)type, id, player_id));
			Player p = GetPlayer(player_id);
			if (p == null)
			{
				return;
			}

			if (p.Transform != null)
			{
				ActorBehaviour pav = p.Transform.GetComponent<ActorBehaviour>();
				if (pav != null && pav.ActorView != null)
				{
					pav.ActorView.InvalidateState();
				}
			}
		}

		/// <summary>
		/// bot_id is used directly as an index into Bots, so an out-of-range value throws rather
		/// than returning.
		/// </summary>
		void SetBotAmmunition(int type, string id, int bot_id)
		{
			UnityEngine.Debug.Log(string.Format("SetBotAmmunition {0} {1} id {2}", (ArmorType)type, id, bot_id));
			BotPlayer p = Kernel.GameSession.Actors.Bots[bot_id];
			if (p == null)
			{
				return;
			}

			if (p.Transform != null)
			{
				ActorBehaviour pav = p.Transform.GetComponent<ActorBehaviour>();
				if (pav != null && pav.ActorView != null)
				{
					pav.ActorView.InvalidateState();
				}
			}
		}

		/// <summary>
		/// Applied only by the peer whose network ID matches, and always to its own local player.
		/// </summary>
		void AddPlayerExperience(int field, int value, int player_id)
		{
			if (player_id != Kernel.Multiplayers.GetNetworkID())
			{
				return;
			}

			Actor p = Kernel.GameSession.Actors.Player;
			p.Experience.AddSkillExperience((SkillType)field, value, true);
		}

		/// <summary>
		/// Sets an absolute skill value on the sender's Player record on each peer.
		/// </summary>
		void SetPlayerExperience(int field, int value, int player_id)
		{
			Player p = GetPlayer(player_id);
			if (p == null)
			{
				return;
			}
			p.Experience.SetSkillExperience((SkillType)field, value);
		}

		/// <summary>
		/// Ignores the echo of the local player's own money and copies the value onto the remote
		/// player's record.
		/// </summary>
		void SetPlayerMoney(int money, int player_id)
		{
			if (player_id == Kernel.Multiplayers.GetNetworkID())
			{
				return;
			}

			Player p = GetPlayer(player_id);
			if (p == null)
			{
				return;
			}
			p.Money = money;
		}

		/// <summary>
		/// For players, an ID that does not resolve falls back to the local player. For bots,
		/// player_id is taken as an index into Bots.
		/// </summary>
		void SetPlayerLoser(bool loser, int player_id, bool is_bot)
		{
			if (!is_bot)
			{
				Player p = GetPlayer(player_id);
				if (p == null)
				{
					p = Kernel.GameSession.Actors.Player;
				}
				p.SetLoser(loser);
			}
			else
			{
				BotPlayer p = Kernel.GameSession.Actors.Bots[player_id];
				p.SetLoser(loser);
			}
		}

		void SetPlayerPet(string id, int player_id)
		{
			UnityEngine.Debug.Log("Set player pet " + player_id + " " + id);
			if (player_id == Kernel.Multiplayers.GetNetworkID())
			{
				UnityEngine.Debug.Log("Skip");
				return;
			}

			Player p = GetPlayer(player_id);
			if (p == null)
			{
				return;
			}
			ActorBehaviour paw = p.ActorBehaviour;
		}

		/// <summary>
		/// Mirrors a remote player's dragon availability; the local player's own echo is ignored.
		/// </summary>
		void SetPlayerDragonAvailable(bool available, int player_id)
		{
			if (player_id == Kernel.Multiplayers.GetNetworkID())
			{
				return;
			}

			Player p = GetPlayer(player_id);
			if (p == null)
			{
				return;
			}

			p.SetDragonAvailable(available);
		}

		/// <summary>
		/// Mirrors a remote player's dragon charge time; the local player's own echo is ignored.
		/// </summary>
		void SetPlayerDragonChargeTime(int time, int player_id)
		{
			if (player_id == Kernel.Multiplayers.GetNetworkID())
			{
				return;
			}

			Player p = GetPlayer(player_id);
			if (p == null)
			{
				return;
			}

			p.SetDragonChargeTime(time);
		}

		/// <summary>
		/// Sets the room level in the land's building data first. Then, if the current scene has a
		/// Workshop, it refreshes the matching room's button enabled state from IsPlayerOwner. Room
		/// types outside the four listed leave everything unchanged.
		/// </summary>
		void WorkshopSetLevel(int level, WorkshopType room_id, Land theLand)
		{
			UnityEngine.Debug.Log(string.Format("WorkshopSetLevel {0} {1} {2}", theLand.ToString(), room_id.ToString(), level));
			BuildingGroup g = Kernel.GameSession.Buildings.GetGroup(theLand);
			if (g == null)
			{
				UnityEngine.Debug.Log("(skipped)");
				return;
			}

			switch (room_id)
			{
				case WorkshopType.Alchemy: g.Alchemy.SetLevel(level); break;
				case WorkshopType.Joinery: g.Joinery.SetLevel(level); break;
				case WorkshopType.Kitchen: g.Kitchen.SetLevel(level); break;
				case WorkshopType.Smithy: g.Smithy.SetLevel(level); break;
			}

			if (Kernel.GameSystem.SceneSettings == null)
			{
				return;
			}
			var theWorkshop = Kernel.GameSystem.SceneSettings.GetComponent<Workshop>();
			if (theWorkshop == null)
			{
				return;
			}

			switch (room_id)
			{
				case WorkshopType.Alchemy:
					if (theWorkshop.alchemy != null)
					{
						WorkshopBehaviour wa = theWorkshop.alchemy.gameObject.GetComponent<WorkshopBehaviour>();
						if (wa != null)
						{
							wa.EnableButton(wa.IsPlayerOwner());
						}
					}
					break;
				case WorkshopType.Joinery:
					if (theWorkshop.joinery != null)
					{
						WorkshopBehaviour wa = theWorkshop.joinery.gameObject.GetComponent<WorkshopBehaviour>();
						if (wa != null)
						{
							wa.EnableButton(wa.IsPlayerOwner());
						}
					}
					break;
				case WorkshopType.Kitchen:
					if (theWorkshop.kitchen != null)
					{
						WorkshopBehaviour wa = theWorkshop.kitchen.gameObject.GetComponent<WorkshopBehaviour>();
						if (wa != null)
						{
							wa.EnableButton(wa.IsPlayerOwner());
						}
					}
					break;
				case WorkshopType.Smithy:
					if (theWorkshop.smithy != null)
					{
						WorkshopBehaviour wa = theWorkshop.smithy.gameObject.GetComponent<WorkshopBehaviour>();
						if (wa != null)
						{
							wa.EnableButton(wa.IsPlayerOwner());
						}
					}
					break;
			}
		}

		/// <summary>
		/// Repeats a remote player's building creation. Event blocking is switched on only around
		/// the change itself and off right after it.
		/// </summary>
		void FoodBuildingCreate(Land theLand, BuildingSide side, BuildingType type, int player_id)
		{
			if (player_id == Kernel.Multiplayers.GetNetworkID())
			{
				return;
			}

			UnityEngine.Debug.Log(string.Format("Food building create {0} {1} {2}", theLand, side, type));
			BuildingGroup g = Kernel.GameSession.Buildings.GetGroup(theLand);
			if (g == null)
			{
				UnityEngine.Debug.Log("Buildings not found!");
				return;
			}

			Building b = g.GetMiniBuilding(side);
			Kernel.Multiplayers.BlockEvents(true);
			b.CreateBuilding(type);
			Kernel.Multiplayers.BlockEvents(false);
		}

		/// <summary>
		/// Repeats a remote removal, with the same event blocking around it as FoodBuildingCreate.
		/// </summary>
		void FoodBuildingRemove(Land theLand, BuildingSide side, int player_id)
		{
			if (player_id == Kernel.Multiplayers.GetNetworkID())
			{
				return;
			}

			UnityEngine.Debug.Log(string.Format("Food building remove {0} {1}", theLand, side));
			BuildingGroup g = Kernel.GameSession.Buildings.GetGroup(theLand);
			if (g == null)
			{
				UnityEngine.Debug.Log("Buildings not found!");
				return;
			}

			Building b = g.GetMiniBuilding(side);
			Kernel.Multiplayers.BlockEvents(true);
			b.Remove();
			Kernel.Multiplayers.BlockEvents(false);
		}

		/// <summary>
		/// Repeats a remote repair; a missing building on that side is skipped.
		/// </summary>
		void FoodBuildingRepair(Land theLand, BuildingSide side, int player_id)
		{
			if (player_id == Kernel.Multiplayers.GetNetworkID())
			{
				return;
			}

			UnityEngine.Debug.Log(string.Format("Food building repair {0} {1}", theLand, side));
			BuildingGroup g = Kernel.GameSession.Buildings.GetGroup(theLand);
			if (g == null)
			{
				UnityEngine.Debug.Log("Buildings not found!");
				return;
			}

			Building b = g.GetMiniBuilding(side);
			if (b != null)
			{
				Kernel.Multiplayers.BlockEvents(true);
				b.Repair();
				Kernel.Multiplayers.BlockEvents(false);
			}
		}

		/// <summary>
		/// Repeats a remote upgrade, with the same event blocking as the other building mirrors.
		/// </summary>
		void FoodBuildingUpgrade(Land theLand, BuildingSide side, int player_id)
		{
			if (player_id == Kernel.Multiplayers.GetNetworkID())
			{
				return;
			}

			UnityEngine.Debug.Log(string.Format("Food building upgrade {0} {1} {2}", theLand, side, player_id));
			BuildingGroup g = Kernel.GameSession.Buildings.GetGroup(theLand);
			if (g == null)
			{
				UnityEngine.Debug.Log("Buildings not found!");
				return;
			}

			Building b = g.GetMiniBuilding(side);
			Kernel.Multiplayers.BlockEvents(true);
			b.Upgrade();
			Kernel.Multiplayers.BlockEvents(false);
		}

		/// <summary>
		/// data is space-separated: token 0 is the source cell's pack and token 2 the product
		/// cell's pack, while token 1 is not read here. Example: "a b c" sets source "a" and
		/// product "c". A source cell whose count is 0 after the set has its pack removed.
		/// </summary>
		void ManufactureUpdate(Land theLand, BuildingSide side, int player_id, string data)
		{
			if (player_id == Kernel.Multiplayers.GetNetworkID())
			{
				return;
			}
			string[] d = data.Split(' ');

			UnityEngine.Debug.Log(string.Format("Manufactrure update {0} {1} {2}", theLand, side, data));
			BuildingGroup g = Kernel.GameSession.Buildings.GetGroup(theLand);
			if (g == null)
			{
				UnityEngine.Debug.Log("Buildings not found!");
				return;
			}

			Building b = g.GetMiniBuilding(side);
			if (b.SourceCell != null)
			{
				b.SourceCell.SetPack(d[0]);
				if (b.SourceCell.ItemCount == 0)
				{
					b.SourceCell.RemovePack();
				}
			}
			if (b.ProductCell != null)
			{
				b.ProductCell.SetPack(d[2]);
			}
		}

		/// <summary>
		/// Server side. data is "troopId x y", parsed with the invariant culture so "12.5" reads
		/// the same under any locale. The troop is created with the pawn ID "ID_TEMP_TROOP" only
		/// when fauna and its updater exist, and its data is then sent to clients.
		/// </summary>
		void ServerCreateEnemyLoot(Location location, int loot_id, int count, string data)
		{
			UnityEngine.Debug.Log(string.Format("Create enemy from loot (server) {0} {1} {2} {3}", location, loot_id, count, data));
			string[] split = data.Split(' ');
			string troop_id = split[0];
			Vector2 pos = new Vector2(float.Parse(split[1], CultureInfo.InvariantCulture), float.Parse(split[2], CultureInfo.InvariantCulture));

			if (Kernel.GameSession.Fauna != null && Kernel.GameSession.Fauna.Updater != null)
			{
				Troop troop = Kernel.GameSession.Fauna.CreateTemporaryTroop(location, pos, troop_id, count, "ID_TEMP_TROOP");
				Kernel.Multiplayers.SendClientEvent(MultiplayerEvent.TROOP_TEMP_CREATE, (int)location, 0, 0, troop.GetData());
			}
		}

		/// <summary>
		/// Client side of TROOP_TEMP_CREATE: rebuilds the temporary troop from the data the server
		/// sent.
		/// </summary>
		void CreateTempTroop(Location location, string data)
		{
			if (Kernel.GameSession.Fauna != null)
			{
				Kernel.GameSession.Fauna.CreateTemporaryTroop(location, data);
			}
		}

		/// <summary>
		/// Server side of LOOT_DROP. setup is "lootId x y z count". It creates the loot in the
		/// dropping player's location (the local player when the ID does not resolve) and spawns a
		/// view only if that is the local player's scene. The returned ID is what the broadcast
		/// carries, so clients use the same ID.
		/// </summary>
		int CreateLoot(int player_id, string setup)
		{
			UnityEngine.Debug.Log(string.Format("CreateLoot {0} {1}", player_id, setup));
			Player p = GetPlayer(player_id);
			if (p == null)
			{
				p = Kernel.GameSession.Actors.Player;
			}

			string[] split = setup.Split(' ');
			string id_loot = split[0];
			Vector3 pos = new Vector3(float.Parse(split[1], CultureInfo.InvariantCulture), float.Parse(split[2], CultureInfo.InvariantCulture), float.Parse(split[3], CultureInfo.InvariantCulture));
			int count = int.Parse(split[4]);

			Loot loot= Kernel.GameSession.Loots.AddLoot(p.Location);
			loot.Set(id_loot, pos, 0, count);

			if (p.Location == Kernel.GameSession.Actors.Player.Location)
			{
				UnityEngine.Debug.Log("Instantiate loot");
				Kernel.GameSession.Loots.Instatiate(loot);
			}
			return loot.Id;
		}

		/// <summary>
		/// Client side of LOOT_DROP: recreates the loot under the server-assigned loot_id so IDs
		/// match across peers.
		/// </summary>
		void DropLoot(int player_id, int loot_id, string setup)
		{
			if (mm.IsServer())
			{
				return;
			}
			UnityEngine.Debug.Log("Drop loot " + setup);
			Player p = GetPlayer(player_id);
			if (p == null)
			{
				p = Kernel.GameSession.Actors.Player;
			}

			string[] split = setup.Split(' ');
			string id_loot = split[0];
			Vector3 pos = new Vector3(float.Parse(split[1], CultureInfo.InvariantCulture), float.Parse(split[2], CultureInfo.InvariantCulture), float.Parse(split[3], CultureInfo.InvariantCulture));
			int count = int.Parse(split[4]);

			Loot loot= Kernel.GameSession.Loots.AddLoot(p.Location, loot_id);
			loot.Set(id_loot, pos, 0, count);

			if (p.Location == Kernel.GameSession.Actors.Player.Location)
			{
				Kernel.GameSession.Loots.Instatiate(loot);
			}
		}

		/// <summary>
		/// Server arbitration for pickup: the first request finds IsTaken false, sets it and wins,
		/// and later requests get false until TakeLootFailed clears the flag. Example: two players
		/// grab the same loot; only the first is broadcast.
		/// </summary>
		bool TryTakeLoot(int player_id, int loot_id)
		{
			UnityEngine.Debug.Log("Try take loot " + loot_id);
			Player p = GetPlayer(player_id);
			if (p == null)
			{
				p = Kernel.GameSession.Actors.Player;
			}
			Loot loot = null;
			if (Kernel.GameSession.Loots.TryGetLoot(p.Location, loot_id, out loot))
			{
				if(!loot.IsTaken)
				{
					loot.IsTaken = true;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Runs on each peer, but only the picking player acts, and only if the loot has a view. A
		/// successful pickup broadcasts LOOT_KILL; a failed one asks the server to clear IsTaken so
		/// others can try.
		/// </summary>
		void TakeLoot(int player_id, int loot_id)
		{
			UnityEngine.Debug.Log("Take loot " + loot_id);
			Player p = GetPlayer(player_id);
			if (p == null)
			{
				p = Kernel.GameSession.Actors.Player;
			}
			Loot loot = null;
			if (Kernel.GameSession.Loots.TryGetLoot(p.Location, loot_id, out loot))
			{
				if (p == Kernel.GameSession.Actors.Player && loot.Behaviour != null)
				{
					if (loot.Behaviour.PickupRaw())
					{
						Kernel.Multiplayers.SendEvent(MultiplayerEvent.LOOT_KILL, player_id, loot_id, 0, string.Empty);
					}
					else
					{
						Kernel.Multiplayers.SendServerEvent(MultiplayerEvent.LOOT_TAKE_FAILED, player_id, loot_id, 0, string.Empty);
					}
				}
			}
		}

		/// <summary>
		/// Releases the server's IsTaken flag after a failed pickup.
		/// </summary>
		void TakeLootFailed(int player_id, int loot_id)
		{
			UnityEngine.Debug.Log("Take loot failed " + loot_id);
			Player p = GetPlayer(player_id);
			if (p == null)
			{
				p = Kernel.GameSession.Actors.Player;
			}
			Loot loot = null;
			if (Kernel.GameSession.Loots.TryGetLoot(p.Location, loot_id, out loot))
			{
				loot.IsTaken = false;
			}
		}

		/// <summary>
		/// With player_id -1 the given location is used; otherwise the player's current location
		/// replaces it. Both the view and the record are removed.
		/// </summary>
		void KillLoot(int player_id, int loot_id, int location)
		{
			UnityEngine.Debug.Log("Kill loot " + loot_id);
			if (player_id != -1)
			{
				Player p = GetPlayer(player_id);
				if (p == null)
				{
					p = Kernel.GameSession.Actors.Player;
				}
				location = (int)p.Location;
			}
			Loot loot = null;
			if (Kernel.GameSession.Loots.TryGetLoot((Location)location, loot_id, out loot))
			{
				if (loot.Behaviour != null)
				{
					Destroy(loot.Behaviour.gameObject);
				}
				Kernel.GameSession.Loots.RemoveLoot((Location)location, loot);
			}
		}

		/// <summary>
		/// Removes loot from a location given by scene name.
		/// </summary>
		void RemoveLoot(int loot_id, string scene)
		{
			Loot loot = null;
			Location location = Locations.Parse(scene);
			if (Kernel.GameSession.Loots.TryGetLoot(location, loot_id, out loot))
			{
				if (loot.Behaviour != null)
				{
					Destroy(loot.Behaviour.gameObject);
				}
				Kernel.GameSession.Loots.RemoveLoot(location, loot);
			}
		}

		/// <summary>
		/// Same first-wins arbitration as TryTakeLoot, applied to traps.
		/// </summary>
		bool TryTakeTrap(int player_id, int trap_id)
		{
			UnityEngine.Debug.Log("Try take trap " + trap_id);
			Player p = GetPlayer(player_id);
			if (p == null)
			{
				p = Kernel.GameSession.Actors.Player;
			}
			Trap trap = null;
			if (Kernel.GameSession.Traps.TryGetTrap(p.Location, trap_id, out trap))
			{
				if (!trap.IsTaken)
				{
					trap.IsTaken = true;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Same flow as TakeLoot: only the picking player with a view attempts the pickup, then
		/// either broadcasts TRAP_KILL or reports failure to the server.
		/// </summary>
		void TakeTrap(int player_id, int trap_id)
		{
			UnityEngine.Debug.Log("Take trap " + trap_id);
			Player p = GetPlayer(player_id);
			if (p == null)
			{
				p = Kernel.GameSession.Actors.Player;
			}
			Trap trap = null;
			if (Kernel.GameSession.Traps.TryGetTrap(p.Location, trap_id, out trap))
			{
				if (p == Kernel.GameSession.Actors.Player && trap.Behaviour != null)
				{
					TrapBehaviour tb = trap.Behaviour.GetComponent<TrapBehaviour>();
					if (tb != null && tb.PickUp())
					{
						Kernel.Multiplayers.SendEvent(MultiplayerEvent.TRAP_KILL, player_id, trap_id, 0, string.Empty);
					}
					else
					{
						Kernel.Multiplayers.SendServerEvent(MultiplayerEvent.TRAP_TAKE_FAILED, player_id, trap_id, 0, string.Empty);
					}
				}
			}
		}

		/// <summary>
		/// Releases the server's IsTaken flag on the trap.
		/// </summary>
		void TakeTrapFailed(int player_id, int trap_id)
		{
			UnityEngine.Debug.Log("Take trap failed " + trap_id);
			Player p = GetPlayer(player_id);
			if (p == null)
			{
				p = Kernel.GameSession.Actors.Player;
			}
			Trap trap = null;
			if (Kernel.GameSession.Traps.TryGetTrap(p.Location, trap_id, out trap))
			{
				trap.IsTaken = false;
			}
		}

		/// <summary>
		/// Destroys the trap's view and removes it from the player's location.
		/// </summary>
		void KillTrap(int player_id, int trap_id)
		{
			UnityEngine.Debug.Log("Kill trap " + trap_id);
			Player p = GetPlayer(player_id);
			if (p == null)
			{
				p = Kernel.GameSession.Actors.Player;
			}
			Trap trap = null;
			if (Kernel.GameSession.Traps.TryGetTrap(p.Location, trap_id, out trap))
			{
				if (trap.Behaviour != null)
				{
					Destroy(trap.Behaviour.gameObject);
				}
				Kernel.GameSession.Traps.RemoveTrap(p.Location, trap);
			}
		}

		/// <summary>
		/// Like KillTrap, but the record is removed through the RemoveTrap overload that takes no
		/// location.
		/// </summary>
		void RemoveTrap(int trap_id, int player_id)
		{
			UnityEngine.Debug.Log("Remove trap " + trap_id);
			Player p = GetPlayer(player_id);
			if (p == null)
			{
				p = Kernel.GameSession.Actors.Player;
			}
			Trap trap = null;
			if (Kernel.GameSession.Traps.TryGetTrap(p.Location, trap_id, out trap))
			{
				if (trap.Behaviour != null)
				{
					Destroy(trap.Behaviour.gameObject);
				}
				Kernel.GameSession.Traps.RemoveTrap(trap);
			}
		}

		/// <summary>
		/// A pawn_id of -1 means no creature is removed. A creature with a view has the view
		/// destroyed, its Hp set to 0 and DiePassive called; Unity defers Destroy to the end of the
		/// frame, so Behaviour is still usable for that call. A creature without a view just dies.
		/// The trap then records the prey and shows it.
		/// </summary>
		void TrapCatch(int trap_id, int player_id, int pawn_id, string prey_id)
		{
			UnityEngine.Debug.Log("Trap catch " + trap_id + " " + pawn_id + " " + prey_id);
			Player p = GetPlayer(player_id);
			if (p == null)
			{
				return;
			}

			if (pawn_id != -1)
			{
				Creature c = Kernel.GameSession.Fauna.GetCreature(pawn_id);
				if (c != null)
				{
					if (c.Behaviour != null && c.Behaviour.gameObject != null)
					{
						Destroy(c.Behaviour.gameObject);
						c.Hp = 0;
						c.Behaviour.DiePassive();
					}
					else
					{
						c.Die();
					}
				}
			}

			Trap trap = null;
			if (Kernel.GameSession.Traps.TryGetTrap(p.Location, trap_id, out trap))
			{
				trap.CreatureItemId = prey_id;
				// show prey
				if (trap.Behaviour != null)
				{
					var tb = trap.Behaviour.GetComponent<TrapBehaviour>();
					if (tb != null)
					{
						tb.ShowCreature();
					}
				}
			}
		}

		/// <summary>
		/// -1 for sender or receiver stands for the local player (looked up by GetSteamID). A
		/// receiver of -1 means the message is for everyone; a direct message is added to the chat
		/// only on the sender's and the receiver's peers.
		/// </summary>
		void ChatMessage(int id, string message, int sender_id)
		{
			MultiplayerPlayerData pSender = null;
			if (sender_id == -1)
			{
				pSender = Kernel.Multiplayers.FindPlayer(Kernel.Multiplayers.GetSteamID());
			}
			else
			{
				pSender = Kernel.Multiplayers.FindPlayer(sender_id);
			}
			if (pSender == null)
			{
				return;
			}

			MultiplayerPlayerData pReceiver = null;
			if (id == -1)
			{
				pReceiver = Kernel.Multiplayers.FindPlayer(Kernel.Multiplayers.GetSteamID());
			}
			else
			{
				pReceiver = Kernel.Multiplayers.FindPlayer(id);
			}
			if (pReceiver == null)
			{
				return;
			}

			if (id != -1 && Kernel.Multiplayers.GetNetworkID() != pReceiver.networkID && Kernel.Multiplayers.GetNetworkID() != pSender.networkID)
			{
				// message is not for local player
				return;
			}
			// message for local player
			Kernel.GameSession.Chat.Add(pSender.ID, pSender.name, message, true);
		}

		/// <summary>
		/// The server subtracts force from the castle and broadcasts the new Hp along with the
		/// attacker's ID as text, which CastleHit parses back. Example: Hp 100, force 15 is
		/// broadcast as 85.
		/// </summary>
		void ServerCastleHit(Land theLand, int force, int player_id)
		{
			UnityEngine.Debug.Log("ServerCastleHit " + theLand + " " + force + " " + player_id);
			BuildingGroup group = Kernel.GameSession.Buildings.GetGroup(theLand);
			if (group == null)
			{
				return;
			}

			group.Castle.Hp -= force;
			Kernel.Multiplayers.SendEvent(MultiplayerEvent.CASTLE_HIT, (int)theLand, force, group.Castle.Hp, player_id.ToString());
		}

		/// <summary>
		/// Side 0 is the left building and any other value the right one. The server applies the
		/// hit, broadcasts the new Hp and runs BuildingHit itself, because SendEvent ignores
		/// BUILDING_HIT on the server.
		/// </summary>
		void ServerBuildingHit(Land theLand, int side, int force)
		{
			BuildingGroup group = Kernel.GameSession.Buildings.GetGroup(theLand);
			if (group == null)
			{
				return;
			}

			Hit hit = HitPool.AllocateHit(force);
			if (side == 0)
			{
				group.LeftBuilding.GetHit(hit);
				Kernel.Multiplayers.SendEvent(MultiplayerEvent.BUILDING_HIT, (int)theLand, side, group.LeftBuilding.Hp, string.Empty);
				BuildingHit(theLand, side, group.LeftBuilding.Hp);
			}
			else
			{
				group.RightBuilding.GetHit(hit);
				Kernel.Multiplayers.SendEvent(MultiplayerEvent.BUILDING_HIT, (int)theLand, side, group.RightBuilding.Hp, string.Empty);
				BuildingHit(theLand, side, group.RightBuilding.Hp);
			}
			HitPool.FreeHit(hit);
		}

		/// <summary>
		/// Hits on a castle whose land the attacker owns are dropped. Otherwise Hp is set to health
		/// plus force and a hit of that force is applied, e.g. health 85 and force 15 set 100
		/// before the hit. In the local player's current scene the hit goes through the castle's
		/// Behaviour with the attacker attached; elsewhere only the data takes it.
		/// </summary>
		void CastleHit(Land theLand, int force, int health, int player_id)
		{
			UnityEngine.Debug.Log("CastleHit " + theLand + " " + force + " " + health + " " + player_id);
			BuildingGroup group = Kernel.GameSession.Buildings.GetGroup(theLand);
			if (group == null)
			{
				return;
			}

			if (player_id != -1)
			{
				Player p = GetPlayer(player_id);
				if (p == null)
				{
					p = Kernel.GameSession.Actors.Player;
				}
				if (p.OwnsLand((int)theLand))
				{
					// don't hit own castle
					return;
				}
			}
			Hit hit = HitPool.AllocateHit(force);
			if (Base.Lands.GetGround(theLand) == Kernel.SceneLoader.location)
			{
				if (player_id != -1)
				{
					hit.EntityType = EntityType.Actor;
					hit.EntityId = player_id;
					MultiplayerPlayerData pd = mm.FindPlayer(hit.EntityId);
					if (pd != null)
					{
						hit.Entity = pd.player;
					}
				}
				group.Castle.Hp = health + force;
				group.Castle.Behaviour.OnGetHit(hit);
			}
			else
			{
				group.Castle.Hp = health + force;
				group.Castle.GetHit(hit);
			}
			HitPool.FreeHit(hit);
		}

		/// <summary>
		/// The force is derived from the gap between the current Hp and the received health.
		/// Example: Hp 50 and health 40 give force 10, Hp is reset to 50 and a hit of 10 is
		/// applied. As with castles, the view handles the hit only when the building has one and is
		/// in the local player's scene.
		/// </summary>
		void BuildingHit(Land theLand, int side, int health)
		{
			BuildingGroup group = Kernel.GameSession.Buildings.GetGroup(theLand);
			if (group == null)
			{
				return;
			}

			Building building = group.GetMiniBuilding((BuildingSide)side);
			int force = building.Hp - health;
			Hit hit = HitPool.AllocateHit(force);
			if (Base.Lands.GetGround(theLand) == Kernel.SceneLoader.location && building.Behaviour != null)
			{
				building.Hp = health + force;
				building.Behaviour.OnHit(hit);
			}
			else
			{
				building.Hp = health + force;
				building.GetHit(hit);
			}
			HitPool.FreeHit(hit);
		}

		/// <summary>
		/// Repairs the land's castle after a broadcast; unknown lands are only logged.
		/// </summary>
		void CastleRepair(Land theLand)
		{
			BuildingGroup group = Kernel.GameSession.Buildings.GetGroup(theLand);
			UnityEngine.Debug.Log("CastleRepair " + theLand);
			if (group == null)
			{
				UnityEngine.Debug.Log("Building not found!");
				return;
			}

			group.Castle.Repair(null, true);
		}

		/// <summary>
		/// Die is called even when the creature is already dead; that case is only logged.
		/// </summary>
		void ServerPawnSetDead(int pawn_id)
		{
			UnityEngine.Debug.Log("ServerPawnSetDead " + pawn_id);
			var cr = Kernel.GameSession.Fauna.GetCreature(pawn_id);
			if (cr != null)
			{
				if (cr.Dead)
				{
					UnityEngine.Debug.Log("Pawn already dead!");
				}
				cr.Die();
			}
		}

		/// <summary>
		/// setup is "troopId|x|pawnId" with y fixed at 0, and fewer than three fields are ignored.
		/// Example: "T|4.5|P" creates a troop at (4.5, 0).
		/// </summary>
		void PawnCreate(int player_id, Location location, int count, string setup)
		{
			MultiplayerPlayerData p = Kernel.Multiplayers.FindPlayer(player_id);
			if (p == null)
			{
				return;
			}

			string[] sp = setup.Split('|');
			if (sp.Length < 3)
			{
				return;
			}
			string troop_id = sp[0];
			Vector2 pos = new Vector2(float.Parse(sp[1], CultureInfo.InvariantCulture), 0);
			string pawn_id = sp[2];
			Troop troop = Kernel.GameSession.Fauna.CreateTemporaryTroop(location, pos, troop_id, count, pawn_id);
			if (troop == null)
			{
				return;
			}
		}
		
		/// <summary>
		/// Server side: lowers the plant's Hp and lets the plant issue its own hit event with the
		/// attacker's ID.
		/// </summary>
		void ServerPlantHit(Location location, int plantId, int force, int playerId)
		{
			Plant p = Kernel.GameSession.Flora.GetPlant(location, (ushort)plantId);
			if (p != null)
			{
				p.Hp -= force;
				p.MultiplayerEvent(PlantEvent.Hit, playerId);
			}
		}

		/// <summary>
		/// IsBusy acts as a server lock: the first collector sets it and is broadcast as the one
		/// who may collect, and later requests are only logged until ServerPlantCollect clears it.
		/// </summary>
		void ServerPlantTryCollect(Location location, int plantId, int player_id)
		{
			UnityEngine.Debug.Log(string.Format("PlantTryCollect (server) {0} ID {1} player {2}", location, plantId, player_id));
			Plant plant = Kernel.GameSession.Flora.GetPlant(location, (ushort)plantId);
			if (plant != null)
			{
				if (plant.IsBusy == true)
				{
					UnityEngine.Debug.Log("SKIP Plant is being collected");
				}
				else
				{
					plant.IsBusy = true;
					Kernel.Multiplayers.SendEvent(MultiplayerEvent.PLANT_START_COLLECT, (int)location, plantId, player_id, string.Empty);
				}
			}
			else
			{
				UnityEngine.Debug.Log("Error: plant not found!");
			}
		}

		/// <summary>
		/// Level drops by one only while above 1, e.g. 3 becomes 2 and 1 stays 1. The plant
		/// restarts growth at Hp 1, the lock is freed and clients get the new level.
		/// </summary>
		void ServerPlantCollect(Location location, int plantId)
		{
			UnityEngine.Debug.Log(string.Format("PlantCollect (server) {0} ID {1}", location, plantId));
			Plant plant = Kernel.GameSession.Flora.GetPlant(location, (ushort)plantId);
			if (plant != null)
			{
				if (plant.Level > 1)
				{
					plant.Level = plant.Level - 1;
				}
				plant.Hp = 1;
				plant.StartGrow();
				plant.IsBusy = false;
				Kernel.Multiplayers.SendClientEvent(MultiplayerEvent.PLANT_COLLECT, (int)location, plantId, plant.Level, string.Empty);
			}
		}

		/// <summary>
		/// Only the peer named as the collector runs the collection, and only if the plant has a
		/// view.
		/// </summary>
		void PlantStartCollect(Location location, int plantId, int player_id)
		{
			UnityEngine.Debug.Log(string.Format("PlantStartCollect {0} ID {1} player {2}", location, plantId, player_id));

			if (mm.GetNetworkID() != player_id)
			{
				return;
			}

			Plant plant = Kernel.GameSession.Flora.GetPlant(location, (ushort)plantId);
			if (plant != null)
			{
				if (plant.Behaviour != null)
				{
					UnityEngine.Debug.Log("Collecting");
					plant.Behaviour.CollectRaw();
				}
			}
			else
			{
				UnityEngine.Debug.Log("Plant not found!");
			}
		}

		/// <summary>
		/// Client mirror of ServerPlantCollect using the server's level.
		/// </summary>
		void PlantCollect(Location location, int plantId, int age)
		{
			UnityEngine.Debug.Log(string.Format("PlantCollect {0} ID {1} age {2}", location, plantId, age));
			Plant plant = Kernel.GameSession.Flora.GetPlant(location, (ushort)plantId);
			if (plant != null)
			{
				plant.Level = age;
				plant.Hp = 1;
				plant.StartGrow();
				plant.IsBusy = false;
			}
			else
			{
				UnityEngine.Debug.Log("Plant not found!");
			}
		}

		/// <summary>
		/// Starts the shake animation on plants whose view is a PlantCutting.
		/// </summary>
		void PlantShake(Location location, int plantId)
		{
			Plant p = Kernel.GameSession.Flora.GetPlant(location, (ushort)plantId);
			if (p != null)
			{
				var pt = p.Behaviour as PlantCutting;
				if (pt != null)
				{
					pt.StartShake();
				}
			}
		}

		/// <summary>
		/// Only the scene owner starts the shake, and the shake event is sent only if StartShake
		/// reports that it started.
		/// </summary>
		void PlantTryShake(Location location, int plantId)
		{
			Plant p = Kernel.GameSession.Flora.GetPlant(location, (ushort)plantId);
			if (p != null)
			{
				var pt = p.Behaviour as PlantCutting;
				if (pt != null && Kernel.Multiplayers.IsSceneOwner(-1) && pt.StartShake())
				{
					p.MultiplayerEvent(PlantEvent.Shake, -1);
				}
			}
		}

		void PlantFall(Location location, int plantId, int playerId = -1)
		{
			Plant p = Kernel.GameSession.Flora.GetPlant(location, (ushort)plantId);
			if (p != null)
			{
				var pt = p.Behaviour as PlantCutting;
				if (pt != null)
				{
				}
			}
		}

		void PlantTryFall(Location location, int plantId, int playerId = -1)
		{
			Plant p = Kernel.GameSession.Flora.GetPlant(location, (ushort)plantId);
			if (p != null)
			{
				var pt = p.Behaviour as PlantCutting;
				if (pt != null && Kernel.Multiplayers.IsSceneOwner(-1))
				{
				}
			}
		}

		/// <summary>
		/// Copies the server's Hp value onto the local plant.
		/// </summary>
		void PlantHit(Location location, int plantId, int health, int player_id)
		{
			UnityEngine.Debug.Log(string.Format("Plant hit {0} ID {1} health {2}", location, plantId, health));
			Plant plant = Kernel.GameSession.Flora.GetPlant(location, (ushort)plantId);
			if (plant != null)
			{
				plant.Hp = health;
			}
			else
			{
				UnityEngine.Debug.Log("Plant not found!");
			}
		}

		void PlantGrow(Location location, int plantId, int age)
		{
			Plant plant = Kernel.GameSession.Flora.GetPlant(location, (ushort)plantId);
			if (plant != null)
			{
				plant.Level = age;
			}
		}

		/// <summary>
		/// Puts the plant back at the given grid point.
		/// </summary>
		void PlantRespawn(Location location, int plantId, int gridPointId)
		{
			Plant plant = Kernel.GameSession.Flora.GetPlant(location, (ushort)plantId);
			if (plant != null)
			{
				plant.Restore((uint)gridPointId);

				UnityEngine.Debug.Log(string.Format("Plant ID {0} age {1} grid point {2}", plant.DataId, plant.Level, plant.PointId));
			}
			else
			{
				UnityEngine.Debug.Log("Plant not found!");
			}
		}

		/// <summary>
		/// Brings the plant to life and starts its growth.
		/// </summary>
		void PlantBorn(Location location, int plantId)
		{
			UnityEngine.Debug.Log(string.Format("Plant born {0} ID {1}", location, plantId));
			Plant plant = Kernel.GameSession.Flora.GetPlant(location, (ushort)plantId);
			if (plant != null)
			{
				plant.BeBorn();
				plant.StartGrow();
			}
			else
			{
				UnityEngine.Debug.Log("Plant not found!");
			}
		}

		/// <summary>
		/// Clears the collect lock before the plant dies so a later respawn starts unlocked.
		/// </summary>
		void PlantKill(Location location, int plantId)
		{
			UnityEngine.Debug.Log(string.Format("Plant kill {0} ID {1}", location, plantId));
			Plant plant = Kernel.GameSession.Flora.GetPlant(location, (ushort)plantId);
			if (plant != null)
			{
				UnityEngine.Debug.Log(string.Format("Plant ID {0} age {1} grid point {2}", plant.DataId, plant.Level, plant.PointId));
				plant.IsBusy = false;
				plant.Die();
			}
			else
			{
				UnityEngine.Debug.Log("Plant not found!");
			}
		}

		/// <summary>
		/// Only the named player adds gold. With gold_bonus at 0 the bonus term is 0, so 50 gold
		/// adds exactly 50.
		/// </summary>
		void AddPlayerMoney(int player_id, int gold)
		{
			if (Kernel.Multiplayers.GetNetworkID() == player_id)
			{
				int gold_bonus = 0;
				Kernel.GameSession.Actors.Player.Money += gold + gold * gold_bonus / 100;
			}
		}

		/// <summary>
		/// Only the targeted peer applies the hit to its own player; an attacker_id other than -1
		/// attaches the attacker as the hit's source. The pooled Hit is freed after use.
		/// </summary>
		void PlayerHit(int player_id, int force, int attacker_id, string pos)
		{
			if (Kernel.Multiplayers.GetNetworkID() == player_id)
			{
				Hit h = HitPool.AllocateHit();
				h.Damage = force;
				if (attacker_id != -1)
				{
					h.EntityType = EntityType.Actor;
					h.EntityId = attacker_id;
					MultiplayerPlayerData pd = Kernel.Multiplayers.FindPlayer(h.EntityId);
					if (pd != null && pd.player != null)
					{
						h.Entity = pd.player;
					}
				}
				if(!string.IsNullOrEmpty(pos))
				{

				}

				if (Kernel.GameSession.Actors.Player.Behaviour != null)
				{
					Kernel.GameSession.Actors.Player.Behaviour.OnGetHit(h);
				}
				HitPool.FreeHit(h);
			}
		}

		/// <summary>
		/// Maps a network ID to its Players entry through the player index; indexes outside the
		/// list give null.
		/// </summary>
		public Player GetPlayer(int id)
		{
			int playerIndex = Kernel.Multiplayers.GetPlayerIndex(id);
			if (playerIndex < 0 || playerIndex >= Kernel.GameSession.Actors.Players.Count)
			{
				return null;
			}
			return Kernel.GameSession.Actors.Players[playerIndex];
		}

		/// <summary>
		/// bot_id is used directly as an index into Bots.
		/// </summary>
		void BotTimelineEvent(int bot_id, int key_id)
		{
			UnityEngine.Debug.Log("Bot timeline event " + bot_id + " " + key_id);
			BotPlayer p = Kernel.GameSession.Actors.Bots[bot_id];
			p.OnEvolutionKey(key_id);
		}

		/// <summary>
		/// Marks the sender as changing scene, moves the record and view to the new location and
		/// position, and hides the view until OnSceneEnter. Leaving a dungeon recomputes floors for
		/// the local network ID. On the server, a sender who owned the old scene has ownership
		/// handed on.
		/// </summary>
		public void OnSceneChange(int scene, int prev_scene, int sender_id, float x, float y)
        {
			UnityEngine.Debug.Log("OnSceneChange() " + sender_id + " scene: " + Locations.GetName(scene) + " prev_scene: " + Locations.GetName(prev_scene));
			MultiplayerPlayerData p = Kernel.Multiplayers.FindPlayer(sender_id);
			if (p == null)
			{
				return;
			}
			p.isChangingScene = true;
			Player pd = p.player;
			if (pd == null)
			{
				return;
			}
			pd.Location = (Location)scene;
			if(pd.Transform != null)
			{
				var mover = pd.Transform.gameObject.GetComponent<PlayerMover>();
				if(mover != null)
				{
					mover.SetPosition(new UnityEngine.Vector2(x, y));
				}
			}
			HidePlayer(pd, true);

			if (Locations.IsDungeon((Location)prev_scene))
			{
				OnChangeFloor(Kernel.Multiplayers.GetNetworkID(), -1);
			}

			if (Kernel.Multiplayers.IsServer())
			{
				if(p.isSceneOwner)
					FindSceneOwner(prev_scene, sender_id);
			}
        }

		/// <summary>
		/// Takes ownership away from skip_id and broadcasts that, then gives it to the first other
		/// connected player found in that location, in players-array order, and broadcasts again.
		/// Example: players A, B and C with A and B in scene S; when A leaves S, B becomes owner.
		/// If nobody else is in S, it has no owner.
		/// </summary>
		public void FindSceneOwner(int location, int skip_id)
		{
			MultiplayerPlayerData p = Kernel.Multiplayers.FindPlayer(skip_id);
			if (p == null)
			{
				return;
			}
			p.isSceneOwner = false;
			if (IsConnected)
			{
				mm.playerUpdater.CallCmdUpdateSceneOwner(mm.GetNetworkID(), skip_id, p.isSceneOwner);
			}

			for (int i = 0; i < Kernel.Multiplayers.gameSettings.players.Length; ++i)
			{
				MultiplayerPlayerData pd = Kernel.Multiplayers.gameSettings.players[i];
				if (pd.IsEmpty() || pd.networkID == skip_id || pd.isDisconnected)
				{
					continue;
				}
				Player pa = pd.player;
				if ((int)pa.Location == location)
				{
					pd.isSceneOwner = true;
					OnChangeFloor(pd.networkID, -1);
					UnityEngine.Debug.Log(string.Format("UpdateSceneOwner (server) player {0} {1} floors {2} - {3} {4}", pd.networkID, pd.isSceneOwner, pd.ownedFloorStart, pd.ownedFloorEnd, Locations.GetName(pa.Location)));
					if(IsConnected)
					{
						mm.playerUpdater.CallCmdUpdateSceneOwner(mm.GetNetworkID(), pd.networkID, pd.isSceneOwner);
					}
					break;
				}
			}
		}

		/// <summary>
		/// Completes a scene move: clears the changing flag, stores position and location, flags a
		/// visit home and commits the position. On the server, the entrant owns the scene unless
		/// another owner is already in the same location that is not a dungeon; in dungeons every
		/// entrant owns and the floors are split by OnChangeFloor. The view is hidden unless the
		/// scene shows persons and matches the local player's location.
		/// </summary>
		public void OnSceneEnter(int player_id, int location, float x, float y)
		{
			UnityEngine.Debug.Log(string.Format("OnSceneEnter {0} ID = {1} pos {2} {3}", (Location)location, player_id, x, y));
			MultiplayerPlayerData p = Kernel.Multiplayers.FindPlayer(player_id);
			if (p == null)
			{
				UnityEngine.Debug.Log("Player not found!");
				return;
			}

			p.isChangingScene = false;
			Player pl = p.player;
			if(pl == null)
			{
				return;
			}

			pl.Position = new UnityEngine.Vector2(x, y);
			pl.Location = (Location)location;
			if (pl.Location == pl.HomeLocation)
			{
				pl.HomeLandVisited = true;
			}
			pl.CommitPosition();

			bool isDungeon = Locations.IsDungeon((Location)location);

			if (Kernel.Multiplayers.IsServer())
			{
				bool newSceneOwner = true;
				for (int i = 0; i < Kernel.Multiplayers.gameSettings.players.Length; ++i)
				{
					MultiplayerPlayerData pd = Kernel.Multiplayers.gameSettings.players[i];
					if (pd.IsEmpty() || pd.networkID == player_id)
						continue;
					if (pd.isSceneOwner)
					{
						Player pa = pd.player;
						if (pa != null && (int)pa.Location == location && !isDungeon)
						{ 							
							newSceneOwner = false;
						}
					}
				}
				p.isSceneOwner = newSceneOwner;
				OnChangeFloor(player_id, -1);
				UnityEngine.Debug.Log(string.Format("UpdateSceneOwner (server) player {0} {1} floors {2} - {3} {4}", player_id, p.isSceneOwner, p.ownedFloorStart, p.ownedFloorEnd, Locations.GetName(pl.Location)));
				if (IsConnected)
				{
					mm.playerUpdater.CallCmdUpdateSceneOwner(mm.GetNetworkID(), player_id, newSceneOwner);
				}
			}

			HidePlayer(pl, (!Kernel.GameSystem.SceneSettings.showGamePerson || pl.Location != Kernel.GameSession.Actors.Player.Location));
            
			if (pl != Kernel.GameSession.Actors.Player)
			{
				Kernel.Multiplayers.InstallDungeonShader(pl);
			}
		}

		/// <summary>
		/// Runs only if UpdatePlayerFloors returns true; a floor_id of -1 keeps the current floor.
		/// Every scene owner in that player's location gets floors dungeonFloor ± ActiveFloorRange,
		/// clamped at 0, trimmed against owners earlier in the array, with -1/-1 when nothing is
		/// left. Example with range 2: owner 0 on floor 3 gets 1-5, and owner 1 on floor 6 starts
		/// at 4-8 and is trimmed to 6-8.
		/// </summary>
		public void OnChangeFloor(int player_id, int floor_id)
		{
			UnityEngine.Debug.Log("OnChangeFloor " + player_id);
			MultiplayerPlayerData p = Kernel.Multiplayers.FindPlayer(player_id);
			if (p == null)
			{
				return;
			}

			if (Kernel.Multiplayers.UpdatePlayerFloors())
			{
				if (floor_id != -1)
				{
					p.dungeonFloor = floor_id;
				}
				Player player = p.player;
				Location location = player.Location;
				for (int i = 0; i < Kernel.Multiplayers.gameSettings.players.Length; ++i)
				{
					MultiplayerPlayerData pd = Kernel.Multiplayers.gameSettings.players[i];
					if (pd.IsEmpty() || pd.isDisconnected || !pd.isSceneOwner)
					{
						continue;
					}
					Player pa = pd.player;
					if (pa.Location == location)
					{
						pd.ownedFloorStart = Math.Max(pd.dungeonFloor - Kernel.Multiplayers.ActiveFloorRange, 0);
						pd.ownedFloorEnd = pd.dungeonFloor + Kernel.Multiplayers.ActiveFloorRange;

						for (int j = 0; j < i; ++j)
						{
							MultiplayerPlayerData pd2 = Kernel.Multiplayers.gameSettings.players[j];
							if (pd2.IsEmpty() || pd2.isDisconnected || !pd2.isSceneOwner)
							{
								continue;
							}
							Player pa2 = pd2.player;
							if (pa2.Location == location && pd2.ownedFloorStart != -1 && pd.ownedFloorStart != -1)
							{
								if (pd.ownedFloorStart <= pd2.ownedFloorStart && pd.ownedFloorEnd >= pd2.ownedFloorStart)
								{
									pd.ownedFloorEnd = pd2.ownedFloorStart - 1;
								}
								if (pd.ownedFloorStart <= pd2.ownedFloorEnd && pd.ownedFloorEnd >= pd2.ownedFloorEnd)
								{
									pd.ownedFloorStart = pd2.ownedFloorEnd + 1;
								}

								if (pd.ownedFloorStart > pd.ownedFloorEnd)
								{
									pd.ownedFloorStart = -1;
									pd.ownedFloorEnd = -1;
								}
							}
						}
						UnityEngine.Debug.Log(string.Format("Player {0} floor {1} active floors {2} - {3}", i, pd.dungeonFloor, pd.ownedFloorStart, pd.ownedFloorEnd));
					}
				}
			}
		}

		/// <summary>
		/// Marks a chest as crafted when another player made it; the local player's own echo is
		/// skipped.
		/// </summary>
		void CraftChest(int player_id, int chestId, int location)
		{
			UnityEngine.Debug.Log(string.Format("CraftChest player {0} chest {1} {2}", player_id, chestId, (Location)location));

			if (player_id == Kernel.Multiplayers.GetNetworkID())
			{
				UnityEngine.Debug.Log("(skipped)");
				return;
			}

			Chest chest = Kernel.GameSession.Chests.GetChest((Location)location, (ushort)chestId);
			if (chest != null)
			{
				chest.Created = true;
			}
			else
			{
				UnityEngine.Debug.Log("Error! Chest not found");
			}
		}

		void AddTreeSkill(string skill_id, int player_id)
		{
			if (player_id == Kernel.Multiplayers.GetNetworkID())
			{
				return;
			}

			Player p = GetPlayer(player_id);
			if (p == null)
			{
				return;
			}
		}

		/// <summary>
		/// Applies another player's door change only when the local player is in that location;
		/// otherwise the event is dropped.
		/// </summary>
		void DoorOpen(GameDoorID door_id, int location, int player_id, bool open)
		{
			if (Kernel.Multiplayers.GetNetworkID() == player_id)
			{
				return;
			}

			UnityEngine.Debug.Log(string.Format("DoorOpen() {0} {1} open {2}", (Location)location, door_id, open));

			MultiplayerPlayerData p = mm.FindPlayer(player_id);
			if (p == null)
			{
				return;
			}
			if ((int)Kernel.SceneLoader.location == location)
			{
				var sceneSettings = Kernel.GameSystem.SceneSettings;
				if (sceneSettings == null)
				{
					return;
				}
				var theLoc = sceneSettings.GetComponent<SceneBehaviour>();
				if (theLoc != null)
				{
					theLoc.DoorOpen(door_id, open);
				}
			}
		}

		/// <summary>
		/// Switches the skeleton room trigger for another player's action, but only if the local
		/// player is in that player's location and the scene has a Workshop.
		/// </summary>
		void WorkshopSkeletonTrigger(int player_id, bool show)
		{
			if (Kernel.Multiplayers.GetNetworkID() == player_id)
			{
				return;
			}

			MultiplayerPlayerData p = Kernel.Multiplayers.FindPlayer(player_id);
			if (p == null)
			{
				return;
			}
			Player pl = p.player;
			if (pl.Location != Kernel.GameSession.Actors.Player.Location)
			{
				return;
			}

			if(Kernel.GameSystem.SceneSettings == null)
			{
				return;
			}
			var theWorkshop = Kernel.GameSystem.SceneSettings.GetComponent<Workshop>();
			if(theWorkshop == null)
			{
				return;
			}
			if (theWorkshop.skeleton != null)
			{
				SkeletonRoom sr = theWorkshop.skeleton.gameObject.GetComponent<SkeletonRoom>();
				if (sr != null)
				{
					sr.SwitchTrigger(show);
				}
			}
		}

		/// <summary>
		/// Plays a remote player's crafting animation when they share the local player's location.
		/// Castle and mini-building buttons resolve through the player's land; workshop rooms
		/// resolve through the scene's Workshop component.
		/// </summary>
		void ShowCraft(MP_BuildingButton button_id, int player_id, int craft_type, int craft_time)
		{
			if (player_id == Kernel.Multiplayers.GetNetworkID())
			{
				return;
			}

			UnityEngine.Debug.Log(string.Format("Show craft player {0} button {1} type {2}", player_id, button_id, craft_type));

			MultiplayerPlayerData p = Kernel.Multiplayers.FindPlayer(player_id);
			if (p == null)
			{
				return;
			}
			Player pl = p.player;
			if (pl.Location != Kernel.GameSession.Actors.Player.Location)
			{
				return;
			}

			BuildingGroup g = Kernel.GameSession.Buildings.GetGroup(pl.Land);
			if (button_id == MP_BuildingButton.Castle)
			{
				if (g.Castle.Behaviour != null)
				{
					g.Castle.Behaviour.button.ShowCraftAnimation(craft_time, craft_type);
				}
			}
			else if (button_id == MP_BuildingButton.MiniBuildingLeft)
			{
				Building b = g.GetMiniBuilding(BuildingSide.Left);
				if (b != null && b.Behaviour != null)
				{
					b.Behaviour.button.ShowCraftAnimation(craft_time, craft_type);
				}
			}
			else if (button_id == MP_BuildingButton.MiniBuildingRight)
			{
				Building b = g.GetMiniBuilding(BuildingSide.Right);
				if (b != null && b.Behaviour != null)
				{
					b.Behaviour.button.ShowCraftAnimation(craft_time, craft_type);
				}
			}
			else
			{
				if (Kernel.GameSystem.SceneSettings == null)
				{
					return;
				}
				var theWorkshop = Kernel.GameSystem.SceneSettings.GetComponent<Workshop>();
				if (theWorkshop == null)
				{
					return;
				}
				if (button_id == MP_BuildingButton.Alchemy)
				{
					if (theWorkshop.alchemy != null)
					{
						WorkshopBehaviour wa = theWorkshop.alchemy.gameObject.GetComponent<WorkshopBehaviour>();
						if (wa != null)
						{
							wa.ShowCraftAnimation(craft_time, craft_type);
						}
					}
				}
				else if (button_id == MP_BuildingButton.Kitchen)
				{
					if (theWorkshop.kitchen != null)
					{
						WorkshopBehaviour wa = theWorkshop.kitchen.gameObject.GetComponent<WorkshopBehaviour>();
						if (wa != null)
						{
							wa.ShowCraftAnimation(craft_time, craft_type);
						}
					}
				}

				if (button_id == MP_BuildingButton.Smithy)
				{
					if (theWorkshop.smithy != null)
					{
						WorkshopBehaviour wa = theWorkshop.smithy.gameObject.GetComponent<WorkshopBehaviour>();
						if (wa != null)
						{
							wa.ShowCraftAnimation(craft_time, craft_type);
						}
					}
				}
				if (button_id == MP_BuildingButton.Joinery)
				{
					if (theWorkshop.joinery != null)
					{
						WorkshopBehaviour wa = theWorkshop.joinery.gameObject.GetComponent<WorkshopBehaviour>();
						if (wa != null)
						{
							wa.ShowCraftAnimation(craft_time, craft_type);
						}
					}
				}
			}
		}

		/// <summary>
		/// Remembers which button's window is open locally and how to close it if another player
		/// takes that button.
		/// </summary>
		public void OnBuildingWindowOpen(MP_BuildingButton button_id, SimpleAction on_close)
		{
			buildingButton = button_id;
			onBuildingWindowClose = on_close;
		}

		/// <summary>
		/// Client request for a button. While a request is pending, a second one shows the busy
		/// message; otherwise the handler is stored and the server is asked.
		/// </summary>
		public void OnBuildingButtonPress(MP_BuildingButton button_id, SimpleAction handler)
		{
			if (onBuildingButtonPress != null)
			{
				GameForm.LogMessageId(Kernel.Config.GameLog.PlaceBusyByPlayer);
				return;
			}
			onBuildingButtonPress = handler;
			Kernel.Multiplayers.SendServerEvent(MultiplayerEvent.BUILDING_BUTTON_PRESS, (int)button_id, 0, 0, string.Empty);
		}

		/// <summary>
		/// Server side: checks and, if granted, locks the button for the player's scene, then
		/// broadcasts the button, the player and 1 or 0 for the result.
		/// </summary>
		void ServerBuildingButtonPress(int player_id, MP_BuildingButton button)
		{
			MultiplayerPlayerData p = Kernel.Multiplayers.FindPlayer(player_id);
			if (p == null)
			{
				return;
			}
			Player pl = p.player;
			bool state = IsBuildinButtonEnabled((int)pl.Location, button, player_id);
			if (state)
			{
				EnableBuildingButton(player_id, button, false);
			}
			Kernel.Multiplayers.SendEvent(MultiplayerEvent.BUILDING_BUTTON_PRESS, (int)button, player_id, (state) ? 1 : 0, string.Empty);
		}

		/// <summary>
		/// For another player's grant of the same button, the local window is closed once and its
		/// callback dropped. For the local player's own request, a grant runs the stored handler
		/// once and a refusal clears it and shows the busy message.
		/// </summary>
		void BuildingButtonPress(int player_id, MP_BuildingButton button, bool state)
		{
			if (player_id != Kernel.Multiplayers.GetNetworkID())
			{
				if(state && button == buildingButton)
				{
					if (onBuildingWindowClose != null)
					{
						onBuildingWindowClose.Invoke();
						onBuildingWindowClose = null;
					}
				}
				return;
			}

			if (state)
			{
				if (onBuildingButtonPress != null)
				{
					onBuildingButtonPress.Invoke();
					onBuildingButtonPress = null;
				}
			}
			else
			{
				onBuildingButtonPress = null;
				GameForm.LogMessageId(Kernel.Config.GameLog.PlaceBusyByPlayer);
			}
		}

		/// <summary>
		/// Server lock for chests: the request fails if any other player among the first NumPlayers
		/// entries has the same chest open. A grant records it on the requester, and the result is
		/// broadcast as 1 or 0.
		/// </summary>
		void ServerChestOpen(int player_id, int chest_id)
		{
			MultiplayerPlayerData p = Kernel.Multiplayers.FindPlayer(player_id);
			if (p == null)
			{
				return;
			}
			bool state = true;
			for (int i = 0; i < Kernel.Multiplayers.NumPlayers(); ++i)
			{
				MultiplayerPlayerData pd = Kernel.Multiplayers.gameSettings.players[i];
				if (pd.networkID == player_id)
				{
					continue;
				}
				if (pd.openChest == chest_id)
				{
					state = false;
					break;
				}
			}
			if (state)
			{
				p.openChest = chest_id;
			}
			UnityEngine.Debug.Log(string.Format("ServerChestOpen {0} {1} {2}", player_id, chest_id, state));
			Kernel.Multiplayers.SendEvent(MultiplayerEvent.CHEST_OPEN, player_id, chest_id, state ? 1 : 0, string.Empty);
		}

		/// <summary>
		/// Releases the player's chest.
		/// </summary>
		void ServerChestClose(int player_id)
		{
			MultiplayerPlayerData p = Kernel.Multiplayers.FindPlayer(player_id);
			if (p == null)
			{
				return;
			}
			UnityEngine.Debug.Log(string.Format("ServerChestClose {0} {1}", player_id, p.openChest));
			p.openChest = -1;
		}

		/// <summary>
		/// Only the requester reacts: success runs the open handler, and failure runs the fail
		/// handler, if any, and shows the busy message.
		/// </summary>
		void ChestOpen(int player_id, int chest_id, bool success)
		{
			if (player_id != Kernel.Multiplayers.GetNetworkID())
			{
				return;
			}
			if (success)
			{
				if (onChestOpen != null)
				{
					onChestOpen.Invoke();
				}
			}
			else
			{
				if (onChestOpenFail != null)
				{
					onChestOpenFail.Invoke();
				}
				GameForm.LogMessageId(Kernel.Config.GameLog.PlaceBusyByPlayer);
			}
		}

		/// <summary>
		/// Stores the callbacks before sending so they are in place when the server's answer
		/// arrives.
		/// </summary>
		public void OnChestOpen(int chest_id, SimpleAction handler, SimpleAction failHandler = null)
		{
			onChestOpen = handler;
			onChestOpenFail = failHandler;
			Kernel.Multiplayers.SendServerEvent(MultiplayerEvent.CHEST_OPEN, chest_id, 0, 0, string.Empty);
		}

		/// <summary>
		/// The server's handler uses the sender's ID rather than this data value.
		/// </summary>
		public void OnChestClose()
		{
			Kernel.Multiplayers.SendServerEvent(MultiplayerEvent.CHEST_CLOSE, Kernel.Multiplayers.GetNetworkID(), 0, 0, string.Empty);
		}

		/// <summary>
		/// Launches a remote player's dragon only when that player shares the local player's
		/// location.
		/// </summary>
		void CallDragon(int player_id, string data)
		{
			if (player_id == Kernel.Multiplayers.GetNetworkID())
			{
				return;
			}

			MultiplayerPlayerData p = Kernel.Multiplayers.FindPlayer(player_id);
			if (p == null)
			{
				return;
			}
			Player pl = p.player;
			if (pl.Location != Kernel.GameSession.Actors.Player.Location)
			{
				return;
			}
			Kernel.GameSession.Fauna.LaunchDragon(data, pl);
		}

		void TaskEvent(MultiplayerTaskEvent ev, int task_id, int player_id)
		{
		}
		
		void UltimatumEvent(MultiplayerTaskEvent ev, int task_id, int player_id)
		{
		}

		void OnTaskEvent(MultiplayerEvent ev, int player_id, int data)
		{
			UnityEngine.Debug.Log(string.Format("Task event {0} player {1} index {2}", ev, player_id, data));
			MultiplayerPlayerData p = Kernel.Multiplayers.FindPlayer(player_id);
			if (p == null)
			{
				return;
			}
        }

		/// <summary>
		/// Counts kills by other players; the local player's own kills are not added here.
		/// </summary>
		void AddKillCount(CreatureType type, int player_id)
		{
			if (Kernel.Multiplayers.GetNetworkID() != player_id)
			{
				Kernel.GameSession.Statistics.AddKill(type, player_id, false);
			}
		}

		public void AddTempItem(int player_id, string item_id, int item_count)
		{
			if (player_id == Kernel.Multiplayers.GetNetworkID())
			{
				return;
			}

			UnityEngine.Debug.Log(string.Format("AddTempItem player {0} {1} {2}", player_id, item_id, item_count));
		}

		public void RemoveTempItem(int player_id, string item_id, int item_count)
		{
			if (player_id == Kernel.Multiplayers.GetNetworkID())
			{
				return;
			}

			UnityEngine.Debug.Log(string.Format("RemoveTempItem player {0} {1} {2}", player_id, item_id, item_count));
		}

		/// <summary>
		/// Plays a sound and message when a player allied with the local player wins a territory;
		/// the local player's own win is skipped here.
		/// </summary>
		void OnPlayerWinLand(int player_id, int location)
		{
			if (Kernel.Multiplayers.GetNetworkID() != player_id)
			{
				MultiplayerPlayerData p = Kernel.Multiplayers.FindPlayer(player_id);
				if (p != null && p.player.IsAlly(Kernel.GameSession.Actors.Player))
				{
					Kernel.SoundManager.Play("castle_attack_1_2", false, 1, null, true);
					GameForm.PushMessageId("YOU_WIN_TERRITORY", 5);
				}
			}
		}

		/// <summary>
		/// Plays a sound and message on each peer whose local player shares the winner's home land.
		/// </summary>
		void WinPriests(int player_id)
		{
			MultiplayerPlayerData p = Kernel.Multiplayers.FindPlayer(player_id);
			if (p == null)
			{
				return;
			}
			Player pl = p.player;

			if (Kernel.GameSession.Actors.Player.HomeLand == pl.HomeLand)
			{
				Kernel.SoundManager.Play("game_win_2", false, 1, null, true);
				GameForm.PushMessageId("YOU_WIN_DEMONS", 5);
			}
		}

		/// <summary>
		/// Replaces the troop's data with the sent data and refreshes its state.
		/// </summary>
		void TroopRespawn(int troop_id, string troop_data)
		{
			Troop st = Kernel.GameSession.Fauna.GetTroop(troop_id);
			if (st != null)
			{
				st.SetData(troop_data);
				st.UpdateDataState();
			}
			else
			{
				UnityEngine.Debug.Log("Troop not found!");
			}
		}
		
		/// <summary>
		/// Troops without a Parent are left as they are.
		/// </summary>
		void TroopRemove(int troop_id)
		{
			UnityEngine.Debug.Log("Troop remove ID " + troop_id);
			Troop st = Kernel.GameSession.Fauna.GetTroop(troop_id);
			if (st != null)
			{
				if (st.Parent != null)
				{
					st.Parent.DestroyTroop(st);
				}
			}
			else
			{
				UnityEngine.Debug.Log("Troop not found!");
			}
		}

		/// <summary>
		/// Server-side dispatcher for requests. A sender_id of -1 means the local network ID.
		/// Settled requests are rebroadcast with their fields reordered for the handlers SendEvent
		/// calls; for example, TRAP_REMOVE sends the trap ID and then the sender to match
		/// RemoveTrap(trap_id, player_id).
		/// </summary>
		public void SendServerEvent(int ev, int data0, int data1, int data2, string data_str, int sender_id)
		{
			if (!IsConnected)
				return;

			if (sender_id == -1)
			{
				sender_id = Kernel.Multiplayers.GetNetworkID();
			}

			switch ((MultiplayerEvent)ev)
			{
				// Broadcast only when the server granted the pickup; a losing request gets no
				// reply.
				case MultiplayerEvent.TRAP_TAKE:
					if (TryTakeTrap(sender_id, data0))
					{
						mm.SendEvent((MultiplayerEvent)ev, sender_id, data0, data1, data_str);
					}
					break;
				case MultiplayerEvent.TRAP_REMOVE:
					mm.SendEvent((MultiplayerEvent)ev, data0, sender_id, data2, data_str);
					break;
				case MultiplayerEvent.TRAP_CATCH:
					mm.SendEvent((MultiplayerEvent)ev, data0, sender_id, data1, data_str);
					break;
                
				// The new loot ID from CreateLoot replaces data0's slot, so clients receive the
				// player in data0 and the server-assigned loot ID in data1.
				case MultiplayerEvent.LOOT_DROP:
					mm.SendEvent((MultiplayerEvent)ev, sender_id, CreateLoot(sender_id, data_str), data1, data_str);
					break;
				case MultiplayerEvent.LOOT_TAKE:
					if (TryTakeLoot(sender_id, data0))
					{
						mm.SendEvent((MultiplayerEvent)ev, sender_id, data0, data1, data_str);
					}
					break;
				// For failures, data0 is the player and data1 the item ID, as sent by TakeLoot and
				// TakeTrap.
				case MultiplayerEvent.LOOT_TAKE_FAILED:
					TakeLootFailed(data0, data1);
					break;
				case MultiplayerEvent.TRAP_TAKE_FAILED:
					TakeTrapFailed(data0, data1);
					break;
				case MultiplayerEvent.LOOT_CREATE_ENEMY:
					ServerCreateEnemyLoot((Location)data0, data1, data2, data_str);
					break;
				case MultiplayerEvent.CASTLE_HIT:
					ServerCastleHit((Land)data0, data1, data2);
					break;
				case MultiplayerEvent.BUILDING_HIT:
					ServerBuildingHit((Land)data0, data1, data2);
					break;
				case MultiplayerEvent.PLANT_HIT:
					ServerPlantHit((Location)data0, data1, data2, sender_id);
					break;
				case MultiplayerEvent.PLANT_COLLECT:
					ServerPlantCollect((Location)data0, data1);
					break;
				case MultiplayerEvent.PLANT_TRY_COLLECT:
					ServerPlantTryCollect((Location)data0, data1, sender_id);
					break;
				case MultiplayerEvent.BUILDING_BUTTON_PRESS:
					ServerBuildingButtonPress(sender_id, (MP_BuildingButton)data0);
					break;
				case MultiplayerEvent.BUILDING_BUTTON_ENABLE:
					EnableBuildingButton(sender_id, (MP_BuildingButton)data0, true);
					break;
				case MultiplayerEvent.CHEST_OPEN:
					ServerChestOpen(sender_id, data0);
					break;
				case MultiplayerEvent.CHEST_CLOSE:
					ServerChestClose(sender_id);
					break;

				// Task events are passed on only when they come from another peer.
				case MultiplayerEvent.STORY_START:
				case MultiplayerEvent.STORY_STOP:
				case MultiplayerEvent.STORY_TASK_ACTIVATE:
				case MultiplayerEvent.ULTIMATUM_START:
				case MultiplayerEvent.ULTIMATUM_STOP:
				case MultiplayerEvent.ULTIMATUM_TASK_ACTIVATE:
				case MultiplayerEvent.TASK_COMPLETE:
				case MultiplayerEvent.TASK_CANCEL:
				case MultiplayerEvent.ADD_SINGLE_TASK:
                    if (sender_id != Kernel.Multiplayers.GetNetworkID())
                    {
                        OnTaskEvent((MultiplayerEvent)ev, sender_id, data0);
                    }
					break;

				case MultiplayerEvent.TEMP_INVENTORY_ADD:
					AddTempItem(sender_id, data_str, data0);
					break;
				case MultiplayerEvent.TEMP_INVENTORY_REMOVE:
					RemoveTempItem(sender_id, data_str, data0);
					break;
				
				case MultiplayerEvent.START_PRIESTS:
					break;
				case MultiplayerEvent.PAWN_SET_DEAD:
					ServerPawnSetDead(data0);
					break;
			}
		}

		/// <summary>
		/// Applies broadcast events on each peer; a sender_id of -1 is replaced by the local
		/// network ID. Each case unpacks data0 to data2 and data_str in the layout its sender used.
		/// </summary>
		public void SendEvent(int ev, int data0, int data1, int data2, string data_str, int sender_id)
		{
			if (!IsConnected)
				return;

			if (sender_id == -1)
			{
				sender_id = Kernel.Multiplayers.GetNetworkID();
			}

			switch ((MultiplayerEvent)ev)
			{
				case MultiplayerEvent.WIND_INIT:
					Kernel.GameSession.Scenes.SetWind((Location)data0, data1 != 0, data2);
					break;
				case MultiplayerEvent.SET_ACTIVE_WEAPON:
					SetActiveWeapon(data0, sender_id);
					break;
				case MultiplayerEvent.SET_AMMUNITION:
					SetAmmunition(data0, data_str, sender_id);
					break;
				case MultiplayerEvent.SET_BOT_AMMUNITION:
					SetBotAmmunition(data0, data_str, data1);
					break;
				case MultiplayerEvent.SET_WEAPON:
					SetWeapon(data0, data_str, sender_id);
					break;
				case MultiplayerEvent.SET_WEAPON_ARROW:
					SetWeaponArrow(data_str, sender_id);
					break;
				case MultiplayerEvent.SET_PLAYER_EXPERIENCE:
					SetPlayerExperience(data0, data1, sender_id);
					break;
				case MultiplayerEvent.ADD_PLAYER_EXPERIENCE:
					AddPlayerExperience(data0, data1, data2);
					break;

				case MultiplayerEvent.INVENTORY_CRAFT:
					CraftChest(sender_id, data0, data1);
					break;
				case MultiplayerEvent.WORKSHOP_SET_LEVEL:
					WorkshopSetLevel(data0, (WorkshopType)data1, (Land)data2);
					break;
				case MultiplayerEvent.CASTLE_HIT:
					// data_str carries the attacker's network ID as text from ServerCastleHit;
					// text that is not a number makes int.Parse throw.
					CastleHit((Land)data0, data1, data2, int.Parse(data_str));
					break;
				case MultiplayerEvent.BUILDING_HIT:
					// Ignored on the server, which already applied the hit in ServerBuildingHit.
					if (!Kernel.Multiplayers.IsServer())
					{
						BuildingHit((Land)data0, data1, data2);
					}
					break;
				case MultiplayerEvent.CASTLE_REPAIR:
					CastleRepair((Land)data0);
					break;
				case MultiplayerEvent.BUILDING_BUTTON_PRESS:
					BuildingButtonPress(data1, (MP_BuildingButton)data0, data2 != 0);
					break;
				case MultiplayerEvent.BUILDING_CREATE:
					FoodBuildingCreate((Land)data0, (BuildingSide)data1, (BuildingType)data2, sender_id);
					break;
				case MultiplayerEvent.BUILDING_REMOVE:
					FoodBuildingRemove((Land)data0, (BuildingSide)data1, sender_id);
					break;
				case MultiplayerEvent.BUILDING_REPAIR:
					FoodBuildingRepair((Land)data0, (BuildingSide)data1, sender_id);
					break;
				case MultiplayerEvent.BUILDING_UPGRADE:
					FoodBuildingUpgrade((Land)data0, (BuildingSide)data1, sender_id);
					break;
				case MultiplayerEvent.MANUFACTURE_UPDATE:
					ManufactureUpdate((Land)data0, (BuildingSide)data1, sender_id, data_str);
					break;

				case MultiplayerEvent.TRAP_TAKE:
					TakeTrap(data0, data1);
					break;
				case MultiplayerEvent.TRAP_TAKE_FAILED:
					TakeTrapFailed(data0, data1);
					break;
				case MultiplayerEvent.TRAP_REMOVE:
					RemoveTrap(data0, data1);
					break;
				case MultiplayerEvent.TRAP_KILL:
					KillTrap(data0, data1);
					break;
				case MultiplayerEvent.TRAP_CATCH:
					TrapCatch(data0, data1, data2, data_str);
					break;

				case MultiplayerEvent.CHAT_MESSAGE:
					ChatMessage(data0, data_str, sender_id);
					break;

				case MultiplayerEvent.LOOT_DROP:
					// Ignored on the server, which created this loot in CreateLoot.
					if (!mm.IsServer())
					{
						DropLoot(data0, data1, data_str);
					}
					break;
				case MultiplayerEvent.LOOT_TAKE:
					TakeLoot(data0, data1);
					break;
				case MultiplayerEvent.LOOT_KILL:
					KillLoot(data0, data1, data2);
					break;
				case MultiplayerEvent.LOOT_REMOVE:
					RemoveLoot(data0, data_str);
					break;
                case MultiplayerEvent.TROOP_TEMP_CREATE:
					CreateTempTroop((Location)data0, data_str);
					break;

				case MultiplayerEvent.PLAYER_HIT:
					PlayerHit(data0, data1, data2, data_str);
					break;
				case MultiplayerEvent.PLAYER_ADD_MONEY:
					AddPlayerMoney(data0, data1);
					break;
				case MultiplayerEvent.PLAYER_SET_MONEY:
					SetPlayerMoney(data0, sender_id);
					break;
				case MultiplayerEvent.PLAYER_SET_LOSER:
					SetPlayerLoser(data0 != 0, data1, data2 != 0);
					break;
				case MultiplayerEvent.PLAYER_SET_PET:
					SetPlayerPet(data_str, sender_id);
					break;
				case MultiplayerEvent.PLAYER_SET_DRAGON_AVAILABLE:
					SetPlayerDragonAvailable(data0 != 0, sender_id);
					break;
				case MultiplayerEvent.PLAYER_SET_DRAGON_CHARGE:
					SetPlayerDragonChargeTime(data0, sender_id);
					break;
				// Bot indexes outside the Bots list are ignored.
				case MultiplayerEvent.BOT_RESPAWN:
					if (data0 >= 0 && data0 < Kernel.GameSession.Actors.Bots.Count)
					{
						BotPlayer p = Kernel.GameSession.Actors.Bots[data0];
						p.OnRespawnTimer();
					}
					break;
				case MultiplayerEvent.BOT_TIMELINE_KEY:
					BotTimelineEvent(data0, data1);
					break;

				case MultiplayerEvent.PLANT_HIT:
					// data_str carries the attacker's ID as text.
					PlantHit((Location)data0, data1, data2, int.Parse(data_str));
					break;
				case MultiplayerEvent.PLANT_GROW:
					PlantGrow((Location)data0, data1, data2);
					break;
				case MultiplayerEvent.PLANT_BORN:
					PlantBorn((Location)data0, data1);
					break;
				case MultiplayerEvent.PLANT_KILL:
					PlantKill((Location)data0, data1);
					break;
				case MultiplayerEvent.PLANT_RESPAWN:
					PlantRespawn((Location)data0, data1, data2);
					break;
				case MultiplayerEvent.PLANT_COLLECT:
					PlantCollect((Location)data0, data1, data2);
					break;
				case MultiplayerEvent.PLANT_START_COLLECT:
					PlantStartCollect((Location)data0, data1, data2);
					break;
				case MultiplayerEvent.PLANT_SHAKE:
					PlantShake((Location)data0, data1);
					break;
				case MultiplayerEvent.PLANT_TRY_SHAKE:
					PlantTryShake((Location)data0, data1);
					break;
				case MultiplayerEvent.PLANT_FALL:
					PlantFall((Location)data0, data1, data2);
					break;
				case MultiplayerEvent.PLANT_TRY_FALL:
					PlantTryFall((Location)data0, data1, data2);
					break;

				case MultiplayerEvent.CHEST_OPEN:
					ChestOpen(data0, data1, data2 != 0);
					break;
				case MultiplayerEvent.CALL_DRAGON:
					CallDragon(sender_id, data_str);
					break;
				case MultiplayerEvent.TREE_SKILL_ADD:
					AddTreeSkill(data_str, sender_id);
					break;

				// For both door events, data0 is the location and data1 the door.
				case MultiplayerEvent.DOOR_OPEN:
					DoorOpen((GameDoorID)data1, data0, sender_id, true);
					break;
				case MultiplayerEvent.DOOR_CLOSE:
					DoorOpen((GameDoorID)data1, data0, sender_id, false);
					break;
				case MultiplayerEvent.SKELETON_ROOM_TRIGGER:
					WorkshopSkeletonTrigger(sender_id, data0 != 0);
					break;
				case MultiplayerEvent.CRAFT_SHOW:
					ShowCraft((MP_BuildingButton)data0, sender_id, data1, data2);
					break;
				case MultiplayerEvent.STATS_ADD_KILL:
					AddKillCount((CreatureType)data0, data1);
					break;
				case MultiplayerEvent.PAWN_CREATE:
					PawnCreate(data0, (Location)data1, data2, data_str);
					break;
				case MultiplayerEvent.WIN_PRIESTS:
					WinPriests(data0);
					break;
				// Applied to data1's player, and only for events from other peers.
				case MultiplayerEvent.PLAYER_SET_DEATH_COST:
					if (Kernel.Multiplayers.GetNetworkID() != sender_id)
					{
						MultiplayerPlayerData p = Kernel.Multiplayers.FindPlayer(data1);
						if (p != null)
						{
							p.player.AdditionDeathCost = data0;
						}
					}
					break;
				case MultiplayerEvent.PLAYER_SET_FARM_EPIDEMY:
					if (Kernel.Multiplayers.GetNetworkID() != sender_id)
					{
					}
					break;
				case MultiplayerEvent.PLAYER_SET_SHOP_BONUS:
					if (Kernel.Multiplayers.GetNetworkID() != sender_id)
					{
						MultiplayerPlayerData p = Kernel.Multiplayers.FindPlayer(data1);
						if (p != null)
						{
							p.player.ShopPriceBonus = data0;
						}
					}
					break;
				case MultiplayerEvent.WIN_LAND:
					OnPlayerWinLand(sender_id, data0);
					break;
				case MultiplayerEvent.TROOP_RESPAWN:
					TroopRespawn(data0, data_str);
					break;
				case MultiplayerEvent.TROOP_REMOVE:
					TroopRemove(data0);
					break;
				// Refreshes plant instances only when flora and its updater exist.
				case MultiplayerEvent.PLANT_UPDATE:
					if (Kernel.GameSession.Flora != null && Kernel.GameSession.Flora.Updater != null)
					{
						Kernel.GameSession.Flora.Updater.AsyncUpdateInstances();
					}
					break;
			}
		}

		private void UNetVersion()
		{
		}

		/// <summary>
		/// Always reports nothing dirty, so Unity's networking sends no state for this behaviour
		/// and all sync goes through commands and packets.
		/// </summary>
		public override bool OnSerialize(NetworkWriter writer, bool forceAll)
		{
			bool something_dirty = false;
			return something_dirty;
		}

		/// <summary>
		/// Reads nothing, matching OnSerialize, which writes nothing.
		/// </summary>
		public override void OnDeserialize(NetworkReader reader, bool initialState)
		{
		}
	}
}
