/*
 * Server-side handlers for client requests in a networked game: each [Command] method runs on the
 * server copy of this updater and relays one player's or bot's action to other clients through an
 * Rpc. Most handlers turn a numeric player id into a NetworkIdentity through
 * _multiplayerManager.PlayerForScreen and return if it is missing. They return again if that
 * identity is this updater's own object, and otherwise call an Rpc on one of the target's
 * components (PlayerController, CombatController, ConnectionInfo or PlayerCreaturesController). A
 * few handlers first write the player's state into the server's ConnectionInfo and then call an
 * Rpc on this updater itself. Bot handlers find bots in ObservedAI under a Pair of bot id and
 * sender id, create missing entries through AddBot in some paths, and work on the matching scene
 * object returned by GetNPC.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.Networking.NetworkSystem;
using Quavetro.Battle;
using Quavetro.Battle.Interfaces;
using Quavetro.Controllers;
using Quavetro.PlayerView;
using Quavetro.Quests;
using Quavetro.UI.MultiplayerMenu;
using Quavetro.WorldMap;
using LocationTypes;
using Keeper;
using System;

namespace Quavetro.Game.Utils
{
    public partial class MultiplayerPlayerUpdater : NetworkBehaviour
    {
        /// <summary>
        /// Channel 5 is an index into the network configuration's channel list, and every command
        /// in this class uses it, so they all get the same delivery behaviour. This command removes
        /// a letter from the mailbox held on the target player's ConnectionInfo and then broadcasts
        /// the removal.
        /// </summary>
        [Command(channel = 5)]
        public void CmdMailBoxDestroyLetter(int playerId, ushort mailboxId, string messageId)
        {
            var playerMap = _multiplayerManager.PlayerForScreen;
            // The player id comes from the calling client. An id that is not in PlayerForScreen
            // ends the command after a debug log, with no state change and no Rpc.
            if (!playerMap.TryGetValue(playerId, out NetworkIdentity playerIdentity))
            {
                _logger.DebugLog("MultiplayerPlayerUpdater::CmdMailBoxDestroyLetter cant find player " + playerId + " locally");
                return;
            }

            var info = playerIdentity.GetComponent<ConnectionInfo>();

            // If the target identity is the same object as this updater, the command stops here,
            // before MailboxDestroy, so neither the server-side mailbox nor any client changes.
            if (this.netId == playerIdentity.netId) return;

            // The server state is changed first and the Rpc is sent afterwards, so the server copy
            // already shows the removal when the broadcast goes out.
            info.MailboxDestroy(mailboxId, messageId);
            RpcPlayerMailBoxLetterDestroy(playerId, mailboxId, messageId);
        }

        /// <summary>
        /// This handler has no same-object check, unlike most here. HandleStoryTellerContinueEvent
        /// and RpcUpdateStoryTeller therefore run even when the target is this updater's own
        /// identity.
        /// </summary>
        [Command(channel = 5)]
        public void CmdStoryTellerContinue(int playerId, string messageId)
        {
            var playerMap = _multiplayerManager.PlayerForScreen;
            if (!playerMap.TryGetValue(playerId, out NetworkIdentity playerIdentity))
            {
                _logger.DebugLog("MultiplayerPlayerUpdater::CmdStoryTellerContinue cant find player locally with id : " + playerId);
                return;
            }
            
            var info = playerIdentity.GetComponent<ConnectionInfo>();

            info.HandleStoryTellerContinueEvent(messageId);
            RpcUpdateStoryTeller(playerId, messageId);

            _logger.DebugLog("MultiplayerPlayerUpdater::CmdStoryTellerContinue called on server with message id: " + messageId);
        }

        /// <summary>
        /// The server stores nothing for a kill. The creature id goes straight to the Rpc of the
        /// target player's PlayerCreaturesController.
        /// </summary>
        [Command(channel = 5)]
        public void CmdKillCreature(int playerId, int creatureId)
        {
            var playerMap = _multiplayerManager.PlayerForScreen;
            if (!playerMap.TryGetValue(playerId, out NetworkIdentity playerIdentity))
            {
                _logger.DebugLog("MultiplayerPlayerUpdater::CmdKillCreature cant find player locally with id : " + playerId);
                return;
            }

            if (this.netId == playerIdentity.netId) return;

            var creatureComponent = playerIdentity.GetComponent<PlayerCreaturesController>();
            creatureComponent.RpcHandleKillCreature(creatureId);

            _logger.DebugLog("MultiplayerPlayerUpdater::CmdKillCreature called on server with playerId: " + playerId + ", creatureId == " + creatureId);
        }

        /// <summary>
        /// Time sync needs no player lookup. The client's value goes to SynchronizeTime, and the
        /// Rpc sends SharedTime as read back afterwards, not the raw currentTime, so clients get
        /// whatever value the manager settled on.
        /// </summary>
        [Command(channel = 5)]
        public void CmdSyncTime(int currentTime)
        {
            _logger.DebugLog("MultiplayerPlayerUpdater::CmdSyncTime called on server with time == ", currentTime);
            _multiplayerManager.SynchronizeTime(currentTime);
            RpcSyncTime(_multiplayerManager.SharedTime);
        }

        /// <summary>
        /// Scene leave stores the new location, the previous location and the position on the
        /// server's ConnectionInfo before broadcasting. Later server-side reads of that player
        /// therefore see the move.
        /// </summary>
        [Command(channel = 5)]
        public void CmdSceneLeave(int playerId, int location, int prevLocation, Vector2 position)
        {
            var playerMap = _multiplayerManager.PlayerForScreen;
            if (!playerMap.TryGetValue(playerId, out NetworkIdentity playerIdentity))
            {
                _logger.DebugLog("MultiplayerPlayerUpdater::CmdSceneLeave cant find player locally with id : " + playerId);
                return;
            }

            var info = playerIdentity.GetComponent<ConnectionInfo>();

            // Casting an int to LocationTypeEnum does not check that it names a defined member.
            // For example, an unmapped value such as 999 is stored and forwarded unchanged.
            info.Location = (LocationTypeEnum)location;
            info.PrevLocation = (LocationTypeEnum)prevLocation;
            info.SetPosition(position);

            RpcPlayerSceneLeave(playerId, (LocationTypeEnum)location, (LocationTypeEnum)prevLocation, position);
        }

        /// <summary>
        /// Scene enter updates only the stored position. The location is cast and forwarded in
        /// RpcPlayerSceneEnter but is not written to info.Location here.
        /// </summary>
        [Command(channel = 5)]
        public void CmdSceneEnter(int playerId, int location, Vector2 position)
        {
            var playerMap = _multiplayerManager.PlayerForScreen;
            if (!playerMap.TryGetValue(playerId, out NetworkIdentity playerIdentity))
            {
                _logger.DebugLog("MultiplayerPlayerUpdater::CmdSceneEnter cant find player locally with id : " + playerId);
                return;
            }

            var info = playerIdentity.GetComponent<ConnectionInfo>();
            info.SetPosition(position);

            RpcPlayerSceneEnter(playerId, (LocationTypeEnum)location, position);
            _logger.DebugLog("MultiplayerPlayerUpdater::CmdSceneEnter called on server");
        }

        /// <summary>
        /// Movement is described by begin, end and speed, forwarded unchanged, and the server keeps
        /// no copy of them here. This and the following player handlers share one shape: look up
        /// the id, return silently on the same object, then make a single Rpc on the target's
        /// component.
        /// </summary>
        [Command(channel = 5)]
        public void CmdPlayerMoveStart(int playerId, float begin, float end, float speed)
        {
            if (!_multiplayerManager.PlayerForScreen.TryGetValue(playerId, out NetworkIdentity netIdentity))
            {
                _logger.DebugLog("MultiplayerPlayerUpdater::CmdPlayerMoveStart cant find player locally with id : " + playerId);
                return;
            }

            if (this.netId == netIdentity.netId) return;

            netIdentity.GetComponent<PlayerController>().RpcMoveStart(begin, end, speed);
            _logger.DebugLog("MultiplayerPlayerUpdater::CmdPlayerMoveStart called on server");
        }

        /// <summary>
        /// Stop carries one explicit position instead of a begin/end pair and forwards it unchanged
        /// to RpcMoveStop.
        /// </summary>
        [Command(channel = 5)]
        public void CmdPlayerMoveStop(int playerId, Vector2 position)
        {
            if (!_multiplayerManager.PlayerForScreen.TryGetValue(playerId, out NetworkIdentity netIdentity))
            {
                _logger.DebugLog("MultiplayerPlayerUpdater::CmdPlayerMoveStop cant find player locally with id : " + playerId);
                return;
            }

            if (this.netId == netIdentity.netId) return;

            netIdentity.GetComponent<PlayerController>().RpcMoveStop(position);
            _logger.DebugLog("MultiplayerPlayerUpdater::CmdPlayerMoveStop called on server");
        }

        /// <summary>
        /// The animation id and the loop and flip flags are forwarded exactly as the client sent
        /// them. The server does not check the id.
        /// </summary>
        [Command(channel = 5)]
        public void CmdPlayerAnimationStart(int playerId, int animationId, bool loop, bool flip)
        {
            if (!_multiplayerManager.PlayerForScreen.TryGetValue(playerId, out NetworkIdentity netIdentity))
            {
                _logger.DebugLog("MultiplayerPlayerUpdater::CmdPlayerAnimationStart cant find player locally with id : " + playerId);
                return;
            }

            if (this.netId == netIdentity.netId) return;

            netIdentity.GetComponent<PlayerController>().RpcAnimationStart(animationId, loop, flip);
            _logger.DebugLog("MultiplayerPlayerUpdater::CmdAnimationStart called on server");
        }

        [Command(channel = 5)]
        public void CmdPlayerFlip(int playerId, bool flipLeft)
        {
            if (!_multiplayerManager.PlayerForScreen.TryGetValue(playerId, out NetworkIdentity netIdentity))
            {
                _logger.DebugLog("MultiplayerPlayerUpdater::CmdPlayerFlip cant find player locally with id : " + playerId);
                return;
            }

            if (this.netId == netIdentity.netId) return;

            netIdentity.GetComponent<PlayerController>().RpcFlip(flipLeft);
            _logger.DebugLog("MultiplayerPlayerUpdater::CmdPlayerFlip called on server");
        }

        /// <summary>
        /// From here on, a missing player id returns without any log. The parameter order also
        /// changes: weaponSlotId comes before playerId, unlike the movement commands above.
        /// </summary>
        [Command(channel = 5)]
        public void CmdOnWeaponChange(int weaponSlotId, int playerId)
        {
            if (!_multiplayerManager.PlayerForScreen.TryGetValue(playerId, out NetworkIdentity netIdentity)) return;

            if (this.netId == netIdentity.netId) return;

            netIdentity.GetComponent<CombatController>().RpcOnWeaponChange(weaponSlotId);
            _logger.DebugLog("MultiplayerPlayerUpdater::CmdOnWeaponChange called on server");
        }

        /// <summary>
        /// The shot path travels as two points, (x0, y0) and (x1, y1), in separate floats together
        /// with the location int. The bullet id string is forwarded without any check.
        /// </summary>
        [Command(channel = 5)]
        public void CmdRangedWeaponShot(String bullet_id, float x0, float y0, float x1, float y1, int location, int playerId)
        {
            if (!_multiplayerManager.PlayerForScreen.TryGetValue(playerId, out NetworkIdentity netIdentity)) return;

            if (this.netId == netIdentity.netId) return;

            netIdentity.GetComponent<CombatController>().RpcRangedWeaponShot(bullet_id, x0, y0, x1, y1, location);
            _logger.DebugLog("MultiplayerPlayerUpdater::CmdRangedWeaponShot called on server");
        }

        /// <summary>
        /// This is the same relay as the ranged shot, but with Vector2 endpoints, and it goes to
        /// RpcCastleWeaponShot on the target's CombatController.
        /// </summary>
        [Command(channel = 5)]
        public void CmdCastleWeaponShot(String bullet_id, Vector2 pos0, Vector2 pos1, int location, int playerId)
        {
            if (!_multiplayerManager.PlayerForScreen.TryGetValue(playerId, out NetworkIdentity netIdentity)) return;

            if (this.netId == netIdentity.netId) return;

            netIdentity.GetComponent<CombatController>().RpcCastleWeaponShot(bullet_id, pos0, pos1, location);
            _logger.DebugLog("MultiplayerPlayerUpdater::CmdRangedWeaponShot called on server");
        }

        /// <summary>
        /// The position is forwarded to PlayerController.RpcSetPosition only. Unlike CmdSceneLeave
        /// and CmdSceneEnter, the server's ConnectionInfo position is not updated.
        /// </summary>
        [Command(channel = 5)]
        public void CmdPlayerSetPosition(int playerId, Vector2 position)
        {
            if (!_multiplayerManager.PlayerForScreen.TryGetValue(playerId, out NetworkIdentity netIdentity)) return;

            if (this.netId == netIdentity.netId) return;

            netIdentity.GetComponent<PlayerController>().RpcSetPosition(position);
            _logger.DebugLog("MultiplayerPlayerUpdater::CmdPlayerSetPosition called on server");
        }

        /// <summary>
        /// The soul commands go to CombatController, not to PlayerController as the ordinary
        /// movement commands do.
        /// </summary>
        [Command(channel = 5)]
        public void CmdPlayerSoulHide(int playerId)
        {
            if (!_multiplayerManager.PlayerForScreen.TryGetValue(playerId, out NetworkIdentity netIdentity)) return;

            if (this.netId == netIdentity.netId) return;

            netIdentity.GetComponent<CombatController>().RpcSoulHide();
            _logger.DebugLog("MultiplayerPlayerUpdater::CmdPlayerSoulHide called on server");
        }

        /// <summary>
        /// The soul move takes only begin and end, with no speed argument, unlike
        /// CmdPlayerMoveStart.
        /// </summary>
        [Command(channel = 5)]
        public void CmdPlayerSoulMoveStart(int playerId, float begin, float end)
        {
            if (!_multiplayerManager.PlayerForScreen.TryGetValue(playerId, out NetworkIdentity netIdentity)) return;

            if (this.netId == netIdentity.netId) return;

            netIdentity.GetComponent<CombatController>().RpcSoulMoveStart(begin, end);
            _logger.DebugLog("MultiplayerPlayerUpdater::CmdPlayerSoulMoveStart called on server");
        }

        [Command(channel = 5)]
        public void CmdPlayerSoulMoveStop(int playerId, Vector2 position)
        {
            if (!_multiplayerManager.PlayerForScreen.TryGetValue(playerId, out NetworkIdentity netIdentity)) return;

            if (this.netId == netIdentity.netId) return;

            netIdentity.GetComponent<CombatController>().RpcSoulMoveStop(position);
            _logger.DebugLog("MultiplayerPlayerUpdater::CmdPlayerSoulMoveStop called on server");
        }

        /// <summary>
        /// Bot handlers identify the relaying client by senderId. FightWithBots is called before
        /// any lookup, so it runs even when the sender is unknown or the command returns early
        /// later on.
        /// </summary>
        [Command(channel = 5)]
        public void CmdBotAnimationStart(int botId, int animationId, bool animationLoop, bool animationFlip, int senderId)
        {
            _multiplayerManager.FightWithBots(botId, senderId);
            if (!_multiplayerManager.PlayerForScreen.TryGetValue(senderId, out NetworkIdentity netIdentity)) return;

            // ObservedAI is keyed by the pair of bot id and sender id, so the same bot id from two
            // senders gives two entries. A missing entry is created here through AddBot, and the
            // returned controller is used below.
            if (!_multiplayerManager.ObservedAI.TryGetValue(new Pair(botId, senderId), out PlayerController bot))
            {
                bot = _multiplayerManager.AddBot(botId, senderId);
                _logger.DebugLog("Add bot " + botId);
            }

            // The same-object check comes after AddBot, so the bot is registered on the server
            // even when no Rpc is sent.
            if (this.netId == netIdentity.netId) return;

            bot.RpcAnimationStart(animationId, animationLoop, animationFlip);
            // RpcSetAI(true) is sent after the animation on every call that reaches this point.
            bot.RpcSetAI(true);
            _logger.DebugLog("MultiplayerPlayerUpdater::CmdBotAnimationStart called on server");
        }

        [Command(channel = 5)]
        public void CmdBotMoveStart(int botId, float begin, float end, float speed, int animationId, int senderId)
        {
            _multiplayerManager.FightWithBots(botId, senderId);
            if (!_multiplayerManager.PlayerForScreen.TryGetValue(senderId, out NetworkIdentity netIdentity)) return;

            if (!_multiplayerManager.ObservedAI.TryGetValue(new Pair(botId, senderId), out PlayerController bot))
            {
                bot = _multiplayerManager.AddBot(botId, senderId);
            }

            // GetNPC returns the scene object for the bot id. When it is null the command ends,
            // even though AddBot above may already have added an ObservedAI entry.
            var npc = _multiplayerManager.GetNPC(botId);
            if (npc == null)
            {
                _logger.DebugLog("Not found npc(" + botId + ")");
                return;
            }

            if (this.netId == netIdentity.netId) return;

            npc.GetComponent<Npc>()?.SearchPermittedDialogue();
            bot.RpcMoveStart(begin, end, speed);
            // The loop flag comes from the bot controller's IsLooped property rather than from the
            // client, and flip is always false on this path.
            bot.RpcAnimationStart(animationId, bot.IsLooped, false);
            _logger.DebugLog("MultiplayerPlayerUpdater::CmdBotMoveStart called on server");
        }

        /// <summary>
        /// This offline variant sends only a target and a speed, uses the two-argument RpcMoveStart
        /// overload, and sends no animation Rpc.
        /// </summary>
        [Command(channel = 5)]
        public void CmdBotOfflineMoveStart(int botId, float target, float speed, int senderId)
        {
            _multiplayerManager.FightWithBots(botId, senderId);
            if (!_multiplayerManager.PlayerForScreen.TryGetValue(senderId, out NetworkIdentity netIdentity)) return;

            if (!_multiplayerManager.ObservedAI.TryGetValue(new Pair(botId, senderId), out PlayerController bot))
            {
                bot = _multiplayerManager.AddBot(botId, senderId);
                // This path reports the new bot through Debug.LogError rather than the class
                // logger, so it shows as an error in the Unity console.
                Debug.LogError("Add bot " + botId);
            }

            var npc = _multiplayerManager.GetNPC(botId);
            if (npc == null)
            {
                _logger.DebugLog("Not found npc(" + botId + ")");
                return;
            }

            if (this.netId == netIdentity.netId) return;

            npc.GetComponent<Npc>()?.SearchPermittedDialogue();
            bot.RpcMoveStart(target, speed);
            _logger.DebugLog("MultiplayerPlayerUpdater::Offline CmdBotMoveStart called on server send to " + senderId);
        }

        /// <summary>
        /// Unlike the start handlers, stop does not create a missing bot: an unknown (botId,
        /// senderId) pair ends the command.
        /// </summary>
        [Command(channel = 5)]
        public void CmdBotMoveStop(int botId, Vector2 position, int senderId)
        {
            _multiplayerManager.FightWithBots(botId, senderId);
            if (!_multiplayerManager.PlayerForScreen.TryGetValue(senderId, out NetworkIdentity netIdentity)) return;

            if (!_multiplayerManager.ObservedAI.TryGetValue(new Pair(botId, senderId), out PlayerController bot))
            {
                return;
            }

            var npc = _multiplayerManager.GetNPC(botId);
            if (npc == null)
            {
                _logger.DebugLog("Not found npc to end move " + botId + "from " + senderId);
                return;
            }

            if (this.netId == netIdentity.netId) return;

            // On the server, StartNewAnimation runs on the Npc component before RpcMoveStop goes
            // out. A missing Npc component skips only that call.
            npc.GetComponent<Npc>()?.StartNewAnimation();
            bot.RpcMoveStop(position);
            _logger.DebugLog("MultiplayerPlayerUpdater::CmdBotMoveStop called on server");
        }

        /// <summary>
        /// A scene change also needs an existing ObservedAI entry for (botId, senderId). The leave
        /// log above is written before that check.
        /// </summary>
        [Command(channel = 5)]
        public void CmdBotSceneChange(int botId, int scene, int prevScene, int senderId)
        {
            _multiplayerManager.FightWithBots(botId, senderId);
            if (!_multiplayerManager.PlayerForScreen.TryGetValue(senderId, out NetworkIdentity netIdentity)) return;

            _logger.DebugLog(botId + " leave " + (LocationTypeEnum)prevScene);
            if (!_multiplayerManager.ObservedAI.TryGetValue(new Pair(botId, senderId), out PlayerController bot))
            {
                return;
            }

            // The server-side Npc scene change runs before the same-object check and uses
            // null-conditional calls. A missing scene object or Npc component is skipped without
            // ending the command, and only the Rpc depends on the check.
            var npc = _multiplayerManager.GetNPC(botId);
            npc?.GetComponent<Npc>()?.ChangeScene(scene, prevScene);

            if (this.netId == netIdentity.netId) return;

            bot.RpcSceneChange(scene, prevScene);
            _logger.DebugLog("MultiplayerPlayerUpdater::CmdBotSceneChange called on server");
        }

        /// <summary>
        /// The sitting commands call only the target ConnectionInfo's Rpc. The server stores no
        /// sitting state here.
        /// </summary>
        [Command(channel = 5)]
        public void CmdPlayerSitdown(int playerId)
        {
            _logger.DebugLog("MultiplayerPlayerUpdater::CmdPlayerSitdown called on server");

            if (!_multiplayerManager.PlayerForScreen.TryGetValue(playerId, out NetworkIdentity netIdentity)) return;

            if (this.netId == netIdentity.netId) return;

            netIdentity.GetComponent<ConnectionInfo>().RpcPlayerSitdown();
        }

        [Command(channel = 5)]
        public void CmdSetPlayerSitting(int playerId, bool isSitting)
        {
            _logger.DebugLog("MultiplayerPlayerUpdater::CmdSetPlayerSitting called on server");

            if (!_multiplayerManager.PlayerForScreen.TryGetValue(playerId, out NetworkIdentity netIdentity)) return;

            if (this.netId == netIdentity.netId) return;

            netIdentity.GetComponent<ConnectionInfo>().RpcSetSitdown(isSitting);
        }

        /// <summary>
        /// The potion id and workTime are forwarded unchanged. Nothing here checks that workTime is
        /// positive.
        /// </summary>
        [Command(channel = 5)]
        public void CmdSetPlayerTrank(string potionId, float workTime, int playerId)
        {
            _logger.DebugLog("MultiplayerPlayerUpdater::CmdSetPlayerTrank called on server");

            if (!_multiplayerManager.PlayerForScreen.TryGetValue(playerId, out NetworkIdentity netIdentity)) return;

            if (this.netId == netIdentity.netId) return;

            netIdentity.GetComponent<ConnectionInfo>().RpcSetTrank(potionId, workTime);
        }

        /// <summary>
        /// The trace position travels as two ints plus the location int, not as a Vector2.
        /// </summary>
        [Command(channel = 5)]
        public void CmdLeaveTrace(int playerId, int location, int x, int y)
        {
            _logger.DebugLog("MultiplayerPlayerUpdater::CmdLeaveTrace called on server");

            if (!_multiplayerManager.PlayerForScreen.TryGetValue(playerId, out NetworkIdentity netIdentity)) return;

            if (this.netId == netIdentity.netId) return;

            netIdentity.GetComponent<ConnectionInfo>().RpcLeaveTrace(location, x, y);
        }

        /// <summary>
        /// Chest events go to the player returned by GetMasterClient(senderId), not to the sender,
        /// and senderId still travels in the Rpc arguments. If that master client's identity is
        /// this updater's own object, nothing is sent.
        /// </summary>
        [Command(channel = 5)]
        public void CmdCloseChest(int senderId, int location, int chestId, bool close)
        {
            _logger.DebugLog("MultiplayerPlayerUpdater::CmdCloseChest called on server");

            int playerId = _multiplayerManager.GetMasterClient(senderId);
            if (!_multiplayerManager.PlayerForScreen.TryGetValue(playerId, out NetworkIdentity netIdentity)) return;

            if (this.netId == netIdentity.netId) return;

            netIdentity.GetComponent<ConnectionInfo>().RpcCloseChest(senderId, location, chestId, close);
        }


        /// <summary>
        /// This uses the same routing as CmdCloseChest. The storage, cell and pack ids are
        /// forwarded to the master client's ConnectionInfo.
        /// </summary>
        [Command(channel = 5)]
        public void CmdInventoryCellEvent(int senderId, int storageId, int cellId, string packId)
        {
            _logger.DebugLog("MultiplayerPlayerUpdater::CmdInventoryCellEvent called on server");

            int playerId = _multiplayerManager.GetMasterClient(senderId);
            if (!_multiplayerManager.PlayerForScreen.TryGetValue(playerId, out NetworkIdentity netIdentity)) return;

            if (this.netId == netIdentity.netId)
                return;

            netIdentity.GetComponent<ConnectionInfo>().RpcInventoryCellOperation(senderId, storageId, cellId, packId);
        }

        /// <summary>
        /// The target is found from senderId, and only floorId is passed to that identity's
        /// PlayerController.
        /// </summary>
        [Command(channel = 5)]
        public void CmdOnChangeFloor(int playerId, int floorId, int senderId)
        {
            _logger.DebugLog("MultiplayerPlayerUpdater::CmdOnChangeFloor called on server");

            if (!_multiplayerManager.PlayerForScreen.TryGetValue(senderId, out NetworkIdentity netIdentity)) return;

            if (this.netId == netIdentity.netId) return;

            netIdentity.GetComponent<PlayerController>().RpcChangeFloor(floorId);
        }

        /// <summary>
        /// The target is the sender's identity. playerId and isOwner are passed as the payload of
        /// RpcUpdateSceneOwner on that ConnectionInfo.
        /// </summary>
        [Command(channel = 5)]
        public void CmdUpdateSceneOwner(int senderId, int playerId, bool isOwner)
        {
            _logger.DebugLog("MultiplayerPlayerUpdater::CmdUpdateSceneOwner called on server");

            if (!_multiplayerManager.PlayerForScreen.TryGetValue(senderId, out NetworkIdentity netIdentity)) return;

            if (this.netId == netIdentity.netId) return;

            netIdentity.GetComponent<ConnectionInfo>().RpcUpdateSceneOwner(playerId, isOwner);
        }

        /// <summary>
        /// playerId serves both as the lookup key and as part of the Rpc payload, alongside the
        /// floor value.
        /// </summary>
        [Command(channel = 5)]
        public void CmdUpdatePlayerFloor(int playerId, int floor)
        {
            _logger.DebugLog("MultiplayerPlayerUpdater::CmdUpdatePlayerFloor called on server");

            if (!_multiplayerManager.PlayerForScreen.TryGetValue(playerId, out NetworkIdentity netIdentity)) return;

            if (this.netId == netIdentity.netId) return;

            netIdentity.GetComponent<ConnectionInfo>().RpcUpdatePlayerFloor(playerId, floor);
        }

        /// <summary>
        /// The bot land commands skip the id lookup and use the controller from
        /// GetPlayerController. The cast gives null when that controller is not a PlayerController,
        /// and comparing netId with null is false, so the Rpc still goes out in that case.
        /// </summary>
        [Command(channel = 5)]
        public void CmdBotAddLand(int bot_id, int land_id)
        {
            _logger.DebugLog("MultiplayerPlayerUpdater::CmdBotAddLand called on server");

            var controller = _multiplayerManager.GetPlayerController();

            if (this.netId == (controller as PlayerController)?.netId) return;

            // The arguments go land id first and bot id second, the reverse of this command's own
            // parameter order.
            controller.RpcAddLand(land_id, bot_id);
        }

        /// <summary>
        /// This mirrors CmdBotAddLand, with the same controller, the same self-check and the same
        /// land-then-bot argument order, but calls RpcRemoveLand.
        /// </summary>
        [Command(channel = 5)]
        public void CmdBotRemoveLand(int bot_id, int land_id)
        {
            _logger.DebugLog("MultiplayerPlayerUpdater::CmdBotRemoveLand called on server");

            var controller = _multiplayerManager.GetPlayerController();

            if (this.netId == (controller as PlayerController)?.netId) return;

            controller.RpcRemoveLand(land_id, bot_id);
        }

        /// <summary>
        /// Player land additions go through the player's ConnectionInfo, not the controller used by
        /// the bot variant. The land id again comes before the player id.
        /// </summary>
        [Command(channel = 5)]
        public void CmdAddLand(int player_id, int land_id)
        {
            _logger.DebugLog("MultiplayerPlayerUpdater::CmdAddLand called on server");

            if (!_multiplayerManager.PlayerForScreen.TryGetValue(player_id, out NetworkIdentity netIdentity)) return;

            if (this.netId == netIdentity.netId) return;

            netIdentity.GetComponent<ConnectionInfo>().RpcAddLand(land_id, player_id);
        }
    }
}
