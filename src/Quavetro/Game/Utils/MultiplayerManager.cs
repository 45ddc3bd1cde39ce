/*
 * Runs the networked side of a session over Steam lobbies, Steam P2P and Unity's UNET layer. Lobby
 * callbacks and chat commands keep the 16-slot player table in gameSettings in step with lobby
 * membership. The host then starts UNET, and clients join either through the lobby's host_data
 * address or through a P2P handshake. Local gameplay events reach subscribed handlers and go out
 * as playerUpdater commands, mostly only while updater is connected and the block flags are clear.
 * Registered message handlers assign network IDs, create remote pawns, relay events and stream the
 * world file in acknowledged chunks. CreateObject must run before any networking call.
 */
using UnityEngine;
using UnityEngine.Networking;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.IO;

using Steamworks;

using Engine.Geom2d;
using Engine.UI;

using Quavetro.Game.Base;
using Quavetro.Game.Lands;
using Quavetro.Game.Actors;
using Quavetro.Game.Stories;
using Quavetro.Game.Scenes;
using Quavetro.Game.Bot;
using Quavetro.Game.Bot.SimpleAi;

using Quavetro.Game.Packs;
using Quavetro.Game.Storages;
using Quavetro.Game.Inventories;
using Quavetro.Game.Flora;
using Quavetro.Game.Dungeons;
using Quavetro.Game.Chests;
using Quavetro.Game.Settings;
using Quavetro.Game.UI.Forms;
using Quavetro.Game.Loots;
using Quavetro.Game.Rpgs;
using Quavetro.Game.Traps;
using Quavetro.Game.Players;
using Quavetro.Game.Buildings;
using Quavetro.Game.Fauna;
using Quavetro.Game.Journals;
using Quavetro.Game.MailBoxes;
using Quavetro.Game.Statistics;
using Quavetro.Game.Teams;
using Quavetro.Game.Session;
using BotAi = Quavetro.Game.Bot.SimpleAi.BotAi;
using Building = Quavetro.Game.Buildings.Building;
using Castle = Quavetro.Game.Buildings.Castle;
using Creature = Quavetro.Game.Fauna.Creature;
using Effect = Quavetro.Game.Rpgs.Effect;
using Plant = Quavetro.Game.Flora.Plant;
using Trap = Quavetro.Game.Traps.Trap;
using Troop = Quavetro.Game.Fauna.Troop;
using Actor = Quavetro.Game.Actors.Actor;
using Entity = Quavetro.Game.Rpgs.Entity;
using EntityType = Quavetro.Game.Rpgs.EntityType;

namespace Quavetro.Game.Utils
{
	public class MultiplayerManager : SessionChild
	{

		/// <summary>
		/// OnLobbyMatchList fills this with one entry per lobby whose "creator" key is set.
		/// FindLobbies empties it before each new search.
		/// </summary>
		public readonly List<LobbyData> lobbies = new List<LobbyData>();
		/// <summary>
		/// Holds the player slots, world modes and limits. Clear replaces it with a fresh instance,
		/// so callers must not keep a reference to it across sessions.
		/// </summary>
		public MultiplayerGameSettings gameSettings = new MultiplayerGameSettings();
		/// <summary>
		/// Describes the lobby this client created or joined. InitLobby fills it on the host, and
		/// InitSavedLobby restores it from profile data.
		/// </summary>
		public LobbyData currentLobby = new LobbyData();

		/// <summary>
		/// CheckGameInvite sets this on its first call, so the command line is scanned only once
		/// per run.
		/// </summary>
		bool mInviteCheck;

		/// <summary>
		/// Port for the next StartGame. It is raised after each use, so a second host start in the
		/// same run binds 5556, then 5557.
		/// </summary>
		int hostPort = 5555;

		/// <summary>
		/// Cache from UNET connection ID to player slot, filled lazily by FindPlayer(int). Entries
		/// stay until UpdatePlayerIndex or Clear empties it, or RemovePlayerData drops one.
		/// </summary>
		System.Collections.Generic.Dictionary<int, MultiplayerPlayerData> playerIndex = new System.Collections.Generic.Dictionary<int, MultiplayerPlayerData>();
		/// <summary>
		/// Cache from an index in the session's Players list to a player slot. FindPawn(int) fills
		/// it lazily, and it is emptied together with playerIndex.
		/// </summary>
		System.Collections.Generic.Dictionary<int, MultiplayerPlayerData> pawnIndex = new System.Collections.Generic.Dictionary<int, MultiplayerPlayerData>();
		MultiplayerSesssionData sessionData = new MultiplayerSesssionData();

		PingResponseHandler pingResponseHandler;
		ConnectFailHandler connectFailHandler;
		/// <summary>
		/// Network ID of the player granted the resource-transaction lock in
		/// OnResourceTransactionRequest. It stays -1 until a lock is first granted.
		/// </summary>
		int resourceTransactionPlayerId = -1;

		/// <summary>
		/// These are components of the persistent manager object. CreateObject assigns them and
		/// DestroyObject nulls them. playerUpdater is assigned from outside and set to null by
		/// Clear and OnDisconnect.
		/// </summary>
		public MultiplayerUpdater updater;
		public NetworkManagerWrapper networkManager;
		public MultiplayerPlayerUpdater playerUpdater;
		SteamNetworkingManager steamManager;

		public bool isLoadedSession;
		public bool isJoinedLobby;

		/// <summary>
		/// The Steam callback and call-result objects are held in fields so their registrations
		/// stay alive as long as the manager does.
		/// </summary>
		Callback<LobbyEnter_t> LobbyEnterCallback;
		Callback<LobbyDataUpdate_t> LobbyDataUpdateCallback;
		Callback<LobbyChatMsg_t> LobbyChatMsgCallback;
		Callback<LobbyChatUpdate_t> LobbyChatUpdateCallback;
		Callback<P2PSessionRequest_t> OnP2PSessionRequestCallback;
		Callback<P2PSessionConnectFail_t> OnP2PSessionConnectFailCallback;
		Callback<GameLobbyJoinRequested_t> GameInviteCallback;

		CallResult<LobbyEnter_t> OnLobbyEnterCallResult;
		CallResult<LobbyCreated_t> OnLobbyCreatedCallResult;
		CallResult<LobbyMatchList_t> OnLobbyMatchListCallResult;

		/// <summary>
		/// Hooks for UI code. onLobbyCreate fires after OnLobbyCreated and onLobbyEnter on entering
		/// a lobby. onLobbyDataUpdate fires after the settings are rebuilt or a chat command
		/// changes them. onLobbyList fires after a search, onServerReady after a non-owner starts
		/// joining, and onLobbyDataUpdated on every Steam lobby data update.
		/// </summary>
		public SimpleAction onLobbyCreate;
		public SimpleAction onLobbyEnter;
		public SimpleAction onLobbyDataUpdate;
		public SimpleAction onLobbyList;
		public SimpleAction onServerReady;
		public SimpleAction onLobbyDataUpdated;

		/// <summary>
		/// Shuffled name numbers for bots. A joining client replaces this with the host's order
		/// from the "name_index" lobby key, so every peer assigns the same names.
		/// </summary>
		string[] botNameIndex;
		string[] femaleBotNameIndex;
		/// <summary>
		/// Twelve bot classes, laid out by InitBotClassIndex in three shuffled blocks of four.
		/// </summary>
		Quavetro.Game.Actors.ActorClass[] botClassIndex;

		/// <summary>
		/// blockInventoryEvents silences only InventoryPackReplaceHandler. blockEvents silences the
		/// methods that test it. blockedEvents is a bit set that IsEventBlocked checks for each
		/// kind of event.
		/// </summary>
		bool blockInventoryEvents;
		ResourceTransactionHandler onResourceTransaction;
		BlockEventID blockedEvents;
		bool blockResourceTransactions;
		/// <summary>
		/// Seconds left before Update clears blockResourceTransactions on its own. The
		/// BlockResourceTransactions setter sets it to 5.
		/// </summary>
		float resourceTransactionTimer;
		string authTicket;
		bool blockEvents;
		bool isServer;
		/// <summary>
		/// Network ID recorded by SetPlayerNetworkID when it is called with is_server true.
		/// </summary>
		int serverID;
		/// <summary>
		/// Bit set of lands where the raven is shown, with one bit per Land value; see
		/// SetRavenVisible.
		/// </summary>
		int ravenVisible;
		/// <summary>
		/// Handle of the last ticket from GetAuthTicket, kept so CancelAuthTicket can release it
		/// before a new one is requested.
		/// </summary>
		HAuthTicket authTicketHandle = HAuthTicket.Invalid;

		/// <summary>
		/// Registers all Steam callbacks and call results, clears the event block, and builds fresh
		/// bot name and class tables. No network objects exist until CreateObject runs.
		/// </summary>
		public MultiplayerManager()
		{			
			Debug.Log("MultiplayerManager()");

			LobbyID = CSteamID.Nil;
			ActiveFloorRange = 2;
			isLobbyLocked = false;

			IsGameStarted = false;

			// Init callbacks

			LobbyEnterCallback = Callback<LobbyEnter_t>.Create(OnLobbyEnter);
			LobbyDataUpdateCallback = Callback<LobbyDataUpdate_t>.Create(OnLobbyDataUpdate);
			LobbyChatMsgCallback = Callback<LobbyChatMsg_t>.Create(OnLobbyChatMsg);
			LobbyChatUpdateCallback = Callback<LobbyChatUpdate_t>.Create(OnLobbyChatUpdate);
			OnP2PSessionRequestCallback = Callback<P2PSessionRequest_t>.Create(OnP2PSessionRequest);
			OnP2PSessionConnectFailCallback = Callback<P2PSessionConnectFail_t>.Create(OnP2PSessionConnectFail);
			GameInviteCallback = Callback<GameLobbyJoinRequested_t>.Create(OnGameInvite);

			// OnLobbyEnter is bound both as a global callback and as a call result. Its two
			// overloads share one body, so entering a lobby updates LobbyID either way.
			OnLobbyEnterCallResult = CallResult<LobbyEnter_t>.Create(OnLobbyEnter);
			OnLobbyCreatedCallResult = CallResult<LobbyCreated_t>.Create(OnLobbyCreated);
			OnLobbyMatchListCallResult = CallResult<LobbyMatchList_t>.Create(OnLobbyMatchList);

			BlockEvents(false);
			InitBotNameIndex();
			InitBotClassIndex();
		}

		public CSteamID LobbyID { get; private set; }

		public bool isLobbyLocked { get; private set; }

		/// <summary>
		/// Starts at 2. UpdatePlayerFloors then rewrites it: 0 outside a dungeon scene, or the
		/// scene's activeFloorRange inside one.
		/// </summary>
		public int ActiveFloorRange { get; private set; }

		public bool IsGameStarted { get; set; }

		/// <summary>
		/// Hex string of the ticket produced by the latest GetAuthTicket call; null before the
		/// first call.
		/// </summary>
		public string AuthTicket {
			get
			{
				return authTicket;
			}
		}

		public MultiplayerSesssionData SessionData {
			get
			{
				return sessionData;
			}
		}

		/// <summary>
		/// When true, inventory cell replacements are not forwarded. Pack create, change and
		/// destroy events still go out.
		/// </summary>
		public bool BlockInventoryEvents {
			get { return blockInventoryEvents; }
			set { blockInventoryEvents = value; }
		}

		/// <summary>
		/// Each add first removes the handler, so subscribing the same delegate twice still leaves
		/// a single invocation. The ping and connect-fail events below use the same pattern.
		/// </summary>
		public event ResourceTransactionHandler OnResourceTransaction
		{
			add { onResourceTransaction -= value; onResourceTransaction += value; }
			remove { onResourceTransaction -= value; }
		}

		public event PingResponseHandler OnPingResponse
		{
			add { pingResponseHandler -= value; pingResponseHandler += value; }
			remove { pingResponseHandler -= value; }
		}

		public event ConnectFailHandler OnConnectFailed
		{
			add { connectFailHandler -= value; connectFailHandler += value; }
			remove { connectFailHandler -= value; }
		}

		/// <summary>
		/// Setting true also starts a 5-second countdown that Update uses to reset the flag.
		/// Setting false leaves any running countdown alone; when it expires it only clears the
		/// flag that is already false.
		/// </summary>
		public bool BlockResourceTransactions {
			get { return blockResourceTransactions; }
			set
			{
				blockResourceTransactions = value;
				if (blockResourceTransactions)
				{
					resourceTransactionTimer = 5f;
				}
			}
		}

		public bool EventsBlocked {
			get { return blockEvents; }
			set { blockEvents = value; }
		}

		public int ServerID {
			get { return serverID; }
		}

		/// <summary>
		/// Example: with blockedEvents holding Hit and CreatureDie, IsEventBlocked(Hit) is true and
		/// IsEventBlocked(EffectStart) is false. A mask with several flags counts as blocked if any
		/// one of them is set.
		/// </summary>
		public bool IsEventBlocked(BlockEventID eventId)
		{
			return (blockedEvents & eventId) != 0;
		}

		/// <summary>
		/// Flags combine, so several kinds of event can be blocked at once, and UnBlockEvent
		/// releases each one separately.
		/// </summary>
		public void BlockEvent(BlockEventID eventId)
		{
			blockedEvents |= eventId;
		}

		public void UnBlockEvent(BlockEventID eventId)
		{
			blockedEvents &= ~eventId;
		}

		/// <summary>
		/// Only the lobby owner writes its Steam ID onto the local player and publishes settings at
		/// session start. Other peers take their settings from the lobby data.
		/// </summary>
		public override void OnStartSession(Game.Session.IGameSession theGameSession)
		{
			Debug.Log("MultiplayerManager.OnStartSession");

			if (IsLobbyOwner())
			{
				Kernel.GameSession.Actors.Player.SteamID = GetSteamID();
				SendLobbySettings();
			}
		}

		/// <summary>
		/// Detaches both this manager's gameplay handlers and the updater's, so updater must still
		/// exist at this point.
		/// </summary>
		public override void OnStopSession(Game.Session.IGameSession theGameSession)
		{
			RemoveEventHandlers();
		}

		/// <summary>
		/// Runs only while the updater's object still exists. DestroyImmediate removes it at once,
		/// not at frame end, so CreateObject can build a replacement in the same call without two
		/// manager objects alive.
		/// </summary>
		void DestroyObject()
		{
			if (updater != null && updater.gameObject != null)
			{
				Debug.Log("MultiplayerManager.DestroyObject()");

				GameObject.DestroyImmediate(updater.gameObject);

				updater = null;
				networkManager = null;
				steamManager = null;
			}
		}

		/// <summary>
		/// Rebuilds the persistent network object from the "MP_Manager" resource. Any old object is
		/// destroyed first, and the new one survives scene loads. Its updater, network and Steam
		/// components are cached and wired to the P2P packet and error handlers. If the instance
		/// cannot be created, nothing is wired.
		/// </summary>
		public void CreateObject()
		{
			DestroyObject();

			Debug.Log("MultiplayerManager.CreateObject()");

			GameObject obj = Utility.CreateInstance("MP_Manager");

			if (obj != null)
			{
				GameObject.DontDestroyOnLoad(obj);
				obj.name = "[MultiplayerManager]";

				updater = obj.GetComponent<MultiplayerUpdater>();
				updater.SetMultiplayerManager(this);

				networkManager = obj.GetComponent<NetworkManagerWrapper>();
				steamManager = obj.GetComponent<SteamNetworkingManager>();

				steamManager.PacketHandler += OnP2PPacketReceived;
				steamManager.ErrorHandler += OnP2PError;
			}
		}

		/// <summary>
		/// Example: for a Land whose enum value is 3 the mask is 1&lt;&lt;3 = 8, so the raven is
		/// visible there when bit value 8 is set in ravenVisible.
		/// </summary>
		public bool IsRavenVisible(Land land)
		{
			return ((ravenVisible & (1 << (int)land)) != 0);
		}

		/// <summary>
		/// Tells the server where this player's team portal is. It then copies the same location
		/// and tile onto every local actor of that team, so teammates match without waiting for a
		/// reply.
		/// </summary>
		public void OpenPortal()
		{
			if (!blockEvents && updater.IsConnected)
			{
				Player team = this.GameSession.Actors.Player;

				playerUpdater.CallCmdOpenPortal(GetNetworkID(), team.TeamId, team.PortalLocation, team.PortalTile);

				// Teammates

				foreach (Actor actor in this.GameSession.Actors)
				{
					if (actor.TeamId == team.TeamId)
					{
						actor.PortalLocation = team.PortalLocation;
						actor.PortalTile = team.PortalTile;
					}
				}
			}
		}

		/// <summary>
		/// Loot is addressed by its parent's location plus its own ID. Loot with no parent is not
		/// sent.
		/// </summary>
		public void RemoveLoot(Loot lootData)
		{
			if (!blockEvents && updater.IsConnected && lootData.Parent != null)
			{
				playerUpdater.CallCmdRemoveLoot(lootData.Parent.Location, lootData.Id);
			}
		}

		public void UpdateUltimatumTime(uint recordId, int time)
		{
			if (!blockEvents && updater.IsConnected)
			{
				playerUpdater.CallCmdUpdateUltimatumTime(recordId, Kernel.GameSession.Actors.Player.TeamId, time);
			}
		}

		/// <summary>
		/// Looks the target up by Steam ID so the command can carry its network ID. A player
		/// missing from the slot table is skipped.
		/// </summary>
		public void AddAchievement(Actor player, AchievmentType type, int value)
		{
			if (!blockEvents && updater.IsConnected)
			{
				MultiplayerPlayerData playerData = FindPlayer(player.SteamID);

				if (playerData != null)
				{
					playerUpdater.CallCmdAddAchievement(playerData.networkID, type, value);
				}
			}
		}

		public void UpdateAchievment(AchievmentType type, int value)
		{
			if (!blockEvents && updater.IsConnected)
			{
				playerUpdater.CallCmdUpdateAchievement(GetNetworkID(), type, value);
			}
		}

		/// <summary>
		/// Only a request, naming the trap by its parent's location and its ID. Traps without a
		/// parent are not sent.
		/// </summary>
		public void TryTakeTrap(Trap trap)
		{
			if (!blockEvents && updater.IsConnected && trap != null && trap.Parent != null)
			{
				playerUpdater.CallCmdTryTakeTrap(GetNetworkID(), trap.Parent.Location, trap.Id);
			}
		}

