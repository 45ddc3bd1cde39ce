/*
 * Runs the main menu and the chain of forms it opens, for both single-player and Steam lobby
 * games. Each button opens a form through the form manager and passes a deactivate callback that
 * reads the form's result and opens the next step. A single-player game goes Profiles, then
 * WorldSettings, then CharacterChoice, then world creation and profile start. A multiplayer game
 * first goes through a lobby that it creates or joins from an invite or the server list. Lobby
 * steps continue through the onLobbyEnter handler, which is set on the multiplayer manager before
 * each create or join. Services are resolved in OnExpose and cleared in OnDispose, so the handlers
 * depend on running between those two calls.
 */
using System;

using UnityEngine;
using Autofac;
using Steamworks;
using TMPro;

using Engine;
using Engine.UI.Forms;
using Engine.Attributes;
using Engine.Common;

using Quavetro.Game;
using Quavetro.Game.Profiles;
using Quavetro.Game.Gui;
using Quavetro.Game.Base;
using Quavetro.Game.Input;
using Quavetro.Game.Actors;
using Quavetro.Game.Utils;

namespace Quavetro.Game.UI.Forms
{
	public class MainMenuForm : Form
	{
		/// <summary>
		/// Optional label for the build version; OnActivate skips it when it is left unassigned.
		/// </summary>
		[SerializeField]
		[FieldName("Version TextMesh")]
		TextMeshProUGUI			mVersionTextMesh;

		ProfileManager			mProfileManager;
		CoroutineManager		mCoroutineManager;
		SessionCreator			mSessionCreator;
		MultiplayerManager		mMultiplayers;

		public const string PrefabName = "MainMenu";

		/// <summary>
		/// Input is polled every frame, so mInput must already be resolved by OnExpose before the
		/// first Update.
		/// </summary>
		void Update()
		{
			this.UpdateInput();
		}

		/// <summary>
		/// mInput is not declared in this class, but it is filled here along with the services that
		/// the later callbacks use.
		/// </summary>
		protected override void OnExpose()
		{
			base.OnExpose();

			mInput				= DContainer.Resolve<InputManager>();
			mProfileManager		= DContainer.Resolve<ProfileManager>();
			mCoroutineManager	= DContainer.Resolve<CoroutineManager>();
			mSessionCreator		= DContainer.Resolve<SessionCreator>();
			mMultiplayers		= DContainer.Resolve<MultiplayerManager>();
		}

		protected override void OnDispose()
		{
			base.OnDispose();

			mInput				= null;
			mProfileManager		= null;
			mCoroutineManager	= null;
			mSessionCreator		= null;
			mMultiplayers		= null;
		}

		/// <summary>
		/// A pending game invite is handled here. It is only joined when the lobby data can be
		/// read, and the owner ID is copied before JoinLobby so the later JoinGame call can target
		/// the owner.
		/// </summary>
		protected override void OnActivate()
		{
			base.OnActivate();

			if(mVersionTextMesh != null)
				mVersionTextMesh.SetText(Kernel.Version.ToString());

			if (mMultiplayers != null)
			{
				CSteamID lobbyIDToJoin = mMultiplayers.CheckGameInvite();
				if(lobbyIDToJoin != CSteamID.Nil)
				{
					LobbyData lobbyData = mMultiplayers.GetLobbyData(lobbyIDToJoin);
					if (lobbyData != null)
					{
						// Records whether the local Steam ID is already a lobby member.
						// OnWorldSettingsDialogDeactivate uses this to send a returning client
						// straight to JoinGame and skip character choice.
						mMultiplayers.isJoinedLobby				= lobbyData.isJoined(mMultiplayers.GetSteamID());
						mMultiplayers.onLobbyEnter				= this.OnClientLobbyEnter;
						mMultiplayers.currentLobby.ownerID		= lobbyData.ownerID;
						mMultiplayers.JoinLobby(lobbyIDToJoin);
						
						MessageBlockForm.ShowTextId("LOBBY_CONNECTION_WAIT");
					}
				}
			}
		}

		#region Button Events

		public void PressSingle()
		{
			if (mManager != null)
			{
				// The setup lambda tags the form with the Begin group. OnProfilesFormDeactivate
				// reads that group back to select the profile.
				mManager.Activate("Profiles", theForm => {
					ProfilesForm f = theForm as ProfilesForm;
					if (f != null)
						f.ProfileGroupType = ProfileGroup.GroupType.Begin;
				}, OnProfilesFormDeactivate);
			}
		}
		
