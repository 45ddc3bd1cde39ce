/*
 * Relays multiplayer game events between peers over Unity's UNET networking. Each client-called
 * Command runs on the server and usually hands its arguments on to a paired ClientRpc, which runs
 * on the clients. Most Rpc handlers compare a sender ID with Kernel.Multiplayers.GetNetworkID()
 * and return on the peer that raised the event. They then look up the affected player, team,
 * castle group or form and apply the change locally. Team-scoped handlers act only when the local
 * player's team ID matches the one sent, and CmdUpdateAchievement and CmdKillLoserTeams do their
 * work on the server without a broadcast.
 */
using System;
using Engine.Geom2d;
using Engine.UI.Forms;
using Quavetro.Game.Actors;
using Quavetro.Game.Base;
using Quavetro.Game.Buildings;
using Quavetro.Game.Dungeons;
using Quavetro.Game.Players;
using Quavetro.Game.Rpgs;
using Quavetro.Game.Settings;
using Quavetro.Game.Statistics;
using Quavetro.Game.Stories;
using Quavetro.Game.Teams;
using Quavetro.Game.UI.Forms;
using Steamworks;
using UnityEngine;
using UnityEngine.Networking;
using Actor = Quavetro.Game.Actors.Actor;

namespace Quavetro.Game.Utils
{
    public partial class MultiplayerPlayerUpdater : NetworkBehaviour
    {
        public Player player;
        /// <summary>
        /// Seconds between periodic updates; updateTimer starts at this value, so a countdown from
        /// it waits one full 0.1 s period before its first tick.
        /// </summary>
        protected const float updatePeriod = 0.1f;
        /// <summary>
        /// Slower period for effect syncing; effectsUpdateTimer starts at 0.5 s in the same way.
        /// </summary>
        protected const float effectsUpdatePeriod = 0.5f;

        /// <summary>
        /// Holds -1 until a value is assigned through NetworkID.
        /// </summary>
        private int networkID = -1;
        protected float updateTimer = updatePeriod;
        protected float effectsUpdateTimer = effectsUpdatePeriod;

        public int NetworkID
        {
            get { return networkID; }
            set { networkID = value; }
        }

        /// <summary>
        /// Only the updater registered as Kernel.Multiplayers.playerUpdater reacts to its own
        /// destruction; any other instance is torn down by the base call alone. For the registered
        /// one, losing it is treated as losing the server, so the session disconnects and then
        /// shows the SERVER_NOTAVAILABLE error.
        /// </summary>
        public override void OnNetworkDestroy()
        {
            base.OnNetworkDestroy();

            if (Kernel.Multiplayers != null && Kernel.Multiplayers.playerUpdater != null && Kernel.Multiplayers.playerUpdater == this)
            {
                Kernel.Multiplayers.OnDisconnect();
                MultiplayerManager.ShowError("SERVER_NOTAVAILABLE");
            }
        }

        /// <summary>
        /// Server-side relay: passes the same four arguments to CallRpcOpenPortal without checking
        /// them.
        /// </summary>
        [Command]
        public void CmdOpenPortal(int playerId, int teamId, Location location, Vector2i position)
        {
            CallRpcOpenPortal(playerId, teamId, location, position);
        }
        
