/*
 * Runs the main menu: it switches between the main, multiplayer and settings menu components,
 * opens and closes tab panels, and carries a chosen profile through to a running game. Starting a
 * game chains dialogs through deactivate callbacks: WorldSettings, then CharacterChoice, then
 * either SessionCreator world creation or multiplayer lobby creation and joining. Lobby progress
 * is driven by callback fields on the resolved MultiplayerManager (onLobbyEnter,
 * onLobbyDataUpdated), which each step reassigns or clears before triggering the next lobby
 * action. Services are resolved in OnExpose and released in OnDispose, and the server-list join
 * handler is subscribed only between OnActivate and OnDeactivate.
 */
using Quavetro.Game.Gui;
using Quavetro.Game.Input;
using Quavetro.Game.Profiles;
using Engine;
using Engine.Common;
using Engine.UI;
using Engine.UI.Forms;
using Steamworks;
using UnityEngine;
using UnityEngine.UI;

namespace Quavetro.Game.UI.Forms
{
    public class MainMenuNewForm : Form
    {
        public const string PrefabName = "MainMenuNew";
        [SerializeField]
        private MainMenuAnimation mMenuPanel;
        [SerializeField]
        private MenuComponent mMainMenu;
        [SerializeField]
        private MenuComponent mMultiplayerMenu;
        [SerializeField]
        private MenuComponent mSettingsMenu;
        [SerializeField]
        private MainMenuButton mGamepadSettingsButton;
        [SerializeField]
        private ServerListPanel mServerListPanel;
        [SerializeField]
        private TextLabel mVersionText;

        [SerializeField]
        private GameObject mTabsContainer;

        /// <summary>
        /// Pending focus target, paired with the flag below so that an explicit null (select
        /// nothing) can be told apart from no request at all.
        /// </summary>
        private Selectable mNextFocusObject;
        private bool mNextFocusObjectSet;
        private ProfileManager mProfileManager;
        private CoroutineManager mCoroutineManager;
        private SessionCreator mSessionCreator;
        private Utils.MultiplayerManager mMultiplayers;
        /// <summary>
        /// CSteamID.Nil means no invite is pending; OnActivate replaces it with the result of
        /// CheckGameInvite.
        /// </summary>
        private CSteamID mInviteGameId = CSteamID.Nil;

        /// <summary>
        /// Setting this, even to null, arms a one-shot override that the next GetSelectableObject
        /// call consumes.
        /// </summary>
        protected Selectable NextFocusObject
        {
            get
            {
                return mNextFocusObject;
            }
            set
            {
                mNextFocusObject = value;
                mNextFocusObjectSet = true;
            }
        }

        /// <summary>
        /// Resolves every service this form uses, then hides whatever tab panels are currently
        /// showing so the menu opens with no tab visible.
        /// </summary>
        protected override void OnExpose()
        {
            base.OnExpose();
            mInput = DContainer.Resolve<InputManager>();
            mProfileManager = DContainer.Resolve<ProfileManager>();
            mCoroutineManager = DContainer.Resolve<CoroutineManager>();
            mSessionCreator = DContainer.Resolve<SessionCreator>();
            mMultiplayers = DContainer.Resolve<Utils.MultiplayerManager>();

            if (mVersionText != null)
            {
                mVersionText.Text = "Release (ver." + Kernel.Version + ")";
            }
            
            if (mTabsContainer != null)
            {
                // With includeInactive false, only components on active objects are returned, so
                // tabs that are already hidden are skipped; a MainMenuAnimation on the container
                // itself would also be returned and hidden.
                MainMenuAnimation[] lChildTabs = mTabsContainer.GetComponentsInChildren<MainMenuAnimation>(false);
                foreach (MainMenuAnimation lTabPanel in lChildTabs)
                {
                    lTabPanel.gameObject.SetActive(false);
                }
            }
        }

        protected override void OnDispose()
        {
            base.OnDispose();
            mInput = null;
            mProfileManager = null;
            mCoroutineManager = null;
            mSessionCreator = null;
            mMultiplayers = null;
        }

