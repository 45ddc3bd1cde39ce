/*
 * Drives the in-game heads-up interface: it wires the local player into a set of child panels,
 * refreshes money and chat text from game events, and turns per-frame input into chat, inventory,
 * teleport and dragon actions. OnExpose resolves shared services from the container, subscribes to
 * player, chat and siege events and hands the player to each child panel; OnDispose removes those
 * subscriptions and clears the service references, so the per-frame handlers expect to run between
 * those two calls. Update reads input each frame, navigating chat history while the chat box is
 * open and handling gameplay hotkeys otherwise. A static section finds the live form through the
 * form manager so other code can push big messages and game-log lines, getting null when no such
 * form exists.
 */
using Quavetro.Game.Actors;
using Quavetro.Game.Buildings;
using Quavetro.Game.Chat;
using Quavetro.Game.Input;
using Quavetro.Game.UI.EventLog;
using Engine.Attributes;
using Engine.Common;
using Engine.UI;
using Engine.UI.Forms;
using Steamworks;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Quavetro.Game.UI.Forms
{
    public class GameForm : Engine.UI.Forms.Form
    {
        [FieldName("Player View"), SerializeField]
        private Quavetro.Game.Actors.ActorViewUI mPlayerView;

        [FieldName("Player Characteristics"), SerializeField]
        private Quavetro.Game.UI.Game.PlayerCharacteristics mPlayerCharacteristics;

        [FieldName("Dragon View"), SerializeField]
        private DragonStateView mDragonView;

        [FieldName("Money Text Mesh"), SerializeField]
        private TMPro.TextMeshProUGUI mMoneyTextMesh;

        [SerializeField, FieldName("Health Bar")]
        private HealthBar mHealthBar;

        [SerializeField, FieldName("Big Message")]
        private MessageBox mBigMessageBox;

        [FieldName("Game Log Panel"), SerializeField]
        private Quavetro.Game.UI.Game.GameLogPanel mGameLogPanel;

        // Chat
        [SerializeField, FieldName("Chat Input")]
        private TMPro.TMP_InputField mChatInput;
        [SerializeField, FieldName("Chat Text")]
        private TMPro.TextMeshProUGUI mChatText;
        /// <summary>
        /// Submitted chat lines and console commands, newest first at index 0, recalled with
        /// ConsoleUp and ConsoleDown while the chat box is open.
        /// </summary>
        private List<string> mChatHistory = new List<string>(100);
        /// <summary>
        /// Position in mChatHistory currently shown in the chat box; PressChatSumbit resets it to
        /// -1 so the next ConsoleUp lands on index 0, the newest line.
        /// </summary>
        private int mChatHistoryIndex;

        [SerializeField, FieldName("Hot Panel")]
        private Quavetro.Game.UI.Game.HotPanel mHotPanel;

        [FieldName("Back Button"), SerializeField]
        private GameObject mBackButton;

        [SerializeField, FieldName("Effect Panel")]
        private Quavetro.Game.UI.Game.EffectPanel mEffectPanel;

        /// <summary>
        /// FormerlySerializedAs lets Unity load values saved in scenes or prefabs under the name
        /// mEventPanel into this field.
        /// </summary>
        [SerializeField, FieldName("Event Log Panel")]
        [UnityEngine.Serialization.FormerlySerializedAs("mEventPanel")]
        private Quavetro.Game.UI.EventLog.EventLogPanel mEventLogPanel;

        /// <summary>
        /// Loads values saved under the name mGameButtonPanel into this field.
        /// </summary>
        [FieldName("Context Button Panel"), SerializeField]
        [UnityEngine.Serialization.FormerlySerializedAs("mGameButtonPanel")]
        private Quavetro.Game.UI.Game.ContextButtonPanel mContextButtonPanel;

        [FieldName("Arrow View"), SerializeField]
        private Quavetro.Game.UI.Game.ArrowView mArrowView;

        [SerializeField]
        private Quavetro.Game.UI.Game.ControlsHelperView controlHelperView;

        /// <summary>
        /// Tracks whether the player is dead; Update sets it every frame.
        /// </summary>
        private bool mLock;
        private SceneLoader mSceneLoader;
        private Quavetro.Game.Actors.IActorManager mActors;
        private Engine.Localization.ILocalization mLocalization;
        private Quavetro.Game.Session.IGameSession mGameSession;
        private Quavetro.Game.Audio.SoundManager mSounds;
        private Quavetro.Game.Utils.ConsoleManager mConsole;

        public const string PrefabName = "Game";

        public GameForm() { }

        /// <summary>
        /// The setter calls UpdateInterface only on an actual change, so Update can assign it every
        /// frame without repeating that call.
        /// </summary>
        public bool Lock
        {
            get { return mLock; }
            set
            {
                if (mLock != value)
                {
                    mLock = value;
                    UpdateInterface();
                }
            }
        }

        public HealthBar HealthBar
        {
            get { return mHealthBar; }
        }

        public Quavetro.Game.UI.EventLog.EventLogPanel EventLogPanel
        {
            get { return mEventLogPanel; }
        }

        /// <summary>
        /// UpdateMoney reads mActors.Player and UpdateBackButton reads mSceneLoader, so both need
        /// those services to be resolved by the time Unity calls Start.
        /// </summary>
        private void Start()
        {
            UpdateMoney();
            UpdateBackButton();

            if (mHotPanel != null)
            {
                mHotPanel.UpdateState();
            }

            if (mDragonView != null)
            {
                mDragonView.UpdateState();
            }
        }

        /// <summary>
        /// Handler for the player's onDragonAvailableChange event; InvalidateState runs first so
        /// the following UpdateState sees the change.
        /// </summary>
        private void CheckStatePlayerDragonAvailable()
        {
            if (mDragonView != null)
            {
                mDragonView.InvalidateState();
                mDragonView.UpdateState();
            }
        }

        /// <summary>
        /// Lock follows the player's Alive flag every frame; when there is no actor manager or no
        /// player it keeps its last value.
        /// </summary>
        private void Update()
        {
            UpdateInput();

            if (mActors != null && mActors.Player != null)
            {
                Lock = !mActors.Player.Alive;
            }
        }

        /// <summary>
        /// Losing window focus in a single-player game, or with no session at all, opens the game
        /// menu; multiplayer sessions skip this.
        /// </summary>
        private void OnApplicationFocus(bool focusStatus)
        {
            if ((focusStatus == false) && ((mGameSession == null) || (mGameSession.IsMultiplayer == false)))
            {
                GameMenuForm.Show();
            }
        }

        /// <summary>
        /// Same rule as OnApplicationFocus, applied when the application is paused (pauseStatus
        /// true).
        /// </summary>
        private void OnApplicationPause(bool pauseStatus)
        {
            if ((pauseStatus == true) && ((mGameSession == null) || (mGameSession.IsMultiplayer == false)))
            {
                GameMenuForm.Show();
            }
        }

        protected override void OnExpose()
        {
            base.OnExpose();

            // TryResolve leaves a field null when the service is missing; mActors and mGameSession
            // are used below without checks, so both must be registered.
            Engine.DContainer.TryResolve(out mSceneLoader);
            Engine.DContainer.TryResolve(out mLocalization);
            Engine.DContainer.TryResolve(out mSounds);
            Engine.DContainer.TryResolve(out mGameSession);
            Engine.DContainer.TryResolve(out mActors);
            Engine.DContainer.TryResolve(out mInput);
            Engine.DContainer.TryResolve(out mConsole);

            // The player is read once here; if it is null the player events stay unsubscribed and
            // every panel receives null as its actor.
            var player = mActors.Player;
            if (player != null)
            {
                player.MoneyChanged += OnPlayerMoneyChanged;
                player.onDragonAvailableChange += CheckStatePlayerDragonAvailable;
            }

            // Each child panel is exposed before it is given the player, in the same order for all
            // of them.
            if (mEffectPanel != null)
            {
                mEffectPanel.Expose();
                mEffectPanel.Entity = player;
            }

            if (mHotPanel != null)
            {
                mHotPanel.Expose();
                mHotPanel.Actor = player;
            }

            if (mDragonView != null)
            {
                mDragonView.Expose();
                mDragonView.Actor = player;
            }

            if (mPlayerView != null)
            {
                mPlayerView.Expose();
                mPlayerView.Actor = player;
            }

            if (mPlayerCharacteristics != null)
            {
                mPlayerCharacteristics.Expose();
                mPlayerCharacteristics.Actor = player;
            }

            if (mEventLogPanel != null)
            {
                mEventLogPanel.Expose();
                mEventLogPanel.Player = player;
            }

            if (mContextButtonPanel != null)
            {
                mContextButtonPanel.Expose();
                mContextButtonPanel.Actor = player;
            }

            if (mArrowView != null)
            {
                mArrowView.Expose();
                mArrowView.Player = player;
            }

            if (controlHelperView != null)
            {
                controlHelperView.Expose();
                controlHelperView.Player = player;
            }


            // Both subscriptions go through mGameSession and are removed again in OnDispose.
            mGameSession.Chat.ChangeEvent += OnChatChanged;
            mGameSession.Buildings.LandSiegeEvent += OnLandSiege;
        }

        protected override void OnDispose()
        {
            base.OnDispose();

            // mActors may be null if it was never resolved, so the player is fetched defensively
            // before removing the same handlers added in OnExpose.
            var player = (mActors != null) ? mActors.Player : null;
            if (player != null)
            {
                player.MoneyChanged -= OnPlayerMoneyChanged;
                player.onDragonAvailableChange -= CheckStatePlayerDragonAvailable;
            }

            if (mEffectPanel != null)
            {
                mEffectPanel.Dispose();
            }

            if (mHotPanel != null)
            {
                mHotPanel.Dispose();
            }

            if (mDragonView != null)
            {
                mDragonView.Dispose();
            }

            if (mPlayerView != null)
            {
                mPlayerView.Dispose();
            }

            if (mPlayerCharacteristics != null)
            {
                mPlayerCharacteristics.Dispose();
            }

            if (mEventLogPanel != null)
            {
                mEventLogPanel.Dispose();
            }

            if (mContextButtonPanel != null)
            {
                mContextButtonPanel.Dispose();
            }

            if (mArrowView != null)
            {
                mArrowView.Dispose();
            }

            mGameSession.Chat.ChangeEvent -= OnChatChanged;
            mGameSession.Buildings.LandSiegeEvent -= OnLandSiege;

            // Service references are cleared only after the unsubscriptions above, which still
            // need mGameSession.
            mSceneLoader = null;
            mLocalization = null;
            mSounds = null;
            mGameSession = null;
            mActors = null;
            mInput = null;
            mConsole = null;
        }

        /// <summary>
        /// Opens the hero form on no particular sheet and does nothing when the player has 0 or
        /// less HP; like the other Show and Press methods it reads the player through mGameSession.
        /// </summary>
        public void PressHeroStateButton()
        {
            var player = mGameSession.Actors.Player;

            if (player.Hp <= 0)
                return;

            HeroForm.Show(player, HeroForm.Sheet.None, null, null);
        }

        public void PressInventoryButton()
        {
            ShowInventory();
        }

        /// <summary>
        /// Only leaves Shop or Altar, returning to Town; in any other location, or with a missing
        /// or dead player, it does nothing.
        /// </summary>
        public void PressExitButton()
        {
            var player = mGameSession.Actors.Player;
            if ((player == null) || (player.Hp <= 0)) return;

            var location = mSceneLoader.location;
            if ((location == Quavetro.Game.Base.Location.Shop) || (location == Quavetro.Game.Base.Location.Altar))
            {
                mSceneLoader.SwitchToScene(Quavetro.Game.Base.Location.Town);
            }
        }

        /// <summary>
        /// Chooses the teleport by location: Shop or Altar go straight to Town, a dungeon opens the
        /// dungeon map, any other underground location asks to pay to reach its ground location,
        /// and everywhere else asks to go to the main map.
        /// </summary>
        public void PressTeleportButton()
        {
            var player = mGameSession.Actors.Player;
            if ((player == null) || (player.Hp <= 0)) return;

            var location = mSceneLoader.location;
            if ((location == Quavetro.Game.Base.Location.Shop) || (location == Quavetro.Game.Base.Location.Altar))
            {
                mSceneLoader.SwitchToScene(Quavetro.Game.Base.Location.Town);
            }
            else if (Quavetro.Game.Base.Locations.IsUnderGround(location))
            {
                if (Quavetro.Game.Base.Locations.IsDungeon(location))
                {
                    PressDungeonMapButton();
                }
                else
                {
                    // The localized prompt's tags are filled through EvalTag, which supplies the
                    // teleport cost and a green or red colour by affordability; without
                    // localization the text is empty.
                    string text = (mLocalization != null) ? mLocalization.Get("TELEPORT_TO_CASTLE") : string.Empty;
                    text = TagProccessor.ProccessText(text, EvalTag);

                    var yn = YesNoDialog.ShowText(text, (theForms) =>
                    {
                        var form = theForms as Quavetro.Game.UI.Forms.YesNoDialog;
                        if ((form != null) && (form.Result == true))
                        {
                            // The cost is recomputed and subtracted only when the dialog is
                            // confirmed, then the scene switches to the ground location paired
                            // with the current underground one.
                            mActors.Player.Money -= GetTeleportCost();
                            mSceneLoader.SwitchToScene(Quavetro.Game.Base.Locations.GetGround(location));
                        }
                    });

                    if (yn != null)
                    {
                        // Yes is disabled when the player cannot pay, e.g. cost 100 with 80 money
                        // disables it, while 100 money enables it.
                        yn.YesButtonEnable = GetTeleportCost() <= mActors.Player.Money;
                    }
                }
            }
            else
            {
                YesNoDialog.ShowTextId("TELEPORT_TO_MAP", (theForms) =>
                {
                    var form = theForms as Quavetro.Game.UI.Forms.YesNoDialog;
                    if ((form != null) && (form.Result == true))
                    {
                        mSceneLoader.SwitchToScene(Quavetro.Game.Base.Location.MainMap);
                    }
                });
            }
        }

        /// <summary>
        /// Logs a game-log message instead of launching when the dragon cannot fly. Availability
        /// and location are tested before readiness, so a charging dragon in a non-dragon location
        /// reports not available rather than charging.
        /// </summary>
        public void PressDragonButton()
        {
            var player = mActors.Player;
            if (player.Hp <= 0) return;

            if ((player.DragonAvailable == false) || (Quavetro.Game.Base.Locations.IsDragonLocation(player.Location) == false))
            {
                LogMessageId(Kernel.Config.GameLog.DragonIsNotAvailable);
                return;
            }
            if (player.DragonReady == false)
            {
                LogMessageId(Kernel.Config.GameLog.DragonIsCharging);
                return;
            }

            mGameSession.Fauna.LaunchDragon(null, mGameSession.Actors.Player);

            if (mDragonView != null)
            {
                // The dragon view is marked invalid after launching so its next UpdateState
                // reflects the launch.
                mDragonView.InvalidateState();
            }
        }

        /// <summary>
        /// Reached from the DungeonMap key only inside dungeons and from PressTeleportButton in
        /// dungeon locations; here it checks only HP.
        /// </summary>
        public void PressDungeonMapButton()
        {
            var player = mGameSession.Actors.Player;
            if (player.Hp <= 0) return;

            mManager.Activate("DungeonMap");
        }

        /// <summary>
        /// Empty text just closes the box. Otherwise the text is tried as a console command first;
        /// a recognised command is echoed into chat with ': Ok' from a nil Steam ID named console,
        /// and other text goes to the network chat in multiplayer or straight into the local chat
        /// log in single player.
        /// </summary>
        public void PressChatSumbit()
        {
            if (mChatInput == null || mGameSession == null)
                return;

            if (string.IsNullOrEmpty(mChatInput.text) == true)
            {
                HideChatInput();
            }
            else
            {
                var text = mChatInput.text;
                var player = mGameSession.Actors.Player;

                if (mConsole.ParseCommand(text))
                {
                    mGameSession.Chat.Add(CSteamID.Nil, "console", text + ": Ok", true);
                }
                else
                {
                    if (GM.IsMultiplayer() == true)
                    {
                        Kernel.Multiplayers.SendIngameChatMessage(text);
                    }
                    else
                    {
                        mGameSession.Chat.Add(player.SteamID, player.Name, text, true);
                    }
                }

                // Commands and messages both enter history, newest first, so ConsoleUp walks from
                // newest to oldest; the index reset makes the next ConsoleUp show index 0.
                mChatHistory.Insert(0, text);
                if (mChatHistory.Count > mChatHistory.Capacity)
                {
                    mChatHistory.RemoveAt(mChatHistory.Count - 1);
                }
                mChatHistoryIndex = -1;

                HideChatInput();
            }
        }

        /// <summary>
        /// Selecting the input object and activating the field puts the caret in it at once; the
        /// Game input category is swapped for Chat, HideChatInput swaps them back, and
        /// OnChatChanged redraws the chat with the full text used while the box is open.
        /// </summary>
        public void ShowChatInput()
        {
            mChatInput.gameObject.SetActive(true);
            EventSystem.current.SetSelectedGameObject(mChatInput.gameObject);
            mChatInput.ActivateInputField();

            mInput.RemoveCategory("Game");
            mInput.AddCategory("Chat");

            OnChatChanged(mGameSession.Chat);
        }

        /// <summary>
        /// Clearing the text first means a reopened box starts empty; the refresh then switches the
        /// chat display back to its visible-only text.
        /// </summary>
        public void HideChatInput()
        {
            mChatInput.text = string.Empty;
            mChatInput.gameObject.SetActive(false);

            mInput.RemoveCategory("Chat");
            mInput.AddCategory("Game");

            OnChatChanged(mGameSession.Chat);
        }

        /// <summary>
        /// Closes the box and discards any unsent text, doing nothing when no input field is
        /// assigned.
        /// </summary>
        public void ChatLostFocus()
        {
            if (mChatInput == null)
                return;

            HideChatInput();
        }

        /// <summary>
        /// Tag resolver used by TagProccessor for the teleport prompt: TeleportCost and Color are
        /// answered here, and any other tag goes to the player's own EvalTag, whose result and out
        /// value are passed through.
        /// </summary>
        public bool EvalTag(string theTag, out string theText)
        {
            switch (theTag)
            {
                case "TeleportCost":
                    theText = GetTeleportCost().ToString();
                    return true;

                case "Color":
                    // Same affordability test as the Yes button: a cost at or below current money
                    // gives green.
                    theText = (GetTeleportCost() <= mActors.Player.Money) ? "green" : "red";
                    return true;


                default:
                    return mActors.Player.EvalTag(theTag, out theText);
            }
        }

        /// <summary>
        /// Integer percent markup on the balance value. With markup 0 the result is exactly
        /// Teleport2CastleCost; the division truncates, so total 150 with markup 15 would add 22,
        /// giving 172.
        /// </summary>
        public int GetTeleportCost()
        {
            int markup = 0;

            var total = Kernel.GameBalance.Different.Teleport2CastleCost;
            return total + (total * markup / 100);
        }

        /// <summary>
        /// The slot enum value is used directly as the cell index in the equipment storage; a
        /// missing or dead player is ignored.
        /// </summary>
        public void UseEquipment(Quavetro.Game.Inventories.EquipmentSlot slotId)
        {
            var player = mActors.Player;
            if ((player != null) && (player.Hp > 0))
            {
                var cell = player.Equipment.Storage.GetCell((int)slotId);
                player.UseCell(cell);
            }
        }

        /// <summary>
        /// While the chat box is open only Cancel and the history keys are handled; otherwise
        /// gameplay keys are read. Cancel and the history keys are separate ifs, so history keys
        /// are still read in the frame Cancel closes the box.
        /// </summary>
        private void UpdateInput()
        {
            if ((mChatInput != null) && mChatInput.gameObject.activeSelf)
            {
                if (mInput.GetButtonDown(Buttons.Cancel))
                {
                    HideChatInput();
                }

                if (mInput.GetButtonDown(Buttons.ConsoleUp))
                {
                    // ConsoleUp moves to older entries and stops at the last index, e.g. with 3
                    // entries and index -1 it shows index 0, then 1, then 2, and stays there.
                    if (mChatInput != null && mChatHistoryIndex < (mChatHistory.Count - 1))
                    {
                        var text = mChatHistory[++mChatHistoryIndex];
                        mChatInput.text = text;
                    }
                }
                if (mInput.GetButtonDown(Buttons.ConsoleDown))
                {
                    // ConsoleDown moves back toward newer entries but stops at index 0, so it
                    // never returns to an empty box.
                    if (mChatInput != null && mChatHistoryIndex > 0)
                    {
                        var text = mChatHistory[--mChatHistoryIndex];
                        mChatInput.text = text;
                    }
                }
            }
            else
            {
                var player = mActors.Player;

                // Settings and UIClose act on the top normal form: on a Basic form only Settings
                // opens the hero settings sheet, and on a Dialog UIClose closes it unless it is a
                // HeroForm, which stays open here.
                if (mInput.GetButtonDown(Buttons.Settings) || (mInput.GetButtonDown(Buttons.UIClose)))
                {
                    var topForm = mManager.TopNormalForm.GetComponent<Engine.UI.Forms.Form>();
                    if (topForm != null)
                    {
                        if (topForm.Type == FormType.Basic)
                        {
                            if (mInput.GetButtonDown(Buttons.Settings))
                            {
                                HeroForm.Show(mGameSession.Actors.Player, HeroForm.Sheet.Settings);
                            }
                        }
                        else if ((topForm.Type == FormType.Dialog) && (mInput.GetButtonDown(Buttons.UIClose)))
                        {
                            var heroForm = topForm as HeroForm;
                            if (heroForm == null)
                            {
                                topForm.DeactivateSelf();
                            }
                        }
                    }
                }

                // The chat box opens only when the top form carries a GameForm component, so any
                // other form on top blocks it.
                if (mInput.GetButtonDown(Buttons.Chat) && mChatInput != null && mManager.TopForm != null)
                {
                    var gameForm = mManager.TopForm.GetComponent<GameForm>();
                    if (gameForm != null)
                    {
                        ShowChatInput();
                    }
                }

                // All remaining hotkeys need a living player.
                if (player != null && player.Hp > 0)
                {
                    // The four equipment slot keys are separate ifs, so several of them can fire
                    // in one frame.
                    if (mInput.GetButtonDown(Buttons.EquipmentSlot1))
                    {
                        UseEquipment(Quavetro.Game.Inventories.EquipmentSlot.Slot1);
                    }
                    if (mInput.GetButtonDown(Buttons.EquipmentSlot2))
                    {
                        UseEquipment(Quavetro.Game.Inventories.EquipmentSlot.Slot2);
                    }
                    if (mInput.GetButtonDown(Buttons.EquipmentSlot3))
                    {
                        UseEquipment(Quavetro.Game.Inventories.EquipmentSlot.Slot3);
                    }
                    if (mInput.GetButtonDown(Buttons.EquipmentSlot4))
                    {
                        UseEquipment(Quavetro.Game.Inventories.EquipmentSlot.Slot4);
                    }
                    if (mInput.GetButtonDown(Buttons.ChangeWeapon))
                    {
                        // Switches between weapon slots 0 and 1; any other slot id is left
                        // unchanged.
                        int weaponSlotId = player.Equipment.WeaponSlotId;
                        if (weaponSlotId == 0) player.Equipment.WeaponSlotId = 1;
                        else if (weaponSlotId == 1) player.Equipment.WeaponSlotId = 0;
                    }
                    // From here on it is an else-if chain, so at most one action runs per frame;
                    // Drop and the Double combinations are tested before plain Double so a
                    // combination does not also trigger a plain use.
                    if (mInput.GetButtonDown(Buttons.Drop) || mInput.GetButtonDown(Buttons.Double, Buttons.Drop))
                    {
                        Quavetro.Game.Storages.Cell cell = GetActiveCell();
                        DropCell(cell, player);
                    }
                    else if (mInput.GetButtonDown(Buttons.Double, Buttons.Select))
                    {
                        Quavetro.Game.Storages.Cell cell = GetActiveCell();
                        MoveFullStack(cell, player);
                    }
                    else if (mInput.GetButtonDown(Buttons.Double))
                    {
                        Quavetro.Game.Storages.Cell cell = GetActiveCell();
                        // Plain Double uses the selected cell's item, but not for shop cells and
                        // not while a Shop form is open.
                        if ((cell != null) && (player.IsShopCell(cell) == false) && (mManager.Contains("Shop") == false))
                        {
                            player.UseCell(cell);
                        }
                    }
                    else if (mInput.GetButtonDown(Buttons.Journal))
                    {
                        ShowJournal();
                    }
                    else if (mInput.GetButtonDown(Buttons.Skills))
                    {
                        ShowSkills();
                    }
                    else if (mInput.GetButtonDown(Buttons.Inventory))
                    {
                        ShowInventory();
                    }
                    else if (mInput.GetButtonDown(Buttons.Tutorial))
                    {
                        ShowTutorial();
                    }
                    else if (mInput.GetButtonDown(Buttons.TeleportToCastle) || mInput.GetButtonDown(Buttons.TeleportBack))
                    {
                        PressTeleportButton();
                    }
                    else if (mInput.GetButtonDown(Buttons.Dragon))
                    {
                        // Checked here so the hotkey stays silent when no dragon is available,
                        // while PressDragonButton itself would log a message.
                        if ((player.DragonAvailable == true))
                        {
                            PressDragonButton();
                        }
                    }
                    else if (mInput.GetButtonDown(Buttons.UICharacter))
                    {
                        PressHeroStateButton();
                    }
                    else if (mInput.GetButtonDown(Buttons.DungeonMap) && Quavetro.Game.Base.Locations.IsDungeon(mSceneLoader.location))
                    {
                        PressDungeonMapButton();
                    }
                }
            }
        }

        /// <summary>
        /// Moves the whole stack of theCell and returns how many items moved. Shop cells are
        /// bought; bag cells go to the open storage form (sold into a shop, skipped for equipment
        /// or minibuilding storage, added to any other); cells from elsewhere are added to the
        /// actor. The pack is removed only when every item moved, e.g. 10 items with 7 accepted
        /// leaves the cell and returns 7.
        /// </summary>
        private int MoveFullStack(Quavetro.Game.Storages.Cell theCell, Quavetro.Game.Actors.Actor theActor)
        {
            UnityEngine.Debug.Log($"MoveFullStack");

            if (theCell == null || theCell.IsEmpty == true) return 0;

            int numMoved = 0;

            // Buying asks for the full count; the actor reports how many it actually bought.
            if (theActor.IsShopCell(theCell) == true)
            {
                int itemCount = theCell.ItemCount;
                int count = theActor.BuySubPack(theCell.Pack, itemCount);
                if (itemCount == count)
                {
                    theCell.RemovePack();
                }
                numMoved = count;
            }
            else if (theActor.IsBagCell(theCell) == true)
            {
                // Finds an open form containing a StorageView in its children and uses that view's
                // storage as the destination; with no such form a bag cell moves nothing and 0 is
                // returned.
                var storageForm = mManager.FindForm((theGameObject) => theGameObject.GetComponentInChildren<StorageView>());
                if (storageForm != null)
                {
                    var storageView = storageForm.GetComponentInChildren<StorageView>();
                    if (storageView != null)
                    {
                        var storage = storageView.Storage;
                        if (theActor.IsShopStorage(storage.Id))
                        {
                            int itemCount = theCell.ItemCount;
                            int movedCount = theActor.SellPack(theCell.Pack);
                            if (itemCount == movedCount)
                            {
                                theCell.RemovePack();
                            }
                            numMoved = movedCount;
                        }
                        else if (theActor.IsEquipmentStorage(storage.Id))
                        {
                            // interested only in cells from bag or shop
                        }
                        else if (mGameSession.Buildings.IsMinibuildingStorage(storage.Id))
                        {
                            // interested only in cells from bag or shop
                        }
                        else
                        {
                            int itemCount = theCell.ItemCount;
                            int movedCount = storage.AddPack(theCell.Pack);
                            if (itemCount == movedCount)
                            {
                                theCell.RemovePack();
                            }
                            numMoved = movedCount;
                        }
                    }
                }
            }
            else
            {
                int itemCount = theCell.ItemCount;
                int movedCount = theActor.AddPack(theCell.Pack);
                if (itemCount == movedCount)
                {
                    theCell.RemovePack();
                }
                numMoved = movedCount;
            }

            return numMoved;
        }

        /// <summary>
        /// Drop key behaviour depends on context: a shop cell buys a single item, any other cell is
        /// sold whole while a Shop form is open, and otherwise the player drops it.
        /// </summary>
        private void DropCell(Quavetro.Game.Storages.Cell theCell, Quavetro.Game.Players.Player thePlayer)
        {
            if (theCell == null || theCell.IsEmpty == true)
                return;

            if (thePlayer.IsShopCell(theCell) == true)
            {
                const int itemCount = 1;
                int numCount = theCell.ItemCount;
                int count = thePlayer.BuySubPack(theCell.Pack, itemCount);
                // Only a one-item stack empties here: buying 1 from a stack of 5 returns 1, not 5,
                // so the cell keeps its pack.
                if (numCount == count)
                {
                    theCell.RemovePack();
                }
            }
            else if (mManager.Contains("Shop") == true)
            {
                // Selling passes the whole pack; when fewer items are sold than the cell holds,
                // the cell stays in place.
                int numCount = theCell.ItemCount;
                int count = thePlayer.SellPack(theCell.Pack);
                if (numCount == count)
                {
                    theCell.RemovePack();
                }
            }
            else
            {
                thePlayer.DropCell(theCell);
            }
        }

        /// <summary>
        /// The active cell belongs to the CellView on the EventSystem's selected object; with
        /// nothing selected or no CellView on it, null is returned, which MoveFullStack, DropCell
        /// and the Double key treat as nothing to do.
        /// </summary>
        public Quavetro.Game.Storages.Cell GetActiveCell()
        {
            var go = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
            if (go == null) return null;

            var view = go.GetComponent<Quavetro.Game.UI.CellView>();
            if (view == null) return null;

            return view.Cell;
        }

        private void UpdateInterface()
        {
        }

        /// <summary>
        /// Called from Start and on every MoneyChanged event of the player; does nothing without an
        /// assigned text mesh.
        /// </summary>
        public void UpdateMoney()
        {
            if (mMoneyTextMesh == null)
                return;

            int money = mActors.Player.Money;
            mMoneyTextMesh.text = money.ToString();
        }

        /// <summary>
        /// The back button is shown only in Shop or Altar, the same locations where PressExitButton
        /// switches to Town.
        /// </summary>
        private void UpdateBackButton()
        {
            if (mBackButton == null)
                return;

            var location = mSceneLoader.location;
            mBackButton.SetActive(location == Quavetro.Game.Base.Location.Shop || location == Quavetro.Game.Base.Location.Altar);
        }

        /// <summary>
        /// Plays the castle attack sound only for groups on land the player owns and only while the
        /// group is under siege.
        /// </summary>
        private void OnLandSiege(BuildingsManager theManager, BuildingGroup theGroup)
        {
            if (mActors.Player.OwnsLand((int)theGroup.Land) && theGroup.UnderSiege)
            {
                mSounds.Play("castle_attack_2");
            }
        }

        private void OnPlayerMoneyChanged(Actor theActorData)
        {
            UpdateMoney();
        }

        /// <summary>
        /// While the chat box is open the whole chat text is shown; otherwise only the text
        /// GetVisibleText returns.
        /// </summary>
        private void OnChatChanged(ChatManager theChat)
        {
            if (mChatText == null) return;

            mChatText.text = mChatInput.gameObject.activeSelf ? theChat.GetText() : theChat.GetVisibleText();
        }

        /// <summary>
        /// Journal, Skills, Inventory and Tutorial each open their sheet of the hero form, and only
        /// for a living player.
        /// </summary>
        public void ShowJournal()
        {
            var player = mGameSession.Actors.Player;
            if (player.Hp <= 0) return;

            HeroForm.Show(player, HeroForm.Sheet.Journal);
        }

        public void ShowSkills()
        {
            var player = mGameSession.Actors.Player;
            if (player.Hp <= 0) return;

            HeroForm.Show(player, HeroForm.Sheet.Skills);
        }

        public void ShowInventory()
        {
            var player = mGameSession.Actors.Player;
            if (player.Hp <= 0) return;

            HeroForm.Show(player, HeroForm.Sheet.Inventory);
        }

        public void ShowTutorial()
        {
            var player = mGameSession.Actors.Player;
            if (player.Hp <= 0) return;

            HeroForm.Show(player, HeroForm.Sheet.Tutorial);
        }

        public void PressTutorialButton()
        {
            ShowTutorial();
        }

        #region Game Form
        /// <summary>
        /// Looks up the active GameForm through the form manager from the container; returns null
        /// when either is absent, so the static helpers below can be called at any time and simply
        /// return null.
        /// </summary>
        public static MessageBox GetBigMessageBox()
        {
            var manager = Engine.DContainer.Resolve<FormManager>();
            if (manager == null) return null;

            var gameForm = manager.Get<GameForm>();
            if (gameForm == null) return null;

            return gameForm.mBigMessageBox;
        }

        /// <summary>
        /// Same lookup as GetBigMessageBox, returning the game log panel instead.
        /// </summary>
        public static Quavetro.Game.UI.Game.GameLogPanel GetGameLog()
        {
            var manager = Engine.DContainer.Resolve<FormManager>();
            if (manager == null) return null;

            var gameForm = manager.Get<GameForm>();
            if (gameForm == null) return null;

            return gameForm.mGameLogPanel;
        }

        /// <summary>
        /// Returns the message box it used so callers can tell whether the message was shown; null
        /// means no GameForm was found.
        /// </summary>
        public static MessageBox PushMessage(string theText, float theDuration, Color theColor)
        {
            var messageForm = GetBigMessageBox();
            if (messageForm == null) return null;

            messageForm.PushText(theText, theDuration, theColor);
            return messageForm;
        }

        /// <summary>
        /// Defaults to five seconds and white text.
        /// </summary>
        public static MessageBox PushMessage(string theText, float theDuration = 5f)
        {
            return PushMessage(theText, theDuration, Color.white);
        }

        public static MessageBox PushMessage(string theText, Color theColor)
        {
            return PushMessage(theText, 5f, theColor);
        }

        /// <summary>
        /// Same as PushMessage, but hands the message box a text id instead of finished text.
        /// </summary>
        public static MessageBox PushMessageId(string theTextId, float theDuration, Color theColor)
        {
            var messageForm = GetBigMessageBox();
            if (messageForm == null) return null;

            messageForm.PushTextId(theTextId, theDuration, theColor);
            return messageForm;
        }

        public static MessageBox PushMessageId(string theTextId, float theDuration = 5f)
        {
            return PushMessageId(theTextId, theDuration, Color.white);
        }

        public static MessageBox PushMessageId(string theTextId, Color theColor)
        {
            return PushMessageId(theTextId, 5f, theColor);
        }

        public static Quavetro.Game.UI.Game.GameLogPanel LogMessage(string theText, TagProccessor.TagHandler theTagHandler = null, bool theCanRepeated = false)
        {
            var gameLog = GetGameLog();
            if (gameLog == null) return null;

            gameLog.ShowInfoMessage(theText, theTagHandler, theCanRepeated);

            return gameLog;
        }

        public static Quavetro.Game.UI.Game.GameLogPanel LogMessageId(string theTextId, TagProccessor.TagHandler theTagHandler = null, bool theCanRepeated = false)
        {
            var gameLog = GetGameLog();
            if (gameLog == null) return null;

            gameLog.ShowInfoMessageById(theTextId, theTagHandler, theCanRepeated);

            return gameLog;
        }

        /// <summary>
        /// Takes the id and the repeat flag from a config message; a null message logs nothing.
        /// </summary>
        public static Quavetro.Game.UI.Game.GameLogPanel LogMessageId(Quavetro.Game.Configs.GameLogMessage theMessage, TagProccessor.TagHandler theTagHandler = null)
        {
            if (theMessage == null) return null;

            var gameLog = GetGameLog();
            if (gameLog == null) return null;

            gameLog.ShowInfoMessageById(theMessage.MessageId, theTagHandler, theMessage.CanRepeated);

            return gameLog;
        }

        /// <summary>
        /// Builds the item-added line from the localized ItemAdded template, filling Item.Id,
        /// Item.NameId and Item.Count through a pooled tag handler that goes back to the pool once
        /// the text is built. In multiplayer, portal fragments are also announced through the
        /// multiplayer layer when theNotify is true.
        /// </summary>
        public static Quavetro.Game.UI.Game.GameLogPanel LogItemAdded(string theItemId, int theItemCount, bool theNotify = true)
        {
            var tagHandler = Engine.Common.CustomTagHandler.Pool.Allocate();
            tagHandler.Set("Item.Id", theItemId);
            tagHandler.Set("Item.NameId", Quavetro.Game.Settings.Item.GetItemNameId(theItemId));
            tagHandler.Set("Item.Count", theItemCount.ToString());
            var message = Engine.Common.TagProccessor.ProccessText(Kernel.Localization.Get(Kernel.Config.GameLog.ItemAdded.MessageId), tagHandler.EvalTag);
            Engine.Common.CustomTagHandler.Pool.Free(tagHandler);

            if (theNotify == true &&
                Kernel.GameSession.IsMultiplayer == true &&
                Quavetro.Game.Settings.Item.IsPortalFragment(theItemId) == true)
            {
                Kernel.Multiplayers.LogItemAdded(theItemId, theItemCount);
            }

            return LogMessage(message, null, Kernel.Config.GameLog.ItemAdded.CanRepeated);
        }

        /// <summary>
        /// Built by concatenation, e.g. a count of 3 gives {RESERVED}: 3x followed by the item's
        /// name id in braces, and logged with default options.
        /// </summary>
        public static Quavetro.Game.UI.Game.GameLogPanel LogItemReserved(string theItemId, int theItemCount)
        {
            return LogMessage("{RESERVED}: " + theItemCount + "x {" + Quavetro.Game.Settings.Item.GetItemNameId(theItemId) + "}");
        }
        #endregion
    }
}