		public void PressMultiplayer()
		{
			if (mManager != null)
				mManager.Activate("StartMultiplayer", null, OnStartMultiplayerDialogDeactivate);
		}

		public void PressSettings()
		{
			if (mManager != null)
				mManager.Activate("Settings", null, null);
		}

		public void PressExit()
		{
			if (mManager != null)
				mManager.Activate("Exit", null, null);
		}

		public void PressFacebook()
		{
			Application.OpenURL("https://www.facebook.com/examplestudio");
		}

		public void PressTwitter()
		{
			Application.OpenURL("https://twitter.com/ExampleStudio");
		}

		#endregion

		#region Input

		private void UpdateInput()
		{
			// Cancel on a Basic top form opens the Exit dialog, and Confirm on a Dialog top form
			// closes that dialog. Any other combination does nothing.
			if ((mInput.GetButtonDown(InputButton.MenuActionCancel) || mInput.GetButtonDown(InputButton.MenuActionConfirm)))
			{
				Form form = mManager.TopNormalForm.GetComponent<Form>();
				if (form != null)
				{
					if (form.Type == FormType.Basic && mInput.GetButtonDown(InputButton.MenuActionCancel))
						this.PressExit();
					else
					if (form.Type == FormType.Dialog && mInput.GetButtonDown(InputButton.MenuActionConfirm))
						form.DeactivateSelf();
				}
			}
		}

		#endregion

		#region Profiles Form

		/// <summary>
		/// Applies the chosen profile and branches three ways: a saved multiplayer profile, a new
		/// multiplayer profile, or a single-player profile.
		/// </summary>
		void OnProfilesFormDeactivate(Form theForm)
		{
			if (mCoroutineManager == null)
				return;

			ProfilesForm form = theForm as ProfilesForm;
			if (form == null || !form.Result || mProfileManager == null)
				return;

			mProfileManager.SetActiveProfile(form.ProfileGroupType, form.SelecteIndex);

			Profile profile = mProfileManager.ActiveProfile;
			if (profile == null)
				return;

			if(profile.IsMultiplayer)
			{
				// Load profile
				if (!String.IsNullOrEmpty(profile.Data))
				{
					// For a saved session, old lobby callbacks are cleared so they cannot fire.
					// The lobby is rebuilt from the profile string, and CreateLobby then hooks
					// OnServerLobbyEnter to reopen WorldSettings.
					mMultiplayers.isLoadedSession		= true;
					mMultiplayers.onLobbyEnter			= null;
					mMultiplayers.onLobbyCreate			= null;
					mMultiplayers.onLobbyDataUpdate		= null;

					Debug.Log("profile data " + profile.Data);
					mMultiplayers.InitSavedLobby(profile.Data);
					this.CreateLobby();
				}
				// Create profile
				else
				{
					// A new multiplayer profile first needs server settings, prefilled with a
					// generated lobby name.
					mCoroutineManager.StartAction(() => {
						mManager.Activate("ServerSettings", theDialog => {
							ServerSettingsDialog dlg = theDialog as ServerSettingsDialog;
							if (dlg == null)
								return;

							dlg.ServerName = mMultiplayers.CreateLobbyName();
						}, OnServerSettingsDialogDeactivate);
					});
				}
			}
			else
			{
				mCoroutineManager.StartAction(() => {
					// A single-player profile with an existing world starts at once; without a
					// world, it goes to world setup first.
					if(profile.WorldCreated)
					{
						mProfileManager.StartProfile();
					}
					else
					{
						mManager.Activate("WorldSettings", null, OnWorldSettingsDialogDeactivate);
					}
				});
			}
		}

		#endregion

		#region Start Multiplayer Dialog