        /// <summary>
        /// Resets the view to the main menu with the multiplayer and settings menus hidden, clears
        /// the main-menu selection, shows the menu panel, and starts joining a pending Steam invite
        /// if there is one.
        /// </summary>
        protected override void OnActivate()
        {
            base.OnActivate();

            if(mServerListPanel != null)
            {
                // Subscribed here and removed in OnDeactivate, so activating the form repeatedly
                // never stacks more than one join handler.
                mServerListPanel.OnPressJoin += OnMultiplayerServerJoin;
            }

            if (mMultiplayerMenu != null)
            {
                mMultiplayerMenu.ShowMenu(false, false);
            }
            if (mMainMenu != null)
            {
                mMainMenu.ShowMenu(true, false);
            }
            if (mSettingsMenu != null)
            {
                mSettingsMenu.ShowMenu(false, false);
            }
            MenuSelect(null);

            if (mMenuPanel != null)
            {
                mMenuPanel.SetState(false);
                mMenuPanel.Show(true);
            }

            if(mMultiplayers != null)
            {
                mInviteGameId = mMultiplayers.CheckGameInvite();
                if (mInviteGameId != CSteamID.Nil)
                {
                    // The callback is assigned before the request so that it is already in place
                    // when the lobby data arrives; JoinInvitedGame then clears it.
                    mMultiplayers.onLobbyDataUpdated = JoinInvitedGame;
                    mMultiplayers.RequestLobbyData(mInviteGameId);
                }
            }
        }

        protected override void OnBeforeActivate()
        {
            base.OnBeforeActivate();
            // Sets the one-shot override to null, so the first selection query after activation
            // returns null instead of the base form's default object.
            NextFocusObject = null;
        }

        /// <summary>
        /// Returns the pending focus target once and clears the flag. Example: after
        /// OnExitDialogDeactivate stores the last main-menu button, the next call returns that
        /// button's GameObject, and later calls fall back to the base implementation.
        /// </summary>
        public override GameObject GetSelectableObject()
        {
            if(mNextFocusObjectSet)
            {
                mNextFocusObjectSet = false;
                return mNextFocusObject != null ? mNextFocusObject.gameObject : null;
            }

            return base.GetSelectableObject();
        }

        protected override void OnDeactivate()
        {
            base.OnDeactivate();

            if(mServerListPanel != null)
            {
                mServerListPanel.OnPressJoin -= OnMultiplayerServerJoin;
            }
        }

        /// <summary>
        /// Runs every frame while the settings menu is active and shows the gamepad settings button
        /// only while the current controller type is Gamepad. When the settings menu is inactive,
        /// the button keeps whatever visibility it had last.
        /// </summary>
        void Update()
        {
            if (mInput == null || mSettingsMenu == null || !mSettingsMenu.IsActive || mGamepadSettingsButton == null)
                return;

            mGamepadSettingsButton.gameObject.SetActive(mInput.GetControllerType() == InputManager.ControllerType.Gamepad);
        }

        /// <summary>
        /// Called once the invited lobby's data has arrived. The callback is cleared before
        /// anything else so that later data updates cannot start a second join. If no lobby data is
        /// found, the invite is dropped without a message.
        /// </summary>
        private void JoinInvitedGame()
        {
            mMultiplayers.JoinGamePrepare();

            mMultiplayers.onLobbyDataUpdated = null;
            Utils.LobbyData lLobbyData = mMultiplayers.GetLobbyData(mInviteGameId);
            if (lLobbyData != null)
            {
                // Records whether the local Steam ID is already listed in the lobby.
                // OnWorldSettingsDialogDeactivate reads this flag to skip character choice and
                // join the owner's game directly.
                mMultiplayers.isJoinedLobby = lLobbyData.isJoined(mMultiplayers.GetSteamID());
                // OnClientLobbyEnter must be installed before JoinLobby so that entering the lobby
                // triggers the temporary-profile and WorldSettings step.
                mMultiplayers.onLobbyEnter = OnClientLobbyEnter;
                mMultiplayers.currentLobby.ownerID = lLobbyData.ownerID;
                mMultiplayers.JoinLobby(mInviteGameId);
                MessageBlockForm.ShowTextId("LOBBY_CONNECTION_WAIT");
            }
        }

        public void MenuSelect(MainMenuButton button)
        {
            if(mMainMenu != null)
            {
                mMainMenu.MenuSelect(button);
            }
        }

        public void SettingsMenuSelect(MainMenuButton button)
        {
            if(mSettingsMenu != null)
            {
                mSettingsMenu.MenuSelect(button);
            }
        }

        /// <summary>
        /// Focus follows pointer hover. The button argument must not be null.
        /// </summary>
        public void MenuHover(MainMenuButton button)
        {
            mManager.FocusObject = button.gameObject;
        }

