using UnityEngine;
using UnityEngine.UI;
using Steamworks;
using Engine;
using Engine.Attributes;
using Engine.UI.Forms;
using Quavetro.Game.Actors;
using Quavetro.Game.Base;
using Quavetro.Game.Profiles;
using Quavetro.Game.UI.Components;
using Quavetro.Game.Utils;

namespace Quavetro.Game.UI.Forms
{
	//================================================================================
	// Настройка мира перед созданием партии (открывается по имени "WorldSettings").
	// Мир - четыре земли (тотема). У каждой земли режим (MultiplayerGameSettings
	// .worldMode): закрыта (Close/Empty), боты (Ai) или открыта для игроков
	// (Players, только в сетевой игре). Игрок выбирает свою землю (TotemIndex),
	// а тот, кто настраивает мир, меняет режимы остальных земель (ChangeWorldMode:
	// закрыта -> боты -> [игроки ->] закрыта) - кнопкой тотема или контекстным
	// действием (WorldSettingsActions).
	// Одиночная игра: своя земля открыта игроку, на землях с ботами - по боту.
	// Сетевая игра: режимы меняет хозяин лобби (или создатель сервера до создания
	// лобби), сохранённую партию менять нельзя; выбор земли участника уходит
	// хозяину лобби, обновлённые настройки приходят через onLobbyDataUpdate.
	// Result - true, если нажато "ОК" (своя земля выбрана); тогда же ботам
	// назначаются имена и классы (MultiplayerGameSettings.bots).
	public class WorldSettingsDialog : StateForm
	{
		public const string PrefabName = "WorldSettings";

		[SerializeField]
		[FieldName("Totems")]
		private WorldTotem[] mTotems;

		[SerializeField]
		[FieldName("Ok Button")]
		private Button mOkButton;

		private MultiplayerManager mMultiplayers;
		private ProfileManager mProfiles;
		private bool mResult;

		private readonly MultiplayerWorldMode[] mShownModes = new MultiplayerWorldMode[MultiplayerGameSettings.worldCount];
		private readonly bool[] mShownSelection = new bool[MultiplayerGameSettings.worldCount];
		private SimpleAction mLobbyDataHandler;

		//-------------------------------------------------
		public bool Result
		{
			get { return mResult; }
		}

		// Земля (тотем) игрока: 0..3, -1 - не выбрана
		public int TotemIndex
		{
			get
			{
				MultiplayerPlayerData aPlayer = GetLocalPlayer();
				return aPlayer != null && IsValidTotem(aPlayer.totemID) ? aPlayer.totemID : -1;
			}
		}

		//-------------------------------------------------
		// Можно ли менять режимы земель (не только свою)
		public bool IsWorldEditEnabled()
		{
			if (Settings == null) return false;
			if (!IsMultiplayer) return true;

			return !mMultiplayers.isLoadedSession && !mMultiplayers.IsGameStarted
				&& (!mMultiplayers.IsInLobby() || mMultiplayers.IsLobbyOwner());
		}

		// Можно ли выбрать эту землю своей
		public bool IsWorldSelectEnabled(int theTotemIndex)
		{
			MultiplayerGameSettings aSettings = Settings;
			if (aSettings == null || !IsValidTotem(theTotemIndex)) return false;

			MultiplayerWorldMode aMode = aSettings.worldMode[theTotemIndex];
			if (!IsMultiplayer) return aMode != MultiplayerWorldMode.Ai;

			if (mMultiplayers.isLoadedSession || mMultiplayers.isJoinedLobby || mMultiplayers.IsGameStarted) return false;

			return aMode == MultiplayerWorldMode.Players && CountOtherPlayers(theTotemIndex) < aSettings.maxPlayersOnWorld;
		}

		// Можно ли сменить режим земли: не своя и (в сетевой игре) без игроков
		public bool CanChangeWorldMode(int theTotemIndex)
		{
			if (!IsValidTotem(theTotemIndex) || !IsWorldEditEnabled()) return false;
			if (theTotemIndex == TotemIndex) return false;

			return !IsMultiplayer || CountOtherPlayers(theTotemIndex) == 0;
		}

