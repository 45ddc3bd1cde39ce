/*
 * Keeps traps, loot, resource-transaction permission and the local player's stats and effects in
 * step between server and clients through commands and client RPCs. Taking a trap is a handshake:
 * the client asks the server, and the server sets the trap's IsTaken flag and answers by RPC. Only
 * the requesting client then tries the pickup and either asks the server to remove the trap for
 * everyone else or reports failure, which clears the flag. Update drives two timers that push
 * stats and effects. OnStartLocalPlayer and InitPlayer set networkID and player, which Reload and
 * the senders read.
 */
using Quavetro.Game.Base;
using Quavetro.Game.Players;
using UnityEngine;
using UnityEngine.Networking;

namespace Quavetro.Game.Utils
{
    public partial class MultiplayerPlayerUpdater : NetworkBehaviour
    {
        /// <summary>
        /// The server already holds this loot, so it only looks it up. Clients create it under the
        /// server's lootId, so later calls such as RpcRemoveLoot find it by the same id.
        /// </summary>
        [ClientRpc]
        void RpcDropLoot(int playerId, Location location, Vector2 position, int lootId, string packId, int layer, int viewSet)
        {
            Debug.Log($"RpcDropLoot {location} player {playerId} lootId {lootId} packId {packId}");

            Player player = FindPlayer(playerId);

            if (player == null)
                return;

            Quavetro.Game.Loots.Loot loot = null;

            if (Kernel.Multiplayers.IsServer())
            {
                Kernel.GameSession.Loots.TryGetLoot(location, lootId, out loot);
            }
            else
            {
                loot = Kernel.GameSession.Loots.AddLoot(location, lootId);
            }

            if (loot == null)
                return;

            // Loot is configured before Instatiate, so the spawned view uses the given pack,
            // position, view set and layer.
            loot.Set(packId, position, viewSet, layer);


            // Loot in other locations is kept only as data and gets no scene object here.
            if (location == Kernel.GameSession.Actors.Player.Location)
            {
                Debug.Log("Instantiate loot");
                Kernel.GameSession.Loots.Instatiate(loot);
            }
        }

        /// <summary>
        /// Runs on the server. AddTrap is given no id, so the trap's Id comes from AddTrap and is
        /// passed on to clients. The server builds its own view here because RpcSetTrap returns
        /// early on the server.
        /// </summary>
        [Command]
        public void CmdSetTrap(int playerId, Vector2 position, string packId, int layer)
        {
            Debug.Log($"SetTrap {playerId} {packId}");

            Player player = FindPlayer(playerId);

            if (player == null)
                return;

            Quavetro.Game.Traps.Trap trap = Kernel.GameSession.Traps.AddTrap(player.Location);

            trap.Set(packId, position, layer);

            if (player.Location == Kernel.GameSession.Actors.Player.Location)
            {
                Kernel.GameSession.Traps.InstatiateTrap(trap);
            }

            CallRpcSetTrap(playerId, position, trap.Id, packId, layer);
        }

        [ClientRpc]
        void RpcSetTrap(int playerId, Vector2 position, int trapId, string packId, int layer)
        {
            // The server already added this trap in CmdSetTrap, so adding it again would duplicate
            // it.
            if (Kernel.Multiplayers.IsServer() || Kernel.GameSession.Traps == null)
                return;

            Player player = FindPlayer(playerId);

            if (player == null)
                return;

            Debug.Log($"SetTrap (client) {playerId} {trapId} {packId}");
            // Reuses the server's trapId so later take and remove requests name the same trap on
            // every peer.
            Quavetro.Game.Traps.Trap trap = Kernel.GameSession.Traps.AddTrap(player.Location, trapId);

            trap.Set(packId, position, layer);


            if (player.Location == Kernel.GameSession.Actors.Player.Location)
            {
                Kernel.GameSession.Traps.InstatiateTrap(trap);
            }
        }

        /// <summary>
        /// IsTaken acts as a lock, so the first request wins. A second request while the flag is
        /// set, or a request for a trap that is not found, gets no reply.
        /// </summary>
        [Command]
        public void CmdTryTakeTrap(int playerId, Quavetro.Game.Base.Location location, int trapId)
        {

            if (Kernel.GameSession.Traps.TryGetTrap(location, trapId, out var trap))
            {
                if (!trap.IsTaken)
                {
                    trap.IsTaken = true;

                    CallRpcTakeTrap(playerId, location, trapId);
                }
            }
        }