        public void MultiplayerMenuSelect(MainMenuButton button)
        {
            if (mMultiplayerMenu != null)
            {
                mMultiplayerMenu.MenuSelect(button);
            }
        }

        /// <summary>
        /// Clears the selection in each menu before switching, so a highlighted entry does not
        /// persist when that menu is shown again, and then drops keyboard or gamepad focus
        /// entirely.
        /// </summary>
        public void ShowMainMenu()
        {
            MultiplayerMenuSelect(null);
            if (mMultiplayerMenu != null)
            {
                mMultiplayerMenu.ShowMenu(false, true);
            }

            MenuSelect(null);
            if (mMainMenu != null)
            {
                mMainMenu.ShowMenu(true, true);
            }

            SettingsMenuSelect(null);
            if (mSettingsMenu != null)
            {
                mSettingsMenu.ShowMenu(false, true);
            }

            mManager.FocusObject = null;
        }

        public void ShowMultiplayerMenu()
        {
            MultiplayerMenuSelect(null);
            if (mMultiplayerMenu != null)
            {
                mMultiplayerMenu.ShowMenu(true, true);
                // Precondition: the multiplayer menu has at least one button. Focus moves to the
                // first one so that gamepad navigation has a starting point.
                mManager.FocusObject = mMultiplayerMenu.Buttons[0].gameObject;
            }

            MenuSelect(null);
            if (mMainMenu != null)
            {
                mMainMenu.ShowMenu(false, true);
            }

            SettingsMenuSelect(null);
            if (mSettingsMenu != null)
            {
                mSettingsMenu.ShowMenu(false, true);
            }
        }

        public void ShowSettingsMenu()
        {
            MultiplayerMenuSelect(null);
            if (mMultiplayerMenu != null)
            {
                mMultiplayerMenu.ShowMenu(false, true);
            }

            MenuSelect(null);
            if (mMainMenu != null)
            {
                mMainMenu.ShowMenu(false, true);
            }

            SettingsMenuSelect(null);
            if (mSettingsMenu != null)
            {
                mSettingsMenu.ShowMenu(true, true);
                // Same precondition as the multiplayer menu: Buttons must not be empty.
                mManager.FocusObject = mSettingsMenu.Buttons[0].gameObject;
            }
        }

        /// <summary>
        /// Tabs that have a MainMenuAnimation are shown through it; any other object is simply
        /// activated. HideTab mirrors this.
        /// </summary>
        public void ShowTab(GameObject tabObject)
        {
            MainMenuAnimation lTab = tabObject.GetComponent<MainMenuAnimation>();
            if (lTab != null)
            {
                lTab.Show(true);
            }
            else
            {
                tabObject.SetActive(true);
            }
        }

        public void HideTab(GameObject tabObject)
        {
            MainMenuAnimation lTab = tabObject.GetComponent<MainMenuAnimation>();
            if (lTab != null)
            {
                lTab.Show(false);
            }
            else
            {
                tabObject.SetActive(false);
            }
        }

        /// <summary>
        /// True when at least one active MainMenuAnimation exists under the container. A tab hidden
        /// by deactivating its object is not counted.
        /// </summary>
        public bool IsAnyTabOpen()
        {
            if (mTabsContainer != null)
            {
                MainMenuAnimation[] lChildTabs = mTabsContainer.GetComponentsInChildren<MainMenuAnimation>(false);
                return (lChildTabs.Length > 0) ? true : false;
            }
            return false;
        }