		public void ChangeWorldMode(int theTotemIndex)
		{
			if (!CanChangeWorldMode(theTotemIndex)) return;

			SetWorldMode(theTotemIndex, GetNextWorldMode(Settings.worldMode[theTotemIndex]));
		}

		//-------------------------------------------------
		public void PressOk()
		{
			if (!CanStart()) return;

			if (IsWorldEditEnabled())
			{
				AssignBots();
			}
			mResult = true;
			DeactivateSelf();
		}

		public void PressCancel()
		{
			mResult = false;
			DeactivateSelf();
		}

		//-------------------------------------------------
		protected override void OnExpose()
		{
			base.OnExpose();

			DContainer.TryResolve(out mMultiplayers);
			DContainer.TryResolve(out mProfiles);
			mLobbyDataHandler = OnLobbyDataUpdate;

			if (mTotems == null || mTotems.Length == 0)
			{
				mTotems = GetComponentsInChildren<WorldTotem>(true);
			}
		}

		protected override void OnDispose()
		{
			UnsubscribeLobby();

			mMultiplayers = null;
			mProfiles = null;
			mLobbyDataHandler = null;

			base.OnDispose();
		}

		protected override void OnBeforeActivate()
		{
			base.OnBeforeActivate();
			mResult = false;
		}

		protected override void OnActivate()
		{
			base.OnActivate();

			MultiplayerGameSettings aSettings = Settings;
			if (aSettings != null)
			{
				if (!IsMultiplayer)
				{
					InitSingleplayer(aSettings);
				}
				else
				{
					mMultiplayers.onLobbyDataUpdate = mLobbyDataHandler;

					// Создатель сервера сразу получает свободную землю
					if (TotemIndex == -1)
					{
						int aFreeTotem = mMultiplayers.GetFreeWorldSlot();
						if (IsWorldSelectEnabled(aFreeTotem))
						{
							SelectWorld(aFreeTotem);
						}
					}
				}
			}

			UpdateState();
		}

		protected override void OnDeactivate()
		{
			UnsubscribeLobby();
			base.OnDeactivate();
		}

		protected override void Update()
		{
			CheckTotemInput();
			base.Update();
		}

		protected override void OnUpdateState()
		{
			MultiplayerGameSettings aSettings = Settings;
			if (aSettings == null) return;

			int aOwnTotem = TotemIndex;
			int aCount = mTotems != null ? Mathf.Min(mTotems.Length, MultiplayerGameSettings.worldCount) : 0;
			for (int i = 0; i < aCount; i++)
			{
				WorldTotem aTotem = mTotems[i];
				if (aTotem == null) continue;

				UpdateTotem(aTotem, i, aOwnTotem, aSettings);
			}

			if (mOkButton != null)
			{
				mOkButton.interactable = CanStart();
			}
		}

		//-------------------------------------------------
		private bool IsMultiplayer
		{
			get { return mProfiles != null && mProfiles.IsMultiplayerMode && mMultiplayers != null; }
		}

		private MultiplayerGameSettings Settings
		{
			get { return mMultiplayers != null ? mMultiplayers.gameSettings : null; }
		}

		private static bool IsValidTotem(int theTotemIndex)
		{
			return theTotemIndex >= 0 && theTotemIndex < MultiplayerGameSettings.worldCount;
		}

		private static bool IsClosed(MultiplayerWorldMode theMode)
		{
			return theMode == MultiplayerWorldMode.Close || theMode == MultiplayerWorldMode.Empty;
		}

		private MultiplayerWorldMode GetNextWorldMode(MultiplayerWorldMode theMode)
		{
			if (IsClosed(theMode)) return MultiplayerWorldMode.Ai;
			if (theMode == MultiplayerWorldMode.Ai && IsMultiplayer) return MultiplayerWorldMode.Players;
			return MultiplayerWorldMode.Close;
		}