		public void LogItemAdded(string itemId, int itemCount)
		{
			if (!blockEvents && updater.IsConnected)
			{
				playerUpdater.CallCmdLogItemAdded(GetNetworkID(), Kernel.GameSession.Actors.Player.Team.Id, itemId, itemCount);
			}
		}

		/// <summary>
		/// The castle and shield senders below are sent even while blockEvents is set, unlike the
		/// loot, trap and pack senders.
		/// </summary>
		public void SetCastleLevel(Land land, CastlePartType partType, int level)
		{
			if (updater.IsConnected)
			{
				playerUpdater.CallCmdSetCastleLevel(GetNetworkID(), land, partType, level);
			}
		}

		public void CastleRepair(Land land)
		{
			if (updater.IsConnected)
			{
				playerUpdater.CallCmdCastleRepair(GetNetworkID(), land);
			}
		}

		public void ActivateShield(bool state)
		{
			if (updater.IsConnected)
			{
				playerUpdater.CallCmdActivateShield(GetNetworkID(), state);
			}
		}

		/// <summary>
		/// Sends the Steam ID of the player who earned the experience, which can differ from the
		/// sender given by GetNetworkID.
		/// </summary>
		public void AddSkillExperience(Actor player, SkillType skillId, int value)
		{
			if (updater.IsConnected)
			{
				playerUpdater.CallCmdAddSkillExperience(GetNetworkID(), player.SteamID.m_SteamID, skillId, value);
			}
		}

		/// <summary>
		/// Sends isVisible unchanged, for the land of the scene that is currently loaded.
		/// </summary>
		public void HideRaven(bool isVisible)
		{
			if (updater.IsConnected)
			{
				playerUpdater.CallCmdSetRavenVisible((int)Locations.GetLand(Kernel.SceneLoader.location), isVisible);
			}
		}

		/// <summary>
		/// Statistics are keyed by actor ID. The actor is resolved to get the Steam ID the server
		/// needs, and stats for unknown actors are dropped.
		/// </summary>
		public void AddPlayerStat(ActorStatistic stats, ActorStatistic.StatId statId, int count = 1)
		{
			if (updater.IsConnected)
			{
				Actor actor = Kernel.GameSession.Actors.GetActor(stats.ActorId);

				if (actor != null)
				{
					playerUpdater.CallCmdAddPlayerStat(GetNetworkID(), actor.SteamID.m_SteamID, statId, count);
				}
			}
		}

		/// <summary>
		/// Callers can suppress this with BlockEvent(BlockEventID.CreatureDie), and UnBlockEvent
		/// lets it through again.
		/// </summary>
		public void CreatureDie(Creature creature)
		{
			if (updater.IsConnected && !IsEventBlocked(BlockEventID.CreatureDie))
			{
				playerUpdater.CallCmdCreatureDie(GetNetworkID(), creature.Id);
			}
		}

		/// <summary>
		/// Example: starting from 0, SetRavenVisible on land 1 with true gives 2, and then with
		/// false gives 0 again. Bits for other lands are untouched.
		/// </summary>
		public void SetRavenVisible(Land land, bool isVisible)
		{
			if (isVisible)
			{
				ravenVisible |= (1 << (int)land);
			}
			else
			{
				ravenVisible &= ~(1 << (int)land);
			}
		}

		/// <summary>
		/// Errors from the Steam networking component are only logged.
		/// </summary>
		void OnP2PError(P2P_Error errorCode)
		{
			Debug.Log("P2P error handler!");
		}

		/// <summary>
		/// Releases any earlier ticket, asks Steam for a new one in a 4096-byte buffer, and keeps
		/// the first len bytes as uppercase hex without dashes; bytes 0x0A 0xFF become "0AFF". It
		/// returns true whatever Steam reports.
		/// </summary>
		public bool GetAuthTicket()
		{
			Debug.Log("Getting auth ticket");

			CancelAuthTicket();

			byte[] ticket = new byte[4096];
			uint len;

			authTicketHandle = SteamUser.GetAuthSessionTicket(ticket, 4096, out len);

			authTicket = BitConverter.ToString(ticket, 0, (int)len);
			authTicket = authTicket.Replace("-", String.Empty);

			Debug.Log("Auth ticket length " + len);

			return true;
		}

		/// <summary>
		/// The handle is reset to Invalid after cancelling, so repeated calls do nothing more.
		/// </summary>
		void CancelAuthTicket()
		{
			Debug.Log("Cancel auth ticket");

			if (authTicketHandle != HAuthTicket.Invalid)
			{
				SteamUser.CancelAuthTicket(authTicketHandle);
				authTicketHandle = HAuthTicket.Invalid;
			}
		}

		/// <summary>
		/// Returns Nil instead of propagating an exception from the Steam call, so callers compare
		/// the result against Nil.
		/// </summary>
		public CSteamID GetSteamID()
		{
			try
			{
				return SteamUser.GetSteamID();
			}
			catch (System.Exception)
			{
				return CSteamID.Nil;
			}
		}

		/// <summary>
		/// This peer's own UNET connection ID, or 0 when there is no client connection yet. The Cmd
		/// senders below stamp their messages with this value.
		/// </summary>
		public int GetNetworkID()
		{
			if (networkManager != null && networkManager.client != null && networkManager.client.connection != null)
			{
				return networkManager.client.connection.connectionId;
			}

			return 0;
		}

		/// <summary>
		/// Counts down the auto-release set up by BlockResourceTransactions. Example: with 5 s left
		/// and 0.016 s frames, the flag clears on the 313th call, when the timer reaches about
		/// -0.008.
		/// </summary>
		public void Update(float timeDelta)
		{
			if (resourceTransactionTimer > 0f)
			{
				resourceTransactionTimer -= timeDelta;

				if (resourceTransactionTimer < 0f)
				{
					blockResourceTransactions = false;
				}
			}
		}

		/// <summary>
		/// One-shot handler that unsubscribes itself and records the host's own connection as the
		/// server entry. It publishes "host_data" as internal IP|external IP|port so
		/// JoinGame(string) can reach this host, and then tells the updater the game is ready.
		/// </summary>
		void OnServerStarted(NetworkConnection connect)
		{
			networkManager.OnConnect -= OnServerStarted;

			SetPlayerNetworkID(GetSteamID(), connect.connectionId, true);
			SetLobbyData("host_data", networkManager.IP + "|" + networkManager.ExternalIP + "|" + networkManager.networkPort);

			updater.OnGameReady();
		}

		/// <summary>
		/// One-shot client counterpart. It registers the client message handlers, records its own
		/// connection ID, and announces its Steam ID and chosen class in a PLAYER_ID message that
		/// OnPlayerIdMessageServer handles.
		/// </summary>
		void OnClientStarted(NetworkConnection connect)
		{
			networkManager.OnConnect -= OnClientStarted;

			SetClientMessageHandlers();
			SetPlayerNetworkID(GetSteamID(), connect.connectionId, false);

			MessagePlayerId playerIdMessage = new MessagePlayerId();

			playerIdMessage.connectionId = connect.connectionId;
			playerIdMessage.steamId = GetSteamID().m_SteamID;
			playerIdMessage.playerClass = (int)gameSettings.PlayerClass;

			playerIdMessage.isServer = false;
			networkManager.client.Send((short)NetworkMessageType.PLAYER_ID, playerIdMessage);
		}

		/// <summary>
		/// Starts this peer as host. The Steam layer is marked connected, OnServerStarted is queued
		/// for the host's own connect, server connections use SteamConnection, and the host
		/// restarts on the next port. Both handler sets are registered because the host also acts
		/// as a client. game_id is only logged.
		/// </summary>
		public void StartGame(string game_id = null)
		{
			Debug.Log("Start game " + game_id);

			steamManager.ConnectionState = SteamNetworkingManager.State.Connected;

			isServer = true;
			networkManager.OnConnect += OnServerStarted;
			NetworkServer.SetNetworkConnectionClass<SteamConnection>();
			networkManager.networkPort = hostPort;
			hostPort++;
			networkManager.StopHost();
			networkManager.StartHost();
			SetServerMessageHandlers();
			SetClientMessageHandlers();

			updater.ServerState = MultiplayerUpdater.ServerStateID.RUNNING;
		}

		/// <summary>
		/// Only switches the Steam layer into its connecting state.
		/// </summary>
		public void JoinGamePrepare()
		{
			steamManager.ConnectionState = SteamNetworkingManager.State.Connecting;
		}

		/// <summary>
		/// Parses "internal|external|port" from host_data and uses the external address unless it
		/// is "NA". Example: "A|NA|5555" connects to A on port 5555, while "A|B|5556" connects to
		/// B. Strings with fewer than three parts are ignored.
		/// </summary>
		public void JoinGame(string hostData)
		{
			string[] hostArray = hostData.Split('|');

			if (hostArray.Length >= 3)
			{
				string hostIP = hostArray[0];
				string externalHostIP = hostArray[1];
				int hostPort = int.Parse(hostArray[2]);

				networkManager.OnConnect += OnClientStarted;
				networkManager.networkAddress = externalHostIP == "NA" ? hostIP : externalHostIP;
				networkManager.networkPort = hostPort;
				networkManager.StartClient();
			}
		}

		/// <summary>
		/// P2P join. It sends ClientConnect to the host, whose OnP2PPacketReceived creates a
		/// connection and replies with ClientConnected. OnClientStarted is queued for the resulting
		/// connect, and a P2P failure with the lobby owner reaches OnServerConnectionLost.
		/// </summary>
		public void JoinGame(CSteamID serverId)
		{
			Debug.Log("Join game " + serverId);

			networkManager.OnConnect += OnClientStarted;
			OnConnectFailed += OnServerConnectionLost;

			SendP2PPacket(serverId, P2P_PacketType.ClientConnect);
		}

		public bool IsServer()
		{
			return isServer;
		}

		public void BlockEvents(bool state)
		{
			blockEvents = state;
		}

		/// <summary>
		/// Sent as a server event carrying the target player's network ID. Players not in the slot
		/// table are ignored.
		/// </summary>
		public void StartPriests(CSteamID player_id)
		{
			MultiplayerPlayerData playerData = FindPlayer(player_id);

			if (playerData != null)
			{
				SendServerEvent(MultiplayerEvent.START_PRIESTS, playerData.networkID);
			}
		}

