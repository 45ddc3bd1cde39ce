/*
 * Shows the lobbies held by MultiplayerManager as a reusable pool of toggle lines and lets the
 * player pick one. It raises OnPressJoin when a joinable lobby is chosen, going through a password
 * dialog when the lobby has a password. Enabling the panel registers OnServerListUpdate as the
 * manager's lobby-list callback and requests lobbies. Each list update rebuilds the lines, selects
 * the first shown lobby and starts a ping chain that walks the lines one by one through
 * OnPingResponse and OnConnectFailed. pingIndex, pingTime and pingRepeat carry that chain's state
 * between callbacks.
 */
using Engine;
using Engine.Attributes;
using Quavetro.Game.Base;
using Quavetro.Game.UI.Components;
using Quavetro.Game.UI.Forms;
using Quavetro.Game.Utils;
using Steamworks;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Quavetro.Game.UI
{
    public class ServerListPanel : MonoBehaviour
    {
        public delegate void OnPressJoinHandler(ServerListPanel serverList);

        [FieldName("Server line")]
        [SerializeField]
        private GameObject serverLine;

        [SerializeField]
        [FieldName("Join button")]
        private Button joinButton;

        [SerializeField]
        [FieldName("Refresh button")]
        private Button refreshButton;
        /// <summary>
        /// The lobby behind the highlighted line, or null; assign it through SelectedServer so the
        /// join button state follows.
        /// </summary>
        private LobbyData selectedServer = null;

        private MultiplayerManager multiplayerManager;

        /// <summary>
        /// When true, UpdateServers lists only lobbies whose owner is a friend; set from the server
        /// type selector, where index 1 means friends only.
        /// </summary>
        private bool friendsOnlyMode = false;

        /// <summary>
        /// Pool of instantiated lines reused across refreshes; it only grows, and lines beyond
        /// those in use stay hidden.
        /// </summary>
        private List<ServerLine> servers = new List<ServerLine>();

        /// <summary>
        /// Minimum number of shown lines; when fewer lobbies pass the filters, the rest are filled
        /// with empty, non-interactable lines.
        /// </summary>
        [SerializeField]
        private int lineCount = 11;

        /// <summary>
        /// Index into servers of the line currently being pinged.
        /// </summary>
        private int pingIndex;

        /// <summary>
        /// Time.realtimeSinceStartup when the last ping went out, used to compute the round trip.
        /// </summary>
        private float pingTime;

        /// <summary>
        /// False for the first ping to a line and true for the second; only the second reply is
        /// timed and shown.
        /// </summary>
        private bool pingRepeat;

        private OnPressJoinHandler mOnPressJoin;
        public event OnPressJoinHandler OnPressJoin
        {
            add
            {
                // Removing before adding keeps a handler from being registered twice, so repeated
                // subscription still calls it once per join.
                mOnPressJoin -= value;
                mOnPressJoin += value;
            }
            remove
            {
                mOnPressJoin -= value;
            }
        }

        public LobbyData SelectedServer
        {
            get
            {
                return selectedServer;
            }
            set
            {
                selectedServer = value;
                if (joinButton != null)
                {
                    // Join is enabled only for a non-null lobby the manager reports as joinable;
                    // clearing the selection disables the button.
                    joinButton.interactable = (selectedServer != null && multiplayerManager.IsServerJoinable(selectedServer));
                }
            }
        }

        public CSteamID SteamId
        {
            get
            {
                if (selectedServer != null)
                {
                    return selectedServer.ID;
                }
                return CSteamID.Nil;
            }
        }

        public void SelectServer(ServerLine line)
        {
            // Placeholder lines with no lobby cannot be selected or focused.
            if (line.Lobby != null)
            {
                Toggle toggle = line.GetComponent<Toggle>();
                if (toggle != null)
                {
                    toggle.isOn = true;
                    SelectedServer = line.Lobby;
                }
                Kernel.FormManager.FocusObject = line.gameObject;
            }
        }

        public void OnServerSelect(ServerLine line)
        {
            // A line with no lobby clears the selection and disables join, and its toggle is
            // switched off to match.
            SelectedServer = line.Lobby;
            Toggle toggle = line.GetComponent<Toggle>();
            if (toggle != null)
            {
                if (line.Lobby != null)
                {
                    if (!toggle.isOn)
                    {
                        toggle.isOn = true;
                    }
                }
                else if (toggle.isOn)
                {
                    toggle.isOn = false;
                }
            }
        }

        public void OnServerDeselect(ServerLine line)
        {
        }

        private void Awake()
        {
            // Both subscriptions are undone in OnDestroy.
            multiplayerManager = DContainer.Resolve<MultiplayerManager>();
            multiplayerManager.OnPingResponse += OnPingResponse;
            multiplayerManager.OnConnectFailed += OnConnectFailed;
            if (serverLine != null)
            {
                serverLine.SetActive(false);
            }
        }

        private void OnDestroy()
        {
            multiplayerManager.OnPingResponse -= OnPingResponse;
            multiplayerManager.OnConnectFailed -= OnConnectFailed;
            // Clearing the callback keeps the manager from calling OnServerListUpdate on a
            // destroyed panel.
            multiplayerManager.onLobbyList = null;
            servers.Clear();
            multiplayerManager = null;
        }

        private void OnEnable()
        {
            Kernel.Multiplayers.JoinGamePrepare();
            // Registered on every enable, replacing any earlier callback, before the refresh so
            // the lobby list reply reaches this panel.
            multiplayerManager.onLobbyList = new SimpleAction(OnServerListUpdate);
            PressRefresh();
        }

        private void OnPingResponse(CSteamID id)
        {
            // Replies are matched against the owner of the line being pinged; a reply from any
            // other id is ignored and the chain does not move.
            if (pingIndex < servers.Count && servers[pingIndex].Lobby != null && servers[pingIndex].Lobby.ownerID == id)
            {
                if (pingRepeat)
                {
                    // Example: sent at 12.40 s and answered at 12.46 s gives 0.06 for SetPing. The
                    // connection is then closed and the next line gets its first ping.
                    servers[pingIndex].SetPing(Time.realtimeSinceStartup - pingTime);
                    multiplayerManager.CloseP2PConnection(id);
                    SendPing(pingIndex + 1, false);
                }
                else
                {
                    // After the first reply the same owner is pinged again, and only that second
                    // round trip is measured.
                    SendPing(pingIndex, true);
                }
            }
        }

        private void OnConnectFailed(CSteamID id)
        {
            // Any failed connection moves on to the next line, whatever id it reports, so one
            // unreachable owner does not stall the chain.
            SendPing(pingIndex + 1, false);
        }

        /// <summary>
        /// pingIndex is updated even when nothing is sent. The chain ends at the first index past
        /// the pool or whose line has no lobby, because no reply then arrives to advance it.
        /// </summary>
        private void SendPing(int index = 0, bool repeat = false)
        {
            pingIndex = index;
            if (index < servers.Count && servers[index].Lobby != null)
            {
                pingTime = Time.realtimeSinceStartup;
                multiplayerManager.SendPing(servers[index].Lobby.ownerID);
                pingRepeat = repeat;
            }
        }

        public void PressJoin()
        {
            if (selectedServer != null && Kernel.Multiplayers.IsServerJoinable(selectedServer))
            {
                // string.Equals against string.Empty means a null password also opens the dialog;
                // the join is then decided in OnPasswordDialogDeactivate.
                if (!string.Equals(selectedServer.password, string.Empty))
                {
                    Kernel.FormManager.Activate("ServerPasswordDialog", null, OnPasswordDialogDeactivate);
                }
                else if (mOnPressJoin != null)
                {
                    mOnPressJoin(this);
                }
            }
        }

        public void PressRefresh()
        {
            // The button stays disabled until OnServerListUpdate runs.
            refreshButton.interactable = false;
            SelectedServer = null;
            multiplayerManager.FindLobbies();
            // Redraws from whatever lobbies the manager holds at this moment and reselects the
            // first shown one; OnServerListUpdate redraws again when the callback fires.
            UpdateServers();
        }

        public void PressServerType(Engine.UI.TextSelector serverTypeSelect)
        {
            // Wraps from the last item back to the first.
            if (serverTypeSelect.SelectedIndex == serverTypeSelect.Items.Count - 1)
            {
                serverTypeSelect.Select(0, true);
            }
            else
            {
                serverTypeSelect.SelectNext();
            }
        }

        public void ServerTypeChanged(Engine.UI.TextSelector theServerType)
        {
            friendsOnlyMode = theServerType.SelectedIndex == 1;
            Assets.Scripts.Quavetro.Game.ContexTip.ButtonLabel buttonLabel = theServerType.GetComponent<Assets.Scripts.Quavetro.Game.ContexTip.ButtonLabel>();
            if (buttonLabel != null)
            {
                buttonLabel.UpdateLabel();
            }
            PressRefresh();
        }

        private void OnServerListUpdate()
        {
            refreshButton.interactable = true;
            UpdateServers();
            // Pinging restarts from the top line after every list update.
            SendPing(0);
        }

        private void UpdateServers()
        {
            // The pool must hold at least one line per lobby and at least lineCount lines, which
            // keeps every MoveNext below inside the pool. Example: lineCount 11 and 20 lobbies of
            // which 4 pass the filters gives 20 lines: 4 with lobbies, 7 empty placeholders and 9
            // hidden.
            var requiredLines = Math.Max(multiplayerManager.lobbies.Count, lineCount);
            if (requiredLines > servers.Count)
            {
                AddServerLines(requiredLines - servers.Count);
            }
            foreach (var server in servers)
            {
                // Each pooled line is briefly shown while its toggle is switched off and its up
                // and down links are cleared, then hidden again so only lines reassigned below
                // appear.
                server.gameObject.SetActive(true);
                var toggle = server.GetComponent<Toggle>();
                if (toggle != null)
                {
                    toggle.isOn = false;
                    var navigation = toggle.navigation;
                    navigation.selectOnDown = null;
                    navigation.selectOnUp = null;
                    toggle.navigation = navigation;
                }
                server.gameObject.SetActive(false);
            }
            var shownCount = 0;
            var enumerator = servers.GetEnumerator();
            var needSelectLine = false;
            ServerLine previousLine = null;
            foreach (var lobbyData in multiplayerManager.lobbies)
            {
                // Lobbies excluded by friends-only mode or reported as not visible take no line.
                if ((friendsOnlyMode && !lobbyData.isOwnerFriend) || !multiplayerManager.IsServerVisible(lobbyData))
                {
                    Debug.Log("Skip server " + lobbyData.ID + " visible " + multiplayerManager.IsServerVisible(lobbyData)
                                                                          + " banned " + lobbyData.isBanned);
                    continue;
                }
                enumerator.MoveNext();
                enumerator.Current.gameObject.SetActive(true);
                enumerator.Current.Interactable = true;
                enumerator.Current.Lobby = lobbyData;
                // needSelectLine turns true after the first shown lobby, so only that one is
                // selected automatically.
                if (!needSelectLine)
                {
                    needSelectLine = true;
                    SelectServer(enumerator.Current);
                }
                if (previousLine != null)
                {
                    var previousSelectable = previousLine.GetComponent<Selectable>();
                    var currentSelectable = enumerator.Current.GetComponent<Selectable>();
                    if (currentSelectable != null && previousSelectable != null)
                    {
                        // Consecutive shown lines are linked both ways for up and down navigation;
                        // placeholder lines are never linked.
                        var linkNavigation = previousSelectable.navigation;
                        linkNavigation.selectOnDown = currentSelectable;
                        previousSelectable.navigation = linkNavigation;
                        linkNavigation = currentSelectable.navigation;
                        linkNavigation.selectOnUp = previousSelectable;
                        currentSelectable.navigation = linkNavigation;
                    }
                }
                previousLine = enumerator.Current;
                shownCount++;
                Debug.Log("Server " + lobbyData.ID + " owner " + lobbyData.ownerID);
            }
            // Placeholders pad the list to lineCount; they are shown but not interactable and
            // carry no lobby, which also ends the ping chain.
            while (shownCount < lineCount)
            {
                enumerator.MoveNext();
                enumerator.Current.gameObject.SetActive(true);
                enumerator.Current.Interactable = false;
                enumerator.Current.Lobby = null;
                shownCount++;
            }
        }

        private void AddServerLines(int count)
        {
            for (var i = 0; i < count; i++)
            {
                // Copies are parented next to the template; an instance without a ServerLine
                // component is not added to the pool.
                var lineObject = Instantiate(serverLine, serverLine.transform.parent);
                var newLine = lineObject.GetComponent<ServerLine>();
                if (newLine != null)
                {
                    servers.Add(newLine);
                }
            }
        }

        private void OnPasswordDialogDeactivate(Engine.UI.Forms.Form form)
        {
            var serverPasswordDialog = form as ServerPasswordDialog;
            // A cancelled dialog or any other form type ends here without joining.
            if (serverPasswordDialog == null || !serverPasswordDialog.Result)
            {
                return;
            }
            // The entered password must match the lobby's exactly; on a mismatch nothing happens.
            if (selectedServer != null && string.Equals(selectedServer.password, serverPasswordDialog.Password) && mOnPressJoin != null)
            {
                mOnPressJoin(this);
            }
        }
    }
}