		private MultiplayerPlayerData GetLocalPlayer()
		{
			MultiplayerGameSettings aSettings = Settings;
			if (aSettings == null) return null;

			return IsMultiplayer ? mMultiplayers.FindPlayer(mMultiplayers.GetSteamID()) : aSettings.players[0];
		}

		// Игроки на земле, кроме себя
		private int CountOtherPlayers(int theTotemIndex)
		{
			MultiplayerGameSettings aSettings = Settings;
			MultiplayerPlayerData aLocal = GetLocalPlayer();

			int aCount = 0;
			foreach (MultiplayerPlayerData aPlayer in aSettings.players)
			{
				if (aPlayer.IsEmpty() || aPlayer.totemID != theTotemIndex || object.ReferenceEquals(aPlayer, aLocal)) continue;
				aCount++;
			}
			return aCount;
		}

		private bool CanStart()
		{
			int aOwnTotem = TotemIndex;
			if (aOwnTotem == -1) return false;

			return IsMultiplayer || Settings.worldMode[aOwnTotem] != MultiplayerWorldMode.Ai;
		}

		//-------------------------------------------------
		// Новая одиночная игра: своя земля - первая, остальные закрыты.
		// Повторное открытие (возврат из выбора героя) сохраняет настройки.
		private void InitSingleplayer(MultiplayerGameSettings theSettings)
		{
			if (IsValidTotem(theSettings.players[0].totemID)) return;

			theSettings.SingleplayerInit();
			theSettings.players[0].totemID = 0;
			for (int i = 0; i < MultiplayerGameSettings.worldCount; i++)
			{
				theSettings.worldMode[i] = i == 0 ? MultiplayerWorldMode.Players : MultiplayerWorldMode.Close;
			}
		}

		private void SelectWorld(int theTotemIndex)
		{
			MultiplayerGameSettings aSettings = Settings;
			if (aSettings == null || !IsWorldSelectEnabled(theTotemIndex)) return;

			if (!IsMultiplayer)
			{
				int aPrevTotem = TotemIndex;
				if (aPrevTotem != -1 && aPrevTotem != theTotemIndex)
				{
					aSettings.worldMode[aPrevTotem] = MultiplayerWorldMode.Close;
				}
				aSettings.worldMode[theTotemIndex] = MultiplayerWorldMode.Players;
				aSettings.players[0].totemID = theTotemIndex;
			}
			else if (mMultiplayers.IsInLobby() && !mMultiplayers.IsLobbyOwner())
			{
				// Выбор участника решает хозяин лобби
				mMultiplayers.OnSelectTotem(theTotemIndex);
			}
			else
			{
				mMultiplayers.OnSelectTotem(mMultiplayers.GetSteamID(), theTotemIndex);
				SendLobbySettings();
			}

			OnSettingsChanged();
		}

		private void SetWorldMode(int theTotemIndex, MultiplayerWorldMode theMode)
		{
			Settings.worldMode[theTotemIndex] = theMode;
			SendLobbySettings();
			OnSettingsChanged();
		}

		private void SendLobbySettings()
		{
			if (IsMultiplayer && mMultiplayers.IsInLobby() && mMultiplayers.IsLobbyOwner())
			{
				mMultiplayers.SendLobbySettings();
			}
		}

		private void OnSettingsChanged()
		{
			InvalidateState();

			if (Kernel.ContextTips != null)
			{
				Kernel.ContextTips.Refresh();
			}
		}

		// Ботов на земле с ботами (в одиночной игре - один)
		private int BotsPerWorld
		{
			get { return Mathf.Max(1, Settings.numPlayersMax / MultiplayerGameSettings.worldCount); }
		}

		// Боты земель с ботами по порядку земель: имя и класс по номеру бота
		private void AssignBots()
		{
			MultiplayerGameSettings aSettings = Settings;
			int aBotsPerWorld = BotsPerWorld;

			int aBotIndex = 0;
			for (int i = 0; i < MultiplayerGameSettings.worldCount; i++)
			{
				if (aSettings.worldMode[i] != MultiplayerWorldMode.Ai) continue;

				for (int j = 0; j < aBotsPerWorld && aBotIndex < aSettings.bots.Length; j++, aBotIndex++)
				{
					MultiplayerBotData aBot = aSettings.bots[aBotIndex];
					aBot.nameIndex = aBotIndex;
					aBot.actorClass = mMultiplayers.GetBotClass(aBotIndex);
					aBot.Init();
				}
			}
		}