		void OnStartMultiplayerDialogDeactivate(Form theForm)
		{
			StartMultiplayerDialog dlg = theForm as StartMultiplayerDialog;
			if (dlg == null)
				return;

			// Only Create and Join are acted on; any other result leaves the menu as it is.
			switch (dlg.Result)
			{
				case StartMultiplayerDialog.Results.Create:
				{
					mCoroutineManager.StartAction(() => {
						mManager.Activate("Profiles", theDlg => {
							ProfilesForm profilesForm = theDlg as ProfilesForm;
							if (profilesForm != null)
								profilesForm.ProfileGroupType = ProfileGroup.GroupType.Multiplayer;
						}, OnProfilesFormDeactivate);
					});
				}
				break;
		
				case StartMultiplayerDialog.Results.Join:
				{
					mCoroutineManager.StartAction(() => {
						mMultiplayers.JoinGamePrepare();
						mManager.Activate("ServerList", null, OnServerListFormDeactivate);
					});
				}
				break;
			}
		}

		#endregion

		#region ServerSettings Dialog

		void OnServerSettingsDialogDeactivate(Form theForm)
		{
			ServerSettingsDialog dlg = theForm as ServerSettingsDialog;
			if (dlg == null || !dlg.Result)
				return;

			Profile profile = mProfileManager.ActiveProfile;
			if (profile == null)
				return;

			// The dialog's player count is multiplied by four before it goes to InitLobby; for
			// example, PlayerNumber 2 passes 8. The profile is saved before world settings open.
			mMultiplayers.InitLobby(dlg.ServerName, dlg.Password, (dlg.ServerType == ServerType.Friends), dlg.PlayerNumber * 4);
			profile.Save();

			mManager.Activate("WorldSettings", null, OnWorldSettingsDialogDeactivate);
		}

		#endregion
 
		#region World Settings Dialog

		void OnWorldSettingsDialogDeactivate(Form theForm)		// Init profile
		{
			WorldSettingsDialog dlg		= theForm as WorldSettingsDialog;
			if (dlg == null)
				return;

			// Cancelling world settings drops any lobby state built so far.
			if(!dlg.Result)
			{
				if(mMultiplayers != null)
					mMultiplayers.Clear();
				return;
			}

			Profile profile		= mProfileManager.ActiveProfile;
			if (profile == null)
			{
				Debug.LogWarning("Active Profile is null");
				return;
			}

			// Single
			if(!profile.IsMultiplayer)
			{
				mSessionCreator.Reset();
				// The player takes the first player name and the land from TotemIndex. One bot is
				// then added for each of indices 0 to 3 marked Ai, taking bots in order. For
				// example, if only indices 1 and 3 are Ai, bots[0] goes to land 1 and bots[1] goes
				// to land 3.
				mSessionCreator.AddActor(ActorDataType.Player, mMultiplayers.gameSettings.players[0].name, Base.Lands.Get(dlg.TotemIndex), ActorClass.Warrior);

				int botCounter = 0;
				for (int i = 0; i < 4; i++)
				{
					if (mMultiplayers.gameSettings.worldMode[i] == MultiplayerWorldMode.Ai)
					{
						int characterIndex			= mMultiplayers.gameSettings.bots[botCounter].nameIndex;
						ActorClass actorClass		= mMultiplayers.gameSettings.bots[botCounter].actorClass;
						// Valkyrie bots take their names from the female name list.
						string botName				= (actorClass == ActorClass.Valkyrie) ? mMultiplayers.GetFemaleBotName(characterIndex) : mMultiplayers.GetBotName(characterIndex);
						mSessionCreator.AddActor(ActorDataType.Bot, botName, Base.Lands.Get(i), actorClass);
						++botCounter;
					}
				}
			}
			// Multiplayer
			else
			{
				// This reads as (restored session and lobby owner) or already-joined client. Both
				// cases skip character choice: the owner starts the server, and the client joins
				// the owner's game.
				if (mMultiplayers.isLoadedSession && mMultiplayers.IsLobbyOwner() || mMultiplayers.isJoinedLobby)
				{
					LoadingTextureScreen.Show();

					if (mMultiplayers.IsLobbyOwner())
					{
						this.StartMultiplayerServer();
					}
					else
					{
						// Server opened all players on their virtual server
						CSteamID lobbyOwner		= mMultiplayers.currentLobby.ownerID;
						Debug.Log("Joining game " + lobbyOwner);
						mMultiplayers.JoinGame(lobbyOwner);
						MessageBlockForm.ShowTextId("CREATE_WORLD_WINDOW");
					}
					return;
				}
			}

			// Every other case, single-player included, continues to character choice.
			mManager.Activate("CharacterChoice", null, OnCharacterChoiceFormDeactivate);
		}

