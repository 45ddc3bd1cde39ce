/*
 * Sends gameplay commands from this behaviour to the server, and unpacks server-to-client RPC
 * messages into calls on the matching instance method. Each CallCmd method first refuses to run
 * when no client is active. On a host, where this object is also the server, it calls the command
 * method directly. Otherwise it builds a message from a fixed two-short header, the command's id,
 * this object's netId and the arguments, and hands it to SendCommandInternal on channel 0. Each
 * InvokeRpc handler also refuses to run without an active client, then casts the target to this
 * class and reads the arguments in the order the sender wrote them. The order of writes in each
 * wrapper is the wire layout, so it must stay in step with whatever reads it.
 */
using Quavetro.Game.Actors;
using Quavetro.Game.Base;
using Quavetro.Game.Buildings;
using Quavetro.Game.Settings;
using Quavetro.Game.Statistics;
using Quavetro.Game.UI;
using Steamworks;
using Unity;
using UnityEngine;
using UnityEngine.Networking;

namespace Quavetro.Game.Utils
{
    public partial class MultiplayerPlayerUpdater : NetworkBehaviour
    {
		/// <summary>
		/// Asks the server to remove a land entry for a player. The int ids are cast to uint for
		/// packed writing, and the cast keeps all 32 bits. So -1 is sent as 4294967295, and an
		/// (int) cast on the reading side gives back -1, though it takes the longest packed form.
		/// </summary>
		public void CallCmdRemoveLand(int player_id, int land_id)
		{
			// Without an active client there is nothing to send on, so the call only logs and
			// returns; every method in this class opens with this same guard.
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdRemoveLand called on server.");
				return;
			}
			// On a host the server is local, so the command runs at once in-process and no message
			// is built or sent.
			if (base.isServer)
			{
				this.CmdRemoveLand(player_id, land_id);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			// Every wrapper here writes this two-short header identically, followed by the packed
			// command id that tells the receiver which handler to run.
			networkWriter.Write((short)0);
			networkWriter.Write((short)5);
			networkWriter.WritePackedUInt32((uint)MultiplayerPlayerUpdater.kCmdCmdRemoveLand);
			// The netId of the NetworkIdentity on this GameObject tells the receiver which
			// networked object the command targets.
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)player_id);
			networkWriter.WritePackedUInt32((uint)land_id);
			// All commands here go out on channel 0, and the command's name travels alongside the
			// message.
			base.SendCommandInternal(networkWriter, 0, "CmdRemoveLand");
		}

		/// <summary>
		/// Requests removal of a player identified by a string id, together with a banned flag.
		/// </summary>
		public void CallCmdDeletePlayer(string steamId, bool banned)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdDeletePlayer called on server.");
				return;
			}
			if (base.isServer)
			{
				this.CmdDeletePlayer(steamId, banned);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)5);
			networkWriter.WritePackedUInt32((uint)MultiplayerPlayerUpdater.kCmdCmdDeletePlayer);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			// The string and the bool use the writer's own overloads rather than packed ints, so
			// the order string-then-bool is part of the layout the receiver depends on.
			networkWriter.Write(steamId);
			networkWriter.Write(banned);
			base.SendCommandInternal(networkWriter, 0, "CmdDeletePlayer");
		}

		/// <summary>
		/// Sends only the player id, so the message is the header, command id, netId and one packed
		/// value.
		/// </summary>
		public void CallCmdShowPlayerDisconnected(int player_id)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdShowPlayerDisconnected called on server.");
				return;
			}
			if (base.isServer)
			{
				this.CmdShowPlayerDisconnected(player_id);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)5);
			networkWriter.WritePackedUInt32((uint)MultiplayerPlayerUpdater.kCmdCmdShowPlayerDisconnected);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)player_id);
			base.SendCommandInternal(networkWriter, 0, "CmdShowPlayerDisconnected");
		}

		/// <summary>
		/// Forwards a player's effect list to the server.
		/// </summary>
		public void CallCmdUpdatePlayerEffects(int playerId, MultiplayerEffect[] effects)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdUpdatePlayerEffects called on server.");
				return;
			}
			if (base.isServer)
			{
				this.CmdUpdatePlayerEffects(playerId, effects);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)5);
			networkWriter.WritePackedUInt32((uint)MultiplayerPlayerUpdater.kCmdCmdUpdatePlayerEffects);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			// The array goes after playerId, and its encoding, including how a null or empty array
			// is written, is decided by _WriteArrayMultiplayerEffect_None.
			GeneratedNetworkCode._WriteArrayMultiplayerEffect_None(networkWriter, effects);
			base.SendCommandInternal(networkWriter, 0, "CmdUpdatePlayerEffects");
		}

		/// <summary>
		/// Sends health, stamina and hunger as packed values after the player id. Small
		/// non-negative values get short encodings, and negatives still survive the uint round trip
		/// but cost the most bytes.
		/// </summary>
		public void CallCmdUpdatePlayerData(int playerId, int health, int stamina, int hunger)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdUpdatePlayerData called on server.");
				return;
			}
			if (base.isServer)
			{
				this.CmdUpdatePlayerData(playerId, health, stamina, hunger);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)5);
			networkWriter.WritePackedUInt32((uint)MultiplayerPlayerUpdater.kCmdCmdUpdatePlayerData);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			networkWriter.WritePackedUInt32((uint)health);
			networkWriter.WritePackedUInt32((uint)stamina);
			networkWriter.WritePackedUInt32((uint)hunger);
			base.SendCommandInternal(networkWriter, 0, "CmdUpdatePlayerData");
		}

		/// <summary>
		/// Sends a stun request with a bool direction written after the packed player id.
		/// </summary>
		public void CallCmdStartStun(int playerId, bool direction)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdStartStun called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdStartStun(playerId, direction);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)5);
			networkWriter.WritePackedUInt32((uint)kCmdCmdStartStun);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			networkWriter.Write(direction);
			base.SendCommandInternal(networkWriter, 0, "CmdStartStun");
		}

		/// <summary>
		/// The duration is a float written with the fixed-size overload rather than packed, so a
		/// fractional value such as 2.5 arrives unchanged.
		/// </summary>
		public void CallCmdAddBonus(int playerId, int bonusId, int value, float duration)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdAddBonus called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdAddBonus(playerId, bonusId, value, duration);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)5);
			networkWriter.WritePackedUInt32((uint)kCmdCmdAddBonus);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			networkWriter.WritePackedUInt32((uint)bonusId);
			networkWriter.WritePackedUInt32((uint)value);
			networkWriter.Write(duration);
			base.SendCommandInternal(networkWriter, 0, "CmdAddBonus");
		}

		/// <summary>
		/// Same field layout as CallCmdAddBonus: player, bonus id, value, then float duration. Only
		/// the command id differs, so the receiver tells the two apart by that id alone.
		/// </summary>
		public void CallCmdAddPetBonus(int playerId, int bonusId, int value, float duration)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdAddPetBonus called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdAddPetBonus(playerId, bonusId, value, duration);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)5);
			networkWriter.WritePackedUInt32((uint)kCmdCmdAddPetBonus);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			networkWriter.WritePackedUInt32((uint)bonusId);
			networkWriter.WritePackedUInt32((uint)value);
			networkWriter.Write(duration);
			base.SendCommandInternal(networkWriter, 0, "CmdAddPetBonus");
		}

		/// <summary>
		/// packId and itemId are two strings written in that order between playerId and itemCount,
		/// and swapping them on either side would mix up the two ids.
		/// </summary>
		public void CallCmdCreatePack(int playerId, string packId, string itemId, int itemCount)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdCreatePack called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdCreatePack(playerId, packId, itemId, itemCount);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)5);
			networkWriter.WritePackedUInt32((uint)kCmdCmdCreatePack);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			networkWriter.Write(packId);
			networkWriter.Write(itemId);
			networkWriter.WritePackedUInt32((uint)itemCount);
			base.SendCommandInternal(networkWriter, 0, "CmdCreatePack");
		}

		/// <summary>
		/// Sends only playerId and packId, and so does CallCmdPackReleaseRef; what the request does
		/// is left entirely to the command handler.
		/// </summary>
		public void CallCmdPackAddRef(int playerId, string packId)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdPackAddRef called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdPackAddRef(playerId, packId);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)5);
			networkWriter.WritePackedUInt32((uint)kCmdCmdPackAddRef);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			networkWriter.Write(packId);
			base.SendCommandInternal(networkWriter, 0, "CmdPackAddRef");
		}

		/// <summary>
		/// Same two-field layout as CallCmdPackAddRef, told apart only by its command id.
		/// </summary>
		public void CallCmdPackReleaseRef(int playerId, string packId)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdPackReleaseRef called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdPackReleaseRef(playerId, packId);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)5);
			networkWriter.WritePackedUInt32((uint)kCmdCmdPackReleaseRef);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			networkWriter.Write(packId);
			base.SendCommandInternal(networkWriter, 0, "CmdPackReleaseRef");
		}

		/// <summary>
		/// Sends the player id and pack id, in the same layout as the reference requests above.
		/// </summary>
		public void CallCmdDestroyPack(int playerId, string packId)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdDestroyPack called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdDestroyPack(playerId, packId);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)5);
			networkWriter.WritePackedUInt32((uint)kCmdCmdDestroyPack);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			networkWriter.Write(packId);
			base.SendCommandInternal(networkWriter, 0, "CmdDestroyPack");
		}

		/// <summary>
		/// Sends new item count and durability for a pack, as two packed ints after the pack's
		/// string id.
		/// </summary>
		public void CallCmdChangePack(int playerId, string packId, int itemCount, int durability)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdChangePack called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdChangePack(playerId, packId, itemCount, durability);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)5);
			networkWriter.WritePackedUInt32((uint)kCmdCmdChangePack);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			networkWriter.Write(packId);
			networkWriter.WritePackedUInt32((uint)itemCount);
			networkWriter.WritePackedUInt32((uint)durability);
			base.SendCommandInternal(networkWriter, 0, "CmdChangePack");
		}

		/// <summary>
		/// The coordinates x and y are written before playerId, unlike most commands here where
		/// playerId leads; both sides must keep this order.
		/// </summary>
		public void CallCmdDungeonGetSigil(int x, int y, int playerId, string sigilId)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdDungeonGetSigil called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdDungeonGetSigil(x, y, playerId, sigilId);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)5);
			networkWriter.WritePackedUInt32((uint)kCmdCmdDungeonGetSigil);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)x);
			networkWriter.WritePackedUInt32((uint)y);
			networkWriter.WritePackedUInt32((uint)playerId);
			networkWriter.Write(sigilId);
			base.SendCommandInternal(networkWriter, 0, "CmdDungeonGetSigil");
		}

		/// <summary>
		/// Sends a loot drop: player, location, position, pack id, layer and view set, written in
		/// exactly that sequence.
		/// </summary>
		public void CallCmdDropLoot(int playerId, Location location, Vector2 position, string packId, int layer, int viewSet)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdDropLoot called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdDropLoot(playerId, location, position, packId, layer, viewSet);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)5);
			networkWriter.WritePackedUInt32((uint)kCmdCmdDropLoot);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			// The enum is cast to int and written as a fixed four bytes, not packed, matching the
			// ReadInt32 the handlers below use for enum arguments.
			networkWriter.Write((int)location);
			networkWriter.Write(position);
			networkWriter.Write(packId);
			networkWriter.WritePackedUInt32((uint)layer);
			networkWriter.WritePackedUInt32((uint)viewSet);
			base.SendCommandInternal(networkWriter, 0, "CmdDropLoot");
		}

		/// <summary>
		/// Sends a trap placement with no location enum, only position, pack id and layer after the
		/// player id.
		/// </summary>
		public void CallCmdSetTrap(int playerId, Vector2 position, string packId, int layer)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdSetTrap called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdSetTrap(playerId, position, packId, layer);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)5);
			networkWriter.WritePackedUInt32((uint)kCmdCmdSetTrap);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			networkWriter.Write(position);
			networkWriter.Write(packId);
			networkWriter.WritePackedUInt32((uint)layer);
			base.SendCommandInternal(networkWriter, 0, "CmdSetTrap");
		}

		/// <summary>
		/// Player id, location and trap id form the layout shared by the three trap commands that
		/// follow, which differ only in command id.
		/// </summary>
		public void CallCmdTryTakeTrap(int playerId, Location location, int trapId)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdTryTakeTrap called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdTryTakeTrap(playerId, location, trapId);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)5);
			networkWriter.WritePackedUInt32((uint)kCmdCmdTryTakeTrap);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			networkWriter.Write((int)location);
			networkWriter.WritePackedUInt32((uint)trapId);
			base.SendCommandInternal(networkWriter, 0, "CmdTryTakeTrap");
		}

		/// <summary>
		/// Same layout as CallCmdTryTakeTrap, so a receiver distinguishes a failed take from a try
		/// only by the command id.
		/// </summary>
		public void CallCmdTakeTrapFailed(int playerId, Location location, int trapId)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdTakeTrapFailed called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdTakeTrapFailed(playerId, location, trapId);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)5);
			networkWriter.WritePackedUInt32((uint)kCmdCmdTakeTrapFailed);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			networkWriter.Write((int)location);
			networkWriter.WritePackedUInt32((uint)trapId);
			base.SendCommandInternal(networkWriter, 0, "CmdTakeTrapFailed");
		}

		/// <summary>
		/// Third command with the player, location and trap id layout.
		/// </summary>
		public void CallCmdRemoveTrap(int playerId, Location location, int trapId)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdRemoveTrap called on server.");
				return;
			}
			if (base.isServer)
			{
				this.CmdRemoveTrap(playerId, location, trapId);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)5);
			networkWriter.WritePackedUInt32((uint)MultiplayerPlayerUpdater.kCmdCmdRemoveTrap);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			networkWriter.Write((int)location);
			networkWriter.WritePackedUInt32((uint)trapId);
			base.SendCommandInternal(networkWriter, 0, "CmdRemoveTrap");
		}

		/// <summary>
		/// The only command here without a player id; it carries just the location enum and a
		/// packed loot id.
		/// </summary>
		public void CallCmdRemoveLoot(Location location, int lootId)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdRemoveLoot called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdRemoveLoot(location, lootId);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)5);
			networkWriter.WritePackedUInt32((uint)kCmdCmdRemoveLoot);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.Write((int)location);
			networkWriter.WritePackedUInt32((uint)lootId);
			base.SendCommandInternal(networkWriter, 0, "CmdRemoveLoot");
		}

		/// <summary>
		/// Carries no arguments, so the message is only the header, command id and netId.
		/// </summary>
		public void CallCmdResourceTransactionDone()
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdResourceTransactionDone called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdResourceTransactionDone();
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)5);
			networkWriter.WritePackedUInt32((uint)kCmdCmdResourceTransactionDone);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			base.SendCommandInternal(networkWriter, 0, "CmdResourceTransactionDone");
		}

		/// <summary>
		/// Sends a request carrying only the player id, in the same shape as
		/// CallCmdShowPlayerDisconnected.
		/// </summary>
		public void CallCmdRequestResourceTransaction(int playerId)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"Command function CmdRequestResourceTransaction called on server.");
				return;
			}
			if (base.isServer)
			{
				CmdRequestResourceTransaction(playerId);
				return;
			}
			NetworkWriter networkWriter = new NetworkWriter();
			networkWriter.Write((short)0);
			networkWriter.Write((short)5);
			networkWriter.WritePackedUInt32((uint)kCmdCmdRequestResourceTransaction);
			networkWriter.Write(GetComponent<NetworkIdentity>().netId);
			networkWriter.WritePackedUInt32((uint)playerId);
			base.SendCommandInternal(networkWriter, 0, "CmdRequestResourceTransaction");
		}

		/// <summary>
		/// Static entry point for an incoming RpcOpenPortal message. C# evaluates arguments left to
		/// right, so the reads happen in parameter order, which must equal the sender's write
		/// order. The cast throws InvalidCastException if obj is not a MultiplayerPlayerUpdater.
		/// </summary>
		protected static void InvokeRpcRpcOpenPortal(NetworkBehaviour obj, NetworkReader reader)
		{
			// With no active client the handler logs and drops the message; every handler below
			// repeats this guard.
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcOpenPortal called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcOpenPortal((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), (Location)reader.ReadInt32(), GeneratedNetworkCode._ReadVector2i_None(reader));
		}

		/// <summary>
		/// The first value is read as a packed uint and kept unsigned, while the other two are cast
		/// back to int.
		/// </summary>
		protected static void InvokeRpcRpcUpdateUltimatumTime(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcUpdateUltimatumTime called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcUpdateUltimatumTime((uint)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
		}

		/// <summary>
		/// Reads a packed int, an achievement enum from a fixed Int32, then another packed int.
		/// </summary>
		protected static void InvokeRpcRpcAddAchievement(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcAddAchievement called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcAddAchievement((int)reader.ReadPackedUInt32(), (AchievmentType)reader.ReadInt32(), (int)reader.ReadPackedUInt32());
		}

		/// <summary>
		/// Reads a packed player id and a string naming the effect that started.
		/// </summary>
		protected static void InvokeRpcRpcOnPlayerEffectStart(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcOnPlayerEffectStart called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcOnPlayerEffectStart((int)reader.ReadPackedUInt32(), reader.ReadString());
		}

		/// <summary>
		/// Same layout as the start handler: a packed id followed by a string.
		/// </summary>
		protected static void InvokeRpcRpcOnPlayerEffectStop(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcOnPlayerEffectStop called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcOnPlayerEffectStop((int)reader.ReadPackedUInt32(), reader.ReadString());
		}

		/// <summary>
		/// Reads two packed ints, a string and another packed int, in that order.
		/// </summary>
		protected static void InvokeRpcRpcLogItemAdded(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcLogItemAdded called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcLogItemAdded((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32(), (string)reader.ReadString(), (int)reader.ReadPackedUInt32());
		}

		/// <summary>
		/// Reads two packed ints and passes them on unchanged.
		/// </summary>
		protected static void InvokeRpcRpcOnCastleRobbed(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcOnCastleRobbed called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcOnCastleRobbed((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
		}

		/// <summary>
		/// The second argument is cast from a fixed Int32, so the numeric values of Land must agree
		/// between sender and receiver.
		/// </summary>
		protected static void InvokeRpcRpcCastleRepair(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcCastleRepair called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcCastleRepair((int)reader.ReadPackedUInt32(), (Land)reader.ReadInt32());
		}

		/// <summary>
		/// Reads a packed id, two values cast from fixed Int32s (Land, then CastlePartType), and a
		/// packed level.
		/// </summary>
		protected static void InvokeRpcRpcSetCastleLevel(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcSetCastleLevel called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcSetCastleLevel((int)reader.ReadPackedUInt32(), (Land)reader.ReadInt32(), (CastlePartType)reader.ReadInt32(), (int)reader.ReadPackedUInt32());
		}

		/// <summary>
		/// The second argument is a 64-bit value read in packed form, and the rest are packed
		/// 32-bit ints plus an enum read as an Int32.
		/// </summary>
		protected static void InvokeRpcRpcAddSkillExperience(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcAddSkillExperience called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcAddSkillExperience((int)reader.ReadPackedUInt32(), (ulong)reader.ReadPackedUInt64(), (SkillType)reader.ReadInt32(), (int)reader.ReadPackedUInt32());
		}

		/// <summary>
		/// Same layout as the skill experience handler, with a statistic id in place of the skill
		/// type.
		/// </summary>
		protected static void InvokeRpcRpcAddPlayerStat(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcAddPlayerStat called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcAddPlayerStat((int)reader.ReadPackedUInt32(), (ulong)reader.ReadPackedUInt64(), (ActorStatistic.StatId)reader.ReadInt32(), (int)reader.ReadPackedUInt32());
		}

		/// <summary>
		/// Reads a single packed int.
		/// </summary>
		protected static void InvokeRpcRpcShowGameStatistics(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcShowGameStatistics called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcShowGameStatistics((int)reader.ReadPackedUInt32());
		}

		/// <summary>
		/// Reads a packed int and a string identifying which dialog to close.
		/// </summary>
		protected static void InvokeRpcRpcCloseMessageDialog(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcCloseMessageDialog called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcCloseMessageDialog((int)reader.ReadPackedUInt32(), (string)reader.ReadString());
		}

		/// <summary>
		/// The second value arrives as a packed uint32 and is narrowed to ushort without a check,
		/// so only its low 16 bits remain; for example 70000 becomes 4464.
		/// </summary>
		protected static void InvokeRpcRpcActivatePortalFragment(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcActivatePortalFragment called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcActivatePortalFragment((int)reader.ReadPackedUInt32(), (ushort)reader.ReadPackedUInt32(), (string)reader.ReadString());
		}

		/// <summary>
		/// Reads a packed int and a string for the team task.
		/// </summary>
		protected static void InvokeRpcRpcGetTeamTask(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcGetTeamTask called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcGetTeamTask((int)reader.ReadPackedUInt32(), reader.ReadString());
		}

		/// <summary>
		/// Reads only a packed int.
		/// </summary>
		protected static void InvokeRpcRpcGetRavenTask(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcGetRavenTask called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcGetRavenTask((int)reader.ReadPackedUInt32());
		}

		/// <summary>
		/// The entity is decoded by _ReadMultiplayerEntity_None between the packed id and the
		/// string, matching the parameter order.
		/// </summary>
		protected static void InvokeRpcRpcStartEffect(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcStartEffect called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcStartEffect((int)reader.ReadPackedUInt32(), GeneratedNetworkCode._ReadMultiplayerEntity_None(reader), reader.ReadString());
		}

		/// <summary>
		/// Reads a packed int and a bool flag.
		/// </summary>
		protected static void InvokeRpcRpcActivateShield(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcActivateShield called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcActivateShield((int)reader.ReadPackedUInt32(), (bool)reader.ReadBoolean());
		}

		/// <summary>
		/// Two composite values follow the packed id, the hit first and then the entity, each
		/// decoded by its own helper; reversing them on either side would misread the message.
		/// </summary>
		protected static void InvokeRpcRpcHit(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcHit called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcHit((int)reader.ReadPackedUInt32(), GeneratedNetworkCode._ReadMultiplayerHit_None(reader), GeneratedNetworkCode._ReadMultiplayerEntity_None(reader));
		}

		/// <summary>
		/// Reads a packed int, a string, and then two more packed ints.
		/// </summary>
		protected static void InvokeRpcRpcGivePrize(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcGivePrize called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcGivePrize((int)reader.ReadPackedUInt32(), (string)reader.ReadString(), (int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
		}

		/// <summary>
		/// Reads a packed int and a bool that sets the raven's visibility.
		/// </summary>
		protected static void InvokeRpcRpcSetRavenVisible(NetworkBehaviour obj, NetworkReader reader)
		{
			if (!NetworkClient.active)
			{
				Debug.LogError((object)"RPC RpcSetRavenVisible called on server.");
				return;
			}
			((MultiplayerPlayerUpdater)obj).RpcSetRavenVisible((int)reader.ReadPackedUInt32(), (bool)reader.ReadBoolean());
		}
    }    
}
