/*
 * Server-side senders for client RPCs on a UNet NetworkBehaviour. Each public method first checks
 * that a server is running. It then builds one RPC message by hand and passes it to
 * SendRPCInternal. Every message has the same opening: a two-short header, the packed kRpc
 * constant that picks the remote handler, and this object's netId. The call's arguments follow, in
 * a fixed order per method. On a client each method only logs an error and sends nothing. Each
 * call builds its own NetworkWriter and shares no state beyond the kRpc constants, so calls may
 * come in any order, but each byte layout must match what its receiving handler reads.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace Quavetro.Game.Utils {
	public partial class MultiplayerPlayerUpdater : NetworkBehaviour {
		/// <summary>
		/// Sends the storyline-continue RPC with a player id, a storyline id and a message id. The
		/// ushort storyLineId widens to uint before packing, so every value fits unchanged; for
		/// example, 65535 is sent as 65535.
		/// </summary>
		public void CallRpcContinueStoryline(int playerId, ushort storyLineId, string messageId) {
			// NetworkServer.active is false on a pure client, so a client never builds or sends
			// the message; the error log is the only effect and nothing is thrown.
			if (!NetworkServer.active) {
				Debug.LogError("RPC Function RpcContinueStoryline called on client.");
			} else {
				// A fresh writer per call keeps each message self-contained; nothing is buffered
				// or reused across calls.
				NetworkWriter networkWriter = new NetworkWriter();
				// Header: the zero short reserves the length slot that the send path fills in, and
				// 2 is the UNet message type for RPCs (MsgType.Rpc). Both shorts must come first
				// and in this order, or the message cannot be parsed.
				networkWriter.Write((short)0);
				networkWriter.Write((short)2);
				// The kRpc value selects which handler runs on the clients. Packed encoding takes
				// one to five bytes depending on the value.
				networkWriter.WritePackedUInt32((uint)kRpcRpcContinueStoryline);
				// netId tells clients which networked object the RPC targets, and so which
				// instance of this component receives it.
				networkWriter.Write(GetComponent<NetworkIdentity>().netId);
				// Ints go out as packed uints. A playerId of 7 takes one byte, while -1 becomes
				// 4294967295 and takes five; the reader has to cast back to int to recover the
				// sign.
				networkWriter.WritePackedUInt32((uint)playerId);
				networkWriter.WritePackedUInt32((uint)storyLineId);
				// The string is written last, so it is also read last; moving any write changes
				// the wire layout for the handler.
				networkWriter.Write(messageId);
				// Channel index 0 is used by every sender in this class. The name string labels
				// the send, while the kRpc value written above does the routing.
				SendRPCInternal(networkWriter, 0, "RpcContinueStoryline");
			}
		}

		/// <summary>
		/// Same layout as the storyline RPC: player id, a ushort widened to uint (here a mailbox
		/// id), then the message string. Only the kRpc constant points it at a different handler.
		/// </summary>
		public void CallRpcMailBoxCreateLetter(int playerId, ushort mailboxId, string messageId) {
			if (!NetworkServer.active) {
				Debug.LogError("RPC Function RpcMailBoxCreateLetter called on client.");
			} else {
				NetworkWriter networkWriter = new NetworkWriter();
				networkWriter.Write((short)0);
				networkWriter.Write((short)2);
				networkWriter.WritePackedUInt32((uint)kRpcRpcMailBoxCreateLetter);
				networkWriter.Write(GetComponent<NetworkIdentity>().netId);
				networkWriter.WritePackedUInt32((uint)playerId);
				networkWriter.WritePackedUInt32((uint)mailboxId);
				networkWriter.Write(messageId);
				SendRPCInternal(networkWriter, 0, "RpcMailBoxCreateLetter");
			}
		}

		/// <summary>
		/// Matches the create-letter RPC byte for byte except for the handler constant, so on the
		/// wire the two can only be told apart by that value.
		/// </summary>
		public void CallRpcMailBoxDestroyLetter(int playerId, ushort mailboxId, string messageId) {
			if (!NetworkServer.active) {
				Debug.LogError("RPC Function RpcMailBoxDestroyLetter called on client.");
			} else {
				NetworkWriter networkWriter = new NetworkWriter();
				networkWriter.Write((short)0);
				networkWriter.Write((short)2);
				networkWriter.WritePackedUInt32((uint)kRpcRpcMailBoxDestroyLetter);
				networkWriter.Write(GetComponent<NetworkIdentity>().netId);
				networkWriter.WritePackedUInt32((uint)playerId);
				networkWriter.WritePackedUInt32((uint)mailboxId);
				networkWriter.Write(messageId);
				SendRPCInternal(networkWriter, 0, "RpcMailBoxDestroyLetter");
			}
		}

		/// <summary>
		/// Only a player id and a message id follow the header; unlike the two similar senders
		/// above, there is no storyline or mailbox id between them.
		/// </summary>
		public void CallRpcStoryTellerContinue(int playerId, string messageId) {
			if (!NetworkServer.active) {
				Debug.LogError("RPC Function RpcStoryTellerContinue called on client.");
			} else {
				NetworkWriter networkWriter = new NetworkWriter();
				networkWriter.Write((short)0);
				networkWriter.Write((short)2);
				networkWriter.WritePackedUInt32((uint)kRpcRpcStoryTellerContinue);
				networkWriter.Write(GetComponent<NetworkIdentity>().netId);
				networkWriter.WritePackedUInt32((uint)playerId);
				networkWriter.Write(messageId);
				SendRPCInternal(networkWriter, 0, "RpcStoryTellerContinue");
			}
		}

		/// <summary>
		/// Two packed ints follow the header. A negative creature id costs five bytes, like the
		/// negative playerId example in the first sender.
		/// </summary>
		public void CallRpcKillCreature(int playerId, int creatureId) {
			if (!NetworkServer.active) {
				Debug.LogError("RPC Function RpcKillCreature called on client.");
			} else {
				NetworkWriter networkWriter = new NetworkWriter();
				networkWriter.Write((short)0);
				networkWriter.Write((short)2);
				networkWriter.WritePackedUInt32((uint)kRpcRpcKillCreature);
				networkWriter.Write(GetComponent<NetworkIdentity>().netId);
				networkWriter.WritePackedUInt32((uint)playerId);
				networkWriter.WritePackedUInt32((uint)creatureId);
				SendRPCInternal(networkWriter, 0, "RpcKillCreature");
			}
		}

		/// <summary>
		/// The time value is the only field after the header and carries no player id. It is packed
		/// like the ids, so a time of 100 takes one byte, while larger values grow up to five
		/// bytes.
		/// </summary>
		public void CallRpcSyncTime(int currentTime) {
			if (!NetworkServer.active) {
				Debug.LogError("RPC Function RpcSyncTime called on client.");
			} else {
				NetworkWriter networkWriter = new NetworkWriter();
				networkWriter.Write((short)0);
				networkWriter.Write((short)2);
				networkWriter.WritePackedUInt32((uint)kRpcRpcSyncTime);
				networkWriter.Write(GetComponent<NetworkIdentity>().netId);
				networkWriter.WritePackedUInt32((uint)currentTime);
				SendRPCInternal(networkWriter, 0, "RpcSyncTime");
			}
		}

		/// <summary>
		/// Sends the new and previous location as packed ints, then the position. The writer stores
		/// the Vector2 as two floats, x then y, for eight bytes in all.
		/// </summary>
		public void CallRpcSceneLeave(int playerId, int location, int prevLocation, Vector2 position) {
			if (!NetworkServer.active) {
				Debug.LogError("RPC Function RpcSceneLeave called on client.");
			} else {
				NetworkWriter networkWriter = new NetworkWriter();
				networkWriter.Write((short)0);
				networkWriter.Write((short)2);
				networkWriter.WritePackedUInt32((uint)kRpcRpcSceneLeave);
				networkWriter.Write(GetComponent<NetworkIdentity>().netId);
				networkWriter.WritePackedUInt32((uint)playerId);
				networkWriter.WritePackedUInt32((uint)location);
				networkWriter.WritePackedUInt32((uint)prevLocation);
				networkWriter.Write(position);
				SendRPCInternal(networkWriter, 0, "RpcSceneLeave");
			}
		}

		/// <summary>
		/// Like the scene-leave message but without prevLocation, so the receiver reads three
		/// fields after the header: player, location, position.
		/// </summary>
		public void CallRpcSceneEnter(int playerId, int location, Vector2 position) {
			if (!NetworkServer.active) {
				Debug.LogError("RPC Function RpcSceneEnter called on client.");
			} else {
				NetworkWriter networkWriter = new NetworkWriter();
				networkWriter.Write((short)0);
				networkWriter.Write((short)2);
				networkWriter.WritePackedUInt32((uint)kRpcRpcSceneEnter);
				networkWriter.Write(GetComponent<NetworkIdentity>().netId);
				networkWriter.WritePackedUInt32((uint)playerId);
				networkWriter.WritePackedUInt32((uint)location);
				networkWriter.Write(position);
				SendRPCInternal(networkWriter, 0, "RpcSceneEnter");
			}
		}

		/// <summary>
		/// begin, end and speed are raw 4-byte floats, not packed, so the part after the player id
		/// is always twelve bytes whatever the values.
		/// </summary>
		public void CallRpcPlayerMoveStart(int playerId, float begin, float end, float speed) {
			if (!NetworkServer.active) {
				Debug.LogError("RPC Function RpcPlayerMoveStart called on client.");
			} else {
				NetworkWriter networkWriter = new NetworkWriter();
				networkWriter.Write((short)0);
				networkWriter.Write((short)2);
				networkWriter.WritePackedUInt32((uint)kRpcRpcPlayerMoveStart);
				networkWriter.Write(GetComponent<NetworkIdentity>().netId);
				networkWriter.WritePackedUInt32((uint)playerId);
				networkWriter.Write(begin);
				networkWriter.Write(end);
				networkWriter.Write(speed);
				SendRPCInternal(networkWriter, 0, "RpcPlayerMoveStart");
			}
		}

		/// <summary>
		/// Writes the player id, then a Vector2. The set-position and soul move-stop senders use
		/// this same shape and differ only in the kRpc constant.
		/// </summary>
		public void CallRpcPlayerMoveStop(int playerId, Vector2 position) {
			if (!NetworkServer.active) {
				Debug.LogError("RPC Function RpcPlayerMoveStop called on client.");
			} else {
				NetworkWriter networkWriter = new NetworkWriter();
				networkWriter.Write((short)0);
				networkWriter.Write((short)2);
				networkWriter.WritePackedUInt32((uint)kRpcRpcPlayerMoveStop);
				networkWriter.Write(GetComponent<NetworkIdentity>().netId);
				networkWriter.WritePackedUInt32((uint)playerId);
				networkWriter.Write(position);
				SendRPCInternal(networkWriter, 0, "RpcPlayerMoveStop");
			}
		}

		/// <summary>
		/// Each bool takes one byte, written as loop and then flip. Both are bool, so swapping them
		/// at a call site would silently swap their meaning on the wire.
		/// </summary>
		public void CallRpcPlayerAnimationStart(int playerId, int animationId, bool loop, bool flip) {
			if (!NetworkServer.active) {
				Debug.LogError("RPC Function RpcPlayerAnimationStart called on client.");
			} else {
				NetworkWriter networkWriter = new NetworkWriter();
				networkWriter.Write((short)0);
				networkWriter.Write((short)2);
				networkWriter.WritePackedUInt32((uint)kRpcRpcPlayerAnimationStart);
				networkWriter.Write(GetComponent<NetworkIdentity>().netId);
				networkWriter.WritePackedUInt32((uint)playerId);
				networkWriter.WritePackedUInt32((uint)animationId);
				networkWriter.Write(loop);
				networkWriter.Write(flip);
				SendRPCInternal(networkWriter, 0, "RpcPlayerAnimationStart");
			}
		}

		/// <summary>
		/// A single bool follows the player id, making this one of the smallest payloads in the
		/// class.
		/// </summary>
		public void CallRpcPlayerFlip(int playerId, bool flipLeft) {
			if (!NetworkServer.active) {
				Debug.LogError("RPC Function RpcPlayerFlip called on client.");
			} else {
				NetworkWriter networkWriter = new NetworkWriter();
				networkWriter.Write((short)0);
				networkWriter.Write((short)2);
				networkWriter.WritePackedUInt32((uint)kRpcRpcPlayerFlip);
				networkWriter.Write(GetComponent<NetworkIdentity>().netId);
				networkWriter.WritePackedUInt32((uint)playerId);
				networkWriter.Write(flipLeft);
				SendRPCInternal(networkWriter, 0, "RpcPlayerFlip");
			}
		}

		/// <summary>
		/// Here weaponSlotId is written before playerId, the reverse of the player-first order most
		/// senders in this class use. The handler reads them in this order too.
		/// </summary>
		public void CallRpcOnWeaponChange(int weaponSlotId, int playerId) {
			if (!NetworkServer.active) {
				Debug.LogError("RPC Function RpcOnWeaponChange called on client.");
			} else {
				NetworkWriter networkWriter = new NetworkWriter();
				networkWriter.Write((short)0);
				networkWriter.Write((short)2);
				networkWriter.WritePackedUInt32((uint)kRpcRpcOnWeaponChange);
				networkWriter.Write(GetComponent<NetworkIdentity>().netId);
				networkWriter.WritePackedUInt32((uint)weaponSlotId);
				networkWriter.WritePackedUInt32((uint)playerId);
				SendRPCInternal(networkWriter, 0, "RpcOnWeaponChange");
			}
		}

		/// <summary>
		/// The bullet string comes first, then the two points as four separate floats, then
		/// location and player id packed. For example, a shot from (1,2) to (3,4) writes the floats
		/// 1, 2, 3, 4 in that order.
		/// </summary>
		public void CallRpcRangedWeaponShot(string bullet_id, float x0, float y0, float x1, float y1, int location, int playerId) {
			if (!NetworkServer.active) {
				Debug.LogError("RPC Function RpcRangedWeaponShot called on client.");
			} else {
				NetworkWriter networkWriter = new NetworkWriter();
				networkWriter.Write((short)0);
				networkWriter.Write((short)2);
				networkWriter.WritePackedUInt32((uint)kRpcRpcRangedWeaponShot);
				networkWriter.Write(GetComponent<NetworkIdentity>().netId);
				networkWriter.Write(bullet_id);
				networkWriter.Write(x0);
				networkWriter.Write(y0);
				networkWriter.Write(x1);
				networkWriter.Write(y1);
				networkWriter.WritePackedUInt32((uint)location);
				networkWriter.WritePackedUInt32((uint)playerId);
				SendRPCInternal(networkWriter, 0, "RpcRangedWeaponShot");
			}
		}

		/// <summary>
		/// Carries the same kind of data as the ranged shot, but as two Vector2 values. Each point
		/// serialises as two floats, so the bytes line up with x0, y0, x1, y1; only the kRpc
		/// constant differs.
		/// </summary>
		public void CallRpcCastleWeaponShot(string bullet_id, Vector2 pos0, Vector2 pos1, int location, int playerId) {
			if (!NetworkServer.active) {
				Debug.LogError("RPC Function RpcCastleWeaponShot called on client.");
			} else {
				NetworkWriter networkWriter = new NetworkWriter();
				networkWriter.Write((short)0);
				networkWriter.Write((short)2);
				networkWriter.WritePackedUInt32((uint)kRpcRpcCastleWeaponShot);
				networkWriter.Write(GetComponent<NetworkIdentity>().netId);
				networkWriter.Write(bullet_id);
				networkWriter.Write(pos0);
				networkWriter.Write(pos1);
				networkWriter.WritePackedUInt32((uint)location);
				networkWriter.WritePackedUInt32((uint)playerId);
				SendRPCInternal(networkWriter, 0, "RpcCastleWeaponShot");
			}
		}

		/// <summary>
		/// Player id, then a Vector2: the same shape as the move-stop message, routed to its own
		/// handler.
		/// </summary>
		public void CallRpcPlayerSetPosition(int playerId, Vector2 position) {
			if (!NetworkServer.active) {
				Debug.LogError("RPC Function RpcPlayerSetPosition called on client.");
			} else {
				NetworkWriter networkWriter = new NetworkWriter();
				networkWriter.Write((short)0);
				networkWriter.Write((short)2);
				networkWriter.WritePackedUInt32((uint)kRpcRpcPlayerSetPosition);
				networkWriter.Write(GetComponent<NetworkIdentity>().netId);
				networkWriter.WritePackedUInt32((uint)playerId);
				networkWriter.Write(position);
				SendRPCInternal(networkWriter, 0, "RpcPlayerSetPosition");
			}
		}

		/// <summary>
		/// Header plus one packed player id; there is no other payload.
		/// </summary>
		public void CallRpcPlayerSoulHide(int playerId) {
			if (!NetworkServer.active) {
				Debug.LogError("RPC Function RpcPlayerSoulHide called on client.");
			} else {
				NetworkWriter networkWriter = new NetworkWriter();
				networkWriter.Write((short)0);
				networkWriter.Write((short)2);
				networkWriter.WritePackedUInt32((uint)kRpcRpcPlayerSoulHide);
				networkWriter.Write(GetComponent<NetworkIdentity>().netId);
				networkWriter.WritePackedUInt32((uint)playerId);
				SendRPCInternal(networkWriter, 0, "RpcPlayerSoulHide");
			}
		}

		/// <summary>
		/// Like the player move start but without speed, so there are exactly two floats (eight
		/// bytes) after the id.
		/// </summary>
		public void CallRpcPlayerSoulMoveStart(int playerId, float begin, float end) {
			if (!NetworkServer.active) {
				Debug.LogError("RPC Function RpcPlayerSoulMoveStart called on client.");
			} else {
				NetworkWriter networkWriter = new NetworkWriter();
				networkWriter.Write((short)0);
				networkWriter.Write((short)2);
				networkWriter.WritePackedUInt32((uint)kRpcRpcPlayerSoulMoveStart);
				networkWriter.Write(GetComponent<NetworkIdentity>().netId);
				networkWriter.WritePackedUInt32((uint)playerId);
				networkWriter.Write(begin);
				networkWriter.Write(end);
				SendRPCInternal(networkWriter, 0, "RpcPlayerSoulMoveStart");
			}
		}

		/// <summary>
		/// Same shape as the player move stop; only its kRpc value routes it to the soul handler.
		/// </summary>
		public void CallRpcPlayerSoulMoveStop(int playerId, Vector2 position) {
			if (!NetworkServer.active) {
				Debug.LogError("RPC Function RpcPlayerSoulMoveStop called on client.");
			} else {
				NetworkWriter networkWriter = new NetworkWriter();
				networkWriter.Write((short)0);
				networkWriter.Write((short)2);
				networkWriter.WritePackedUInt32((uint)kRpcRpcPlayerSoulMoveStop);
				networkWriter.Write(GetComponent<NetworkIdentity>().netId);
				networkWriter.WritePackedUInt32((uint)playerId);
				networkWriter.Write(position);
				SendRPCInternal(networkWriter, 0, "RpcPlayerSoulMoveStop");
			}
		}

		/// <summary>
		/// The bot senders append senderId last, after the bot's own fields. Here the two bools sit
		/// between animationId and senderId.
		/// </summary>
		public void CallRpcBotAnimationStart(int botId, int animationId, bool animationLoop, bool animationFlip, int senderId) {
			if (!NetworkServer.active) {
				Debug.LogError("RPC Function RpcBotAnimationStart called on client.");
			} else {
				NetworkWriter networkWriter = new NetworkWriter();
				networkWriter.Write((short)0);
				networkWriter.Write((short)2);
				networkWriter.WritePackedUInt32((uint)kRpcRpcBotAnimationStart);
				networkWriter.Write(GetComponent<NetworkIdentity>().netId);
				networkWriter.WritePackedUInt32((uint)botId);
				networkWriter.WritePackedUInt32((uint)animationId);
				networkWriter.Write(animationLoop);
				networkWriter.Write(animationFlip);
				networkWriter.WritePackedUInt32((uint)senderId);
				SendRPCInternal(networkWriter, 0, "RpcBotAnimationStart");
			}
		}

		/// <summary>
		/// Order on the wire: botId, begin, end, speed, animationId, senderId. The floats stay raw
		/// while the ints are packed, so the message length changes only with the int values.
		/// </summary>
		public void CallRpcBotMoveStart(int botId, float begin, float end, float speed, int animationId, int senderId) {
			if (!NetworkServer.active) {
				Debug.LogError("RPC Function RpcBotMoveStart called on client.");
			} else {
				NetworkWriter networkWriter = new NetworkWriter();
				networkWriter.Write((short)0);
				networkWriter.Write((short)2);
				networkWriter.WritePackedUInt32((uint)kRpcRpcBotMoveStart);
				networkWriter.Write(GetComponent<NetworkIdentity>().netId);
				networkWriter.WritePackedUInt32((uint)botId);
				networkWriter.Write(begin);
				networkWriter.Write(end);
				networkWriter.Write(speed);
				networkWriter.WritePackedUInt32((uint)animationId);
				networkWriter.WritePackedUInt32((uint)senderId);
				SendRPCInternal(networkWriter, 0, "RpcBotMoveStart");
			}
		}

		/// <summary>
		/// Carries a single target float instead of a begin/end pair, followed by speed and then
		/// the sender id.
		/// </summary>
		public void CallRpcBotOfflineMoveStart(int botId, float target, float speed, int senderId) {
			if (!NetworkServer.active) {
				Debug.LogError("RPC Function RpcBotOfflineMoveStart called on client.");
			} else {
				NetworkWriter networkWriter = new NetworkWriter();
				networkWriter.Write((short)0);
				networkWriter.Write((short)2);
				networkWriter.WritePackedUInt32((uint)kRpcRpcBotOfflineMoveStart);
				networkWriter.Write(GetComponent<NetworkIdentity>().netId);
				networkWriter.WritePackedUInt32((uint)botId);
				networkWriter.Write(target);
				networkWriter.Write(speed);
				networkWriter.WritePackedUInt32((uint)senderId);
				SendRPCInternal(networkWriter, 0, "RpcBotOfflineMoveStart");
			}
		}

		/// <summary>
		/// The position sits between the bot id and senderId, so eight float bytes separate the two
		/// packed ints.
		/// </summary>
		public void CallRpcBotMoveStop(int botId, Vector2 position, int senderId) {
			if (!NetworkServer.active) {
				Debug.LogError("RPC Function RpcBotMoveStop called on client.");
			} else {
				NetworkWriter networkWriter = new NetworkWriter();
				networkWriter.Write((short)0);
				networkWriter.Write((short)2);
				networkWriter.WritePackedUInt32((uint)kRpcRpcBotMoveStop);
				networkWriter.Write(GetComponent<NetworkIdentity>().netId);
				networkWriter.WritePackedUInt32((uint)botId);
				networkWriter.Write(position);
				networkWriter.WritePackedUInt32((uint)senderId);
				SendRPCInternal(networkWriter, 0, "RpcBotMoveStop");
			}
		}

		/// <summary>
		/// Four packed ints: bot, new scene, previous scene, sender. When all four values are
		/// between 0 and 240, the payload after the netId is exactly four bytes.
		/// </summary>
		public void CallRpcBotSceneChange(int botId, int scene, int prevScene, int senderId) {
			if (!NetworkServer.active) {
				Debug.LogError("RPC Function RpcBotSceneChange called on client.");
			} else {
				NetworkWriter networkWriter = new NetworkWriter();
				networkWriter.Write((short)0);
				networkWriter.Write((short)2);
				networkWriter.WritePackedUInt32((uint)kRpcRpcBotSceneChange);
				networkWriter.Write(GetComponent<NetworkIdentity>().netId);
				networkWriter.WritePackedUInt32((uint)botId);
				networkWriter.WritePackedUInt32((uint)scene);
				networkWriter.WritePackedUInt32((uint)prevScene);
				networkWriter.WritePackedUInt32((uint)senderId);
				SendRPCInternal(networkWriter, 0, "RpcBotSceneChange");
			}
		}

		/// <summary>
		/// Only the player id is sent. The sitdown-fail and soul-hide messages share this shape, so
		/// only the kRpc value distinguishes them.
		/// </summary>
		public void CallRpcPlayerSitdownAction(int playerId) {
			if (!NetworkServer.active) {
				Debug.LogError("RPC Function RpcPlayerSitdownAction called on client.");
			} else {
				NetworkWriter networkWriter = new NetworkWriter();
				networkWriter.Write((short)0);
				networkWriter.Write((short)2);
				networkWriter.WritePackedUInt32((uint)kRpcRpcPlayerSitdownAction);
				networkWriter.Write(GetComponent<NetworkIdentity>().netId);
				networkWriter.WritePackedUInt32((uint)playerId);
				SendRPCInternal(networkWriter, 0, "RpcPlayerSitdownAction");
			}
		}

		public void CallRpcPlayerSitdownFail(int playerId) {
			if (!NetworkServer.active) {
				Debug.LogError("RPC Function RpcPlayerSitdownFail called on client.");
			} else {
				NetworkWriter networkWriter = new NetworkWriter();
				networkWriter.Write((short)0);
				networkWriter.Write((short)2);
				networkWriter.WritePackedUInt32((uint)kRpcRpcPlayerSitdownFail);
				networkWriter.Write(GetComponent<NetworkIdentity>().netId);
				networkWriter.WritePackedUInt32((uint)playerId);
				SendRPCInternal(networkWriter, 0, "RpcPlayerSitdownFail");
			}
		}

		/// <summary>
		/// Sends the sitting state as a single bool after the player id.
		/// </summary>
		public void CallRpcSetPlayerSitting(int playerId, bool isSitting) {
			if (!NetworkServer.active) {
				Debug.LogError("RPC Function RpcSetPlayerSitting called on client.");
			} else {
				NetworkWriter networkWriter = new NetworkWriter();
				networkWriter.Write((short)0);
				networkWriter.Write((short)2);
				networkWriter.WritePackedUInt32((uint)kRpcRpcSetPlayerSitting);
				networkWriter.Write(GetComponent<NetworkIdentity>().netId);
				networkWriter.WritePackedUInt32((uint)playerId);
				networkWriter.Write(isSitting);
				SendRPCInternal(networkWriter, 0, "RpcSetPlayerSitting");
			}
		}

		/// <summary>
		/// The potion string and the float work time come before the player id, unlike the id-first
		/// senders; the handler must read string, float, then the packed int.
		/// </summary>
		public void CallRpcSetPlayerTrank(string potionId, float workTime, int playerId) {
			if (!NetworkServer.active) {
				Debug.LogError("RPC Function RpcSetPlayerTrank called on client.");
			} else {
				NetworkWriter networkWriter = new NetworkWriter();
				networkWriter.Write((short)0);
				networkWriter.Write((short)2);
				networkWriter.WritePackedUInt32((uint)kRpcRpcSetPlayerTrank);
				networkWriter.Write(GetComponent<NetworkIdentity>().netId);
				networkWriter.Write(potionId);
				networkWriter.Write(workTime);
				networkWriter.WritePackedUInt32((uint)playerId);
				SendRPCInternal(networkWriter, 0, "RpcSetPlayerTrank");
			}
		}

		/// <summary>
		/// x and y are ints sent through the packed uint path, so a negative coordinate costs five
		/// bytes and needs a cast back on read. For example, x = -3 is sent as 4294967293.
		/// </summary>
		public void CallRpcLeaveTrace(int playerId, int location, int x, int y) {
			if (!NetworkServer.active) {
				Debug.LogError("RPC Function RpcLeaveTrace called on client.");
			} else {
				NetworkWriter networkWriter = new NetworkWriter();
				networkWriter.Write((short)0);
				networkWriter.Write((short)2);
				networkWriter.WritePackedUInt32((uint)kRpcRpcLeaveTrace);
				networkWriter.Write(GetComponent<NetworkIdentity>().netId);
				networkWriter.WritePackedUInt32((uint)playerId);
				networkWriter.WritePackedUInt32((uint)location);
				networkWriter.WritePackedUInt32((uint)x);
				networkWriter.WritePackedUInt32((uint)y);
				SendRPCInternal(networkWriter, 0, "RpcLeaveTrace");
			}
		}

		/// <summary>
		/// The only sender in this class with no packed int: a string id and a bool follow the
		/// header directly.
		/// </summary>
		public void CallRpcDeletePlayer(string steamId, bool banned) {
			if (!NetworkServer.active) {
				Debug.LogError("RPC Function RpcDeletePlayer called on client.");
			} else {
				NetworkWriter networkWriter = new NetworkWriter();
				networkWriter.Write((short)0);
				networkWriter.Write((short)2);
				networkWriter.WritePackedUInt32((uint)kRpcRpcDeletePlayer);
				networkWriter.Write(GetComponent<NetworkIdentity>().netId);
				networkWriter.Write(steamId);
				networkWriter.Write(banned);
				SendRPCInternal(networkWriter, 0, "RpcDeletePlayer");
			}
		}

		/// <summary>
		/// senderId comes first here, followed by location, chest id and the close flag.
		/// </summary>
		public void CallRpcCloseChest(int senderId, int location, int chestId, bool close) {
			if (!NetworkServer.active) {
				Debug.LogError("RPC Function RpcCloseChest called on client.");
			} else {
				NetworkWriter networkWriter = new NetworkWriter();
				networkWriter.Write((short)0);
				networkWriter.Write((short)2);
				networkWriter.WritePackedUInt32((uint)kRpcRpcCloseChest);
				networkWriter.Write(GetComponent<NetworkIdentity>().netId);
				networkWriter.WritePackedUInt32((uint)senderId);
				networkWriter.WritePackedUInt32((uint)location);
				networkWriter.WritePackedUInt32((uint)chestId);
				networkWriter.Write(close);
				SendRPCInternal(networkWriter, 0, "RpcCloseChest");
			}
		}

		/// <summary>
		/// Three packed ints, then the pack id string last.
		/// </summary>
		public void CallRpcInventoryCellEvent(int senderId, int storageId, int cellId, string packId) {
			if (!NetworkServer.active) {
				Debug.LogError("RPC Function RpcInventoryCellEvent called on client.");
			} else {
				NetworkWriter networkWriter = new NetworkWriter();
				networkWriter.Write((short)0);
				networkWriter.Write((short)2);
				networkWriter.WritePackedUInt32((uint)kRpcRpcInventoryCellEvent);
				networkWriter.Write(GetComponent<NetworkIdentity>().netId);
				networkWriter.WritePackedUInt32((uint)senderId);
				networkWriter.WritePackedUInt32((uint)storageId);
				networkWriter.WritePackedUInt32((uint)cellId);
				networkWriter.Write(packId);
				SendRPCInternal(networkWriter, 0, "RpcInventoryCellEvent");
			}
		}

		/// <summary>
		/// playerId, floorId and senderId are sent as packed ints, in that order.
		/// </summary>
		public void CallRpcOnChangeFloor(int playerId, int floorId, int senderId) {
			if (!NetworkServer.active) {
				Debug.LogError("RPC Function RpcOnChangeFloor called on client.");
			} else {
				NetworkWriter networkWriter = new NetworkWriter();
				networkWriter.Write((short)0);
				networkWriter.Write((short)2);
				networkWriter.WritePackedUInt32((uint)kRpcRpcOnChangeFloor);
				networkWriter.Write(GetComponent<NetworkIdentity>().netId);
				networkWriter.WritePackedUInt32((uint)playerId);
				networkWriter.WritePackedUInt32((uint)floorId);
				networkWriter.WritePackedUInt32((uint)senderId);
				SendRPCInternal(networkWriter, 0, "RpcOnChangeFloor");
			}
		}

		/// <summary>
		/// senderId first, then playerId, then the owner flag. The floor-change sender puts
		/// senderId last instead, so the two orders must not be mixed up.
		/// </summary>
		public void CallRpcUpdateSceneOwner(int senderId, int playerId, bool isOwner) {
			if (!NetworkServer.active) {
				Debug.LogError("RPC Function RpcUpdateSceneOwner called on client.");
			} else {
				NetworkWriter networkWriter = new NetworkWriter();
				networkWriter.Write((short)0);
				networkWriter.Write((short)2);
				networkWriter.WritePackedUInt32((uint)kRpcRpcUpdateSceneOwner);
				networkWriter.Write(GetComponent<NetworkIdentity>().netId);
				networkWriter.WritePackedUInt32((uint)senderId);
				networkWriter.WritePackedUInt32((uint)playerId);
				networkWriter.Write(isOwner);
				SendRPCInternal(networkWriter, 0, "RpcUpdateSceneOwner");
			}
		}

		/// <summary>
		/// Two packed ints; unlike the floor-change message, there is no sender id.
		/// </summary>
		public void CallRpcUpdatePlayerFloor(int playerId, int floor) {
			if (!NetworkServer.active) {
				Debug.LogError("RPC Function RpcUpdatePlayerFloor called on client.");
			} else {
				NetworkWriter networkWriter = new NetworkWriter();
				networkWriter.Write((short)0);
				networkWriter.Write((short)2);
				networkWriter.WritePackedUInt32((uint)kRpcRpcUpdatePlayerFloor);
				networkWriter.Write(GetComponent<NetworkIdentity>().netId);
				networkWriter.WritePackedUInt32((uint)playerId);
				networkWriter.WritePackedUInt32((uint)floor);
				SendRPCInternal(networkWriter, 0, "RpcUpdatePlayerFloor");
			}
		}

		/// <summary>
		/// The bot land add and remove use the same two-int layout as the player land add and
		/// remove below. All four differ only in their kRpc constant.
		/// </summary>
		public void CallRpcBotAddLand(int bot_id, int land_id) {
			if (!NetworkServer.active) {
				Debug.LogError("RPC Function RpcBotAddLand called on client.");
			} else {
				NetworkWriter networkWriter = new NetworkWriter();
				networkWriter.Write((short)0);
				networkWriter.Write((short)2);
				networkWriter.WritePackedUInt32((uint)kRpcRpcBotAddLand);
				networkWriter.Write(GetComponent<NetworkIdentity>().netId);
				networkWriter.WritePackedUInt32((uint)bot_id);
				networkWriter.WritePackedUInt32((uint)land_id);
				SendRPCInternal(networkWriter, 0, "RpcBotAddLand");
			}
		}

		/// <summary>
		/// Same bytes as the bot add-land message apart from the handler constant.
		/// </summary>
		public void CallRpcBotRemoveLand(int bot_id, int land_id) {
			if (!NetworkServer.active) {
				Debug.LogError("RPC Function RpcBotRemoveLand called on client.");
			} else {
				NetworkWriter networkWriter = new NetworkWriter();
				networkWriter.Write((short)0);
				networkWriter.Write((short)2);
				networkWriter.WritePackedUInt32((uint)kRpcRpcBotRemoveLand);
				networkWriter.Write(GetComponent<NetworkIdentity>().netId);
				networkWriter.WritePackedUInt32((uint)bot_id);
				networkWriter.WritePackedUInt32((uint)land_id);
				SendRPCInternal(networkWriter, 0, "RpcBotRemoveLand");
			}
		}

		/// <summary>
		/// Player counterpart of the bot add-land sender: player id first, then land id.
		/// </summary>
		public void CallRpcAddLand(int player_id, int land_id) {
			if (!NetworkServer.active) {
				Debug.LogError("RPC Function RpcAddLand called on client.");
			} else {
				NetworkWriter networkWriter = new NetworkWriter();
				networkWriter.Write((short)0);
				networkWriter.Write((short)2);
				networkWriter.WritePackedUInt32((uint)kRpcRpcAddLand);
				networkWriter.Write(GetComponent<NetworkIdentity>().netId);
				networkWriter.WritePackedUInt32((uint)player_id);
				networkWriter.WritePackedUInt32((uint)land_id);
				SendRPCInternal(networkWriter, 0, "RpcAddLand");
			}
		}

		/// <summary>
		/// Like the other land senders, it writes the id first and then the land id.
		/// </summary>
		public void CallRpcRemoveLand(int player_id, int land_id) {
			if (!NetworkServer.active) {
				Debug.LogError("RPC Function RpcRemoveLand called on client.");
			} else {
				NetworkWriter networkWriter = new NetworkWriter();
				networkWriter.Write((short)0);
				networkWriter.Write((short)2);
				networkWriter.WritePackedUInt32((uint)kRpcRpcRemoveLand);
				networkWriter.Write(GetComponent<NetworkIdentity>().netId);
				networkWriter.WritePackedUInt32((uint)player_id);
				networkWriter.WritePackedUInt32((uint)land_id);
				SendRPCInternal(networkWriter, 0, "RpcRemoveLand");
			}
		}
	}
}