        /// <summary>
        /// True only while an active ControlsPanel is showing the Rewired keyboard layout.
        /// </summary>
        public bool IsKeyboardTabOpen()
        {
            if (mTabsContainer != null)
            {
                ControlsPanel lControlTab = mTabsContainer.GetComponentInChildren<ControlsPanel>(false);
                if (lControlTab != null && lControlTab.ControllerType == Rewired.ControllerType.Keyboard)
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsServerListTabOpen()
        {
            // A dialog opened over the menu becomes the top form, so the server list does not
            // count as open underneath it.
            if (mManager.TopForm != gameObject)
            {
                return false;
            }

            if (mServerListPanel != null && mServerListPanel.gameObject.activeSelf)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True while an active server settings panel is shown and its password field is not being
        /// edited.
        /// </summary>
        public bool IsServerSettingsTabOpen()
        {
            if (mTabsContainer != null)
            {
                ServerSettingsPanel lServerSettingsTab = mTabsContainer.GetComponentInChildren<ServerSettingsPanel>(false);
                if (lServerSettingsTab != null && !lServerSettingsTab.IsPasswordInputActive())
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsMainMenuActive()
        {
            if (mMainMenu != null)
            {
                return mMainMenu.IsActive;
            }
            return false;
        }

        public bool IsSettingsMenuActive()
        {
            if (mSettingsMenu != null)
            {
                return mSettingsMenu.IsActive;
            }
            return false;
        }

        /// <summary>
        /// Opens the Exit form. When that form closes, the callback restores the main menu and
        /// queues focus.
        /// </summary>
        public void PressExit()
        {
            Kernel.FormManager.Activate("Exit", null, OnExitDialogDeactivate);
        }

        private void OnExitDialogDeactivate(Form form)
        {
            MenuSelect(null);
            // Focus goes to the last main-menu button and is applied by the next
            // GetSelectableObject call. This requires mMainMenu to be non-null with at least one
            // button.
            NextFocusObject = mMainMenu.Buttons[mMainMenu.Buttons.Length - 1].GetComponent<Selectable>();
        }

        /// <summary>
        /// Ignores slots whose profile is missing or not created. For a single-player profile, a
        /// created world leads to the loading screen and StartProfile; otherwise WorldSettings
        /// opens, and that work is passed to the coroutine manager's StartAction. A multiplayer
        /// profile starts only when its world exists and its Data is non-empty; in every other case
        /// nothing happens.
        /// </summary>
        public void StartGame(ProfileSlot profileSlot)
        {
            if (profileSlot.Profile == null || !profileSlot.Profile.IsCreated)
            {
                return;
            }

            mProfileManager.SetActiveProfile(profileSlot.Profile.GroupType, profileSlot.ProfileIndex);
            Profile lProfile = mProfileManager.ActiveProfile;
            if (lProfile == null)
            {
                return;
            }

            if (!lProfile.IsMultiplayer)
            {
                Kernel.CoroutineManager.StartAction(()=>
                {
                    if (lProfile.WorldCreated)
                    {
                        LoadingTextureScreen.Show();
                        mProfileManager.StartProfile();
                    }
                    else
                    {
                        mManager.Activate("WorldSettings", null, OnWorldSettingsDialogDeactivate);
                    }
                });
            }
            else if (lProfile.WorldCreated && !string.IsNullOrEmpty(lProfile.Data))
            {
                // Marks the session as reloaded and clears the lobby callbacks left by earlier
                // flows, so that only the handler set in CreateLobby reacts to the new lobby.
                mMultiplayers.isLoadedSession = true;
                mMultiplayers.onLobbyEnter = null;
                mMultiplayers.onLobbyCreate = null;
                mMultiplayers.onLobbyDataUpdate = null;

                mMultiplayers.InitSavedLobby(lProfile.Data);

                CreateLobby();
            }

        }

        /// <summary>
        /// The enter callback is set before the lobby is requested so that OnServerLobbyEnter runs
        /// when the lobby is ready, and a CREATE_LOBBY message block covers the wait.
        /// </summary>
        private void CreateLobby()
        {
            mMultiplayers.onLobbyEnter = OnServerLobbyEnter;
            Debug.Log("Creating lobby " + mMultiplayers.gameSettings.NumPlayerSlots() + " players on world " + (mMultiplayers.gameSettings.numPlayersMax / 4));
            mMultiplayers.CreateLobby(mMultiplayers.gameSettings.NumPlayerSlots());

            mCoroutineManager.StartAction(() =>
            {
                MessageBlockForm.ShowTextId("CREATE_LOBBY");
            });
        }

        /// <summary>
        /// One-shot: clears its own callback, removes the waiting message and opens WorldSettings
        /// for the host.
        /// </summary>
        void OnServerLobbyEnter()
        {
            mMultiplayers.onLobbyEnter = null;
            MessageBlockForm.Hide();
            mManager.Activate("WorldSettings", null, OnWorldSettingsDialogDeactivate);
        }

        /// <summary>
        /// Handles the WorldSettings result. Cancelling clears multiplayer state and queues focus
        /// on the profiles panel. Confirming a single-player game builds the session and continues
        /// to CharacterChoice. Confirming a multiplayer game goes to CharacterChoice, unless this
        /// is a reloaded session owned by the local user or a lobby that already lists the local
        /// user; in those cases the game starts or is joined directly.
        /// </summary>
        private void OnWorldSettingsDialogDeactivate(Form theForm)
        {
            WorldSettingsDialog lWorldSettingsDialog = theForm as WorldSettingsDialog;
            if (lWorldSettingsDialog == null)
                return;

            if (lWorldSettingsDialog.Result == false)
            {
                if (mMultiplayers != null)
                {
                    mMultiplayers.Clear();
                }

                if (mTabsContainer != null)
                {
                    ProfilesPanel lProfilesPanel = mTabsContainer.GetComponentInChildren<ProfilesPanel>();
                    if (lProfilesPanel != null)
                    {
                        NextFocusObject = lProfilesPanel.FocusObject;
                    }
                }
                return;
            }

            Profile lProfile = mProfileManager.ActiveProfile;
            if (lProfile == null)
            {
                Debug.LogWarning("Active Profile is null");
                return;
            }

            if (!lProfile.IsMultiplayer)
            {
                mSessionCreator.Reset();
                // The human player is named from players[0] and placed on the land chosen as the
                // totem in the dialog.
                mSessionCreator.AddActor(Actors.ActorDataType.Player, mMultiplayers.gameSettings.players[0].name, Base.Lands.Get(lWorldSettingsDialog.TotemIndex), Actors.ActorClass.Warrior);
                int lBotIndex = 0;
                // One bot per land whose worldMode is Ai, taking bot entries in order. Example:
                // worldMode {not Ai, Ai, not Ai, Ai} puts bots[0] on land 1 and bots[1] on land 3.
                for (int i = 0, icount = 4; i < icount; ++i)
                {
                    if (mMultiplayers.gameSettings.worldMode[i] == Utils.MultiplayerWorldMode.Ai)
                    {
                        int lNameIndex = mMultiplayers.gameSettings.bots[lBotIndex].nameIndex;
                        Actors.ActorClass lActorClass = mMultiplayers.gameSettings.bots[lBotIndex].actorClass;
                        // Valkyrie bots take names from the female list; every other class uses
                        // the general list.
                        string lBotName = lActorClass == Actors.ActorClass.Valkyrie ? mMultiplayers.GetFemaleBotName(lNameIndex) : mMultiplayers.GetBotName(lNameIndex);
                        mSessionCreator.AddActor(Actors.ActorDataType.Bot, lBotName, Base.Lands.Get(i), lActorClass);
                        ++lBotIndex;
                    }
                }
            }
            else
            {
                if ((mMultiplayers.isLoadedSession && mMultiplayers.IsLobbyOwner()) || mMultiplayers.isJoinedLobby)
                {
                    LoadingTextureScreen.Show();
                    // The owner hosts. Any other member joins the game run by the recorded lobby
                    // owner.
                    if (mMultiplayers.IsLobbyOwner())
                        StartMultiplayerServer();
                    else
                    {
                        var lGameId = mMultiplayers.currentLobby.ownerID;
                        Debug.Log("Joining game " + lGameId);
                        mMultiplayers.JoinGame(lGameId);
                        MessageBlockForm.ShowTextId("CREATE_WORLD_WINDOW");
                    }
                    return;
                }
            }

            mManager.Activate("CharacterChoice", null, OnCharacterChoiceFormDeactivate);
        }

        /// <summary>
        /// Back reopens WorldSettings, which can repeat the cycle, and None aborts. Any other
        /// result applies the chosen class and then creates the world (single player) or starts or
        /// joins the multiplayer game.
        /// </summary>
        private void OnCharacterChoiceFormDeactivate(Form theForm)
        {
            CharacterChoiceForm lCharacterChoiceForm = theForm as CharacterChoiceForm;
            if (lCharacterChoiceForm == null)
                return;

            if (lCharacterChoiceForm.Result == CharacterChoiceForm.ActionResult.Back)
            {
                mManager.Activate("WorldSettings", null, OnWorldSettingsDialogDeactivate);
                return;
            }

            if (lCharacterChoiceForm.Result == CharacterChoiceForm.ActionResult.None)
            {
                return;
            }

            Actors.ActorData lPlayer = mSessionCreator != null ? mSessionCreator.Player : null;
            if (lPlayer != null)
            {
                lPlayer.ActorClass = lCharacterChoiceForm.ActorClass;
            }

            Profile lProfile = mProfileManager.ActiveProfile;
            if (lProfile == null)
            {
                Debug.LogWarning("Active Profile is null");
                return;
            }

            LoadingTextureScreen.Show();
            if (!lProfile.IsMultiplayer)
            {
                mCoroutineManager.StartAction(() =>
                {
                    MessageBlockForm.ShowTextId("CREATE_WORLD_WINDOW");
                    mSessionCreator.AsyncCreate(OnWorldCreated);
                });
            }
            else
            {
                // Stored in gameSettings because StartMultiplayerServer reads PlayerClass when it
                // adds the local player.
                mMultiplayers.gameSettings.PlayerClass = lCharacterChoiceForm.ActorClass;
                if (!mMultiplayers.IsInLobby())
                {
                    // When there is no lobby yet, one is created and hosting begins once it has
                    // been entered.
                    mMultiplayers.onLobbyEnter = StartMultiplayerServer;
                    mMultiplayers.CreateLobby(mMultiplayers.gameSettings.NumPlayerSlots());
                }
                else
                {
                    if (mMultiplayers.IsLobbyOwner())
                        StartMultiplayerServer();
                    else
                    {
                        var lGameId = mMultiplayers.currentLobby.ownerID;
                        Debug.Log("Joining game " + lGameId);
                        mMultiplayers.JoinGame(lGameId);
                        MessageBlockForm.ShowTextId("CREATE_WORLD_WINDOW");
                    }
                }
            }
        }

        /// <summary>
        /// Completion callback for AsyncCreate. The profile is marked WorldCreated and saved before
        /// the game starts, so that choosing the profile again in StartGame loads the world instead
        /// of reopening WorldSettings.
        /// </summary>
        void OnWorldCreated()
        {
            Profile lProfile = mProfileManager.ActiveProfile;
            if (lProfile == null)
                return;

            lProfile.WorldCreated = true;
            lProfile.Save();

            if (lProfile.IsMultiplayer)
            {
                mMultiplayers.StartGame(null);
            }
            else
            {
                mProfileManager.StartProfile();
            }
        }

        /// <summary>
        /// Creates a profile in the slot, named after the panel's world name, makes it active and
        /// initialises the lobby with the panel's password, a friends-only flag and PlayerCount * 4
        /// slots (for example, PlayerCount 2 gives 8). It then saves the profile and opens
        /// WorldSettings.
        /// </summary>
        public void CreateMultiplayerServer(MultiplayerProfileSlot profileSlot)
        {
            if (profileSlot == null || profileSlot.Profile == null)
                return;

            ServerSettingsPanel lSettingsPanel = profileSlot.ServerSettings;
            if (lSettingsPanel == null)
                return;

            mProfileManager.CreateProfile(profileSlot.Profile.GroupType, profileSlot.ProfileIndex, lSettingsPanel.WorldName);
            profileSlot.UpdateProfile();

            mProfileManager.SetActiveProfile(profileSlot.Profile.GroupType, profileSlot.ProfileIndex);
            Profile lProfile = mProfileManager.ActiveProfile;
            if (lProfile == null)
            {
                return;
            }

            mMultiplayers.InitLobby(mMultiplayers.CreateLobbyName(), lSettingsPanel.Password, lSettingsPanel.ServerType == ServerType.Friends, lSettingsPanel.PlayerCount * 4);
            lProfile.Save();

            mManager.Activate("WorldSettings", null, OnWorldSettingsDialogDeactivate);
        }

        /// <summary>
        /// Slot chosen in the UI for the parameterless overload. While it is null, that overload
        /// returns without doing anything.
        /// </summary>
        MultiplayerProfileSlot mCurrentMultiplayerProfile;
        public void SelectMultiplayerProfile(MultiplayerProfileSlot profileSlot)
        {
            mCurrentMultiplayerProfile = profileSlot;
        }

        public void CreateMultiplayerServer()
        {
            CreateMultiplayerServer(mCurrentMultiplayerProfile);
        }

        /// <summary>
        /// Pushes lobby data and settings to the lobby first. If the world is not yet created, the
        /// session is built and created asynchronously; a saved world starts immediately.
        /// </summary>
        private void StartMultiplayerServer()
        {
            Profile lProfile = mProfileManager.ActiveProfile;
            if (lProfile == null)
            {
                Debug.LogWarning("Active Profile is null");
                return;
            }

            mMultiplayers.InitLobbyData();
            mMultiplayers.SendLobbySettings();

            if (!lProfile.WorldCreated)
            {
                mSessionCreator.Reset();

                Utils.MultiplayerPlayerData lPlayer = mMultiplayers.FindPlayer(mMultiplayers.GetSteamID());
                // The local player is looked up by Steam ID. If no entry is found, the session is
                // built with bots only.
                if(lPlayer != null)
                {
                    mSessionCreator.AddActor(Actors.ActorDataType.Player, lPlayer.name, Base.Lands.Get(lPlayer.totemID), mMultiplayers.gameSettings.PlayerClass);
                }

                int lBotIndex = 0;
                // Each Ai land gets numPlayersMax / 4 bots. Example: numPlayersMax 8 with two Ai
                // lands adds 2 bots to each, using bots[0] through bots[3] in order.
                int lBotsPerLand = mMultiplayers.gameSettings.numPlayersMax / 4;
                for (int i = 0, icount = 4; i < icount; ++i)
                {
                    if (mMultiplayers.gameSettings.worldMode[i] == Utils.MultiplayerWorldMode.Ai)
                    {
                        for (int j = 0; j< lBotsPerLand; ++j)
                        {
                            int lNameIndex = mMultiplayers.gameSettings.bots[lBotIndex].nameIndex;
                            Actors.ActorClass lActorClass = mMultiplayers.gameSettings.bots[lBotIndex].actorClass;
                            string lBotName = lActorClass == Actors.ActorClass.Valkyrie ? mMultiplayers.GetFemaleBotName(lNameIndex) : mMultiplayers.GetBotName(lNameIndex);
                            mSessionCreator.AddActor(Actors.ActorDataType.Bot, lBotName, Base.Lands.Get(i), lActorClass);
                            ++lBotIndex;
                        }
                    }
                }

                mCoroutineManager.StartAction(() =>
                {
                    MessageBlockForm.ShowTextId("CREATE_WORLD_WINDOW");
                    mSessionCreator.AsyncCreate(OnWorldCreated);
                });
            }
            else
            {
                //  Instant game start
                mMultiplayers.StartGame(null);
            }
        }

        /// <summary>
        /// Joins the lobby selected in the server list, using the same callback setup as
        /// JoinInvitedGame, and shows a waiting message until OnClientLobbyEnter runs.
        /// </summary>
        private void OnMultiplayerServerJoin(ServerListPanel serverList)
        {
            mMultiplayers.JoinGamePrepare();

            mMultiplayers.isJoinedLobby = serverList.SelectedServer.isJoined(mMultiplayers.GetSteamID());
            mMultiplayers.onLobbyEnter = OnClientLobbyEnter;
            mMultiplayers.currentLobby.ownerID = serverList.SelectedServer.ownerID;
            mMultiplayers.JoinLobby(serverList.SteamId);

            MessageBlockForm.ShowTextId("LOBBY_CONNECTION_WAIT");
        }

        /// <summary>
        /// Runs on a client after it enters a lobby. Temporary slot 0 must already exist; if it
        /// does not, the join flow stops here with only a warning.
        /// </summary>
        void OnClientLobbyEnter()
        {
            Debug.Log("OnClientLobbyEnter()");
            //  Create temporary profile
            int lNewProfileIndex = 0;
            Profile lProfile = mProfileManager.GetProfile(ProfileGroup.GroupType.Temporary, lNewProfileIndex);
            if(lProfile == null)
            {
                Debug.LogWarning("Temporary profile not found!");
                return;
            }
            // The slot is destroyed and then recreated under the name "Multiplayer" and made
            // active, so no data from a previous session carries over.
            Kernel.Profiles.DestroyProfile(ProfileGroup.GroupType.Temporary, lNewProfileIndex);
            Kernel.Profiles.CreateProfile(ProfileGroup.GroupType.Temporary, lNewProfileIndex, "Multiplayer");
            Kernel.Profiles.SetActiveProfile(ProfileGroup.GroupType.Temporary, lNewProfileIndex);

            mCoroutineManager.StartAction(() =>
            {
                // The waiting message is removed before WorldSettings opens, and its deactivate
                // callback continues the join flow.
                mManager.Deactivate(MessageBlockForm.PrefabName);
                mManager.Activate("WorldSettings", null, OnWorldSettingsDialogDeactivate);
            });
        }
    }
}
