/*
 * Fills one row of a lobby list from a LobbyData: the name, the lock and friends-only markers, the
 * player count and the ping. Awake looks up the child objects by name, so Lobby and SetPing work
 * only after Awake has run. Interactable forwards to a Toggle on the same object when there is
 * one.
 */
using Quavetro.Game.Settings;
using Quavetro.Game.Utils;
using TMPro;
using UnityEngine;

namespace Quavetro.Game.UI.Components
{
    public class ServerLine : MonoBehaviour
    {
        private TextMeshProUGUI serverName;
        private GameObject lockLabel;
        private GameObject friendsLabel;
        private TextMeshProUGUI players;
        private TextMeshProUGUI ping;
        private LobbyData lobby;

        public bool Interactable
        {
            get
            {
                // When there is no Toggle, the getter reports true and the setter does nothing.
                var toogle = GetComponent<UnityEngine.UI.Toggle>();
                if (toogle != null)
                {
                    return toogle.interactable;
                }

                return true;
            }
            set
            {
                var toogle = GetComponent<UnityEngine.UI.Toggle>();
                if (toogle != null)
                {
                    toogle.interactable = value;
                }
            }
        }

        public LobbyData Lobby
        {
            get { return lobby; }
            set
            {
                lobby = value;
                if (lobby != null)
                {
                    serverName.text = lobby.name;
                    // The lock marker shows whenever password is anything other than string.Empty.
                    lockLabel.SetActive(lobby.password != string.Empty);
                    friendsLabel.SetActive(lobby.isFriendsOnly);
                    // For example, 3 of 8 players gives "3/8".
                    players.text = lobby.numPlayers + "/" + lobby.numPlayersMax;
                    // The ping is unknown until SetPing is called, so the row shows a placeholder.
                    ping.text = "???";
                }
                else
                {
                    // Setting Lobby to null blanks every field and hides both markers, so the row
                    // can be reused.
                    serverName.text = string.Empty;
                    lockLabel.SetActive(false);
                    friendsLabel.SetActive(false);
                    players.text = string.Empty;
                    ping.text = string.Empty;
                }
            }
        }

        public void SetPing(float pingTime)
        {
            // Converts seconds to whole milliseconds by truncation. For example, 0.0427 gives
            // "42".
            ping.text = ((int) (pingTime*1000)).ToString();
        }

        private void Awake()
        {
            // transform.Find matches a child path by name. If a child is missing, the .gameObject
            // access throws.
            serverName = transform.Find("ServerNameLabel").gameObject.GetComponent<TextMeshProUGUI>();
            lockLabel = transform.Find("PrivateServer").gameObject;
            friendsLabel = transform.Find("FriendsOnly").gameObject;
            players = transform.Find("CountNameLabel").gameObject.GetComponent<TextMeshProUGUI>();
            ping = transform.Find("PingNameLabel").gameObject.GetComponent<TextMeshProUGUI>();
        }
    }
}