        [ClientRpc]
        private void RpcOpenPortal(int playerId, int teamId, Location location, Vector2i position)
        {
            // The sender skips the broadcast by matching its own network ID.
            if (playerId == Kernel.Multiplayers.GetNetworkID())
            {
                return;
            }

            // Each link from GameSession to the local player's team is null-checked, so a client
            // without a team ignores the event. Otherwise it acts only when that team's ID equals
            // teamId.
            if (Kernel.GameSession != null && Kernel.GameSession.Actors != null && Kernel.GameSession.Actors.Player != null &&
                Kernel.GameSession.Actors.Player.Team != null && Kernel.GameSession.Actors.Player.Team.Id == teamId)
            {
                // Portal fields are copied only when the local OpenPortal call reports success.
                // Every actor whose TeamId matches then gets the same location and tile, not just
                // the player.
                if (Kernel.GameSession.Actors.Player.OpenPortal(location, position))
                {
                    foreach (Actor a in Kernel.GameSession.Actors)
                    {
                        if (a.TeamId == teamId)
                        {
                            a.PortalLocation = location;
                            a.PortalTile = position;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Server-side relay: the record ID, team and time pass through unchanged.
        /// </summary>
        [Command]
        public void CmdUpdateUltimatumTime(uint recordId, int teamId, int time)
        {
            CallRpcUpdateUltimatumTime(recordId, teamId, time);
        }

        [ClientRpc]
        private void RpcUpdateUltimatumTime(uint recordId, int teamId, int time)
        {
            // Here the filter is by role, not by sender: the server, including a host that is also
            // a client, ignores the update.
            if (Kernel.Multiplayers.IsServer())
            {
                return;
            }

            if (Kernel.GameSession != null && Kernel.GameSession.Actors != null && Kernel.GameSession.Actors.Player != null &&
                Kernel.GameSession.Actors.Player.Team != null && Kernel.GameSession.Actors.Player.Team.Id == teamId)
            {
                GameForm gf = Kernel.FormManager.Get<GameForm>();
                // A missing game form or event log panel drops the update silently.
                if (gf == null || gf.EventLogPanel == null)
                {
                    return;
                }
                gf.EventLogPanel.UpdateUltimatumTime(recordId, time);
            }
        }

        /// <summary>
        /// Runs only on the server, with no broadcast. The early return compares playerId with the
        /// server's own network ID, so achievements reported for the server's player are skipped.
        /// An ID that FindPlayer cannot resolve is also dropped.
        /// </summary>
        [Command]
        public void CmdUpdateAchievement(int playerId, AchievmentType type, int value)
        {
            if (playerId == Kernel.Multiplayers.GetNetworkID())
            {
                return;
            }

            Player player = FindPlayer(playerId); 
            if (player == null)
            {
                return;
            }
            Kernel.GameSession.Statistics.UpdateMultiplayerAchievment(player, type, value);
        }

        /// <summary>
        /// Relays to clients, where the receiving check is inverted compared with the other
        /// handlers.
        /// </summary>
        [Command]
        public void CmdAddAchievement(int playerId, AchievmentType type, int value)
        {
            CallRpcAddAchievement(playerId, type, value);
        }

        [ClientRpc]
        private void RpcAddAchievement(int playerId, AchievmentType type, int value)
        {
            // Only the client whose network ID equals playerId applies the achievement; every
            // other peer returns.
            if (playerId != Kernel.Multiplayers.GetNetworkID())
            {
                return;
            }
            Player player = FindPlayer(playerId);
            if (player == null)
            {
                return;
            }
            Kernel.GameSession.Statistics.AddAchievment(player, type, value);
        }

        [Command]
        public void CmdOnPlayerEffectStart(int playerId, string effectId)
        {
            CallRpcOnPlayerEffectStart(playerId, effectId);
        }

        [ClientRpc]
        private void RpcOnPlayerEffectStart(int playerId, string effectId)
        {
            // Mirrors an effect onto the remote copy of the player; the originating peer skips it.
            // An unknown player ID is ignored.
            if (playerId == Kernel.Multiplayers.GetNetworkID())
            {
                return;
            }
            Player p = FindPlayer(playerId);
            if (p == null)
            {
                return;
            }
            p.Effects.CreateEffect(effectId);
        }

        [Command]
        public void CmdOnPlayerEffectStop(int playerId, string effectId)
        {
            CallRpcOnPlayerEffectStop(playerId, effectId);
        }

        [ClientRpc]
        private void RpcOnPlayerEffectStop(int playerId, string effectId)
        {
            if (playerId == Kernel.Multiplayers.GetNetworkID())
            {
                return;
            }
            Player p = FindPlayer(playerId);
            if (p == null)
            {
                return;
            }
            // FindLast is used, so when several effects share effectId only the most recent one is
            // stopped. Nothing happens if none is found.
            Rpgs.Effect effect = p.Effects.FindLast(effectId);
            if (effect != null)
            {
                effect.Stop();
            }
        }

        [Command]
        public void CmdLogItemAdded(int senderId, int teamId, string itemId, int itemCount)
        {
            CallRpcLogItemAdded(senderId, teamId, itemId, itemCount);
        }

        /// <summary>
        /// Shows the item-gain log entry to teammates of the sender, excluding the sender itself.
        /// The final false argument is passed straight to GameForm.LogItemAdded.
        /// </summary>
        [ClientRpc]
        public void RpcLogItemAdded(int senderId, int teamId, string itemId, int itemCount)
        {
            if (senderId == Kernel.Multiplayers.GetNetworkID())
            {
                return;
            }
            if (Kernel.GameSession != null && Kernel.GameSession.Actors != null && Kernel.GameSession.Actors.Player != null &&
                Kernel.GameSession.Actors.Player.Team != null && Kernel.GameSession.Actors.Player.Team.Id == teamId)
            {
                GameForm.LogItemAdded(itemId, itemCount, false);
            }
        }
        
        [Command]
        public void CmdOnCastleRobbed(int senderId, int teamId)
        {
            CallRpcOnCastleRobbed(senderId, teamId);
        }

        [ClientRpc]
        private void RpcOnCastleRobbed(int senderId, int teamId)
        {
            // The sender returns here; other peers show the castle-robbed message only when their
            // team ID equals teamId.
            if (senderId == Kernel.Multiplayers.GetNetworkID())
            {
                return;
            }
            if (Kernel.GameSession != null && Kernel.GameSession.Actors != null && Kernel.GameSession.Actors.Player != null &&
                Kernel.GameSession.Actors.Player.Team != null && Kernel.GameSession.Actors.Player.Team.Id == teamId)
            {
                GameForm gf = Kernel.FormManager.Get<GameForm>();
                if (gf == null || gf.EventLogPanel == null)
                {
                    return;
                }
                // The message is looked up by the localization ID in Kernel.Config. A null second
                // argument and true are passed through to the event log panel.
                gf.EventLogPanel.ShowInfoMessageById(Kernel.Config.Localization.CastleIsRobbed, null, true);
            }
        }

        [Command]
        public void CmdCastleRepair(int senderId, Land land)
        {
            CallRpcCastleRepair(senderId, land);
        }

        [ClientRpc]
        private void RpcCastleRepair(int senderId, Land land)
        {
            if (senderId == Kernel.Multiplayers.GetNetworkID())
            {
                return;
            }
            // The castle is found by land. An unknown land returns before FindPlayer is reached,
            // and the player from FindPlayer is passed to Repair even if it is null, with false as
            // the second argument.
            BuildingGroup group = Kernel.GameSession.Buildings.GetGroup(land);
            if (group == null)
            {
                return;
            }
            Player player = FindPlayer(senderId);
            group.Castle.Repair(player, false);
        }

        [Command]
        public void CmdSetCastleLevel(int senderId, Land land, CastlePartType partType, int level)
        {
            CallRpcSetCastleLevel(senderId, land, partType, level);
        }

        [ClientRpc]
        private void RpcSetCastleLevel(int senderId, Land land, CastlePartType partType, int level)
        {
            if (senderId == Kernel.Multiplayers.GetNetworkID())
            {
                return;
            }
            BuildingGroup group = Kernel.GameSession.Buildings.GetGroup(land);
            if (group == null)
            {
                return;
            }
            // Each part type goes to its own setter, with Citadel mapped to SetCastleLevel. Any
            // value other than these three cases does nothing.
            switch (partType)
            {
                case CastlePartType.Tower:
                    group.Castle.SetTowerLevel(level);
                    break;
                case CastlePartType.Wall:
                    group.Castle.SetWallLevel(level);
                    break;
                case CastlePartType.Citadel:
                    group.Castle.SetCastleLevel(level);
                    break;
            }
        }

        [Command]
        public void CmdAddSkillExperience(int senderId, ulong playerId, SkillType skillId, int value)
        {
            CallRpcAddSkillExperience(senderId, playerId, skillId, value);
        }
        
        [ClientRpc]
        public void RpcAddSkillExperience(int senderId, ulong playerId, SkillType skillId, int value)
        {
            // Two kinds of ID are used: senderId is the network ID for the self-filter, while
            // playerId is a 64-bit Steam ID. It is wrapped in CSteamID to find the target's
            // MultiplayerPlayerData.
            if (Kernel.Multiplayers.GetNetworkID() == senderId)
            {
                return;
            }
            CSteamID steamId = new CSteamID(playerId);
            MultiplayerPlayerData data = Kernel.Multiplayers.FindPlayer(steamId);
            if (data == null || data.player == null)
            {
                return;
            }
            ActorExperience exp = data.player.Experience;
            if (exp == null)
            {
                return;
            }
            // false is passed as the third argument to AddSkillExperience, just as the mirrored
            // castle repair passes false to Repair.
            exp.AddSkillExperience(skillId, value, false);
        }

        [Command]
        public void CmdAddPlayerStat(int senderId, ulong playerId, ActorStatistic.StatId statId, int value)
        {
            CallRpcAddPlayerStat(senderId, playerId, statId, value);
        }

        [ClientRpc]
        private void RpcAddPlayerStat(int senderId, ulong playerId, ActorStatistic.StatId statId, int value)
        {
            // Same Steam-ID lookup as RpcAddSkillExperience. A missing player data entry, player
            // or Statistic object ends the call without adding the stat.
            if (Kernel.Multiplayers.GetNetworkID() == senderId)
            {
                return;
            }
            CSteamID steamId = new CSteamID(playerId);
            MultiplayerPlayerData data = Kernel.Multiplayers.FindPlayer(steamId);
            if (data == null || data.player == null)
            {
                return;
            }
            ActorStatistic stat = data.player.Statistic;
            if (stat == null)
            {
                return;
            }
            stat.AddStat(statId, value);
        }

        /// <summary>
        /// Executes only on the server, with no broadcast from here.
        /// </summary>
        [Command]
        public void CmdKillLoserTeams()
        {
            Kernel.GameSession.Teams.KillLoserTeams();
        }

        [Command]
        public void CmdShowGameStatistics(int playerId)
        {
            CallRpcShowGameStatistics(playerId);
        }

        [ClientRpc]
        private void RpcShowGameStatistics(int playerId)
        {
            // This handler reads the network ID through Kernel.GameSession.Multiplayer rather than
            // Kernel.Multiplayers.
            if (Kernel.GameSession.Multiplayer.GetNetworkID() == playerId)
            {
                return; // outcoming message
            }
            // false is passed to ShowGameStatistics on every peer except the requester.
            Kernel.GameSession.Multiplayer.ShowGameStatistics(false);
        }

        [Command]
        public void CmdCloseMessageDialog(int playerId, string messageId)
        {
            CallRpcCloseMessageDialog(playerId, messageId);
        }

        [ClientRpc]
        private void RpcCloseMessageDialog(int playerId, string messageId)
        {
            if (playerId == Kernel.Multiplayers.GetNetworkID())
            {
                return;
            }
            // The dialog is closed only if the MessageForm currently held by the form manager
            // shows a message whose Id equals messageId. Otherwise the call does nothing, so a
            // stale close request cannot close a different dialog.
            MessageForm mf = Kernel.FormManager.Get<MessageForm>();
            if (mf != null && mf.Message != null && mf.Message.Id == messageId)
            {
                mf.PressClose();
            }
        }

        [Command]
        public void CmdActivatePortalFragment(int playerId, ushort teamId, string fragmentId)
        {
            CallRpcActivatePortalFragment(playerId, teamId, fragmentId);
        }

        [ClientRpc]
        private void RpcActivatePortalFragment(int playerId, ushort teamId, string fragmentId)
        {
            if (Kernel.Multiplayers.GetNetworkID() == playerId)
            {
                return;
            }
            // teamId arrives as a ushort and is compared with the local team ID. The local player
            // and team are dereferenced without null checks.
            if (Kernel.GameSession.Actors.Player.Team.Id == teamId)
            {
                Kernel.GameSession.Actors.Player.Team.ActivatePortalFragment(fragmentId, true);
            }
        }

        [Command]
        public void CmdGetTeamTask(int playerId, string storyTellerId)
        {
            CallRpcGetTeamTask(playerId, storyTellerId);
        }

        /// <summary>
        /// No sender filter here, so the requester also runs this; it acts only if its own player
        /// passes the IsAlly test. An unknown playerId returns early.
        /// </summary>
        [ClientRpc]
        private void RpcGetTeamTask(int playerId, string storyTellerId)
        {
            MultiplayerPlayerData data = Kernel.Multiplayers.FindPlayer(playerId);
            if (data == null || data.player == null)
            {
                return;
            }
            Player sender = data.player;
            if (sender.IsAlly(Kernel.GameSession.Actors.Player))
            {
                Player player = Kernel.GameSession.Actors.Player;
                if (player.Team == null || player.Team.StoryLine == null)
                {
                    return;
                }
                StoryTeller teller = player.Team.StoryLine.FindTeller(storyTellerId);
                if (teller == null || teller.KeyEvent == null || teller.Story == null)
                {
                    return;
                }
                // A journal record is created only when the key event is storable, the story is a
                // team story and the team has a journal.
                if (teller.KeyEvent.Storable && teller.Story.StoryType == StoryType.Team && player.Team.Journal != null)
                {
                    player.Team.Journal.CreateRecord(teller.KeyEvent.MessageId, teller);
                }
                MessageForm form = MessageForm.Show(player, teller.KeyEvent.Message, MessageForm.OnDialogActivate, MessageForm.OnDialogDeactivate);
                if (form != null)
                {
                    // The story continues after the dialog closes when the message is a thought or
                    // the event is not stored. For example, a storable non-thought message gives
                    // false.
                    form.ContinueStoryOnDeactivate = (teller.KeyEvent.Message.Type == GameMessageType.Thought || !teller.KeyEvent.Storable);
                }
            }
        }

        [Command]
        public void CmdGetRavenTask(int playerId)
        {
            CallRpcGetRavenTask(playerId);
        }

        [ClientRpc]
        private void RpcGetRavenTask(int playerId)
        {
            MultiplayerPlayerData data = Kernel.Multiplayers.FindPlayer(playerId);
            if (data == null || data.player == null)
            {
                return;
            }
            Player sender = data.player;
            if (sender.IsAlly(Kernel.GameSession.Actors.Player))
            {
                Player player = Kernel.GameSession.Actors.Player;
                // The RAVEN teller is looked up in the player's personal story line first and only
                // then in the team's story line. If neither has it, nothing is shown.
                StoryTeller teller = player.StoryLine != null ? player.StoryLine.FindTeller("RAVEN") : null;
                if (teller == null)
                {
                    if (player.Team != null && player.Team.StoryLine != null)
                    {
                        teller = player.Team.StoryLine.FindTeller("RAVEN");
                    }
                    if (teller == null)
                    {
                        return;
                    }
                }
                // A storable event is recorded in the personal journal for a personal story,
                // otherwise in the team journal when one exists. Unlike the team task, a
                // non-storable event is still shown but never recorded.
                if (teller.KeyEvent.Storable)
                {
                    if (teller.Story.StoryType == StoryType.Personal)
                    {
                        player.Journal.CreateRecord(teller.KeyEvent.MessageId, teller);
                    }
                    else if (player.Team != null && player.Team.Journal != null)
                    {
                        player.Team.Journal.CreateRecord(teller.KeyEvent.MessageId, teller);
                    }
                }
                // The raven dialog uses its own deactivate callback, so closing it also hides the
                // raven.
                MessageForm form = MessageForm.Show(player, teller.KeyEvent.Message, MessageForm.OnDialogActivate, OnRavenMessageDialogDeactivate);
                if (form != null)
                {
                    form.ContinueStoryOnDeactivate = (teller.KeyEvent.Message.Type == GameMessageType.Thought || !teller.KeyEvent.Storable);
                }
            }
        }

        /// <summary>
        /// Runs the standard dialog deactivation first, then hides the raven, but only in a
        /// multiplayer session.
        /// </summary>
        private void OnRavenMessageDialogDeactivate(Form form)
        {
            MessageForm.OnDialogDeactivate(form);
            if (Kernel.GameSession.IsMultiplayer)
            {
                Kernel.Multiplayers.HideRaven(false);
            }
        }

        [Command]
        public void CmdStartEffect(int playerId, MultiplayerEntity entity, string effectId)
        {
            CallRpcStartEffect(playerId, entity, effectId);
        }

        [ClientRpc]
        private void RpcStartEffect(int playerId, MultiplayerEntity entity, string effectId)
        {
            if (Kernel.Multiplayers.GetNetworkID() == playerId)
            {
                return; // CallBack
            }
            // MultiplayerEntity resolves the target through GetEntity; an entity that does not
            // resolve on this peer is skipped.
            Rpgs.Entity e = entity.GetEntity();
            if (e != null)
            {
                // EffectStart stays blocked only while StartEffect runs and is unblocked right
                // after. The unblock must follow the start or the block remains in place.
                Kernel.Multiplayers.BlockEvent(BlockEventID.EffectStart);
                e.Effects.StartEffect(effectId, null);
                Kernel.Multiplayers.UnBlockEvent(BlockEventID.EffectStart);
            }
        }

        [Command]
        public void CmdActivateShield(int playerId, bool shieldState)
        {
            CallRpcActivateShield(playerId, shieldState);
        }

        [ClientRpc]
        private void RpcActivateShield(int playerId, bool shieldState)
        {
            if (Kernel.Multiplayers.GetNetworkID() == playerId)
            {
                return; // outcoming message
            }
            MultiplayerPlayerData data = Kernel.Multiplayers.FindPlayer(playerId); 
            if (data == null || data.player == null)
            {
                return;
            }
            Player p = data.player;
            // The shield state is applied only when the player's ActorBehaviour is a
            // MultiplayerPlayerBehaviour; any other behaviour type ignores it.
            MultiplayerPlayerBehaviour behaviour = p.ActorBehaviour as MultiplayerPlayerBehaviour;
            if (behaviour != null)
            {
                behaviour.SetShieldActivated(shieldState);
            }
        }

        /// <summary>
        /// Server-side relay: passes the hit description and its target to CallRpcHit without
        /// checking them.
        /// </summary>
        [Command]
        public void CmdHit(int playerId, MultiplayerHit multiplayerHit, MultiplayerEntity multiplayerTarget)
        {
            CallRpcHit(playerId, multiplayerHit, multiplayerTarget);
        }
    }
}