		/// <summary>
		/// A floor of -1 asks about the scene as a whole; otherwise the floor must fall in the
		/// owned range. Example: with floors 2 to 4 owned, floor 3 gives true and floor 5 false.
		/// The answer is false when this peer is not scene owner or has no slot.
		/// </summary>
		public bool IsSceneOwner(int floor = -1)
		{
			MultiplayerPlayerData data = FindPlayer(GetNetworkID());

			if (data == null)
			{
				return false;
			}

			// Dungeon floor

			if (data.isSceneOwner && (floor == -1 || ( floor >= data.ownedFloorStart && floor <= data.ownedFloorEnd)))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Decides whether this peer simulates an entity. It owns the local player when its entity
		/// type is Actor. It owns bots, buildings, castles and plants in the player's location when
		/// it is scene owner. For rocks and creatures it must also own their dungeon floor. Other
		/// entity types return false.
		/// </summary>
		public bool IsEntityOwner(Entity entity)
		{
			Player player = Kernel.GameSession.Actors.Player;

			if (player == null)
			{
				return false;
			}

			// Bot ?

			if (entity.EntityType == EntityType.Actor)
			{
				Actor bot = entity as Actor;

				if (bot != null)
				{
					if (bot == player)
					{
						return true;
					}

					if (bot.ActorType == ActorType.Bot)
					{
						if (bot.Location == player.Location && IsSceneOwner())
						{
							return true;
						}
					}
				}
			}

			// Building

			else if (entity.EntityType == EntityType.Building)
			{
				Building building = entity as Building;

				if (building != null)
				{
					// Buildings and castles belong to a land, so ownership compares the player's
					// location with that land's ground location.
					return player.Location == Quavetro.Game.Base.Lands.GetGround(building.Land) && IsSceneOwner();
				}

				Castle castle = entity as Castle;

				if (castle != null)
				{
					return player.Location == Quavetro.Game.Base.Lands.GetGround(castle.Land) && IsSceneOwner();
				}
			}

			// Plant

			else if (entity.EntityType == EntityType.Plant)
			{
				Plant plant = entity as Plant;

				if (plant != null)
				{
					return player.Location == plant.Location && IsSceneOwner();
				}
			}

			// Rock

			else if (entity.EntityType == EntityType.Rock)
			{
				Rock rock = entity as Rock;

				if (rock != null && rock.Dungeon != null)
				{
					// A rock's floor comes from its tile position in its dungeon, so ownership
					// also depends on the owned floor range.
					return player.Location == rock.Dungeon.Location && IsSceneOwner(rock.Dungeon.GetFloor(rock.TilePos));
				}
			}

			// Creature

			else if (entity.EntityType == EntityType.Creature)
			{
				Creature creature = entity as Creature;

				return (player.Location == creature.Location && IsSceneOwner(creature.DungeonFloor));
			}

			return false;
		}

		/// <summary>
		/// Returns the slot's pawn index, not the slot position, and -1 when the Steam ID is
		/// absent. The local player's own slot also holds -1.
		/// </summary>
		public int GetPlayerIndex(CSteamID id)
		{
			for (int i = 0; i < gameSettings.players.Length; i++)
			{
				if (gameSettings.players[i].ID == id)
				{
					return gameSettings.players[i].index;
				}
			}

			return -1;
		}

		public int GetPlayerIndex(int network_id)
		{
			MultiplayerPlayerData data = FindPlayer(network_id);

			if (data == null)
			{
				return -1;
			}

			return data.index;
		}

		/// <summary>
		/// Reverse of GetPlayerIndex(int): maps a pawn index to a network ID, or -1 when no slot
		/// has that index.
		/// </summary>
		public int GetPlayerNetworkID(int index)
		{
			for (int i = 0; i < gameSettings.players.Length; i++)
			{
				if (gameSettings.players[i].index == index)
				{
					return gameSettings.players[i].networkID;
				}
			}

			return -1;
		}

		public int NumPlayers()
		{
			return gameSettings.numPlayers;
		}

		/// <summary>
		/// Hooked for every land in SetPlayerEvents. Both drought handlers forward the change
		/// unless events are blocked.
		/// </summary>
		void OnStartDrought(LandGroup land)
		{
			if (updater.IsConnected && !blockEvents)
			{
				playerUpdater.CallCmdDroughtStart(land.Land);
			}
		}

		void OnStopDrought(LandGroup land)
		{
			if (updater.IsConnected && !blockEvents)
			{
				playerUpdater.CallCmdDroughtStop(land.Land);
			}
		}

		/// <summary>
		/// Hooks this manager to the local player's packs, inventory, mover, animator, weapons,
		/// journals, mailbox and every land's drought events. Only the server also hooks story
		/// tellers and dungeon earthquakes. The local player and its team must exist.
		/// RemovePlayerEvents detaches the same set, so add any new subscription in both places.
		/// </summary>
		public void SetPlayerEvents()
		{
			// Inventory replace event

			Kernel.GameSession.Storages.PackReplacmentEvent += InventoryPackReplaceHandler;

			// PackManager

			Kernel.GameSession.Packs.PackCreateEvent += PackCreateHandler;
			Kernel.GameSession.Packs.PackDestroyEvent += PackDestroyHandler;
			Kernel.GameSession.Packs.PackChangeEvent += PackChangeHandler;

			// Player Behaviour Mover

			PlayerBehaviour playerBehaviour = Kernel.GameSession.Actors.Player.Behaviour;

			if (playerBehaviour != null)
			{
				ActorMover playerMover = playerBehaviour.Mover;

				if (playerMover != null)
				{
					playerMover.StartEvent += PlayerMoveStart;
					playerMover.StopEvent += PlayerMoveStop;
				}

				ActorAnimator playerAnimator = playerBehaviour.Animator;

				if (playerAnimator != null)
				{
					playerAnimator.StartEvent += PlayerAnimationStart;
					playerAnimator.StopEvent += PlayerAnimationStop;
				}
			}

			// Weapon change

			Equipment equipment = Kernel.GameSession.Actors.Player.Equipment;

			if (equipment != null)
			{
				equipment.AddWeaponEvent += OnWeaponChange;
				equipment.RemoveWeaponEvent += OnWeaponChange;
			}

			// Journal

			Journal journal = Kernel.GameSession.Actors.Player.Journal;

			if (journal != null)
			{
				journal.RecordCreateEvent += OnJournalRecordCreate;
				journal.RecordDestroyEvent += OnJournalRecordDestroy;
				journal.RecordExpiredEvent += OnJournalRecordExpired;
				journal.RecordCompleteEvent += OnJournalRecordComplete;
			}

			// The team journal is hooked only for destroy and complete, so create and expire reach
			// the network from the personal journal alone.
			journal = Kernel.GameSession.Actors.Player.Team.Journal;

			if (journal != null)
			{
				journal.RecordDestroyEvent += OnJournalRecordDestroy;
				journal.RecordCompleteEvent += OnJournalRecordComplete;
			}

			// MailBox

			MailBox mailBox = Kernel.GameSession.Actors.Player.MailBox;

			if (mailBox != null)
			{
				mailBox.CreateLetterEvent += OnMailBoxLetterCreate;
				mailBox.DestroyLetterEvent += OnMailBoxLetterDestroy;
			}

			// Lands Drought event

			foreach (LandGroup land in Kernel.GameSession.Lands)
			{
				land.DroughtStartEvent += OnStartDrought;
				land.DroughtStopEvent += OnStopDrought;
			}

			if (IsServer())
			{
				// Stories

				Kernel.GameSession.Stories.SetEventHandler(OnStoryTellerEvent);

				// Dungeon Earthquake

				Kernel.GameSession.Dungeons.EarthQuakeEvent += EarthQuake;
				Kernel.GameSession.Dungeons.EarthQuakeWarningEvent += EarthQuakeWarning;
			}
		}

		/// <summary>
		/// Mirrors SetPlayerEvents. The earthquake handlers are removed even on a client, where
		/// they were never added; removing an absent delegate leaves a C# event unchanged.
		/// </summary>
		public void RemovePlayerEvents()
		{
			// Inventory replace event

			Kernel.GameSession.Storages.PackReplacmentEvent -= InventoryPackReplaceHandler;

			// PackManager

			Kernel.GameSession.Packs.PackCreateEvent -= PackCreateHandler;
			Kernel.GameSession.Packs.PackDestroyEvent -= PackDestroyHandler;
			Kernel.GameSession.Packs.PackChangeEvent -= PackChangeHandler;

			// Player Behaviour Mover

			PlayerBehaviour playerBehaviour = Kernel.GameSession.Actors.Player.Behaviour;

			if (playerBehaviour != null)
			{
				ActorMover playerMover = playerBehaviour.Mover;

				if (playerMover != null)
				{
					playerMover.StartEvent -= PlayerMoveStart;
					playerMover.StopEvent -= PlayerMoveStop;
				}

				ActorAnimator playerAnimator = playerBehaviour.Animator;

				if (playerAnimator != null)
				{
					playerAnimator.StartEvent -= PlayerAnimationStart;
					playerAnimator.StopEvent -= PlayerAnimationStop;
				}
			}

			// Weapon change

			Equipment equipment = Kernel.GameSession.Actors.Player.Equipment;

			if (equipment != null)
			{
				equipment.AddWeaponEvent -= OnWeaponChange;
				equipment.RemoveWeaponEvent -= OnWeaponChange;
			}

			// Journal

			Journal journal = Kernel.GameSession.Actors.Player.Journal;

			if (journal != null)
			{
				journal.RecordCreateEvent -= OnJournalRecordCreate;
				journal.RecordDestroyEvent -= OnJournalRecordDestroy;
				journal.RecordExpiredEvent -= OnJournalRecordExpired;
				journal.RecordCompleteEvent -= OnJournalRecordComplete;
			}

			journal = Kernel.GameSession.Actors.Player.Team.Journal;

			if (journal != null)
			{
				journal.RecordDestroyEvent -= OnJournalRecordDestroy;
				journal.RecordCompleteEvent -= OnJournalRecordComplete;
			}

			// MailBox

			MailBox mailBox = Kernel.GameSession.Actors.Player.MailBox;

			if (mailBox != null)
			{
				mailBox.CreateLetterEvent -= OnMailBoxLetterCreate;
				mailBox.DestroyLetterEvent -= OnMailBoxLetterDestroy;
			}

            // Stories

            Kernel.GameSession.Stories.RemoveEventHandler(OnStoryTellerEvent);

			// Lands Drought event

			foreach (LandGroup land in Kernel.GameSession.Lands)
			{
				land.DroughtStartEvent -= OnStartDrought;
				land.DroughtStopEvent -= OnStopDrought;
			}

			// Dungeon Earthquake

			Kernel.GameSession.Dungeons.EarthQuakeEvent -= EarthQuake;
			Kernel.GameSession.Dungeons.EarthQuakeWarningEvent -= EarthQuakeWarning;
		}

		public void RemoveEventHandlers()
		{
			RemovePlayerEvents();
			updater.RemoveEventHandlers();
		}

		/// <summary>
		/// Only the local player's soul mover is hooked; behaviours of other players return at
		/// once.
		/// </summary>
		public void SetPlayerSoulEvents(SoulBehaviour behaviour)
		{
			if (behaviour.Player != Kernel.GameSession.Actors.Player)
			{
				return;
			}

			SoulMover mover = behaviour.SoulMover;

			if (mover != null)
			{
				mover.StartEvent += PlayerSoulMoveStart;
				mover.StopEvent += PlayerSoulMoveStop;
			}
		}

		/// <summary>
		/// worldMode is indexed by the land of the location, so a location in land 2 reads
		/// worldMode[2].
		/// </summary>
		public bool IsAIWorld(Location location)
		{
			return gameSettings.worldMode[(int)Locations.GetLand(location)] == MultiplayerWorldMode.Ai;
		}

		/// <summary>
		/// Hooks a bot's offline AI mover and, where present, its scene mover and animator start.
		/// Bots without a behaviour get no handlers at all, not even the AI one.
		/// </summary>
		public void SetBotEventHandlers(BotPlayer player)
		{
			BotBehaviour behaviour = player.Behaviour;

			if (behaviour == null)
			{
				return;
			}

			BotAi ai = player.Ai;

			ai.Mover.StartEvent += new Mover.MoverHandler(BotOfflineMoveStart);

			ActorMover mover = behaviour.Mover;

			if (mover != null)
			{
				mover.StartEvent += BotMoveStart;
				mover.StopEvent += BotMoveStop;
			}

			ActorAnimator animator = behaviour.Animator;

			if (animator != null)
			{
				animator.StartEvent += BotAnimationStart;
			}
		}

		/// <summary>
		/// Both the hit and its target are converted to network forms before the command is sent.
		/// Blocking Hit stops this method and StartEffect too.
		/// </summary>
		public void Hit(Hit hit, Entity target)
		{
			if (updater.IsConnected && !IsEventBlocked(BlockEventID.Hit))
			{
				MultiplayerHit netHit = new MultiplayerHit();
				netHit.SetHit(hit);

				MultiplayerEntity multiplayerEntity = new MultiplayerEntity();
				multiplayerEntity.SetEntity(target);

				playerUpdater.CallCmdHit(GetNetworkID(), netHit, multiplayerEntity);
			}
		}

		/// <summary>
		/// Effects are sent by data ID together with the target entity's network form. Either the
		/// EffectStart or the Hit block silences them.
		/// </summary>
		public void StartEffect(Entity entity, Effect effect)
		{
			if (updater.IsConnected && !IsEventBlocked(BlockEventID.EffectStart) && !IsEventBlocked(BlockEventID.Hit))
			{
				MultiplayerEntity multiplayerEntity = new MultiplayerEntity();
				multiplayerEntity.SetEntity(entity);

				playerUpdater.CallCmdStartEffect(GetNetworkID(), multiplayerEntity, effect.DataId);
			}
		}

		/// <summary>
		/// Shows a victory or defeat banner depending on the team's portal state. Closing either
		/// dialog finds the first form with an AsgardForm component and opens its statistics. With
		/// sendEvent false the banner is shown without sending CmdShowGameStatistics.
		/// </summary>
		public void ShowGameStatistics(bool sendEvent = true)
		{
			string bannerTextId = Kernel.GameSession.Actors.Player.Team.IsPortalFinished ? "YOU_WIN" : "YOU_LOST";

			if (Kernel.GameSession.Actors.Player.Team.IsPortalFinished)
			{
				VictoryDialog.ShowTextId(bannerTextId, form =>
					{
						VictoryDialog dialog = form as VictoryDialog;

						if (dialog != null)
						{
							dialog.ButtonTextId = "CONTINUE";
						}
					}, form =>
					{
						GameObject forsaken = Kernel.FormManager.FindForm(gameObject =>
							{
								AsgardForm form2 = gameObject.GetComponent<AsgardForm>();

								return form2 != null;
							});

						if (forsaken != null)
						{
							forsaken.GetComponent<AsgardForm>().ShowGameStatistics(true);
						}
					});
			}
			else
			{
				OneButtonDialog.ShowTextId(bannerTextId, form =>
					{
						OneButtonDialog dialog = form as OneButtonDialog;

						if (dialog != null)
						{
							dialog.ButtonTextId = "CONTINUE";
						}
					}, form =>
					{
						GameObject forsaken = Kernel.FormManager.FindForm(gameObject =>
							{
								AsgardForm form2 = gameObject.GetComponent<AsgardForm>();

								return form2 != null;
							});
						
						if (forsaken != null)
						{
							forsaken.GetComponent<AsgardForm>().ShowGameStatistics(true);
						}
					});
			}

			// Multiplayer

			if (sendEvent && updater.IsConnected)
			{
				playerUpdater.CallCmdShowGameStatistics(GetNetworkID());
			}
		}

		/// <summary>
		/// Sent without a sender ID, unlike most commands here.
		/// </summary>
		public void KillLoserTeams()
		{
			if (updater.IsConnected)
			{
				playerUpdater.CallCmdKillLoserTeams();
			}
		}

		public void ActivatePortalFragment(string fragmentId)
		{
			if (updater.IsConnected)
			{
				playerUpdater.CallCmdActivatePortalFragment(GetNetworkID(), Kernel.GameSession.Actors.Player.Team.Id, fragmentId);
			}
		}

		public void CloseMessageDialog(string messageId)
		{
			if (updater.IsConnected)
			{
				playerUpdater.CallCmdCloseMessageDialog(GetNetworkID(), messageId);
			}
		}

		public void GetTeamTask(string storyTellerId)
		{
			if (updater.IsConnected)
			{
				playerUpdater.CallCmdGetTeamTask(GetNetworkID(), storyTellerId);
			}
		}

		public void GetRavenTask()
		{
			if (updater.IsConnected)
			{
				playerUpdater.CallCmdGetRavenTask(GetNetworkID());
			}
		}

		public void GiveTeamPrize(string prizeItemId, int prizeItemCount, int prizeMoney)
		{
			if (updater.IsConnected)
			{
				playerUpdater.CallCmdGivePrize(GetNetworkID(), prizeItemId, prizeItemCount, prizeMoney);
			}
		}

		/// <summary>
		/// Plants are addressed by the parent's location and the plant ID. A respawn also sends the
		/// spawn point, and plants without a parent are not sent.
		/// </summary>
		public void PlantBorn(Plant plant)
		{
			if (updater.IsConnected && plant.Parent != null)
			{
				Debug.Log("PlantBorn -> " + plant.Parent.Location + " " + plant.Id + " " + plant.PointId);
				playerUpdater.CallCmdPlantBorn(GetNetworkID(), (int)plant.Parent.Location, plant.Id);
			}
		}

		public void PlantRespawn(Plant plant)
		{
			if (updater.IsConnected && plant.Parent != null)
			{
				Debug.Log("PlantRespawn -> " + plant.Parent.Location + " " + plant.Id + " " + plant.PointId);
			    playerUpdater.CallCmdPlantRespawn(GetNetworkID(), (int)plant.Parent.Location, plant.Id, plant.PointId);
			}
		}

		public void DungeonChestOpen(int chestId)
		{
			if (updater.IsConnected)
			{
				playerUpdater.CallCmdDungeonChestOpen(chestId, GetNetworkID());
			}
		}

		public void DungeonPlaceLamp(Vector2i position, string lampId)
		{
			if (updater.IsConnected)
			{
				playerUpdater.CallCmdDungeonPlaceLamp(GetNetworkID(), position, lampId);
			}
		}

		public void DungeonCreateFloorCrack(Vector3 position)
		{
			if (updater.IsConnected)
			{
				playerUpdater.CallCmdDungeonCreateFloorCrack(position, GetNetworkID());
			}
		}

		public void DungeonDigRock(Vector2i tilePosition)
		{
			if (updater.IsConnected)
			{
				playerUpdater.CallCmdDungeonDigRock(GetNetworkID(), tilePosition);
			}
		}

		public void DungeonHitByRock(Vector2i tilePosition)
		{
			if (updater.IsConnected)
			{
				playerUpdater.CallCmdDungeonHitByRock(GetNetworkID(), tilePosition);
			}
		}

		public void CreateTemporaryTroops(Location location, int pointLevel, string troopId)
		{
			if (updater.IsConnected)
			{
				playerUpdater.CallCmdCreateTemporaryTroops((int)location, pointLevel, troopId);
			}
		}

		public void CreateTemporaryTroop(Location location, Vector2 position, string troopId)
		{
			if (updater.IsConnected)
			{
				playerUpdater.CallCmdCreateTemporaryTroop((int)location, position, troopId);
			}
		}

		public void InstantiateCreature(Creature creature, bool ignorePlayers)
		{
			if (updater.IsConnected && creature != null)
			{
				playerUpdater.CallCmdInstantiateCreature(creature.Id, (int)Kernel.SceneLoader.location, ignorePlayers);
			}
		}

		public void SetCreaturesLevel(int level)
		{
			if (updater.IsConnected)
			{
				playerUpdater.CallCmdSetCreaturesLevel(level);
			}
		}

		/// <summary>
		/// Troop birth and death are silenced by blockEvents as well as by a lost connection.
		/// </summary>
		public void TroopBeBorn(Troop troop)
		{
			if (!blockEvents && updater.IsConnected)
			{
				playerUpdater.CallCmdTroopBeBorn(GetNetworkID(), troop.Id);
			}
		}

		public void TroopKill(Troop troop)
		{
			if (!blockEvents && updater.IsConnected)
			{
				playerUpdater.CallCmdTroopKill(GetNetworkID(), troop.Id);
			}
		}

		public void TeleportToAsgard()
		{
			if (!blockEvents && updater.IsConnected)
			{
				playerUpdater.CallCmdTeleportToAsgard(GetNetworkID());
			}
		}

		public void DungeonDoorOpen(int x, int y, bool open)
		{
			if (updater.IsConnected)
			{
				playerUpdater.CallCmdDungeonDoorOpen(GetNetworkID(), (int)Kernel.SceneLoader.location, x, y, open);
			}
		}

		public void MakeDoor(int x, int y)
		{
			if (updater.IsConnected)
			{
				playerUpdater.CallCmdMakeDoor(GetNetworkID(), x, y);
			}
		}

		/// <summary>
		/// EarthQuakeWarning and EarthQuake are hooked only on the server, and they call Rpc
		/// methods directly instead of Cmd ones.
		/// </summary>
		public void EarthQuakeWarning(DungeonManager manager)
		{
			if (updater.IsConnected)
			{
				playerUpdater.CallRpcEarthQuakeWarning();
			}
		}

		public void EarthQuake(DungeonManager manager)
		{
			if (updater.IsConnected)
			{
				playerUpdater.CallRpcEarthQuake();
			}
		}

		/// <summary>
		/// The journal senders pass the journal ID and the record's message ID. A create also
		/// carries the story line and story teller IDs, and each kind checks its own block flag.
		/// </summary>
		public void OnJournalRecordCreate(Journal journal, Record record)
		{
			if (updater.IsConnected && !IsEventBlocked(BlockEventID.JournalRecordCreate))
			{
				playerUpdater.CallCmdJournalRecordCreate(GetNetworkID(), journal.Id, record.MessageId, record.StoryLineId, record.StoryTellerId);
			}
		}

		public void OnJournalRecordDestroy(Journal journal, Record record)
		{
			if (updater.IsConnected && !IsEventBlocked(BlockEventID.JournalRecordDestroy))
			{
				playerUpdater.CallCmdJournalRecordDestroy(GetNetworkID(), journal.Id, record.MessageId);
			}
		}

		public void OnJournalRecordExpired(Journal journal, Record record)
		{
			if (updater.IsConnected && !IsEventBlocked(BlockEventID.JournalRecordExpire))
			{
				playerUpdater.CallCmdJournalRecordExpired(GetNetworkID(), journal.Id, record.MessageId);
			}
		}

		public void OnJournalRecordComplete(Journal journal, Record record)
		{
			if (updater.IsConnected && !IsEventBlocked(BlockEventID.JournalRecordExpire))
			{
				playerUpdater.CallCmdJournalRecordComplete(GetNetworkID(), journal.Id, record.MessageId);
			}
		}

		public void OnMailBoxLetterCreate(MailBox mailbox, Letter letter)
		{
			if (updater.IsConnected && !IsEventBlocked(BlockEventID.MailBoxLetterCreate))
			{
				Debug.Log("OnMailBoxLetterCreate -> " + mailbox.Id + " " + letter.MessageId);

				playerUpdater.CallCmdMailBoxCreateLetter(GetNetworkID(), mailbox.Id, letter.MessageId);
			}
		}

		public void OnMailBoxLetterDestroy(MailBox mailbox, Letter letter)
		{
			if (updater.IsConnected && !IsEventBlocked(BlockEventID.MailBoxLetterDestroy) && mailbox != null && letter != null)
			{
				Debug.Log("OnMailBoxLetterDestroy -> " + mailbox.Id + " " + letter.MessageId);

				playerUpdater.CallCmdMailBoxDestroyLetter(GetNetworkID(), mailbox.Id, letter.MessageId);
			}
		}

		/// <summary>
		/// Sends the teller's parent ID and own ID with the key event's parent ID and own ID, which
		/// together locate the event on other peers.
		/// </summary>
		public void OnStoryTellerEvent(StoryTeller teller, KeyEvent ev)
		{
			if (updater.IsConnected && !IsEventBlocked(BlockEventID.TellerEvent))
			{
				Debug.Log("StoryTellerEvent -> " + teller.Parent.Id + " " + teller.Id + " " + ev.Parent.Id + " " + ev.Id);

				playerUpdater.CallCmdStoryTellerEvent(GetNetworkID(), teller.Parent.Id, teller.Id, ev.Parent.Id, ev.Id);
			}
		}

		/// <summary>
		/// True when a disconnected player still in the slot table runs the given story line.
		/// </summary>
		public bool IsStorylineOffline(StoryLine storyLine)
		{
			for (int i = 0; i < gameSettings.players.Length; i++)
			{
				if (!gameSettings.players[i].IsEmpty() && gameSettings.players[i].isDisconnected)
				{
					Player disconnectedPlayer = gameSettings.players[i].player;

					if (disconnectedPlayer != null && disconnectedPlayer.StoryLine == storyLine)
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Sent only by clients; on the server this does nothing.
		/// </summary>
		public void StartStoryline(StoryLine storyLine)
		{
			if (updater.IsConnected && !IsServer())
			{
				playerUpdater.CallCmdStartStoryline(GetNetworkID(), storyLine.Id);
			}
		}

		public void ContinueStoryline(StoryLine storyLine, string messageId)
		{
			if (updater.IsConnected && !IsEventBlocked(BlockEventID.ContinueStoryLine) && storyLine != null && messageId != null)
			{
				playerUpdater.CallCmdContinueStoryline(GetNetworkID(), storyLine.Id, messageId);
			}
		}

		public void ContinueStoryTeller(string messageId)
		{
			if (updater.IsConnected && !IsEventBlocked(BlockEventID.ContinueStoryTeller))
			{
				playerUpdater.CallCmdStoryTellerContinue(GetNetworkID(), messageId);
			}
		}

		/// <summary>
		/// Sent by creature ID with this peer as sender. The overload further down takes a Creature
		/// and an explicit hidden flag.
		/// </summary>
		public void HideCreature(int creatureId)
		{
			if (updater.IsConnected)
			{
				// Hide creature for every players

				playerUpdater.CallCmdHideCreature(GetNetworkID(), creatureId);
			}
		}

		public void KillCreature(int creatureId)
		{
			if (updater.IsConnected)
			{
				playerUpdater.CallCmdKillCreature(GetNetworkID(), creatureId);
			}
		}

		/// <summary>
		/// Sent without a sender ID.
		/// </summary>
		public void SyncTime(int currentTime)
		{
			if (updater.IsConnected)
			{
				playerUpdater.CallCmdSyncTime(currentTime);
			}
		}

		public void StartStun(bool direction)
		{
			if (updater.IsConnected)
			{
				playerUpdater.CallCmdStartStun(GetNetworkID(), direction);
			}
		}

		public void HideSoul()
		{
			if (updater.IsConnected)
			{
				playerUpdater.CallCmdPlayerSoulHide(GetNetworkID());
			}
		}

		/// <summary>
		/// Bot movement goes out only from the peer that owns the scene, is not changing scene, and
		/// stands in the bot's location. The bot is identified by its position in the local Bots
		/// list, and the current animation is sent along.
		/// </summary>
		public void BotMoveStart(ActorMover mover)
		{
			if (!updater.IsConnected)
			{
				return;
			}

			MultiplayerPlayerData playerData = FindPlayer(GetNetworkID());

			if (playerData == null || playerData.isSceneOwner == false || playerData.isChangingScene == true)
			{
				return;
			}

			int botIndex = FindBot(mover);

			if (botIndex == -1)
			{
				return;
			}

			BotPlayer botActor = Kernel.GameSession.Actors.Bots[botIndex];

			if (playerData.player.Location != botActor.Location)
			{
				return;
			}

			ActorAnimator animator = botActor.Behaviour.Animator;

			playerUpdater.CallCmdBotMoveStart(botIndex, mover.Begin, mover.End, mover.Speed, (int)animator.CurrentAnimationId, GetNetworkID());
		}

		/// <summary>
		/// Offline AI moves are reported only by the server, with the mover's target and speed
		/// instead of a begin/end pair.
		/// </summary>
		public void BotOfflineMoveStart(Mover mover)
		{
			if (!updater.IsConnected || !IsServer())
			{
				return;
			}

			int botIndex = FindBot(mover);

			if (botIndex == -1)
			{
				return;
			}

			playerUpdater.CallCmdBotOfflineMoveStart(botIndex, mover.Target, mover.Speed, GetNetworkID());
		}

		public void BotMoveStop(ActorMover mover)
		{
			if (!updater.IsConnected)
			{
				return;
			}

			MultiplayerPlayerData playerData = FindPlayer(GetNetworkID());

			if (playerData == null || playerData.isSceneOwner == false || playerData.isChangingScene == true)
			{
				return;
			}

			int botIndex = FindBot(mover);

			if (botIndex == -1)
			{
				return;
			}

			if (playerData.player.Location != Kernel.GameSession.Actors.Bots[botIndex].Location)
			{
				return;
			}

			playerUpdater.CallCmdBotMoveStop(botIndex, mover.Position, GetNetworkID());
		}

		/// <summary>
		/// Linear search that returns the bot's position in Bots, or -1. The three overloads match
		/// on the scene mover, the AI mover and the animator.
		/// </summary>
		private int FindBot(ActorMover mover)
		{
			int i = 0;

			foreach (BotPlayer player in Kernel.GameSession.Actors.Bots)
			{
				if (player.Behaviour != null && player.Behaviour.Mover == mover)
				{
					return i;
				}

				i++;
			}

			return -1;
		}

		private int FindBot(Mover mover)
		{
			int i = 0;

			foreach (BotPlayer player in Kernel.GameSession.Actors.Bots)
			{
				if (player.Ai != null && player.Ai.Mover == mover)
				{
					return i;
				}

				i++;
			}

			return -1;
		}

		private int FindBot(ActorAnimator animator)
		{
			int i = 0;

			foreach (BotPlayer player in Kernel.GameSession.Actors.Bots)
			{
				if (player.Behaviour != null && player.Behaviour.Animator == animator)
				{
					return i;
				}

				i++;
			}

			return -1;
		}

		/// <summary>
		/// After the move command, it re-sends the current animation when the mover is the local
		/// player's own, so remote copies start the matching animation.
		/// </summary>
		public void PlayerMoveStart(ActorMover mover)
		{
			if (!updater.IsConnected)
			{
				return;
			}

			playerUpdater.CallCmdPlayerMoveStart(GetNetworkID(), mover.Begin, mover.End, mover.Speed);

			PlayerBehaviour playerBehaviour = Kernel.GameSession.Actors.Player.Behaviour;

			if (playerBehaviour == null || playerBehaviour.Animator == null || playerBehaviour.Mover == null || mover != playerBehaviour.Mover)
			{
				return;
			}

			PlayerAnimationStart(playerBehaviour.Animator, playerBehaviour.Animator.CurrentAnimationId);
		}

		/// <summary>
		/// The effect start and stop senders pass only the effect's data ID, with this peer as
		/// sender.
		/// </summary>
		public void OnPlayerEffectStart(EffectList effects, Effect effect)
		{
			if (!updater.IsConnected)
			{
				return;
			}

			playerUpdater.CallCmdOnPlayerEffectStart(GetNetworkID(), effect.DataId);
		}

		public void OnPlayerEffectStop(EffectList effects, Effect effect)
		{
			if (!updater.IsConnected)
			{
				return;
			}

			playerUpdater.CallCmdOnPlayerEffectStop(GetNetworkID(), effect.DataId);
		}

		public void PlayerMoveStop(ActorMover mover)
		{
			if (!updater.IsConnected)
			{
				return;
			}

			playerUpdater.CallCmdPlayerMoveStop(GetNetworkID(), mover.Position);
		}

		public void PlayerSoulMoveStart(ActorMover mover)
		{
			if (!updater.IsConnected)
			{
				return;
			}

			playerUpdater.CallCmdPlayerSoulMoveStart(GetNetworkID(), mover.Begin, mover.End);
		}

		public void PlayerSoulMoveStop(ActorMover mover)
		{
			if (!updater.IsConnected)
			{
				return;
			}

			playerUpdater.CallCmdPlayerSoulMoveStop(GetNetworkID(), mover.Position);
		}

		public void SetPlayerPosition()
		{
			if (!updater.IsConnected)
			{
				return;
			}

			playerUpdater.CallCmdPlayerSetPosition(GetNetworkID(), Kernel.GameSession.Actors.Player.Position);
		}

		public void PlayerFlip(PlayerMover mover, bool flipLeft)
		{
			if (!updater.IsConnected)
			{
				return;
			}

			playerUpdater.CallCmdPlayerFlip(GetNetworkID(), flipLeft);
		}

		/// <summary>
		/// The AnimationId argument is ignored. The ID is recomputed from the animator's current
		/// animation name and sent with its loop and flip state.
		/// </summary>
		public void PlayerAnimationStart(ActorAnimator animator, ActorAnimator.AnimationId theAnimationId)
		{
			if (!updater.IsConnected)
			{
				return;
			}

			playerUpdater.CallCmdPlayerAnimationStart(GetNetworkID(), (int)animator.GetAnimationId(animator.CurrentAnimationName), animator.CurrentAnimationLoop, animator.Flip);
		}

		public void PlayerAnimationStop(ActorAnimator animator, ActorAnimator.AnimationId theAnimationId)
		{
		}

		public void BotAnimationStart(ActorAnimator animator, ActorAnimator.AnimationId theAnimationId)
		{
			if (!updater.IsConnected)
			{
				return;
			}

			MultiplayerPlayerData playerData = FindPlayer(GetNetworkID());

			if (playerData == null || playerData.isSceneOwner == false || playerData.isChangingScene == true)
			{
				return;
			}

			int botIndex = FindBot(animator);

			if (botIndex == -1)
			{
				return;
			}

			if (playerData.player.Location != Kernel.GameSession.Actors.Bots[botIndex].Location)
			{
				return;
			}

			playerUpdater.CallCmdBotAnimationStart(botIndex, (int)animator.GetAnimationId(animator.CurrentAnimationName), animator.CurrentAnimationLoop, animator.Flip, GetNetworkID());
		}

		public void BotAnimationStop(ActorAnimator animator, ActorAnimator.AnimationId theAnimationId)
		{
		}

		/// <summary>
		/// Sends tile coordinates in the location of the scene that is currently loaded.
		/// </summary>
		public void LeaveTrace(Vector2i position)
		{
			if (!updater.IsConnected)
			{
				return;
			}

			playerUpdater.CallCmdLeaveTrace(GetNetworkID(), (int)Kernel.SceneLoader.location, position.x, position.y);
		}

		/// <summary>
		/// Unlike most senders here, this does not check updater.IsConnected or any block flag.
		/// </summary>
		public void RequestResourceTransaction()
		{
			Debug.Log("RequestResourceTransaction");

			playerUpdater.CallCmdRequestResourceTransaction(GetNetworkID());
		}

		/// <summary>
		/// Grants a single lock. If it is free, playerId gets it. If it is held, playerId gets it
		/// only when the holder is marked disconnected. Example: player 3 holds it and player 5
		/// asks, which returns false unless 3 is disconnected. The field is written directly, so
		/// Update's countdown is not restarted.
		/// </summary>
		public bool OnResourceTransactionRequest(int playerId)
		{
			if (blockResourceTransactions)
			{
				MultiplayerPlayerData playerData = FindPlayer(resourceTransactionPlayerId);

				if (playerData != null && playerData.isDisconnected)
				{
					resourceTransactionPlayerId = playerId;

					return true;
				}
			}
			else
			{
				blockResourceTransactions = true;
				resourceTransactionPlayerId = playerId;

				return true;
			}

			return false;
		}

		public void ResourceTransactionDone()
		{
			if (updater.IsConnected)
			{
				playerUpdater.CallCmdResourceTransactionDone();
			}
		}

		/// <summary>
		/// Delivers the verdict to every subscriber of OnResourceTransaction; nothing happens when
		/// none is subscribed.
		/// </summary>
		public void ResourceTransaction(bool isTransactionAllowed)
		{
			if (onResourceTransaction != null)
			{
				onResourceTransaction(isTransactionAllowed);
			}
		}

		/// <summary>
		/// Broadcast as an ordinary event, with the payload in the string field.
		/// </summary>
		public void CallDragon(string data)
		{
			SendEvent(MultiplayerEvent.CALL_DRAGON, data);
		}

		/// <summary>
		/// The building and chest methods below pass the handler to the updater only while
		/// connected; otherwise this method never invokes it.
		/// </summary>
		public void OnBuildingWindowOpen(MP_BuildingButton button_id, SimpleAction on_close)
		{
			if (updater.IsConnected)
			{
				updater.OnBuildingWindowOpen(button_id, on_close);
			}
		}

		public void OnBuildingButtonPress(MP_BuildingButton button_id, SimpleAction handler)
		{
			if (updater.IsConnected)
			{
				updater.OnBuildingButtonPress(button_id, handler);
			}
		}

		public void BuildingButtonEnable(MP_BuildingButton button_id)
		{
			SendServerEvent(MultiplayerEvent.BUILDING_BUTTON_ENABLE, (int)button_id);
		}

		public void OnChestOpen(int chest_id, SimpleAction handler, SimpleAction failHandler = null)
		{
			if (updater.IsConnected)
			{
				updater.OnChestOpen(chest_id, handler, failHandler);
			}
		}

		public void OnChestClose()
		{
			if (updater.IsConnected)
			{
				updater.OnChestClose();
			}
		}

		/// <summary>
		/// Tears a session down in order. It resets flags and saved session data, stops the host or
		/// drops the external client, and unhooks pack events. It then wipes chat, leaves the
		/// lobby, resets every slot, replaces the settings and clears both caches. Last it clears
		/// the updater, rebuilds the bot tables and calls CreateObject. updater.Clear must come
		/// before CreateObject, which destroys the updater.
		/// </summary>
		public void Clear()
		{
			isLoadedSession = false;

			IsGameStarted = false;
			isJoinedLobby = false;
			blockResourceTransactions = false;

			sessionData.Dispose();

			playerUpdater = null;

			steamManager.ConnectionState = SteamNetworkingManager.State.Disabled;

			// Handler removal and the host stop apply only while UNET is active. A client detaches
			// by passing null as its external client.
			if (networkManager.isNetworkActive)
			{
				RemoveClientMessageHandlers();

				if (isServer)
				{
					RemoveServerMessageHandlers();
					networkManager.StopHost();
				}
				else
				{
					NetworkManager.singleton.UseExternalClient(null);
				}
			}

			isServer = false;

			Kernel.GameSession.Storages.PackReplacmentEvent -= InventoryPackReplaceHandler;

			// PackManager
			
			Kernel.GameSession.Packs.PackCreateEvent -= PackCreateHandler;
			Kernel.GameSession.Packs.PackDestroyEvent -= PackDestroyHandler;
			Kernel.GameSession.Packs.PackChangeEvent -= PackChangeHandler;

			// Chat

			Kernel.GameSession.Chat.Clear(true);

			if (LobbyID != CSteamID.Nil)
			{
				LeaveLobby();
			}

			for (int i = 0; i < gameSettings.players.Length; i++)
			{
				gameSettings.players[i].Clear();
			}

			gameSettings = new MultiplayerGameSettings();
			currentLobby = new LobbyData();

			BlockEvents(false);

			playerIndex.Clear();
			pawnIndex.Clear();

			updater.Clear();
			InitBotNameIndex();
			InitBotClassIndex();

			CreateObject();
		}

		public override void Dispose()
		{
		}

		public override void Expose()
		{
		}

		/// <summary>
		/// Creates a pawn for every occupied slot except this peer's own, whose pawn index is set
		/// to -1, and writes each slot's Steam ID onto its player. Remote pawns created here start
		/// as Warrior.
		/// </summary>
		public void CreateMultiplayerPawns()
		{
			for (int i = 0; i < gameSettings.players.Length; i++)
			{
				if (!gameSettings.players[i].IsEmpty())
				{
					if (gameSettings.players[i].ID != GetSteamID())
					{
						CreateMultiplayerPawn(gameSettings.players[i], ActorClass.Warrior);
					}
					else
					{
						gameSettings.players[i].index = -1;
					}

					// Setup Steam ID

					Player player = gameSettings.players[i].player;

					if (player != null)
					{
						player.SteamID = gameSettings.players[i].ID;
					}
					else
					{
						Debug.Log("player not found!");
					}
				}
			}
		}

		/// <summary>
		/// Creates the pawn for the slot with this network ID only when that slot has none yet
		/// (index below zero). Returns false when the pawn already exists or the ID is unknown.
		/// </summary>
		public bool CreateMultiplayerPawn(int networkID, ActorClass actorClass = ActorClass.Warrior)
		{
			for (int i = 0; i < gameSettings.players.Length; i++)
			{
				if (gameSettings.players[i].networkID == networkID)
				{
					if (gameSettings.players[i].index < 0)
					{
						CreateMultiplayerPawn(gameSettings.players[i], actorClass);
						return true;
					}

					return false;
				}
			}

			return false;
		}

		/// <summary>
		/// Creature moves carry position, target or speed, facing and the AI's mover animation
		/// index, so remote copies can replay them. Creatures without a behaviour or AI are not
		/// sent.
		/// </summary>
		public void OnCreatureMoveStop(Creature creature, CreatureMover mover)
		{
			if (updater.IsConnected && creature.Behaviour != null && creature.Behaviour.Ai != null)
			{
				playerUpdater.CallCmdCreatureMoveStop(GetNetworkID(), creature.Id, creature.Position, mover.Speed, mover.IsFacingLeft, creature.Behaviour.Ai.MoverAnimationIndex);
			}
		}

		public void OnCreatureMoveStart(Creature creature, CreatureMover mover)
		{
			if (updater.IsConnected && creature.Behaviour != null && creature.Behaviour.Ai != null)
			{
				playerUpdater.CallCmdCreatureMoveStart(GetNetworkID(), creature.Id, creature.Position, mover.Target, mover.Speed, mover.IsFacingLeft, creature.Behaviour.Ai.MoverAnimationIndex);
			}
		}

		/// <summary>
		/// The offline variant sends the simple AI mover's target and speed; it needs no behaviour.
		/// </summary>
		public void OnCreatureMoveStartOffline(Creature creature, Quavetro.Game.Fauna.SimpleAi.Mover mover)
		{
			if (updater.IsConnected && creature != null)
			{
				playerUpdater.CallCmdCreatureMoveStartOffline(GetNetworkID(), creature.Id, creature.Position, mover.Target, mover.Speed);
			}
		}

		public void OnCreatureAnimationStart(Creature creature, CreatureAnimator animator)
		{
			if (updater.IsConnected)
			{
				playerUpdater.CallCmdCreatureAnimationStart(GetNetworkID(), creature.Id, animator.GetCurrentAnimationName(), animator.GetCurrentAnimationLoop());
			}
		}

		public void HideCreature(Creature creature, bool isHidden)
		{
			if (updater.IsConnected)
			{
				playerUpdater.CallCmdCreatureHide(GetNetworkID(), creature.Id, isHidden);
			}
		}

		public void CastleHit(Land land, IHit hit)
		{
			if (updater.IsConnected)
			{
				playerUpdater.CallCmdCastleHit(GetNetworkID(), (int)land, (int)hit.EntityType, hit.EntityId, hit.Damage);
			}
		}

		/// <summary>
		/// A chest is addressed by its group's location and its ID, and its closed state is sent
		/// along.
		/// </summary>
		public void OnChestClose(Chest chest)
		{
			if (!blockEvents && updater.IsConnected && chest != null && chest.Group != null)
			{
				playerUpdater.CallCmdCloseChest(GetNetworkID(), (int)chest.Group.Location, chest.Id, chest.Closed);
			}
		}

		public void GetSigil(int x, int y, string sigilId)
		{
			if (updater.IsConnected)
			{
				playerUpdater.CallCmdDungeonGetSigil(x, y, GetNetworkID(), sigilId);
			}
		}

		/// <summary>
		/// Loot and traps are sent by pack ID with layer, plus the view set for loot. The pack
		/// itself must already be known to the other peers through the pack events.
		/// </summary>
		public void DropLoot(Location location, Vector2 position, Pack pack, int layer, int viewSet)
		{
			if (updater.IsConnected)
			{
				playerUpdater.CallCmdDropLoot(GetNetworkID(), location, position, pack.Id, layer, viewSet);
			}
		}

		public void SetTrap(Vector2 position, Pack pack, int layer)
		{
			if (updater.IsConnected)
			{
				playerUpdater.CallCmdSetTrap(GetNetworkID(), position, pack.Id, layer);
			}
		}

		/// <summary>
		/// Sends the storage ID, cell ID and the cell's new pack ID. BlockInventoryEvents silences
		/// it, not blockEvents.
		/// </summary>
		public void InventoryPackReplaceHandler(StorageManager manager, Storage storage, Cell cell)
		{
			if (!blockInventoryEvents && updater.IsConnected && manager != null && storage != null && cell != null)
			{
				playerUpdater.CallCmdInventoryCellEvent(GetNetworkID(), storage.Id, cell.Id, cell.PackId);
			}
		}

		/// <summary>
		/// The pack create, destroy and change handlers send pack ID with item data, count and
		/// durability as needed, and are silenced by blockEvents.
		/// </summary>
		private void PackCreateHandler(PackManager manager, Pack pack)
		{
			if (!blockEvents && updater.IsConnected && pack != null)
			{
				playerUpdater.CallCmdCreatePack(GetNetworkID(), pack.Id, pack.ItemId, pack.ItemCount);
			}
		}

		private void PackDestroyHandler(PackManager manager, Pack pack)
		{
			if (!blockEvents && updater.IsConnected)
			{
				playerUpdater.CallCmdDestroyPack(GetNetworkID(), pack.Id);
			}
		}

		private void PackChangeHandler(PackManager manager, Pack pack)
		{
			if (!blockEvents && updater.IsConnected && pack != null)
			{
				playerUpdater.CallCmdChangePack(GetNetworkID(), pack.Id, pack.ItemCount, pack.Durability);
			}
		}

		private void PackAddRefHandler(PackManager manager, Pack pack)
		{
			if (!blockEvents && updater.IsConnected)
			{
				playerUpdater.CallCmdPackAddRef(GetNetworkID(), pack.Id);
			}
		}

		private void PackReleaseRefHandler(PackManager manager, Pack pack)
		{
			if (!blockEvents && updater.IsConnected)
			{
				playerUpdater.CallCmdPackReleaseRef(GetNetworkID(), pack.Id);
			}
		}

		/// <summary>
		/// Adds a player through the IActorManager resolved from the container and treats the last
		/// entry of Players as the new pawn, so that becomes the slot's index. The player gets
		/// inventory, statistics, journal, mailbox and story line, is revived, and joins the team
		/// of its banner colour, which is created when missing. On the server its story line's
		/// teller events are forwarded.
		/// </summary>
		void CreateMultiplayerPawn(MultiplayerPlayerData playerData, ActorClass actorClass = ActorClass.Warrior)
		{
			Land land = Quavetro.Game.Base.Lands.Get(playerData.totemID);
			IActorManager actorManager = Engine.DContainer.Resolve<IActorManager>();

			if (actorManager != null)
			{
				actorManager.AddPlayer(playerData.name, land, actorClass);
			}

			playerData.index = Kernel.GameSession.Actors.Players.Count - 1;

			Player player = playerData.player;

			if (player != null)
			{
				player.SteamID = playerData.ID;

				player.CreateInventory();
				player.CreateStatistic();
				player.CreateJournal();
				player.CreateMailBox();
				player.CreateStoryLine();

				player.Resuscitate();

				Team team = Kernel.GameSession.Teams.Find(player.BannerColor);

				if (team == null)
				{
					team = Kernel.GameSession.Teams.CreateTeam(player.BannerColor);
				}

				team.CreateMember(player);

				if (IsServer())
				{
					StoryLine storyLine = player.StoryLine;

					if (storyLine != null)
					{
						storyLine.TellerEvent += OnStoryTellerEvent;
					}
				}
			}
		}

		/// <summary>
		/// Aligns a player's lands with the others. Lands of players on another totem are removed
		/// from it, and lands of players on its own totem are added. All 16 slots are scanned, and
		/// slots without a pawn are skipped.
		/// </summary>
		public void InitPlayerLands(MultiplayerPlayerData playerData)
		{
			Player player = playerData.FindPlayer();

			if (player == null)
			{
				return;
			}

			for (int i = 0; i < 16; i++)
			{
				MultiplayerPlayerData data = gameSettings.players[i];

				if (!data.IsEmpty() && data != playerData)
				{
					Player other = data.FindPlayer();

					if (other != null)
					{
						if (data.totemID != playerData.totemID)
						{
							for (int j = 0; j < other.LandCount; j++)
							{
								player.RemoveLand(other.GetLand(j), false);
							}
						}
						else
						{
							for (int j = 0; j < other.LandCount; j++)
							{
								player.AddLand(other.GetLand(j), false);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Rebuilds pawn indices from Steam IDs. Each slot gets the position of the matching player
		/// in Players, and the local slot gets -1. Both caches are cleared first because the
		/// indices they map may have moved. Slots from numPlayers onward are left as they are.
		/// </summary>
		public void UpdatePlayerIndex()
		{
			playerIndex.Clear();
			pawnIndex.Clear();

			for (int i = 0; i < NumPlayers(); i++)
			{
				if (gameSettings.players[i].ID == GetSteamID())
				{
					gameSettings.players[i].index = -1;
				}
				else
				{
					int j = 0;

					foreach (Player player in Kernel.GameSession.Actors.Players)
					{
						if (gameSettings.players[i].ID == player.SteamID)
						{
							gameSettings.players[i].index = j;

							break;
						}

						j++;
					}
				}
			}
		}

		/// <summary>
		/// Every slot's dungeonFloor is reset to -1 first. Outside a dungeon scene it returns false
		/// with ActiveFloorRange 0. Otherwise only players in the local player's location get a
		/// floor.
		/// </summary>
		public bool UpdatePlayerFloors()
		{
			// Reset current player floors

			for (int i = 0; i < gameSettings.numPlayers; i++)
			{
				gameSettings.players[i].dungeonFloor = -1;
			}

			Location current = (Kernel.GameSession.Actors.Player != null) ? Kernel.GameSession.Actors.Player.Location : Location.MainMenu;

			ActiveFloorRange = 0;

			SceneSettings sceneSetting = Kernel.GameSystem.SceneSettings;

			if (sceneSetting == null)
			{
				return false;
			}

			DungeonScene dungeonScene = sceneSetting.GetComponent<DungeonScene>();

			if (dungeonScene == null)
			{
				return false;
			}

			ActiveFloorRange = dungeonScene.activeFloorRange;

			// Check current floors

			for (int i = 0; i < gameSettings.numPlayers; i++)
			{
				MultiplayerPlayerData data = gameSettings.players[i];
				Player player = data.player;

				if (player == null || player.Location != current)
				{
					continue;
				}

				data.dungeonFloor = dungeonScene.GetActorFloor(player);
			}

			return true;
		}

		/// <summary>
		/// Inside a dungeon the scene installs the shader. Elsewhere, a player in the loaded
		/// location has its skeleton moved back to the local origin. Returns false only when there
		/// are no scene settings.
		/// </summary>
		public bool InstallDungeonShader(Player player)
		{
			SceneSettings sceneSetting = Kernel.GameSystem.SceneSettings;

			if (sceneSetting == null)
			{
				return false;
			}

			DungeonScene dungeonScene = sceneSetting.GetComponent<DungeonScene>();

			if (dungeonScene != null)
			{
				dungeonScene.InstallShader(player);
			}
			else
			{
				// Remote out of dungeon player wears regular shader

				if (player != null && player.Location == Kernel.SceneLoader.location && player.Transform != null)
				{
					ActorBehaviour behaviour = player.Transform.GetComponent<ActorBehaviour>();

					if (behaviour != null && behaviour.Animator != null)
					{
						ActorAnimator animator = behaviour.Animator;

						animator.SkeletonAnimation.transform.localPosition = new Vector3(0f, 0f, 0f);
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Recomputes floors and, when in a dungeon with a slot for this peer, sends this peer's
		/// new floor.
		/// </summary>
		public void OnPlayerChangeFloor()
		{
			if (updater != null && updater.IsConnected && UpdatePlayerFloors())
			{
				MultiplayerPlayerData playerData = FindPlayer(GetNetworkID());

				if (playerData != null)
				{
					playerUpdater.CallCmdOnChangeFloor(GetNetworkID(), playerData.dungeonFloor);
				}
			}
		}

		public void SetPlayerSitting(bool isSitting)
		{
			if (updater.IsConnected)
			{
				playerUpdater.CallCmdSetPlayerSitting(GetNetworkID(), isSitting);
			}
		}

		/// <summary>
		/// Returns true whether or not the command was sent.
		/// </summary>
		public bool PlayerSitdown()
		{
			if (updater.IsConnected)
			{
				playerUpdater.CallCmdPlayerSitdown(GetNetworkID());
			}

			return true;
		}

		/// <summary>
		/// Only one player may sit per location. Returns false when any other occupied slot is
		/// sitting in the asker's location, or when the asker has no slot or pawn. A playerId of -1
		/// means this peer.
		/// </summary>
		public bool CanPlayerSit(int playerId = -1)
		{
			if (playerId == -1)
			{
				playerId = GetNetworkID();
			}

			MultiplayerPlayerData playerData = FindPlayer(playerId);

			if (playerData == null || playerData.player == null)
			{
				return false;
			}
            
			foreach (MultiplayerPlayerData data in gameSettings.players)
			{
				if (!data.IsEmpty() && data.networkID != playerId)
				{
					if (data.isSitting)
					{
						Player owner = data.player;

						if (owner.Location == playerData.player.Location)
						{
							return false;
						}
					}
				}
			}

			return true;
		}

		public void SetPlayerTrank(string trankID, float workTime)
		{
			if (updater.IsConnected)
			{
				playerUpdater.CallCmdSetPlayerTrank(trankID, workTime, GetNetworkID());
			}
		}

		/// <summary>
		/// Compares Steam's owner of LobbyID with this user; outside a lobby, LobbyID is Nil.
		/// </summary>
		public bool IsLobbyOwner()
		{
			return SteamMatchmaking.GetLobbyOwner(LobbyID) == GetSteamID();
		}

		public bool IsLobbyOwner(CSteamID id)
		{
			return SteamMatchmaking.GetLobbyOwner(LobbyID) == id;
		}

		public string CreateLobbyName()
		{
			return GetValidPersonalName() + " World";
		}

		/// <summary>
		/// A leading "name:" prefix makes a private message: "Player2: hi" goes to that player's
		/// network ID as "hi". The lazy group stops at the first colon and the name match ignores
		/// case. If no player has that name, the whole text goes to everyone with receiver -1.
		/// </summary>
		public void SendIngameChatMessage(string message)
		{
			Regex reg = new Regex(@"^\s*(.+?)\s*:\s*");
			Match match = reg.Match(message);
			int reciverID = -1;

			if (match.Success)
			{
				string reciverName = match.Groups[1].Value;
				MultiplayerPlayerData reciverData = FindPlayer(reciverName);

				if (reciverData != null)
				{
					reciverID = reciverData.networkID;
					message = reg.Replace(message, string.Empty);
				}
			}

			SendEvent(MultiplayerEvent.CHAT_MESSAGE, reciverID, message);
		}

		public void SendEvent(MultiplayerEvent ev, string data_str)
		{
			SendEvent(ev, 0, 0, 0, data_str);
		}

		public void SendEvent(MultiplayerEvent ev, int data, string data_str)
		{
			SendEvent(ev, data, 0, 0, data_str);
		}

		/// <summary>
		/// Events travel through the server. The EVENT message is rebroadcast to every client by
		/// OnEventMessageServer, and each client, the sender included, hands it to
		/// updater.SendEvent.
		/// </summary>
		public void SendEvent(MultiplayerEvent ev, int d0 = 0, int d1 = 0, int d2 = 0, string data_str = "")
		{
			if (!blockEvents && updater.IsConnected)
			{
				MessageEvent msg = new MessageEvent
				{
					eventId = (int)ev,

					senderId = GetNetworkID(),
                    
					data0 = d0,
					data1 = d1,
					data2 = d2,

					dataStr = data_str
				};

				networkManager.client.Send((short)NetworkMessageType.EVENT, msg);
                
			}
		}

		public void SendServerEvent(MultiplayerEvent ev, string data_str)
		{
			SendServerEvent(ev, 0, 0, 0, data_str);
		}

		public void SendServerEvent(MultiplayerEvent ev, int data, string data_str)
		{
			SendServerEvent(ev, data, 0, 0, data_str);
		}

		/// <summary>
		/// On the host the event goes to the updater directly. Clients send SERVER_EVENT, which
		/// only the server's handler processes.
		/// </summary>
		public void SendServerEvent(MultiplayerEvent ev, int d0 = 0, int d1 = 0, int d2 = 0, string data_str = "")
		{
			if (!blockEvents && updater.IsConnected)
			{
				if (IsServer())
				{
					updater.SendServerEvent((int)ev, d0, d1, d2, data_str, GetNetworkID());
				}
				else
				{
					MessageEvent msg = new MessageEvent
					{
						eventId = (int)ev,

						senderId = GetNetworkID(),
                    
						data0 = d0,
						data1 = d1,
						data2 = d2,

						dataStr = data_str
					};

					networkManager.client.Send((short)NetworkMessageType.SERVER_EVENT, msg);
				}
			}
		}

		public void SendClientEvent(MultiplayerEvent ev, string data_str)
		{
			SendClientEvent(ev, 0, 0, 0, data_str);
		}

		public void SendClientEvent(MultiplayerEvent ev, int data, string data_str)
		{
			SendClientEvent(ev, data, 0, 0, data_str);
		}

		/// <summary>
		/// Server only: pushes an EVENT to every connection without the relay step.
		/// </summary>
		public void SendClientEvent(MultiplayerEvent ev, int d0 = 0, int d1 = 0, int d2 = 0, string data_str = "")
		{
			if (!blockEvents && IsServer() && updater.IsConnected)
			{
				MessageEvent msg = new MessageEvent
				{
					eventId = (int)ev,
					data0 = d0,
					data1 = d1,
					data2 = d2,
					dataStr = data_str,

					senderId = GetNetworkID()
				};

				NetworkServer.SendToAll((short)NetworkMessageType.EVENT, msg);
			}
		}

		public void OnCastleRobbed()
		{
			if (!blockEvents && updater.IsConnected)
			{
				playerUpdater.CallCmdOnCastleRobbed(GetNetworkID(), Kernel.GameSession.Actors.Player.Team.Id);
			}
		}

		/// <summary>
		/// Only the equipment's weapon slot ID is sent.
		/// </summary>
		public void OnWeaponChange(Equipment equipment, Cell cell, Weapon weapon)
		{
			if (!blockEvents && updater.IsConnected && equipment != null)
			{
				playerUpdater.CallCmdOnWeaponChange(equipment.WeaponSlotId, GetNetworkID());
			}
		}

		public void RangedWeaponShot(string bullet_id, Vector2 start, Vector2 end)
		{
			if (updater.IsConnected)
			{
				playerUpdater.CallCmdRangedWeaponShot(bullet_id, start.x, start.y, end.x, end.y, (int)Kernel.SceneLoader.location, GetNetworkID());
			}
		}

        /// <summary>
        /// Calls an Rpc directly, without a sender ID.
        /// </summary>
        public void UpdateFlora(float deltaTime)
        {
            if (updater.IsConnected)
            {
                playerUpdater.CallRpcUpdateFlora(deltaTime);
            }
        }

	    public void CastleWeaponShot(string bullet_id, Vector2 start, Vector2 end)
		{
			if (updater.IsConnected)
			{
				playerUpdater.CallCmdCastleWeaponShot(bullet_id, start, end, (int)Kernel.SceneLoader.location, GetNetworkID());
			}
		}

		/// <summary>
		/// Case-insensitive name match over occupied slots. The first match wins, so duplicate
		/// names resolve to the lower slot.
		/// </summary>
		public MultiplayerPlayerData FindPlayer(string player_name)
		{
			for (int i = 0; i < gameSettings.players.Length; i++)
			{
				if (!gameSettings.players[i].IsEmpty() && String.Compare(gameSettings.players[i].name, player_name, true) == 0)
				{
					return gameSettings.players[i];
				}
			}

			return null;
		}

		public MultiplayerPlayerData FindPlayer(CSteamID id)
		{
			for (int i = 0; i < gameSettings.players.Length; i++)
			{
				if (!gameSettings.players[i].IsEmpty() && gameSettings.players[i].ID == id)
				{
					return gameSettings.players[i];
				}
			}

			return null;
		}

		/// <summary>
		/// Checks the cache first, then scans the slots and caches the first hit. A miss is not
		/// cached, so a later lookup scans again.
		/// </summary>
		public MultiplayerPlayerData FindPlayer(int network_id)
		{
			MultiplayerPlayerData playerData;

			if (playerIndex.TryGetValue(network_id, out playerData))
			{
				return playerData;
			}

			for (int i = 0; i < gameSettings.players.Length; i++)
			{
				if (!gameSettings.players[i].IsEmpty() && gameSettings.players[i].networkID == network_id)
				{
					playerIndex.Add(network_id, gameSettings.players[i]);

					return gameSettings.players[i];
				}
			}

			return null;
		}

		/// <summary>
		/// Maps an actor to a network identity. The local player gives this peer's ID, a remote
		/// pawn gives its slot's network ID, and a bot gives its index in Bots with is_bot true.
		/// Otherwise it returns false with -1.
		/// </summary>
		public bool FindPlayerID(Actor data, out int player_id, out bool is_bot)
		{
			if (data == Kernel.GameSession.Actors.Player)
			{
				is_bot = false;
				player_id = GetNetworkID();

				return true;
			}

			for (int i = 0; i < Kernel.GameSession.Actors.Players.Count; i++)
			{
				if (Kernel.GameSession.Actors.Players[i] == data)
				{
					MultiplayerPlayerData pawnData = FindPawn(i);

					if (pawnData != null)
					{
						player_id = pawnData.networkID;
						is_bot = false;

						return true;
					}
				}
			}

			for (int i = 0; i < Kernel.GameSession.Actors.Bots.Count; i++)
			{
				if (Kernel.GameSession.Actors.Bots[i] == data)
				{
					player_id = i;
					is_bot = true;

					return true;
				}
			}

			player_id = -1;
			is_bot = false;

			return false;
		}

		/// <summary>
		/// Same lazy caching as FindPlayer(int), keyed by pawn index.
		/// </summary>
		public MultiplayerPlayerData FindPawn(int pawn_index)
		{
			MultiplayerPlayerData playerData;

			if (pawnIndex.TryGetValue(pawn_index, out playerData))
			{
				return playerData;
			}

			for (int i = 0; i < gameSettings.players.Length; i++)
			{
				if (!gameSettings.players[i].IsEmpty() && gameSettings.players[i].index == pawn_index)
				{
					pawnIndex.Add(pawn_index, gameSettings.players[i]);

					return gameSettings.players[i];
				}
			}

			return null;
		}

		/// <summary>
		/// IndexOf returns -1 for a player not in Players, so no slot can match it.
		/// </summary>
		public MultiplayerPlayerData FindPawn(Player player)
		{
			int pawn_index = Kernel.GameSession.Actors.Players.IndexOf(player);

			if (pawn_index == -1)
			{
				return null;
			}

			return FindPawn(pawn_index);
		}

		/// <summary>
		/// Indices below the table length minus one read the shuffled table; any other index falls
		/// back to (index % 12) + 1. Example with 12 entries: index 3 reads botNameIndex[3], and
		/// index 20 yields "9".
		/// </summary>
		public string GetBotName(int index)
		{
			string name_id = "1";

			if (botNameIndex != null && index < botNameIndex.Length - 1)
			{
				name_id = botNameIndex[index];
			}
			else
			{
				name_id = ((index % 12) + 1).ToString();
			}

			return "NAME_AI_" + name_id;
		}

		/// <summary>
		/// Scales the bot index onto the 8-entry female table. With 12 male entries, index 5 reads
		/// femaleBotNameIndex[8*5/12], which is femaleBotNameIndex[3]. Indices out of range use
		/// (index % 8) + 1.
		/// </summary>
		public string GetFemaleBotName(int index)
		{
			string name_id = "1";

			if (botNameIndex != null && femaleBotNameIndex != null && index < botNameIndex.Length - 1)
			{
                   int femaleIndex = femaleBotNameIndex.Length * index / botNameIndex.Length;
                   name_id = femaleBotNameIndex[femaleIndex];
			}
			else
			{
			   name_id = ((index % 8) + 1).ToString();
			}

			return "NAME_AI_V_" + name_id;
		}

		/// <summary>
		/// Warrior is the default when the table is missing or the index is out of range.
		/// </summary>
		public Quavetro.Game.Actors.ActorClass GetBotClass(int index)
		{
			Quavetro.Game.Actors.ActorClass actorClass = Quavetro.Game.Actors.ActorClass.Warrior;

			if (botClassIndex != null && index < botClassIndex.Length - 1)
			{
				actorClass = botClassIndex[index];
			}

			return actorClass;
		}

		public int GetBotID(BotPlayer p)
		{
			return Kernel.GameSession.Actors.Bots.IndexOf(p);
		}

		public void InviteFriends()
		{
			if (LobbyID != CSteamID.Nil)
			{
				SteamFriends.ActivateGameOverlayInviteDialog(LobbyID);
			}
		}

		/// <summary>
		/// Scans the command line once per run for "+connect_lobby &lt;id&gt;" and returns that
		/// lobby ID. It returns Nil on later calls, when the argument is absent, or when the ID is
		/// not a number.
		/// </summary>
		public CSteamID CheckGameInvite()
		{
			if (mInviteCheck)
			{
				return CSteamID.Nil;
			}

			mInviteCheck = true;

			string[] args = System.Environment.GetCommandLineArgs();

			UnityEngine.Debug.Log("GetCommandLineArgs: " + string.Join(", ", args));

			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "+connect_lobby" && i < args.Length - 1)
				{
					ulong id;

					if (ulong.TryParse(args[i + 1], out id))
					{
						return new CSteamID(id);
					}
				}
			}

			return CSteamID.Nil;
		}

		public string GetPersonalName()
		{
			return GetPersonalName(GetSteamID());
		}

		/// <summary>
		/// Names from Steam for the local user or a friend are stored in sessionData. When Steam
		/// returns an empty or "[unknown]" name, the stored one is used; if none is stored, the
		/// Steam value is returned as is.
		/// </summary>
		public string GetPersonalName(CSteamID id)
		{
			string name = (id == GetSteamID()) ? SteamFriends.GetPersonaName() : SteamFriends.GetFriendPersonaName(id);

			if (!string.IsNullOrEmpty(name) && name != "[unknown]")
			{
				sessionData.AddName(id, name);
			}
			else
			{
				string storedName = sessionData.GetName(id);

				if (!string.IsNullOrEmpty(storedName))
				{
					name = storedName;
				}
			}

			return name;
		}

		public string GetValidPersonalName()
		{
			return GetValidPersonalName(GetSteamID());
		}

		/// <summary>
		/// Spaces become underscores, so "Red Fox" becomes "Red_Fox".
		/// </summary>
		public string GetValidPersonalName(CSteamID id)
		{
			string name = GetPersonalName(id);

			return name.Replace(' ', '_');
		}

		public bool IsFriend(CSteamID player_id)
		{
			return SteamFriends.GetFriendRelationship(player_id) == EFriendRelationship.k_EFriendRelationshipFriend;
		}

		public int GetNumLobbyMembers()
		{
			return SteamMatchmaking.GetNumLobbyMembers(LobbyID);
		}

		public int GetNumLobbyMembersMax()
		{
			return GetLobbyDataInt("max_players", 16);
		}

		/// <summary>
		/// Lobby chat carries control commands as "&lt;command number&gt; &lt;data&gt;" in UTF-8,
		/// which OnLobbyChatMsg parses on every member. Returns false outside a lobby.
		/// </summary>
		public bool SendChatMessage(ChatCommandID cmd, string data = "")
		{
			if (!IsInLobby())
			{
				return false;
			}
            
			string message = string.Empty + ((int)cmd) + " " + data;
			byte[] messageData = System.Text.UTF8Encoding.UTF8.GetBytes(message);

			bool status = SteamMatchmaking.SendLobbyChatMsg(LobbyID, messageData, messageData.Length);

			Debug.Log("SendChatMessage " + message + (status ? " OK" : " FAILED"));

			return status;
		}

		/// <summary>
		/// Returns the first of the four worlds in Players mode with fewer than maxPlayersOnWorld
		/// occupants. Example: with 2 per world, world 0 full, world 1 in another mode and world 2
		/// holding one player, it returns 2. Falls back to 0 when no world has room.
		/// </summary>
		public int GetFreeWorldSlot()
		{
			for (int t = 0; t < 4; t++)
			{
				if (gameSettings.worldMode[t] == MultiplayerWorldMode.Players)
				{
					int num_player_slot = 0;

					for (int i = 0; i < 16; i++)
					{
						if (!gameSettings.players[i].IsEmpty() && gameSettings.players[i].totemID == t)
						{
							num_player_slot++;
						}
					}

					if (num_player_slot < gameSettings.maxPlayersOnWorld)
					{
						return t;
					}
				}
			}

			return 0;
		}

		public CSteamID GetLobbyByIndex(int lobby_index)
		{
			return SteamMatchmaking.GetLobbyByIndex(lobby_index);
		}

		public int GetNumLobbyMembers(int lobby_index)
		{
			CSteamID lobby_id = GetLobbyByIndex(lobby_index);

			if (lobby_id != CSteamID.Nil)
			{
				return (int)SteamMatchmaking.GetNumLobbyMembers(lobby_id);
			}

			return 0;
		}

		public void JoinLobby(CSteamID lobby_id)
		{
			SteamMatchmaking.JoinLobby(lobby_id);
		}

		public void RequestLobbyData(CSteamID lobbyId)
		{
			SteamMatchmaking.RequestLobbyData(lobbyId);
		}

		/// <summary>
		/// Sets up the host's lobby description and slot 0 for this user. maxPlayersOnWorld splits
		/// the capacity over four worlds, so 8 players gives 2 per world. Settings and lobby data
		/// are also saved to the active profile as "settings:lobby" for InitSavedLobby.
		/// </summary>
		public void InitLobby(string name, string password, bool friends_only, int player_count)
		{
			Debug.Log("InitLobby " + name + " " + player_count + " players");

			currentLobby.name = name;
			currentLobby.password = password;
			currentLobby.numPlayersMax = player_count;
			currentLobby.isFriendsOnly = friends_only;
			currentLobby.ownerID = GetSteamID();

			gameSettings.numPlayers = 1;
			gameSettings.numPlayersMax = player_count;
			gameSettings.maxPlayersOnWorld = (int)player_count / 4;
			gameSettings.players[0].ID = GetSteamID();
			gameSettings.players[0].name = GetValidPersonalName();
			gameSettings.players[0].totemID = -1;

			Quavetro.Game.Profiles.Profile profile = Kernel.Profiles.ActiveProfile;

			// Profile

			if (profile != null)
			{
				Kernel.Profiles.ActiveProfile.Data = gameSettings.GetSettings() + ":" + currentLobby.GetData();
			}
		}

		/// <summary>
		/// Restores a lobby from the profile string written by InitLobby or SendLobbySettings. The
		/// part before ':' is the settings and the part after it is the lobby data.
		/// </summary>
		public void InitSavedLobby(string data)
		{
			sessionData.Load();
			InitBotNameIndex();

			string[] dataStr = data.Split(new char[] {
				':'
			});
            
			currentLobby.SetData(dataStr[1]);
			Debug.Log("currentLobby " + currentLobby.GetData());

			gameSettings.SetSettings(dataStr[0]);
			gameSettings.numPlayersMax = currentLobby.numPlayersMax;
            
			UpdatePlayerNames();
		}

		/// <summary>
		/// Builds male names "1" to "12" and female names "1" to "8", each list shuffled.
		/// InitLobbyData publishes the male order for joining clients.
		/// </summary>
		void InitBotNameIndex()
		{
			botNameIndex = new string[12];

			for (int i = 0; i < botNameIndex.Length; i++)
			{
				botNameIndex[i] = (i + 1).ToString();
			}

			botNameIndex.Shuffle();

            int femaleLen = 8;
            femaleBotNameIndex = new string[femaleLen];

            for (int i = 0; i < femaleBotNameIndex.Length; i++)
            {
                femaleBotNameIndex[i] = ((i % femaleLen) + 1).ToString();
            }
            femaleBotNameIndex.Shuffle();
		}

		/// <summary>
		/// Fills 12 entries in three blocks. Each block is a fresh shuffle of the four classes, so
		/// every class appears exactly once in each run of four bots.
		/// </summary>
		void InitBotClassIndex()
		{
			botClassIndex = new Quavetro.Game.Actors.ActorClass[12];

			Quavetro.Game.Actors.ActorClass[] classIndex = new Quavetro.Game.Actors.ActorClass[] {
				Quavetro.Game.Actors.ActorClass.Warrior,
				Quavetro.Game.Actors.ActorClass.Valkyrie,
				Quavetro.Game.Actors.ActorClass.Berserk,
                Quavetro.Game.Actors.ActorClass.Shaman
			};

			for (int r = 0; r < 3; r++)
			{
				classIndex.Shuffle();

				int index = 0;

				for (int i = 0; i < 4; i++)
				{
					botClassIndex[r * 4 + i] = classIndex[index];

					index++;

					if (index >= classIndex.Length)
					{
						index = 0;
					}
				}
			}
		}

		/// <summary>
		/// Writes the keys that GetLobbyData(CSteamID) reads back when others list lobbies.
		/// "creator" also lets UpdateLobbySettings detect a lobby that is not this user's.
		/// </summary>
		public void InitLobbyData()
		{
			SetLobbyData("name", currentLobby.name);
			SetLobbyData("password", currentLobby.password);
			SetLobbyData("friends_only", currentLobby.isFriendsOnly == true ? "1" : "0");
			SetLobbyData("creator", GetSteamID().ToString());
			SetLobbyData("saved_session", isLoadedSession == true ? "1" : "0");
			SetLobbyData("max_players", currentLobby.numPlayersMax.ToString());
			SetLobbyData("game_version", Kernel.Version.GetShort());
			SetLobbyData("name_index", string.Join(" ", botNameIndex));
		}

		public void LeaveLobby()
		{
			if (LobbyID != CSteamID.Nil)
			{
				Debug.Log("Leaving lobby");

				SteamMatchmaking.LeaveLobby(LobbyID);
				LobbyID = CSteamID.Nil;
			}
		}

		/// <summary>
		/// Runs only for the owner and not while locked. It saves world modes and settings to the
		/// profile, copies each pawn's class into its slot, then publishes "settings" and
		/// "players".
		/// </summary>
		public void SendLobbySettings()
		{
			Debug.Log("SendLobbySettings --- lobby locked " + isLobbyLocked);

			if (isLobbyLocked || !IsInLobby())
			{
				return;
			}

			if (IsLobbyOwner())
			{
				if (Kernel.Profiles.ActiveProfile != null)
				{
					for (int i = 0; i < 4; i++)
					{
						currentLobby.worldMode[i] = gameSettings.worldMode[i];
					}

					Kernel.Profiles.ActiveProfile.Data = gameSettings.GetSettings() + ":" + currentLobby.GetData();
				}

				// Update player class

				if (Kernel.GameSession != null)
				{
					foreach (Player player in Kernel.GameSession.Actors.Players)
					{
						if (player.SteamID != CSteamID.Nil)
						{
							MultiplayerPlayerData data = this.FindPlayer(player.SteamID);

							if (data != null)
							{
								data.actorClass = player.ActorClass;
							}
						}
					}
				}

				SetLobbyData("settings", gameSettings.GetSettings());
				SetLobbyData("players", gameSettings.GetPlayerList());
			}
		}

		/// <summary>
		/// The password value is masked in the log.
		/// </summary>
		public bool SetLobbyData(string key, string value)
		{
			bool ok = SteamMatchmaking.SetLobbyData(LobbyID, key, value);

			Debug.Log("Set lobby data " + key + " = " + (key == "password" ? "***" : value) + (ok == true ? " OK" : " FAILED"));

			return ok;
		}

		public string GetLobbyData(string key)
		{
			return GetLobbyData(LobbyID, key);
		}

		public int GetLobbyDataInt(string key, int defaultValue = 0)
		{
			return GetLobbyDataInt(LobbyID, key, defaultValue);
		}

		/// <summary>
		/// A missing key comes back as an empty string rather than null.
		/// </summary>
		public string GetLobbyData(CSteamID lobbyId, string key)
		{
			string value = SteamMatchmaking.GetLobbyData(lobbyId, key);

			if (value == null)
			{
				value = string.Empty;
			}

			return value;
		}

		/// <summary>
		/// Example: GetLobbyDataInt("max_players", 16) returns 16 when the key is missing or not a
		/// number.
		/// </summary>
		public int GetLobbyDataInt(CSteamID lobbyId, string key, int defaultValue = 0)
		{
			string value = GetLobbyData(lobbyId, key);
			int n;

			if (int.TryParse(value, out n))
			{
				return n;
			}

			return defaultValue;
		}

		/// <summary>
		/// A locked lobby stops SendLobbySettings and UpdateLobbySettings. Entering a lobby unlocks
		/// it again.
		/// </summary>
		public void SetLobbyJoinable(bool joinable)
		{
			isLobbyLocked = !joinable;
		}

		public int GetNumLobbyMembers(CSteamID lobby_id)
		{
			return SteamMatchmaking.GetNumLobbyMembers(lobby_id);
		}

		/// <summary>
		/// The new lobby's ID arrives later in OnLobbyCreated.
		/// </summary>
		public void CreateLobby(int max_players)
		{
			SteamAPICall_t handle = SteamMatchmaking.CreateLobby(ELobbyType.k_ELobbyTypePublic, max_players);

			OnLobbyCreatedCallResult.Set(handle);
		}

		/// <summary>
		/// Results arrive later in OnLobbyMatchList.
		/// </summary>
		public void FindLobbies()
		{
			lobbies.Clear();

			SteamAPICall_t handle = SteamMatchmaking.RequestLobbyList();

			OnLobbyMatchListCallResult.Set(handle);
		}

		/// <summary>
		/// Marks the matching slot connected with the given network ID. isSceneOwner is overwritten
		/// on every call, so a caller that leaves out the flag resets it to false. With is_server
		/// it also records serverID. Returns false when the Steam ID has no slot.
		/// </summary>
		public bool SetPlayerNetworkID(CSteamID steam_id, int network_id, bool is_server = false, bool isSceneOwner = false)
		{
			if (is_server)
			{
				serverID = network_id;
			}

			for (int i = 0; i < 16; i++)
			{
				if (!gameSettings.players[i].IsEmpty() && gameSettings.players[i].ID == steam_id)
				{
					gameSettings.players[i].networkID = network_id;
					gameSettings.players[i].isDisconnected = false;
					gameSettings.players[i].isSceneOwner = isSceneOwner;
					
					return true;
				}
			}

			return false;
		}

		public void EnableLoadingText(bool state, bool hide_object = false)
		{
		}

		/// <summary>
		/// Stores the ID reported for the new lobby and notifies onLobbyCreate.
		/// </summary>
		void OnLobbyCreated(LobbyCreated_t callback, bool io_failure = false)
		{
			Debug.Log("[" + LobbyCreated_t.k_iCallback + " - LobbyCreated] - " + callback.m_eResult + " -- " + callback.m_ulSteamIDLobby);

			LobbyID = (CSteamID)callback.m_ulSteamIDLobby;

			if (onLobbyCreate != null)
			{
				onLobbyCreate();
			}
		}

		/// <summary>
		/// Entering a lobby stores its ID, unlocks it, and adopts the host's bot name order from
		/// "name_index", split on spaces.
		/// </summary>
		void OnLobbyEnter(LobbyEnter_t callback, bool io_failure)
		{
			Debug.Log("[" + LobbyEnter_t.k_iCallback + " - LobbyEnter] - " + callback.m_ulSteamIDLobby + " -- " + callback.m_rgfChatPermissions + " -- " + callback.m_bLocked + " -- " + callback.m_EChatRoomEnterResponse);

			LobbyID = (CSteamID)callback.m_ulSteamIDLobby;
			isLobbyLocked = false;

			if (onLobbyEnter != null)
			{
				onLobbyEnter();

				Debug.Log("onLobbyEnter");
			}

			string name_index = GetLobbyData("name_index");
			botNameIndex = name_index.Split(' ');
		}

		void OnLobbyEnter(LobbyEnter_t callback)
		{
			Debug.Log("[" + LobbyEnter_t.k_iCallback + " - LobbyEnter] - " + callback.m_ulSteamIDLobby + " -- " + callback.m_rgfChatPermissions + " -- " + callback.m_bLocked + " -- " + callback.m_EChatRoomEnterResponse);

			LobbyID = (CSteamID)callback.m_ulSteamIDLobby;
			isLobbyLocked = false;

			if (onLobbyEnter != null)
			{
				onLobbyEnter();

				Debug.Log("onLobbyEnter");
			}

			string name_index = GetLobbyData("name_index");
			botNameIndex = name_index.Split(' ');
		}

		/// <summary>
		/// Settings are rebuilt only for the current lobby, but onLobbyDataUpdated fires for
		/// updates of any lobby, such as ones requested while browsing.
		/// </summary>
		void OnLobbyDataUpdate(LobbyDataUpdate_t callback)
		{
			if (LobbyID == (CSteamID)callback.m_ulSteamIDLobby)
			{
				UpdateLobbySettings();
			}

			if (onLobbyDataUpdated != null)
			{
				onLobbyDataUpdated();
			}
		}

		/// <summary>
		/// Builds one LobbyData per match. Lobbies without a "creator" key yield null and are left
		/// out.
		/// </summary>
		void OnLobbyMatchList(LobbyMatchList_t callback, bool io_failure = false)
		{
			Debug.Log("[" + LobbyMatchList_t.k_iCallback + " - LobbyMatchList] - " + callback.m_nLobbiesMatching);

			int lobby_list_size = (int)callback.m_nLobbiesMatching;

			lobbies.Clear();

			for (int i = 0; i < lobby_list_size; i++)
			{
				CSteamID lobby_id = SteamMatchmaking.GetLobbyByIndex(i);
				LobbyData lobby = GetLobbyData(lobby_id);

				if (lobby != null)
				{
					lobbies.Add(lobby);
				}
			}

			if (onLobbyList != null)
			{
				onLobbyList();
			}
		}

		/// <summary>
		/// Reads a lobby's published keys into a LobbyData, or returns null when "creator" is
		/// empty. "players" is a count followed by Steam IDs, all separated by '|', so "2|id1|id2"
		/// gives two IDs. isSavedSession is set true for every lobby read here, and isBanned comes
		/// from the lobby's settings string.
		/// </summary>
		public LobbyData GetLobbyData(CSteamID lobbyId)
		{
			LobbyData lobby = new LobbyData();

			lobby.ID = lobbyId;

			// owner

			string owner_str = GetLobbyData(lobby.ID, "creator");

			if (!string.IsNullOrEmpty(owner_str))
			{
				ulong owner_steam_id;

				if (ulong.TryParse(owner_str, out owner_steam_id))
				{
					lobby.ownerID = new CSteamID(owner_steam_id);
				}

				lobby.isOwnerFriend = IsFriend(lobby.ownerID);

				lobby.numPlayers = SteamMatchmaking.GetNumLobbyMembers(lobby.ID);
				lobby.numPlayersMax = SteamMatchmaking.GetLobbyMemberLimit(lobby.ID);
				lobby.name = GetLobbyData(lobby.ID, "name");
				lobby.password = GetLobbyData(lobby.ID, "password");
				lobby.gameVersion = GetLobbyData(lobby.ID, "game_version");

				lobby.isFriendsOnly = GetLobbyDataInt(lobby.ID, "friends_only", 0) != 0;
				lobby.ping = GetLobbyDataInt(lobby.ID, "ping", 0);

				// saved session

				lobby.isSavedSession = true;

				// host data

				string host_data = GetLobbyData(lobby.ID, "host_data");

				if (!string.IsNullOrEmpty(host_data))
				{
					string[] host_array = host_data.Split('|');

					if (host_array.Length >= 3)
					{
						lobby.hostIP = host_array[0];
						lobby.hostExternalIP = host_array[1];
						lobby.hostPort = int.Parse(host_array[2]);
					}
				}

				// player network IDs

				lobby.players = null;
				string plst = GetLobbyData(lobby.ID, "players");

				if (!string.IsNullOrEmpty(plst))
				{
					string[] players = plst.Split('|');

					Debug.Log("players data " + plst);

					if (players.Length > 1)
					{
						int num_players = int.Parse(players[0]);

						lobby.players = new CSteamID[num_players];

						for (int i = 0; i < num_players; i++)
						{
							lobby.players[i] = new CSteamID(ulong.Parse(players[i + 1]));
						}
					}
				}

				// settings

				plst = GetLobbyData(lobby.ID, "settings");
				MultiplayerGameSettings settings = new MultiplayerGameSettings();

				Debug.Log("Lobby.SetSettings \"" + plst + "\"");

				settings.SetSettings(plst);

				lobby.isBanned = settings.IsBanned(GetSteamID());

				Debug.Log(string.Format(
					"Lobby ID {0} owner {1} name '{2}' password '{3}' version {8} players {4} max players {5} friends only {6} owner is friend {7} banned {9}",
					lobby.ID, lobby.ownerID, lobby.name, string.IsNullOrEmpty(lobby.password) ? string.Empty : "***", lobby.numPlayers, lobby.numPlayersMax, lobby.isFriendsOnly, lobby.isOwnerFriend, lobby.gameVersion, lobby.isBanned
				)
				);

				return lobby;
			}

			return null;
		}

		/// <summary>
		/// Every incoming P2P session request is accepted.
		/// </summary>
		void OnP2PSessionRequest(P2PSessionRequest_t data)
		{
			Debug.Log("OnP2PSessionRequest " + data.m_steamIDRemote.ToString());

			SteamNetworking.AcceptP2PSessionWithUser(data.m_steamIDRemote);
		}

		/// <summary>
		/// Passes the remote Steam ID to the OnConnectFailed subscribers.
		/// </summary>
		void OnP2PSessionConnectFail(P2PSessionConnectFail_t data)
		{
			Debug.Log("OnP2PSessionConnectFail " + data.m_steamIDRemote + " " + (EP2PSessionError)data.m_eP2PSessionError);

			if (connectFailHandler != null)
			{
				connectFailHandler(data.m_steamIDRemote);
			}
		}

		void OnGameInvite(GameLobbyJoinRequested_t data)
		{
			Debug.Log("OnGameInvite lobby ID " + data.m_steamIDLobby + " friend ID " + data.m_steamIDFriend);
		}

		/// <summary>
		/// Only a failure with the lobby owner counts as losing the server; failures with other
		/// peers are ignored.
		/// </summary>
		void OnServerConnectionLost(CSteamID playerId)
		{
			if (playerId == currentLobby.ownerID)
			{
				ShowError();
			}
		}

		public bool CloseP2PConnection(CSteamID userId)
		{
			Debug.Log("Closing P2P connect " + userId);

			return SteamNetworking.CloseP2PSessionWithUser(userId);
		}

		/// <summary>
		/// Handles the P2P handshake and file stream. On ClientConnect the host creates a
		/// connection and replies with its ID. On ClientConnected the client wraps that ID in a
		/// NetworkClient and raises Connect. Ping is answered, PingResponse reaches the
		/// OnPingResponse subscribers, and SaveFilePart writes one chunk of the world file.
		/// </summary>
		void OnP2PPacketReceived(P2P_PacketType type, CSteamID userId, BinaryReader dataReader)
		{
			if (type == P2P_PacketType.ClientConnect)
			{
				SteamConnection connection = steamManager.CreateConnection(userId);

				NetworkServer.AddExternalConnection(connection);

				bool sendStatus = SendP2PPacket(userId, P2P_PacketType.ClientConnected, connection.connectionId);

				Debug.Log("Client connecting " + userId + " networkID " + connection.connectionId + " " + (sendStatus ? "OK" : "FAIL"));
			}

			if (type == P2P_PacketType.ClientConnected)
			{
				int networkID = dataReader.ReadInt32();

				Debug.Log("Connected to server! ID = " + networkID);

				SteamConnection connection = steamManager.CreateConnection(userId, networkID);
				var client = new NetworkClient(connection);

				client.SetNetworkConnectionClass<SteamConnection>();

				NetworkManager.singleton.UseExternalClient(client);
				networkManager.client.connection.InvokeHandlerNoData(MsgType.Connect);
			}
			else if (type == P2P_PacketType.Ping)
			{
				Debug.Log("Ping received from " + userId);

				SendP2PPacket(userId, P2P_PacketType.PingResponse);
			}
			else if (type == P2P_PacketType.PingResponse)
			{
				Debug.Log("Ping response received from " + userId);

				if (pingResponseHandler != null)
				{
					pingResponseHandler(userId);
				}
			}
			else if (type == P2P_PacketType.SaveFilePart)
			{
				// The first integer is read and discarded; offset, chunk size and total size
				// follow it.
				dataReader.ReadInt32();

				int fileOffset = dataReader.ReadInt32();
				int partSize = dataReader.ReadInt32();
				int fileSize = dataReader.ReadInt32();

				Debug.Log("P2P_PacketType.SaveFilePart " + fileOffset + " " + partSize + " " + fileSize);

				byte[] dataPart = dataReader.ReadBytes(partSize);

				string resultFilePath = MultiplayerUpdater.WorldDataFileName(GetNetworkID());

				if (fileOffset == 0)
				{
					updater.SendWorldDataFileStart(resultFilePath, fileSize);
				}

				updater.SendWorldDataFilePart(dataPart, partSize, fileOffset);

				// Example: a 10000-byte file in 4096-byte chunks arrives at offsets 0, 4096 and
				// 8192. 8192 + 1808 reaches 10000, so the file is closed and the world generated,
				// while each earlier chunk is acknowledged with the next offset.
				if (fileOffset + partSize >= fileSize)
				{
					updater.SendWorldDataFileEnd(resultFilePath);
					updater.GenerateWorld();

					steamManager.ConnectionState = SteamNetworkingManager.State.Connected;
				}
				else
				{
					MessageInitialDataReceived msg = new MessageInitialDataReceived();

					msg.dataOffset = fileOffset + partSize;
					networkManager.client.Send((short)NetworkMessageType.INIT_DATA_RECEIVED, msg);
				}
			}
		}

		public bool SendP2PPacket(CSteamID userId, P2P_PacketType type, byte[] data = null, int dataLength = 0, int channel = 0)
		{
			return steamManager.SendP2PPacket(userId, type, data, dataLength, channel);
		}

		public bool SendP2PPacket(CSteamID userId, P2P_PacketType type, int data, int channel = 0)
		{
			return steamManager.SendP2PPacket(userId, type, data, channel);
		}

		public bool SendPing(CSteamID userId)
		{
			Debug.Log("SendPing -> " + userId);

			return SendP2PPacket(userId, P2P_PacketType.Ping);
		}

		/// <summary>
		/// When a member leaves, disconnects or is kicked during a running game, the server and the
		/// Steam layer drop its connection and the updater is told. The owner then refreshes and
		/// republishes the settings. Once connected, it frees the slot of a departed player without
		/// a pawn by setting the slot's ID to Nil.
		/// </summary>
		void OnLobbyChatUpdate(LobbyChatUpdate_t data)
		{
			Debug.Log("OnLobbyChatUpdate " + data.m_ulSteamIDUserChanged);

			if (updater.IsRunning)
			{
				if ((data.m_rgfChatMemberStateChange & (uint)EChatMemberStateChange.k_EChatMemberStateChangeLeft) != 0
				    || (data.m_rgfChatMemberStateChange & (uint)EChatMemberStateChange.k_EChatMemberStateChangeDisconnected) != 0
				    || (data.m_rgfChatMemberStateChange & (uint)EChatMemberStateChange.k_EChatMemberStateChangeKicked) != 0
				)
				{
					CSteamID steamID = new CSteamID(data.m_ulSteamIDUserChanged);
					MultiplayerPlayerData playerData = FindPlayer(steamID);

					if (playerData != null)
					{
						if (IsServer() && playerData.networkID != -1)
						{
							Debug.Log("RemoveExternalConnection " + playerData.networkID);

							NetworkServer.RemoveExternalConnection(playerData.networkID);
						}

						steamManager.RemoveConnection(steamID);
						updater.OnPlayerDisconnected(playerData.networkID);
					}
				}
			}

			if (!IsLobbyOwner())
			{
				return;
			}

			UpdateLobbySettings();
			SendLobbySettings();

			// Removing unused data

			if (updater.IsConnected)
			{
				if (Kernel.GameSession.Actors != null)
				{
					CSteamID sid = new CSteamID(data.m_ulSteamIDUserChanged);
					int num_members = SteamMatchmaking.GetNumLobbyMembers(LobbyID);

					for (int i = 0; i < num_members; i++)
					{
						// The user is still a lobby member, so nothing is freed.
						if (SteamMatchmaking.GetLobbyMemberByIndex(LobbyID, i) == sid)
						{
							return;
						}
					}

					MultiplayerPlayerData playerData = FindPlayer(sid);

					if (playerData != null)
					{
						bool found = false;

						foreach (Player player in Kernel.GameSession.Actors.Players)
						{
							if (player.SteamID == playerData.ID)
							{
								found = true;

								break;
							}
						}

						if (!found)
						{
							Debug.Log("Removing player " + sid);

							playerData.ID = CSteamID.Nil;

							SendLobbySettings();
						}
					}
				}
			}
		}

		/// <summary>
		/// Reads the chat entry into a 4096-byte buffer and dispatches on the leading command
		/// number. Only the owner acts on SELECT_TOTEM and SET_WORLD_MODE, while REFRESH_LOBBY
		/// refreshes on every member. SERVER_READY carries "&lt;cmd&gt; &lt;host data&gt; &lt;view
		/// id&gt;" and makes each non-owner join.
		/// </summary>
		void OnLobbyChatMsg(LobbyChatMsg_t pCallback)
		{
			Debug.Log("[" + LobbyChatMsg_t.k_iCallback + " - LobbyChatMsg] - " + pCallback.m_ulSteamIDLobby + " -- " + pCallback.m_ulSteamIDUser + " -- " + pCallback.m_eChatEntryType + " -- " + pCallback.m_iChatID);

			CSteamID sender_id;
			byte[] data = new byte[4096];
			EChatEntryType chat_type;
			int length = SteamMatchmaking.GetLobbyChatEntry((CSteamID)pCallback.m_ulSteamIDLobby, (int)pCallback.m_iChatID, out sender_id, data, data.Length, out chat_type);

			string message = System.Text.UTF8Encoding.UTF8.GetString(data, 0, length);

			Debug.Log("OnLobbyChatMsg: \"" + message + "\"");

			string[] cmd_data = message.Split(' ');
			ChatCommandID cmd = (ChatCommandID)int.Parse(cmd_data[0]);

			switch (cmd)
			{
			case ChatCommandID.SELECT_TOTEM:
				if (IsLobbyOwner())
				{
					OnSelectTotem(sender_id, int.Parse(cmd_data[1]));
					SendLobbySettings();
					UpdateLobbySettings();
					if (onLobbyDataUpdate != null)
					{
						onLobbyDataUpdate();
					}
				}
				break;
                    
			case ChatCommandID.SET_WORLD_MODE:
				if (IsLobbyOwner())
				{
					SendLobbySettings();
					if (onLobbyDataUpdate != null)
					{
						onLobbyDataUpdate();
					}
				}
				break;
                   
			case ChatCommandID.REFRESH_LOBBY:
				UpdateLobbySettings();
				if (IsLobbyOwner())
				{
					SendLobbySettings();
				}
				break;

			case ChatCommandID.SERVER_READY:
				IsGameStarted = true;

				if (!IsLobbyOwner())
				{
					updater.viewID = int.Parse(cmd_data[2]);
					JoinGame(cmd_data[1]);
					if (onServerReady != null)
					{
						onServerReady();
					}
				}
				break;
			default:
				break;
			}
		}

		public bool IsInLobby()
		{
			return LobbyID != CSteamID.Nil;
		}

		/// <summary>
		/// Rebuilds the slot table from lobby membership. The owner first checks that "creator" is
		/// itself, and leaves with an error otherwise. Before a game starts, an owner of a fresh
		/// lobby clears all 16 slots and refills them in lobby member order. Otherwise existing
		/// slots are kept, present members are marked online and newcomers take the first empty
		/// slot. Any slot without a totem then gets a free world.
		/// </summary>
		public void UpdateLobbySettings()
		{
			if (isLobbyLocked || !IsInLobby())
			{
				return;
			}

			Debug.Log("UpdateLobbySettings " + gameSettings.numPlayers + " loaded " + isLoadedSession);

			if (IsLobbyOwner())
			{
				// Check Lobby ID

				string lobbyOwnerId = GetLobbyData("creator");

				if (!string.IsNullOrEmpty(lobbyOwnerId))
				{
					CSteamID creatorId = new CSteamID(ulong.Parse(GetLobbyData("creator")));

					if (GetSteamID() != creatorId)
					{
						LeaveLobby();
						ShowError();

						return;
					}
				}
			}

			// Example: an owner of a new lobby that is not connected gets false. A client, a
			// loaded save or a connected game gets true.
			bool loaded = isLoadedSession || !IsLobbyOwner() || updater.IsConnected;
			int num_members = GetNumLobbyMembers();

			if (!loaded)
			{
				// Reset game settings

				for (int i = 0; i < 16; i++)
				{
					gameSettings.players[i].Clear();
				}

				gameSettings.numPlayers = num_members;
			}

			// Reset lobby members flags in game settings

			for (int i = 0; i < 16; i++)
			{
				gameSettings.players[i].isOnline = false;
			}

			if (!isLoadedSession)
			{
				gameSettings.numPlayersMax = GetNumLobbyMembersMax();
			}

			// Example: 16 max players gives 4 per world.
			gameSettings.maxPlayersOnWorld = gameSettings.numPlayersMax / 4;

			if (!loaded)
			{
				for (int i = 0; i < num_members; i++)
				{
					gameSettings.players[i].ID = SteamMatchmaking.GetLobbyMemberByIndex(LobbyID, i);
					gameSettings.players[i].isOnline = true;
				}
			}

			// Update

			string gs_str = GetLobbyData("settings");
			gameSettings.SetSettings(gs_str);

			UpdatePlayerNames();   

			// Load missing data

			if (loaded)
			{
				for (int i = 0; i < num_members; i++)
				{
					CSteamID id = SteamMatchmaking.GetLobbyMemberByIndex(LobbyID, i);
					bool found = false;

					// Search ID

					for (int index = 0; index < 16; index++)
					{
						if (!gameSettings.players[index].IsEmpty())
						{
							if (gameSettings.players[index].ID == id)
							{
								gameSettings.players[index].isOnline = true;

								found = true;

								break;
							}
						}
					}
                    
					if (found)
					{
						continue;
					}

					for (int index = 0; index < 16; index++)
					{
						if (gameSettings.players[index].IsEmpty())
						{
							gameSettings.players[index].ID = id;
							gameSettings.players[index].isOnline = true;
							
							break;
						}
					}
				}
			}

			// World allocation

			for (int i = 0; i < 16; i++)
			{
				if (!gameSettings.players[i].IsEmpty() && !gameSettings.players[i].IsTotemAssigned())
				{
					gameSettings.players[i].totemID = GetFreeWorldSlot();
				}
			}

			if (onLobbyDataUpdate != null)
			{
				onLobbyDataUpdate();
			}
		}

		/// <summary>
		/// A slot whose Steam name resolves to empty is named "Player".
		/// </summary>
		void UpdatePlayerNames()
		{
			for (int i = 0; i < 16; i++)
			{
				if (!gameSettings.players[i].IsEmpty())
				{
					gameSettings.players[i].name = GetValidPersonalName(gameSettings.players[i].ID);

					if (gameSettings.players[i].name == string.Empty)
					{
						Debug.Log("Empty player name ID " + gameSettings.players[i].ID);
						gameSettings.players[i].name = "Player";
					}
				}
			}
		}

		/// <summary>
		/// Client side of choosing a totem: it asks the owner through lobby chat, and the owner
		/// applies the choice in OnSelectTotem(CSteamID, int).
		/// </summary>
		public void OnSelectTotem(int totemId)
		{
			SendChatMessage(ChatCommandID.SELECT_TOTEM, totemId.ToString());
		}

		/// <summary>
		/// Counts the other occupants of the chosen world and moves the player there only if room
		/// remains. Example: with 2 per world and two others already there, the request is refused
		/// without any message.
		/// </summary>
		public void OnSelectTotem(CSteamID player_id, int totem_id)
		{
			Debug.Log("OnSelectTotem() " + player_id + " " + totem_id);

			int num_player_slot = 0;
			int player_index = -1;

			for (int i = 0; i < 16; i++)
			{
				if (gameSettings.players[i].ID == player_id)
				{
					player_index = i;
				}
				else if (!gameSettings.players[i].IsEmpty() && gameSettings.players[i].totemID == totem_id)
				{
					num_player_slot++;
				}
			}

			if (num_player_slot < gameSettings.maxPlayersOnWorld && player_index != -1)
			{
				gameSettings.players[player_index].totemID = totem_id;
			}
			else if (player_index == -1)
			{
				Debug.Log("Error! Player not found");
			}
		}

		/// <summary>
		/// A lobby is hidden when this user is banned, cannot join it, or it runs a different short
		/// game version.
		/// </summary>
		public bool IsServerVisible(LobbyData lobby)
		{
			bool isBanned = lobby.isBanned || !lobby.CanPlayerJoin(GetSteamID());

			if (lobby.gameVersion != Kernel.Version.GetShort())
			{
				isBanned = true;
			}

			return !isBanned;
		}

		/// <summary>
		/// Friends-only lobbies also require the owner to be a friend.
		/// </summary>
		public bool IsServerJoinable(LobbyData lobby)
		{
			return IsServerVisible(lobby) && (!lobby.isFriendsOnly || lobby.isOwnerFriend);
		}

		/// <summary>
		/// Sends a delete command for the first slot with this ID; an unknown ID sends nothing.
		/// </summary>
		public void RemovePlayer(CSteamID id, bool banned = false)
		{
			foreach (MultiplayerPlayerData data in gameSettings.players)
			{
				if (data.ID == id)
				{
					playerUpdater.CallCmdDeletePlayer(id.ToString(), banned);

					return;
				}
			}
		}

		/// <summary>
		/// Frees a slot. It marks the slot disconnected, clears its Steam ID and pawn index, and
		/// drops its network-ID cache entry before the ID is reset to -1.
		/// </summary>
		public void RemovePlayerData(CSteamID id)
		{
			Debug.Log("RemovePlayerData " + id);

			MultiplayerPlayerData data = FindPlayer(id);

			if (data != null)
			{
				data.isDisconnected = true;

				data.ID = CSteamID.Nil;
				data.index = -1;
				playerIndex.Remove(data.networkID);
				data.networkID = -1;

				Debug.Log("OK");
			}
		}

		/// <summary>
		/// The delete goes out first; then the ban list is updated and published to the lobby.
		/// </summary>
		public void BanPlayer(CSteamID id)
		{
			RemovePlayer(id, true);
			gameSettings.Ban(id);
			SendLobbySettings();
		}

		/// <summary>
		/// Replaces {PLAYER_NAME}, ignoring case, in the localized text and adds the result to chat
		/// with no sender.
		/// </summary>
		public void ShowPlayerMessage(MultiplayerPlayerData data, string messageId)
		{
			string message = Kernel.Localization.Get(messageId);

			message = Regex.Replace(message, "{PLAYER_NAME}", data.name, RegexOptions.IgnoreCase);
			Kernel.GameSession.Chat.Add(CSteamID.Nil, string.Empty, message, true);
		}

		/// <summary>
		/// Server side of PLAYER_ID. It rebroadcasts the message so every client learns of the
		/// newcomer, records the ID, and sends the full ID table. It then stores the announced
		/// class and republishes the lobby settings.
		/// </summary>
		private void OnPlayerIdMessageServer(NetworkMessage netMessage)
		{
			MessagePlayerId playerMsg = netMessage.ReadMessage<MessagePlayerId>();

			Debug.Log("OnPlayerIdMessageServer ID " + playerMsg.connectionId + " steamID " + playerMsg.steamId + " " + (ActorClass)playerMsg.playerClass + " server " + playerMsg.isServer);

			NetworkServer.SendToAll((short)NetworkMessageType.PLAYER_ID, playerMsg);
			SetPlayerNetworkID(new CSteamID(playerMsg.steamId), playerMsg.connectionId, playerMsg.isServer);

			SendPlayerIds();

			MultiplayerPlayerData playerData = FindPlayer(playerMsg.connectionId);

			if (playerData != null)
			{
				playerData.actorClass = (ActorClass)playerMsg.playerClass;

				SendLobbySettings();
			}
		}

		/// <summary>
		/// Client side of PLAYER_ID, which also runs on the host. It records the ID, ignores its
		/// own announcement, creates a pawn if needed and announces the join. The host also sends
		/// the newcomer's character data to everyone and team data to the newcomer.
		/// </summary>
		private void OnPlayerIdMessageClient(NetworkMessage netMessage)
		{
			MessagePlayerId playerMsg = netMessage.ReadMessage<MessagePlayerId>();
			bool result = SetPlayerNetworkID(new CSteamID(playerMsg.steamId), playerMsg.connectionId, playerMsg.isServer);

			if (playerMsg.connectionId == GetNetworkID())
			{
				return;
			}

			Debug.Log("OnPlayerIdMessageClient ID " + playerMsg.connectionId + " steamID " + playerMsg.steamId + " " + (ActorClass)playerMsg.playerClass + " server " + playerMsg.isServer + " result " + result);

			// Create player

			this.CreateMultiplayerPawn(playerMsg.connectionId, (ActorClass)playerMsg.playerClass);

			MultiplayerPlayerData data = FindPlayer(playerMsg.connectionId);

			if (data != null)
			{
				data.actorClass = (ActorClass)playerMsg.playerClass;
				data.isDisconnected = false;
				ShowPlayerMessage(data, "JOIN_GAME");

				if (IsServer())
				{
					Player player = data.player;

					// Send player character data

					if (player != null)
					{
						Debug.Log("Send player data");

						updater.SetEventHandlers(player);

						MessagePlayerData playerData = new MessagePlayerData();

						playerData.playerId = playerMsg.connectionId;
						playerData.playerData = player.GetData();

						NetworkServer.SendToAll((short)NetworkMessageType.PLAYER_DATA, playerData);
					}

					// Send team data

					updater.SendDataToPlayer(playerMsg.connectionId);
				}
			}
		}

		/// <summary>
		/// Message handlers: SERVER_EVENT runs on the server's updater, EVENT on the server is
		/// rebroadcast to all, and EVENT on a client goes to its updater.
		/// </summary>
		private void OnServerEventMessage(NetworkMessage netMessage)
		{
			MessageEvent msg = netMessage.ReadMessage<MessageEvent>();

			updater.SendServerEvent(msg.eventId, msg.data0, msg.data1, msg.data2, msg.dataStr, msg.senderId);
		}

		private void OnEventMessageServer(NetworkMessage netMessage)
		{
			MessageEvent msg = netMessage.ReadMessage<MessageEvent>();

			NetworkServer.SendToAll((short)NetworkMessageType.EVENT, msg);
		}

		private void OnEventMessage(NetworkMessage netMessage)
		{
			MessageEvent msg = netMessage.ReadMessage<MessageEvent>();

			updater.SendEvent(msg.eventId, msg.data0, msg.data1, msg.data2, msg.dataStr, msg.senderId);
		}

		/// <summary>
		/// UNET form of the world-file stream. Each chunk is written at its offset, and the client
		/// acknowledges with the next offset until IsEnd, when the world is generated.
		/// </summary>
		private void OnInitialDataMessage(NetworkMessage netMessage)
		{
			MessageInitialData msg = netMessage.ReadMessage<MessageInitialData>();

			string resultFilePath = MultiplayerUpdater.WorldDataFileName(GetNetworkID());

			if (msg.dataOffset == 0)
			{
				updater.SendWorldDataFileStart(resultFilePath, msg.dataLength);
			}

			updater.SendWorldDataFilePart(msg.data, msg.data.Length, msg.dataOffset);

			if (msg.IsEnd())
			{
				updater.SendWorldDataFileEnd(resultFilePath);
				updater.GenerateWorld();

				steamManager.ConnectionState = SteamNetworkingManager.State.Connected;
			}
			else
			{
				MessageInitialDataReceived receivedPartMsg = new MessageInitialDataReceived();

				receivedPartMsg.dataOffset = msg.dataOffset + msg.data.Length;
				networkManager.client.Send((short)NetworkMessageType.INIT_DATA_RECEIVED, receivedPartMsg);
			}
		}

		/// <summary>
		/// The server answers an acknowledgement by sending that connection the next chunk,
		/// starting at the acknowledged offset.
		/// </summary>
		private void OnInitialDataReceivedMesaage(NetworkMessage netMessage)
		{
			MessageInitialDataReceived msg = netMessage.ReadMessage<MessageInitialDataReceived>();

			updater.SendWorldDataFile(netMessage.conn.connectionId, msg.dataOffset);
		}

		/// <summary>
		/// Applies character data to a remote pawn. Data about this peer or about unknown network
		/// IDs is ignored.
		/// </summary>
		private void OnPlayerDataMessage(NetworkMessage netMessage)
		{
			MessagePlayerData msg = netMessage.ReadMessage<MessagePlayerData>();

			if (msg.playerId == this.GetNetworkID())
			{
				return;
			}

			Debug.Log("Receiving player data " + msg.playerId);

			MultiplayerPlayerData data = FindPlayer(msg.playerId);

			if (data == null)
			{
				return;
			}

			Player player = data.player;

			player.FileVersion = Kernel.GameSession.Actors.GetFileVersion();
			player.SetData(msg.playerData);
		}

		/// <summary>
		/// Clients overwrite their ID table, scene ownership included, with the server's. The
		/// server is the source of this message and ignores it.
		/// </summary>
		private void OnPlayerIdsMessage(NetworkMessage netMessage)
		{
			if (IsServer())
			{
				return;
			}

			MessagePlayerIds msg = netMessage.ReadMessage<MessagePlayerIds>();

			foreach (MessagePlayerIds.PlayerId playerId in msg.playerIds)
			{
				SetPlayerNetworkID(new CSteamID(playerId.steamId), playerId.networkId, playerId.isServer, playerId.isSceneOwner);
			}
		}

		/// <summary>
		/// Counts the connected slots first so the array has exactly that size, then fills it.
		/// isServer marks the entry whose network ID equals the caller's own, which is the host
		/// when the server calls this.
		/// </summary>
		void SendPlayerIds()
		{
			int num_players = 0;

			for (int i = 0; i < gameSettings.players.Length; i++)
			{
				if (!gameSettings.players[i].IsEmpty() && gameSettings.players[i].networkID != -1)
				{
					num_players++;
				}
			}

			MessagePlayerIds msg = new MessagePlayerIds();

			msg.playerIds = new MessagePlayerIds.PlayerId[num_players];

			int server_net_id = GetNetworkID();
			int net_id_index = 0;

			for (int i = 0; i < gameSettings.players.Length; i++)
			{
				if (!gameSettings.players[i].IsEmpty() && gameSettings.players[i].networkID != -1)
				{
					msg.playerIds[net_id_index].networkId = gameSettings.players[i].networkID;
					msg.playerIds[net_id_index].steamId = gameSettings.players[i].ID.m_SteamID;
					msg.playerIds[net_id_index].isServer = (gameSettings.players[i].networkID == server_net_id);
					msg.playerIds[net_id_index].isSceneOwner = gameSettings.players[i].isSceneOwner;

					net_id_index++;
				}
			}

			NetworkServer.SendToAll((short)NetworkMessageType.PLAYER_IDS, msg);
		}

		/// <summary>
		/// The host registers these handlers and the client set as well, so both sides of each
		/// exchange run in one process.
		/// </summary>
		void SetServerMessageHandlers()
		{
			NetworkServer.RegisterHandler((short)NetworkMessageType.PLAYER_ID, OnPlayerIdMessageServer);
			NetworkServer.RegisterHandler((short)NetworkMessageType.SERVER_EVENT, OnServerEventMessage);
			NetworkServer.RegisterHandler((short)NetworkMessageType.INIT_DATA_RECEIVED, OnInitialDataReceivedMesaage);
			NetworkServer.RegisterHandler((short)NetworkMessageType.EVENT, OnEventMessageServer);
		}

		/// <summary>
		/// Clears every server handler, not only the ones registered above.
		/// </summary>
		void RemoveServerMessageHandlers()
		{
			NetworkServer.ClearHandlers();
		}

		void SetClientMessageHandlers()
		{
			networkManager.client.RegisterHandler((short)NetworkMessageType.PLAYER_ID, OnPlayerIdMessageClient);
			networkManager.client.RegisterHandler((short)NetworkMessageType.PLAYER_IDS, OnPlayerIdsMessage);
			networkManager.client.RegisterHandler((short)NetworkMessageType.PLAYER_DATA, OnPlayerDataMessage);
			networkManager.client.RegisterHandler((short)NetworkMessageType.INIT_DATA, OnInitialDataMessage);
			networkManager.client.RegisterHandler((short)NetworkMessageType.EVENT, OnEventMessage);
		}

		void RemoveClientMessageHandlers()
		{
		}

		/// <summary>
		/// Generic send for other components; nothing is sent without a connection and a client.
		/// </summary>
		public void SendClientMessage(NetworkMessageType messageId, MessageBase message)
		{
			if (updater.IsConnected && networkManager.client != null)
			{
				networkManager.client.Send((short)messageId, message);
			}
		}

		/// <summary>
		/// On load in multiplayer, the server destroys packs that nothing references. In single
		/// player the settings get SingleplayerInit.
		/// </summary>
		public void OnLoad()
		{
			if (Kernel.GameSession.IsMultiplayer)
			{
				if (IsServer())
				{
					Kernel.GameSession.Packs.DestroyUnreferenced();
				}
			}
			else
			{
				gameSettings.SingleplayerInit();
			}
		}

		/// <summary>
		/// Sets the server state to NONE and drops playerUpdater.
		/// </summary>
		public void OnDisconnect()
		{
			updater.ServerState = MultiplayerUpdater.ServerStateID.NONE;

			playerUpdater = null;
		}

		/// <summary>
		/// Static, so it reaches the manager through Kernel.Multiplayers. It fills {PLAYER_NAME}
		/// with this user's name, resets the server state, and pauses actors and the system.
		/// Closing the dialog unpauses both and stops the active profile.
		/// </summary>
		public static void ShowError(string textId = "SERVER_NOTAVAILABLE")
		{
			Debug.Log("MultiplayerManager.ShowError " + textId);

			string text = Kernel.Localization.Get(textId);

			if (Regex.IsMatch(text, "{PLAYER_NAME}", RegexOptions.IgnoreCase))
			{
				string playerName = Kernel.Multiplayers.GetValidPersonalName();

				text = Regex.Replace(text, "{PLAYER_NAME}", playerName, RegexOptions.IgnoreCase);
			}

			Kernel.Multiplayers.updater.ServerState = MultiplayerUpdater.ServerStateID.NONE;

			if (Kernel.GameSession != null && Kernel.GameSession.Actors != null)
			{
				Kernel.GameSession.Actors.Pause = true;
			}

			if (Kernel.GameSystem != null)
			{
				Kernel.GameSystem.IsSystemPause = true;
			}

			OneButtonDialog.ShowText(text, null, theForms =>
				{
					if (Kernel.GameSession != null && Kernel.GameSession.Actors != null)
					{
						Kernel.GameSession.Actors.Pause = false;
					}

					if (Kernel.GameSystem != null)
					{
						Kernel.GameSystem.IsSystemPause = false;
					}

					if (Kernel.Profiles != null)
					{
						Kernel.Profiles.StopProfile();
					}
				});
		}
	}
}