		/// <summary>
		/// Sends lobby data and settings first. A world that is not yet created gets a full roster
		/// and async creation; an existing world starts the game directly.
		/// </summary>
		void StartMultiplayerServer()
		{
			Profile profile		= mProfileManager.ActiveProfile;
			if (profile == null)
			{
				Debug.LogWarning("Active Profile is null");
				return;
			}

			mMultiplayers.InitLobbyData();
			mMultiplayers.SendLobbySettings();

			// First time session creation
			if (!profile.WorldCreated)
			{
				mSessionCreator.Reset();
				MultiplayerPlayerData player = mMultiplayers.FindPlayer(mMultiplayers.GetSteamID());
				if (player != null)
					mSessionCreator.AddActor(ActorDataType.Player, player.name, Base.Lands.Get(player.totemID), mMultiplayers.gameSettings.PlayerClass);

				int botCounter = 0;
				// Each Ai index gets playerPerWorld bots. For example, numPlayersMax 8 gives 2
				// bots per Ai index. botCounter runs across all indices, so bots must hold at
				// least the Ai count times playerPerWorld entries.
				int playerPerWorld = mMultiplayers.gameSettings.numPlayersMax / 4;
				for (int i = 0; i < 4; i++)
				{
					if (mMultiplayers.gameSettings.worldMode[i] == MultiplayerWorldMode.Ai)
					{
						for(int j = 0; j < playerPerWorld; ++j)
						{
							int characterIndex			= mMultiplayers.gameSettings.bots[botCounter].nameIndex;
							ActorClass actorClass		= mMultiplayers.gameSettings.bots[botCounter].actorClass;
							string botName				= (actorClass == ActorClass.Valkyrie) ? mMultiplayers.GetFemaleBotName(characterIndex) : mMultiplayers.GetBotName(characterIndex);
							mSessionCreator.AddActor(ActorDataType.Bot, botName, Base.Lands.Get(i), actorClass);
							++botCounter;
						}
					}
				}
				mCoroutineManager.StartAction(() => {
					MessageBlockForm.ShowTextId("CREATE_WORLD_WINDOW");
					// OnWorldCreated marks the profile and starts the game once creation ends.
					mSessionCreator.AsyncCreate(this.OnWorldCreated);
				});
			}
			else
			{
				mMultiplayers.StartGame(null);
			}
		}
		#endregion

		#region Character Choice Form

		/// <summary>
		/// Works like the invite path in OnActivate: it needs a positive result, a non-Nil lobby ID
		/// and a selected server before joining.
		/// </summary>
		private void OnServerListFormDeactivate(Form theForm)
		{
			theForm.AfterDeactivate -= this.OnServerListFormDeactivate;
			ServerListForm form = theForm as ServerListForm;
			if (form == null || !form.Result)
				return;

			if (form.SteamId == CSteamID.Nil || form.SelectedServer == null)
				return;

			mMultiplayers.isJoinedLobby			= form.SelectedServer.isJoined(mMultiplayers.GetSteamID());
			mMultiplayers.onLobbyEnter			= this.OnClientLobbyEnter;
			mMultiplayers.currentLobby.ownerID	= form.SelectedServer.ownerID;
			mMultiplayers.JoinLobby(form.SteamId);

			MessageBlockForm.ShowTextId("LOBBY_CONNECTION_WAIT");
		}