		// Ключ имени бота с данным номером (как его назовёт AssignBots)
		private string GetBotNameId(int theBotIndex)
		{
			return mMultiplayers.GetBotClass(theBotIndex) == ActorClass.Valkyrie ? mMultiplayers.GetFemaleBotName(theBotIndex) : mMultiplayers.GetBotName(theBotIndex);
		}

		//-------------------------------------------------
		private void UpdateTotem(WorldTotem theTotem, int theTotemIndex, int theOwnTotem, MultiplayerGameSettings theSettings)
		{
			MultiplayerWorldMode aMode = theSettings.worldMode[theTotemIndex];
			bool aIsOwn = theTotemIndex == theOwnTotem;

			theTotem.EnableWorldMode(CanChangeWorldMode(theTotemIndex));
			theTotem.ClearPlayers();
			theTotem.SetPlayerCount(IsMultiplayer ? theSettings.maxPlayersOnWorld : 1);
			theTotem.WorldMode = aMode;

			if (aMode == MultiplayerWorldMode.Ai)
			{
				int aBotsPerWorld = BotsPerWorld;
				int aFirstBot = 0;
				for (int i = 0; i < theTotemIndex; i++)
				{
					if (theSettings.worldMode[i] == MultiplayerWorldMode.Ai) aFirstBot += aBotsPerWorld;
				}
				for (int j = 0; j < aBotsPerWorld && aFirstBot + j < theSettings.bots.Length; j++)
				{
					theTotem.AddPlayer("{" + GetBotNameId(aFirstBot + j) + "}", CSteamID.Nil);
				}
			}
			else if (!IsMultiplayer)
			{
				if (aIsOwn) theTotem.AddPlayer(theSettings.players[0].name, theSettings.players[0].ID);
			}
			else
			{
				foreach (MultiplayerPlayerData aPlayer in theSettings.players)
				{
					if (aPlayer.IsEmpty() || aPlayer.totemID != theTotemIndex) continue;
					theTotem.AddPlayer(aPlayer.name, aPlayer.isOnline, aPlayer.ID);
				}
			}

			theTotem.Interactable = aIsOwn || IsWorldSelectEnabled(theTotemIndex);
			theTotem.IsSelected = aIsOwn;

			mShownModes[theTotemIndex] = theTotem.WorldMode;
			mShownSelection[theTotemIndex] = theTotem.IsSelected;
		}

		// Изменения, сделанные на самих тотемах (переключатель режима, выбор)
		private void CheckTotemInput()
		{
			if (mTotems == null || Settings == null || mInvalidState) return;

			int aCount = Mathf.Min(mTotems.Length, MultiplayerGameSettings.worldCount);
			for (int i = 0; i < aCount; i++)
			{
				WorldTotem aTotem = mTotems[i];
				if (aTotem == null) continue;

				if (aTotem.WorldMode != mShownModes[i])
				{
					if (CanChangeWorldMode(i)) SetWorldMode(i, aTotem.WorldMode);
					else InvalidateState();
				}

				if (aTotem.IsSelected != mShownSelection[i])
				{
					if (aTotem.IsSelected && i != TotemIndex && IsWorldSelectEnabled(i)) SelectWorld(i);
					else InvalidateState();
				}
			}
		}

		//-------------------------------------------------
		private void OnLobbyDataUpdate()
		{
			InvalidateState();
		}

		private void UnsubscribeLobby()
		{
			if (mMultiplayers != null && mLobbyDataHandler != null && mMultiplayers.onLobbyDataUpdate == mLobbyDataHandler)
			{
				mMultiplayers.onLobbyDataUpdate = null;
			}
		}
	}
	//================================================================================
}