        /// <summary>
        /// Clears the lock so the trap can be requested again. No RPC is sent.
        /// </summary>
        [Command]
        public void CmdTakeTrapFailed(int playerId, Quavetro.Game.Base.Location location, int trapId)
        {
            if (Kernel.GameSession.Traps.TryGetTrap(location, trapId, out var trap))
            {
                trap.IsTaken = false;
            }
        }


        [ClientRpc]
        void RpcTakeTrap(int playerId, Quavetro.Game.Base.Location location, int trapId)
        {    
            // Every client receives this call, but only the client whose network id made the
            // request goes on.
            if (Kernel.Multiplayers.GetNetworkID() != playerId)
                return;

            Player player = FindPlayer(playerId);

            if (player == null)
            {
                // Reports failure so the server releases the IsTaken lock it set in
                // CmdTryTakeTrap.
                CmdTakeTrapFailed(playerId, location, trapId);
                return;
            }

            if (Kernel.GameSession.Traps.TryGetTrap(location, trapId, out var trap))
            {
                if (trap.Behaviour != null)
                {
                    var trapBehaviour = trap.Behaviour.GetComponent<Quavetro.Game.Traps.TrapBehaviour>();

                    // A true result from PickUp means the local pickup succeeded, so the server is
                    // asked to remove the trap on the other peers. A false result releases the
                    // lock.
                    if (trapBehaviour != null && trapBehaviour.PickUp())
                    {
                        CmdRemoveTrap(playerId, location, trapId);
                    }
                    else
                    {
                        CmdTakeTrapFailed(playerId, location, trapId);
                    }
                }
            }
            else
            {
                CmdTakeTrapFailed(playerId, location, trapId);
            }
        }

        [Command]
        void CmdRemoveTrap(int playerId, Quavetro.Game.Base.Location location, int trapId)
        {
            // Only relays the removal to all clients.
            CallRpcRemoveTrap(playerId, location, trapId);
        }

        [ClientRpc]
        void RpcRemoveTrap(int playerId, Quavetro.Game.Base.Location location, int trapId)
        {
            // The client that picked up the trap is skipped. Only the other peers destroy the view
            // and drop the record here.
            if (Kernel.Multiplayers.GetNetworkID() == playerId)
                return; 

            Quavetro.Game.Traps.Trap trap = null;

            if (Kernel.GameSession.Traps.TryGetTrap(location, trapId, out trap))
            {
                // The scene object is destroyed before the record is removed from the trap store.
                if (trap.Behaviour != null && trap.Behaviour.gameObject != null)
                    Destroy(trap.Behaviour.gameObject);

                Kernel.GameSession.Traps.RemoveTrap(location, trap);
            }
        }

        [Command]
        public void CmdRemoveLoot(Quavetro.Game.Base.Location location, int lootId)
        {
            // Unlike trap removal, every client receiving the RPC removes the loot, the sender
            // included.
            CallRpcRemoveLoot(location, lootId);
        }

        [ClientRpc]
        void RpcRemoveLoot(Quavetro.Game.Base.Location location, int lootId)
        {
            if (Kernel.GameSession.Loots.TryGetLoot(location, lootId, out var loot))
            {
                if (loot.Behaviour != null && loot.Behaviour.gameObject != null)
                    Destroy(loot.Behaviour.gameObject);

                Kernel.GameSession.Loots.RemoveLoot(location, loot);
            }
        }


        [Command]
        public void CmdResourceTransactionDone()
        {
            // Clears the server-side BlockResourceTransactions flag.
            Kernel.Multiplayers.BlockResourceTransactions = false;
        }

        [Command]
        public void CmdRequestResourceTransaction(int playerId)
        {
            // Multiplayers decides on the request. The answer is broadcast, but
            // RpcResourceTransaction acts only on the requesting client.
            bool isTransactionAllowed = Kernel.Multiplayers.OnResourceTransactionRequest(playerId);

            CallRpcResourceTransaction(playerId, isTransactionAllowed);
        }

        [ClientRpc]
        void RpcResourceTransaction(int playerId, bool isTransactionAllowed)
        {
            if (Kernel.Multiplayers.GetNetworkID() != playerId)
                return;

            Debug.Log("RpcResourceTransaction " + isTransactionAllowed);

            Kernel.Multiplayers.ResourceTransaction(isTransactionAllowed);
        }