		void OnCharacterChoiceFormDeactivate(Form theForm)
		{
			CharacterChoiceForm form = theForm as CharacterChoiceForm;
			if (form == null)
				return;

			// Back returns to world settings and None stops here. Any other result applies the
			// chosen class to the session's player actor.
			if (form.Result == CharacterChoiceForm.ActionResult.Back)
			{
				mManager.Activate("WorldSettings", null, OnWorldSettingsDialogDeactivate);
				return;
			}
			else if (form.Result == CharacterChoiceForm.ActionResult.None)
			{
				return;
			}

			ActorData player			= (mSessionCreator != null) ? mSessionCreator.Player : null;
			if(player != null)
				player.ActorClass		= form.ActorClass;

			Profile profile		= mProfileManager.ActiveProfile;
			if (profile == null)
			{
				Debug.LogWarning("Active Profile is null");
				return;
			}

			// Single
			LoadingTextureScreen.Show();
			if(!profile.IsMultiplayer)
			{
				mCoroutineManager.StartAction(() => {
					MessageBlockForm.ShowTextId("CREATE_WORLD_WINDOW");
					mSessionCreator.AsyncCreate(this.OnWorldCreated);
				});
			}
			else
			{
				// The class is stored in gameSettings so StartMultiplayerServer gives it to the
				// host's own actor.
				mMultiplayers.gameSettings.PlayerClass = form.ActorClass;
				if (!mMultiplayers.IsInLobby())
				{
					// With no lobby yet, the server is started from the lobby-enter handler once
					// the lobby exists.
					mMultiplayers.onLobbyEnter		= this.StartMultiplayerServer;
					mMultiplayers.CreateLobby(mMultiplayers.gameSettings.NumPlayerSlots());
				}
				// Server
				else if (mMultiplayers.IsLobbyOwner())
				{
					this.StartMultiplayerServer();
				}
				// LAN Client
				else
				{
					// Server opened all players on their virtual server
					CSteamID lobbyOwner		= mMultiplayers.currentLobby.ownerID;
					Debug.Log("Joining game " + lobbyOwner);
					mMultiplayers.JoinGame(lobbyOwner);

					MessageBlockForm.ShowTextId("CREATE_WORLD_WINDOW");
				}
			}
		}

		/// <summary>
		/// Setting WorldCreated and saving means a later load of this profile skips creation in
		/// StartMultiplayerServer or OnProfilesFormDeactivate.
		/// </summary>
		void OnWorldCreated()
		{
			Profile profile		= mProfileManager.ActiveProfile;
			if (profile == null)
				return;

			profile.WorldCreated = true;
			profile.Save();

			if (profile.IsMultiplayer)
				mMultiplayers.StartGame(null);
			else
				mProfileManager.StartProfile();
		}
		#endregion

		#region Multiplayer Lobby

		void CreateLobby()
		{
			mMultiplayers.onLobbyEnter		= this.OnServerLobbyEnter;

			// Logs the slot count and numPlayersMax divided by four; for example, numPlayersMax 8
			// logs 2.
			Debug.Log("Creating lobby " + mMultiplayers.gameSettings.NumPlayerSlots() + " players on world " + mMultiplayers.gameSettings.numPlayersMax / 4);
			mMultiplayers.CreateLobby(mMultiplayers.gameSettings.NumPlayerSlots());
			mCoroutineManager.StartAction(() => {
				MessageBlockForm.ShowTextId("CREATE_LOBBY");
			});
		}

		/// <summary>
		/// The handler clears itself first, so entering the lobby opens world settings only once.
		/// </summary>
		void OnServerLobbyEnter()
		{
			mMultiplayers.onLobbyEnter		= null;
			MessageBlockForm.Hide();
			mManager.Activate("WorldSettings", null, OnWorldSettingsDialogDeactivate);
		}

		/// <summary>
		/// On joining as a client, temporary profile 0 is destroyed and created again as
		/// "Multiplayer", then made active. If it does not exist, the method stops and leaves the
		/// wait message showing.
		/// </summary>
		void OnClientLobbyEnter()
		{
			Debug.Log("OnClientLobbyEnter()");
			// If we are came from temporary profile - we must recreate it multiple
			int profileIndex			= 0;
			Profile profile				= mProfileManager.GetProfile(ProfileGroup.GroupType.Temporary, profileIndex);
			if(profile == null)
			{
				Debug.LogWarning("Temporary profile not found!");
				return;
			}
			Kernel.Profiles.DestroyProfile(ProfileGroup.GroupType.Temporary, profileIndex);
			Kernel.Profiles.CreateProfile(ProfileGroup.GroupType.Temporary, profileIndex, "Multiplayer");
			Kernel.Profiles.SetActiveProfile(ProfileGroup.GroupType.Temporary, profileIndex);
			
			// The wait message is closed before WorldSettings opens, and the world settings
			// callback then routes the client.
			mCoroutineManager.StartAction(() => {
				mManager.Deactivate("MessageBlockForm");
				mManager.Activate("WorldSettings", null, OnWorldSettingsDialogDeactivate);
			});
			
		}
		#endregion
	}
}
