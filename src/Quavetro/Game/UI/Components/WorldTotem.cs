/*
 * Drives one world slot on screen: up to four player names in fixed label slots, a mode selector,
 * an optional mode image, and a toggle that marks the slot as selected. Player names and Steam IDs
 * are kept in parallel arrays that fill from slot 0 upward, and numPlayers counts the filled
 * slots. Changing the world mode, the selection or the player list calls UpdateWorldModeSelector.
 * That method picks the selector item and the image from three things: the mode, the player count,
 * and whether the profile is in multiplayer mode. Awake has to run before the other members,
 * because it finds the mode selector, and several of them use it without a null check.
 */
using Quavetro.Game.Session;
using Quavetro.Game.Utils;
using Engine.Components;
using Engine.UI;
using Steamworks;
using UnityEngine;
using UnityEngine.UI;

namespace Quavetro.Game.UI.Components  
{
	public class WorldTotem : MonoBehaviour 
	{
        public const string TotemAttributeName = "TotemIndex";

        /// <summary>
        /// Must hold at least numPlayersMax labels, because the slot loops below index up to 3
        /// whatever numPlayers is.
        /// </summary>
        [SerializeField]
        private TextLabel[] players;

        [SerializeField]
        private UnityEngine.UI.Image mWorldModeImage;

        /// <summary>
        /// Indexed by the numeric value of the current world mode; UpdateWorldModeSelector only
        /// reads it when it has at least three entries.
        /// </summary>
        [SerializeField]
        private Sprite[] mWorldModeSprites;


        private Toggle select;
        private MultiplayerWorldMode worldMode;
        private TextSelector modeSelector;
        /// <summary>
        /// Remembers the last EnableWorldMode call, so ShowModeSelector does not reveal a selector
        /// that was switched off.
        /// </summary>
        private bool isModeSelectorEnabled = true;
        private int numPlayers;
        /// <summary>
        /// Parallel to players: entry i is the Steam ID for the name in label i, and unused entries
        /// are CSteamID.Nil after ClearPlayers or RemovePlayer.
        /// </summary>
        private CSteamID[] playerIds = new CSteamID[4];
        private const int numPlayersMax = 4;

        /// <summary>
        /// The order must match the items of the child TextSelector, because these numeric values
        /// are passed to TextSelector.Select.
        /// </summary>
        private enum ModeSelectorState
        {
            AddBot = 0,
            RemoveBot,
            CloseLand,
        }

        /// <summary>
        /// Reads the "TotemIndex" key from a KeyIntContainer on the toggle; with no toggle or no
        /// container it returns 0, which looks the same as a real index of 0.
        /// </summary>
        public int TotemIndex
        {
            get
            {
                if (select != null)
                {
                    KeyIntContainer keyValueIndex = select.GetComponent<KeyIntContainer>();
                    if (keyValueIndex != null)
                    {
                        return keyValueIndex.Get(WorldTotem.TotemAttributeName);
                    }
                }
                return 0;
            }
        }

        /// <summary>
        /// Without a toggle, the getter reports true and the setter does nothing.
        /// </summary>
        public bool Interactable 
		{
			get 
			{
                if (select != null)
                {
                    return select.interactable;
                }
                return true;
			}
			set 
			{
				if (select != null) 
				{
					select.interactable = value;
				}
			}
        }

        public int IndexAI { get; set; }

