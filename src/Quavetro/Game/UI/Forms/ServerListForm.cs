/*
 * Shows the lobbies found by the MultiplayerManager as a pool of ServerLine rows, optionally
 * limited to lobbies whose owner is a friend, and measures a ping for each shown lobby in turn.
 * Activating the form registers a lobby-list callback and starts a search. Each finished search
 * redraws the rows and restarts the ping chain from the first row. Selecting a row enables Join
 * only for joinable lobbies. Joining closes the form with Result true, going through
 * ServerPasswordDialog first when the lobby has a password. Manager events are subscribed in
 * OnExpose and removed in OnDispose.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Steamworks;
using TMPro;
using Engine;
using Engine.UI;
using Engine.UI.Forms;
using Engine.Attributes;
using Quavetro.Game.Base;
using Quavetro.Game.UI.Components;
using Quavetro.Game.Utils;

namespace Quavetro.Game.UI.Forms
{
    public class ServerListForm : Form
    {
        public bool mResult;
        public const string PrefabName = "ServerList";
        /// <summary>
        /// True when the server type selector is at index 1; UpdateServers then shows only lobbies
        /// whose owner is a friend.
        /// </summary>
        bool friendsOnlyMode;
        
        /// <summary>
        /// Template row kept inactive; every ServerLine in servers is a copy placed under the same
        /// parent.
        /// </summary>
        [SerializeField, FieldName("Server line")] GameObject serverLine;
        [SerializeField, FieldName("Join button")] private Button joinButton;
        [SerializeField, FieldName("Refresh button")] private Button refreshButton;        
        /// <summary>
        /// Minimum number of rows drawn; rows past the shown lobbies are filled with empty
        /// placeholders up to this count.
        /// </summary>
        [SerializeField] private int lineCount = 11;

        /// <summary>
        /// Pool of row instances; it only grows while the form is exposed, and UpdateServers reuses
        /// it on every redraw.
        /// </summary>
        List<ServerLine> servers = new List<ServerLine>();

        TextSelector serverTypeSelect;
        
        LobbyData selectedServer;
        MultiplayerManager multiplayerManager;
        /// <summary>
        /// State of the ping chain: the row being pinged, the time the last ping was sent, and
        /// whether that ping is the timed second one.
        /// </summary>
        int pingIndex;
        float pingTime;
        bool pingRepeat;
        
        public bool Result { get { return mResult; } }

        public LobbyData SelectedServer
        {
            get => selectedServer;
            set
            {
                selectedServer = value;
                if (joinButton != null)
                    joinButton.interactable = selectedServer != null && multiplayerManager.IsServerJoinable(selectedServer);
            }
        }

        /// <summary>
        /// CSteamID.Nil when no server is selected.
        /// </summary>
        public CSteamID SteamId { get { return selectedServer != null ? selectedServer.ID : CSteamID.Nil; } }

        public void SelectServer(ServerLine line)
        {
            SelectedServer = line.Lobby;
        }

        protected override void OnExpose()
        {
            base.OnExpose();
            multiplayerManager = DContainer.Resolve<MultiplayerManager>();
            multiplayerManager.OnPingResponse += OnPingResponse;
            multiplayerManager.OnConnectFailed += OnConnectFailed;
            serverLine.SetActive(false);
            FormInputAction.AddAction(gameObject, (int)GRInputAction.UI_BUTTON_L, OnInput, false, false, 0.3f);
            FormInputAction.AddAction(gameObject, (int)GRInputAction.UI_BUTTON_R, OnInput, false, false, 0.3f);
            
            // Up and down input is registered only when a ServerType child exists; that input then
            // steps its TextSelector.
            Transform aServerTypeObject = transform.Find("ServerType");
            if (aServerTypeObject != null)
            {
                serverTypeSelect = aServerTypeObject.GetComponent<TextSelector>();
                FormInputAction.AddAction(gameObject, (int)GRInputAction.UI_BUTTON_U, OnInput, false, false, 0.3f);
                FormInputAction.AddAction(gameObject, (int)GRInputAction.UI_BUTTON_D, OnInput, false, false, 0.3f);
            }
        }

        protected override void OnDispose()
        {
            base.OnDispose();
            multiplayerManager.OnPingResponse -= OnPingResponse;
            multiplayerManager.OnConnectFailed -= OnConnectFailed;
            // The lobby-list callback is a plain field rather than an event, so it is cleared here
            // and reassigned in OnActivate.
            multiplayerManager.onLobbyList = null;
            servers.Clear();
            multiplayerManager = null;
        }

        protected override void OnActivate()
        {
            base.OnActivate();
            // Assigned before the refresh, so the search that the refresh starts reports back to
            // this form.
            multiplayerManager.onLobbyList = OnServerListUpdate;
            PressRefresh();
        }

        private void OnInput(int action, GameObject selectedObject)
        {
            if (action == (int)GRInputAction.UI_BUTTON_R)
                PressJoin();
            else if (action == (int)GRInputAction.UI_BUTTON_L)
                PressRefresh();
            else if (action == (int)GRInputAction.UI_BUTTON_U)
            {
                if (serverTypeSelect != null)
                    serverTypeSelect.SelectPrev();
            }
            else if (action == (int)GRInputAction.UI_BUTTON_D)
            {
                if (serverTypeSelect != null)
                    serverTypeSelect.SelectNext();
            }
        }

        private void OnPingResponse(CSteamID id)
        {
            // Responses from any other owner, or arriving after the chain has run past the rows,
            // are ignored.
            if (pingIndex < servers.Count && servers[pingIndex].Lobby != null && servers[pingIndex].Lobby.ownerID == id)
            {
                // Each lobby is pinged twice. The first reply only triggers a resend with repeat
                // set, and SetPing receives the round trip of the second send. For example, a
                // second ping sent at 12.40 s and answered at 12.46 s shows 0.06 s.
                if (pingRepeat)
                {
                    servers[pingIndex].SetPing(Time.realtimeSinceStartup - pingTime);
                    multiplayerManager.CloseP2PConnection(id);
                    SendPing(pingIndex+1);
                }
                else
                {
                    SendPing(pingIndex, true);
                }
            }
        }

        private void OnConnectFailed(CSteamID id)
        {
            // A failed connection skips the current row, so the chain continues with the next one.
            SendPing(pingIndex + 1);
        }

        private void SendPing(int index = 0, bool repeat = false)
        {
            // pingIndex is stored even when the index is out of range or the row has no lobby.
            // That ends the chain, because no ping is sent and no response can match.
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
            if (selectedServer != null)
            {
                // A lobby with a non-empty password opens ServerPasswordDialog; this form stays
                // open and OnPasswordDialogDeactivate decides the result.
                if (selectedServer.password != string.Empty)
                {
                    if (mManager != null)
                        mManager.Activate(ServerPasswordDialog.PrefabName, null, OnPasswordDialogDeactivate);
                }
                else
                {
                    mResult = true;
                    DeactivateSelf();
                }
            }
        }

        public void PressRefresh()
        {
            // Refresh stays disabled until the manager calls OnServerListUpdate.
            refreshButton.interactable = false;
            SelectedServer = null;
            multiplayerManager.FindLobbies();
            // Redraws immediately from the lobby list the manager currently holds, before the new
            // search reports.
            UpdateServers();
        }
        
        public void ServerTypeChanged( TextSelector theServerType)
        {
            friendsOnlyMode = theServerType.SelectedIndex == 1;
            UpdateServers();
        }

        private void OnServerListUpdate()
        {
            refreshButton.interactable = true;
            UpdateServers();
            SendPing();
        }

        private void UpdateServers()
        {
            // The row pool must cover both every lobby and lineCount. For example, 15 lobbies with
            // 11 lines needs 15 rows, and 4 lobbies needs 11. With servers.Count at least this
            // large, every MoveNext below lands on a row.
            int aNeedCount = Math.Max(multiplayerManager.lobbies.Count, lineCount);
            if (aNeedCount > servers.Count)
                AddServerLines(aNeedCount - servers.Count);
            
            // All rows are hidden first, so rows past this redraw stay hidden.
            foreach (ServerLine aLine in servers)
                aLine.gameObject.SetActive(false);

            int aLobbyCount = 0;
            var aServersEnumerator = servers.GetEnumerator();
            bool isSelected = false;
            foreach (LobbyData aLobby in multiplayerManager.lobbies)
            { 
                if (!friendsOnlyMode || aLobby.isOwnerFriend)
                {
                    if (multiplayerManager.IsServerVisible(aLobby))
                    {
                        aServersEnumerator.MoveNext();
                        aServersEnumerator.Current.gameObject.SetActive(true);
                        aServersEnumerator.Current.Interactable = true;
                        aServersEnumerator.Current.Lobby = aLobby;

                        // Focus goes to the first shown lobby row.
                        if (!isSelected)
                        {
                            isSelected = true;
                            EventSystem.current.SetSelectedGameObject(aServersEnumerator.Current.gameObject);
                        }
                        aLobbyCount++;
                        continue;
                    }
                }
                // Lobbies removed by friends-only mode or by visibility are logged and get no row.
                Debug.Log("Skip server " + aLobby.ID + " visible " + multiplayerManager.IsServerVisible(aLobby) + " banned " + aLobby.isBanned);
            }

            // Pads with disabled empty rows. With lineCount 11 and 4 shown lobbies, rows 0 to 3
            // hold lobbies and rows 4 to 10 become placeholders; with lineCount or more lobbies,
            // nothing is padded.
            for (int i = aLobbyCount; i < lineCount; i++)
            {
                aServersEnumerator.MoveNext();
                aServersEnumerator.Current.gameObject.SetActive(true);
                aServersEnumerator.Current.Interactable = false;
                // A null Lobby also stops the ping chain at this row.
                aServersEnumerator.Current.Lobby = null;
            }
        }

        private void AddServerLines(int count)
        {
            for (int i = 0; i < count; i++)
            {
                // Copies go under the template's parent; a copy without a ServerLine component is
                // left out of the pool.
                GameObject aLineObject = Instantiate(serverLine, serverLine.transform.parent);
                var aLine = aLineObject.GetComponent<ServerLine>();
                if (aLine != null)
                    servers.Add(aLine);
            }
        }

        private void OnPasswordDialogDeactivate(Form form)
        {
            Debug.Log("OnPasswordDialogDeactivate");
            var aDialog = form as ServerPasswordDialog;
            if (aDialog == null || !aDialog.Result)
                return;
            // Exact, case-sensitive comparison; a wrong password leaves the list open with no
            // result.
            if (selectedServer != null && selectedServer.password == aDialog.Password)
            {
                mResult = true;
                DeactivateSelf();
            }
        }
    }
}