        /// <summary>
        /// Returns null when Multiplayers has no record for the id, and callers stop when that
        /// happens.
        /// </summary>
        Player FindPlayer(int playerId)
        {
            MultiplayerPlayerData data = Kernel.Multiplayers.FindPlayer(playerId);

            if (data == null)
                return null;

            return data.player;
        }

        void Update()
        {
            float dt = Time.deltaTime;

            // The period is added back rather than the timer being reset, so any overshoot carries
            // over. For example, with updatePeriod 0.2 and the timer at -0.05, the next send comes
            // 0.15 seconds later.
            updateTimer -= dt;

            if (updateTimer <= 0)
            {
                updateTimer += updatePeriod;

                SendPlayerData();
            }

            effectsUpdateTimer -= dt;

            if (effectsUpdateTimer <= 0)
            {
                // Effects use a fixed half-second period, separate from updatePeriod.
                effectsUpdateTimer += 0.5f;

                SendPlayerEffects();
            }
        }

        public void InitPlayer(int network_id)
        {
            networkID = network_id;

            int playerIndex = Kernel.Multiplayers.GetPlayerIndex(network_id);

            // An index of -1 maps to the session's own player, and any other index picks from
            // Actors.Players.
            if (playerIndex == -1)
            {
                player = Kernel.GameSession.Actors.Player;
            }
            else
            {
                player = Kernel.GameSession.Actors.Players[playerIndex];
            }
        }

        public override void OnStartClient()
        {
            base.OnStartClient();

            // Keeps this object alive across scene loads.
            DontDestroyOnLoad(this.gameObject);
        }

        public override void OnStartLocalPlayer()
        {
            base.OnStartLocalPlayer();

            Debug.Log("OnStartLocalPlayer");

            // Registers itself with Multiplayers as playerUpdater, so other code can reach this
            // local updater.
            Kernel.Multiplayers.playerUpdater = this;

            networkID = Kernel.Multiplayers.GetNetworkID();

            DontDestroyOnLoad(this.gameObject);

            Debug.Log("Network ID " + networkID);
        }

        public void Reload()
        {
            // Re-resolves player from networkID first, because Actors may have changed since
            // InitPlayer last ran.
            InitPlayer(networkID);

            if (player == null || player.GameObject == null)
                return;

            // Move soul to my position

            Kernel.GameSession.Actors.PlaceSoul(player);
        }

        void SendPlayerData()
        {
            // Only the local player's updater sends data. A networkID of -1 means no id has been
            // set yet.
            if (!isLocalPlayer || networkID == -1 || Kernel.GameSession.Actors.Player == null)
                return;

            MultiplayerPlayerData playerData = Kernel.Multiplayers.FindPlayer(NetworkID);

            if (playerData == null)
                return;

            var player = playerData.player;

            CallCmdUpdatePlayerData(NetworkID, player.Hp, player.Stamina, player.Satiety);
        }

        void SendPlayerEffects()
        {
            if (!isLocalPlayer || networkID == -1 || Kernel.GameSession.Actors.Player == null)
                return;

            var playerData = Kernel.Multiplayers.FindPlayer(NetworkID);

            if (playerData == null)
                return;

            var player = playerData.player;

            Quavetro.Game.Rpgs.EffectList effects = player.Effects;

            if (effects == null)
                return;

            if (effects.Count == 0)
            {
                // An empty effect list is sent as null rather than as a zero-length array.
                CallCmdUpdatePlayerEffects(networkID, null);

                return;
            }

            MultiplayerEffect[] multiplayerEffects = new MultiplayerEffect[effects.Count];

            // Each effect becomes one entry carrying its Ratio, DataId and IconName. For example,
            // three active effects give a three-element array in the same order.
            for (int i = 0; i < multiplayerEffects.Length; i++)
            {
                multiplayerEffects[i] = new MultiplayerEffect();
                multiplayerEffects[i].ratio = effects[i].Ratio;
                multiplayerEffects[i].effectId = effects[i].DataId;
                multiplayerEffects[i].iconId = effects[i].IconName;
            }

            CallCmdUpdatePlayerEffects(networkID, multiplayerEffects);
        }
    }


}