        /// <summary>
        /// Setting only has an effect when the toggle exists, and then it also refreshes the mode
        /// selector and image.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                if (select != null)
                {
                    return select.isOn;
                }
                return false;
            }
            set
            {
                if (select != null)
                {
                    select.isOn = value;
                    UpdateWorldModeSelector();
                }
            }
        }

        public int NumPlayers
        {
            get { return numPlayers; }
        }

        /// <summary>
        /// Assigns first, then refreshes the selector and the placeholder text of empty slots; both
        /// read worldMode, so they see the new value.
        /// </summary>
        public MultiplayerWorldMode WorldMode
        {
            get { return worldMode; }
            set
            {
                worldMode = value;
                UpdateWorldModeSelector();
                UpdatePlayerNames();
            }
        }

        public void PrevWorldMode()
        {
        }

        public void NextWorldMode()
        {
        }

        /// <summary>
        /// Stores the flag as well as hiding or showing the selector, so later ShowModeSelector
        /// calls made by UpdateWorldModeSelector respect it.
        /// </summary>
        public void EnableWorldMode(bool enable)
        {
            isModeSelectorEnabled = enable;
            modeSelector.gameObject.SetActive(enable);
        }

        public void EnablePlayersWorldMode(bool enable)
        {
        }

        /// <summary>
        /// There is no bounds check, and for a slot at or past NumPlayers this returns the
        /// placeholder text rather than a name.
        /// </summary>
        public string GetPlayerName(int index)
        {
            return players[index].Text;
        }

        /// <summary>
        /// The duplicate check applies only to non-Nil IDs and needs both ID and name to match, so
        /// Nil IDs can be added repeatedly and a known ID under a new name gets a second slot. With
        /// four players already present it returns false and changes nothing.
        /// </summary>
        public bool AddPlayer(string name, CSteamID id)
        {
            if (id != CSteamID.Nil)
            {
                for (int i = 0; i < numPlayers; ++i)
                {
                    if (playerIds[i] == id && players[i].Text == name)
                    {
                        return false;
                    }
                }
            }
            // Fills the next free slot; for example, with numPlayers 2 the name goes into label 2
            // and the count becomes 3.
            if (numPlayers < numPlayersMax)
            {
                players[numPlayers].Text = name;
                players[numPlayers].Color = Color.white;
                players[numPlayers].InvalidateState();
                playerIds[numPlayers] = id;
                numPlayers++;
                UpdateWorldModeSelector();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same as the other overload except for colour: in multiplayer mode the name is green when
        /// isOnline is true and red otherwise, and everywhere else it is white.
        /// </summary>
        public bool AddPlayer(string name, bool isOnline, CSteamID id)
        {
            if (id != CSteamID.Nil)
            {
                for (int i = 0; i < numPlayers; ++i)
                {
                    if (playerIds[i] == id && players[i].Text == name)
                    {
                        return false;
                    }
                }
            }
            if (numPlayers < numPlayersMax)
            {
                players[numPlayers].Text = name;
                if (Kernel.Profiles.IsMultiplayerMode)
                {
                    players[numPlayers].Color =  isOnline ? Color.green : Color.red;
                }
                else
                {
                    players[numPlayers].Color = Color.white;
                }
                players[numPlayers].InvalidateState();
                playerIds[numPlayers] = id;
                numPlayers++;
                UpdateWorldModeSelector();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Searches all four labels by text, removes the first match and shifts later slots down
        /// one, so filled slots stay contiguous. Example: removing B from A, B, C leaves A, C,
        /// placeholder, placeholder and numPlayers 2. The selector is refreshed only when the count
        /// reaches zero.
        /// </summary>
        public bool RemovePlayer(string name)
        {
            for (int i = 0; i < numPlayersMax; ++i)
            {
                if (players[i].Text == name)
                {
                    players[i].Text = DefaultPlayerText();
                    players[i].Color = Color.white;
                    players[i].InvalidateState();

                    // Starting at i overwrites the reset just made on slot i; when i is the last
                    // slot this loop does not run, and the reset below covers that slot.
                    for (int j = i; j < numPlayersMax - 1; ++j)
                    {
                        players[j].Text = players[j + 1].Text;
                        players[j].Color = players[j + 1].Color;
                        playerIds[j] = playerIds[j + 1];
                        players[j].InvalidateState();
                    }
                    players[numPlayersMax - 1].Text = DefaultPlayerText();
                    players[numPlayersMax - 1].Color = Color.white;
                    players[numPlayersMax - 1].InvalidateState();
                    playerIds[numPlayersMax - 1] = CSteamID.Nil;
                    --numPlayers;
                    if (numPlayers == 0)
                    {
                        UpdateWorldModeSelector();
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Resets every slot to the placeholder text, white and a Nil ID, without refreshing the
        /// selector or image.
        /// </summary>
        public void ClearPlayers()
        {
            for (int i = 0; i < numPlayersMax; ++i)
            {
                players[i].Text = DefaultPlayerText();
                players[i].Color = Color.white;
                players[i].InvalidateState();
                playerIds[i] = CSteamID.Nil;
            }
            numPlayers = 0;
        }

        /// <summary>
        /// Rewrites only the text of empty slots so it follows the current mode; filled slots and
        /// all colours stay as they are.
        /// </summary>
        private void UpdatePlayerNames()
        {
            for (int i = numPlayers; i < numPlayersMax; ++i)
            {
                players[i].Text = DefaultPlayerText();
                players[i].InvalidateState();
            }
        }

        /// <summary>
        /// In multiplayer mode an Empty world shows "{not_allow}"; every other case shows
        /// "{empty_land}".
        /// </summary>
        private string DefaultPlayerText()
        {
            if (Kernel.Profiles.IsMultiplayerMode)
            {
                return worldMode == MultiplayerWorldMode.Empty ? "{not_allow}" : "{empty_land}";
            }
            return "{empty_land}";
        }

        /// <summary>
        /// Shows or hides the parent object of each label; numPlayers and the stored names are
        /// untouched, so hidden slots can still hold players.
        /// </summary>
        public void SetPlayerCount(int count)
        {
            for (int i = 0; i < numPlayersMax; ++i)
            {
                players[i].transform.parent.gameObject.SetActive(i < count);
            }
        }

        public void Start () 
		{
            UpdateWorldModeSelector();
        }
        
        /// <summary>
        /// Needs a direct child named "CheckBoxCircle": transform.Find returns null otherwise, and
        /// the .gameObject access then throws. ClearPlayers here fills the labels with placeholders
        /// for the default world mode.
        /// </summary>
        public void Awake()
        {
            modeSelector = GetComponentInChildren<TextSelector>();
            select = transform.Find("CheckBoxCircle").gameObject.GetComponent<UnityEngine.UI.Toggle>();
            ClearPlayers();
        }

        /// <summary>
        /// Makes this object's Image fully opaque while hovered and fully transparent otherwise,
        /// keeping its RGB colour.
        /// </summary>
        public void OnHover(bool isHovered)
        {
            UnityEngine.UI.Image image = GetComponent<UnityEngine.UI.Image>();
			if (image != null)
			{
                Color c = image.color;
                c.a = isHovered ? 1f : 0f;
                image.color = c;
			}
        }

        private void OnDestroy()
        {
            modeSelector = null;
            select = null;
        }

        public void HideModeSelector()
        {
            modeSelector.gameObject.SetActive(false);
        }

        /// <summary>
        /// Shows the selector only if EnableWorldMode has not switched it off.
        /// </summary>
        public void ShowModeSelector()
        {
            modeSelector.gameObject.SetActive(isModeSelectorEnabled);
        }

        /// <summary>
        /// Any mode other than Players offers AddBot when the mode is Empty and RemoveBot
        /// otherwise. Players offers CloseLand only in multiplayer mode with no players yet; with
        /// players, or outside multiplayer mode, the selector keeps its current item and
        /// visibility.
        /// </summary>
        public void UpdateWorldModeSelector()
        {
            if (worldMode != MultiplayerWorldMode.Players)
            {
                if (worldMode == MultiplayerWorldMode.Empty)
                {
                    modeSelector.Select((int)ModeSelectorState.AddBot, true);
                }
                else
                {
                    modeSelector.Select((int)ModeSelectorState.RemoveBot, true);
                }
                ShowModeSelector();
            }
            else if (Kernel.Profiles.IsMultiplayerMode && numPlayers == 0)
            {
                modeSelector.Select((int)ModeSelectorState.CloseLand, true);
                ShowModeSelector();
            }

            // In multiplayer mode the image appears for any mode that has a sprite, except Players
            // with no players; outside multiplayer mode it appears only for Ai. In every other
            // case it is hidden.
            if (mWorldModeImage != null)
            {
                if (Kernel.Profiles.IsMultiplayerMode && mWorldModeSprites != null && mWorldModeSprites.Length >= 3 && mWorldModeSprites[(int)worldMode] != null)
                {
                    if (worldMode != MultiplayerWorldMode.Players || numPlayers != 0)
                    {
                        mWorldModeImage.gameObject.SetActive(true);
                        mWorldModeImage.sprite = mWorldModeSprites[(int)worldMode];
                    }
                    else
                    {
                        mWorldModeImage.gameObject.SetActive(false);
                    }
                }
                else
                {
                    if (!Kernel.Profiles.IsMultiplayerMode && mWorldModeSprites != null && mWorldModeSprites.Length >= 3 && mWorldModeSprites[(int)worldMode] != null)
                    {
                        if (worldMode == MultiplayerWorldMode.Ai)
                        {
                            mWorldModeImage.gameObject.SetActive(true);
                            mWorldModeImage.sprite = mWorldModeSprites[(int)worldMode];
                        }
                        else
                        {
                            mWorldModeImage.gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        mWorldModeImage.gameObject.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Cycles the mode. Outside multiplayer mode, Empty and Ai alternate and Players is left
        /// alone. In multiplayer mode, Empty goes to Ai, Ai to Players, and Players back to Empty.
        /// Each change goes through the WorldMode setter, which refreshes the selector and the
        /// placeholder names.
        /// </summary>
        public void OnModeSelector()
        {
            // Kept so the log line can show both the old and the new mode.
            MultiplayerWorldMode m = WorldMode;
            if (!Kernel.Profiles.IsMultiplayerMode)
            {
                if (WorldMode == MultiplayerWorldMode.Empty)
                {
                    WorldMode = MultiplayerWorldMode.Ai;
                }
                else if (WorldMode == MultiplayerWorldMode.Ai)
                {
                    WorldMode = MultiplayerWorldMode.Empty;
                }
            }
            else
            {
                if (WorldMode == MultiplayerWorldMode.Empty)
                {
                    WorldMode = MultiplayerWorldMode.Ai;
                }
                else if (WorldMode == MultiplayerWorldMode.Ai)
                {
                    WorldMode = MultiplayerWorldMode.Players;
                }
                else if (WorldMode == MultiplayerWorldMode.Players)
                {
                    WorldMode = MultiplayerWorldMode.Empty;
                }
            }

            Debug.Log("OnModeSelector " + TotemIndex + " " + m + " -> " + WorldMode);
        }
    }
}
