/*
 * Server-side senders that forward game events to clients as UNET remote procedure calls on this
 * updater's networked object. Each public method first checks that a server is running; if not, it
 * logs an error and returns without sending anything. Otherwise it builds one message in a new
 * NetworkWriter. The message has a fixed header: a size slot, MsgType.Rpc, the RPC's hash constant
 * and this object's netId. The arguments follow in a fixed order, and SendRPCInternal sends the
 * message on channel 0. The methods share no state besides the NetworkIdentity component, so they
 * can be called independently and in any order.
 */
using Quavetro.Game.Flora;
using UnityEngine;
using UnityEngine.Networking;
namespace Quavetro.Game.Utils { 
public partial class MultiplayerPlayerUpdater : NetworkBehaviour
{
	/// <summary>
	/// Sends one player's shield state. The payload is the packed player id followed by a single
	/// bool.
	/// </summary>
	public void CallRpcActivateShield(int playerId, bool shieldState)
	{
		// This guard makes every sender here a no-op away from the server. A pure client only gets
		// the logged error, with no exception and nothing on the wire, and the void return gives
		// the caller no other signal.
		if (!NetworkServer.active)
		{
			Debug.LogError((object)"RPC Function RpcActivateShield called on client.");
			return;
		}
		// A fresh writer per call keeps each message self-contained. No buffer is shared between
		// RPCs, so one call cannot leak bytes into another.
		NetworkWriter networkWriter = new NetworkWriter();
		// This zero reserves the two-byte size slot at the start of the message, and
		// SendRPCInternal fills in the real size once the payload is complete. Without it, every
		// later field would shift by two bytes and the receiver would misparse the message.
		networkWriter.Write((short)0);
		// MsgType.Rpc makes the receiving connection route the message to RPC dispatch, which then
		// uses the hash written next to pick the handler.
		networkWriter.Write((short)MsgType.Rpc);
		// The hash constant selects which client-side handler runs. It must stay paired with
		// RpcActivateShield, or the client would run a different RPC against these bytes.
		networkWriter.WritePackedUInt32((uint)kRpcRpcActivateShield);
		// netId names this networked object on every peer, so the call lands on the matching
		// updater instance there. The NetworkIdentity is looked up again on each call.
		networkWriter.Write(GetComponent<NetworkIdentity>().netId);
		// The cast to uint keeps the bits, so a negative id such as -1 becomes 4294967295 and
		// takes the longest packed form. The reader must cast back to int to get -1 again.
		networkWriter.WritePackedUInt32((uint)playerId);
		networkWriter.Write(shieldState);
		// Fields are read back in exactly the order they were written here. Reordering or
		// inserting a write without changing the reader would silently shift every later value.
		SendRPCInternal(networkWriter, 0, "RpcActivateShield");
	}

	/// <summary>
	/// Sends a hit by one player on a target. After the player id, the hit and the target are
	/// serialized by the per-type writer helpers, so this message's byte layout changes whenever
	/// those types' serialized fields change.
	/// </summary>
	public void CallRpcHit(int playerId, MultiplayerHit multiplayerHit, MultiplayerEntity multiplayerTarget)
	{
		if (!NetworkServer.active)
		{
			Debug.LogError((object)"RPC Function RpcHit called on client.");
			return;
		}
		NetworkWriter networkWriter = new NetworkWriter();
		networkWriter.Write((short)0);
		networkWriter.Write((short)MsgType.Rpc);
		networkWriter.WritePackedUInt32((uint)kRpcRpcHit);
		networkWriter.Write(GetComponent<NetworkIdentity>().netId);
		networkWriter.WritePackedUInt32((uint)playerId);
		// The hit must come before the target. Swapping them would make the reader decode one
		// type's bytes as the other.
		Unity.GeneratedNetworkCode._WriteMultiplayerHit_None(networkWriter, multiplayerHit);
		Unity.GeneratedNetworkCode._WriteMultiplayerEntity_None(networkWriter, multiplayerTarget);
		SendRPCInternal(networkWriter, 0, "RpcHit");
	}

	/// <summary>
	/// Sends a prize for one player: the item id as a string, then the item count and the money as
	/// packed ints. For example, a money value of 100 packs into one byte and 1000 into two.
	/// </summary>
	public void CallRpcGivePrize(int playerId, string prizeItemId, int prizeItemCount, int prizeMoney)
	{
		if (!NetworkServer.active)
		{
			Debug.LogError((object)"RPC Function RpcGivePrize called on client.");
			return;
		}
		NetworkWriter networkWriter = new NetworkWriter();
		networkWriter.Write((short)0);
		networkWriter.Write((short)MsgType.Rpc);
		networkWriter.WritePackedUInt32((uint)kRpcRpcGivePrize);
		networkWriter.Write(GetComponent<NetworkIdentity>().netId);
		networkWriter.WritePackedUInt32((uint)playerId);
		// The string sits between two packed values. Its encoding decides where the count starts,
		// so its position must match the reader's.
		networkWriter.Write(prizeItemId);
		networkWriter.WritePackedUInt32((uint)prizeItemCount);
		networkWriter.WritePackedUInt32((uint)prizeMoney);
		SendRPCInternal(networkWriter, 0, "RpcGivePrize");
	}

	/// <summary>
	/// Here the first packed value is a land number, not a player id. It is followed by the
	/// visibility flag.
	/// </summary>
	public void CallRpcSetRavenVisible(int land, bool isVisible)
	{
		if (!NetworkServer.active)
		{
			Debug.LogError((object)"RPC Function RpcSetRavenVisible called on client.");
			return;
		}
		NetworkWriter networkWriter = new NetworkWriter();
		networkWriter.Write((short)0);
		networkWriter.Write((short)MsgType.Rpc);
		networkWriter.WritePackedUInt32((uint)kRpcRpcSetRavenVisible);
		networkWriter.Write(GetComponent<NetworkIdentity>().netId);
		networkWriter.WritePackedUInt32((uint)land);
		networkWriter.Write(isVisible);
		SendRPCInternal(networkWriter, 0, "RpcSetRavenVisible");
	}

	/// <summary>
	/// Sends a new plant for one player at a location. plantId is already a uint, so it is packed
	/// without a cast.
	/// </summary>
	public void CallRpcPlantBorn(int playerId, int location, uint plantId)
	{
		if (!NetworkServer.active)
		{
			Debug.LogError((object)"RPC Function RpcPlantBorn called on client.");
			return;
		}
		NetworkWriter networkWriter = new NetworkWriter();
		networkWriter.Write((short)0);
		networkWriter.Write((short)MsgType.Rpc);
		networkWriter.WritePackedUInt32((uint)kRpcRpcPlantBorn);
		networkWriter.Write(GetComponent<NetworkIdentity>().netId);
		networkWriter.WritePackedUInt32((uint)playerId);
		networkWriter.WritePackedUInt32((uint)location);
		networkWriter.WritePackedUInt32(plantId);
		SendRPCInternal(networkWriter, 0, "RpcPlantBorn");
	}

	/// <summary>
	/// Same prefix as the plant-born message, with gridPointId packed after plantId. Both uint ids
	/// go in unchanged.
	/// </summary>
	public void CallRpcPlantRespawn(int playerId, int location, uint plantId, uint gridPointId)
	{
		if (!NetworkServer.active)
		{
			Debug.LogError((object)"RPC Function RpcPlantRespawn called on client.");
			return;
		}
		NetworkWriter networkWriter = new NetworkWriter();
		networkWriter.Write((short)0);
		networkWriter.Write((short)MsgType.Rpc);
		networkWriter.WritePackedUInt32((uint)kRpcRpcPlantRespawn);
		networkWriter.Write(GetComponent<NetworkIdentity>().netId);
		networkWriter.WritePackedUInt32((uint)playerId);
		networkWriter.WritePackedUInt32((uint)location);
		networkWriter.WritePackedUInt32(plantId);
		networkWriter.WritePackedUInt32(gridPointId);
		SendRPCInternal(networkWriter, 0, "RpcPlantRespawn");
	}

	/// <summary>
	/// Sends a dig at a tile. The Vector2i position is written by the _WriteVector2i_None helper
	/// after the packed player id.
	/// </summary>
	public void CallRpcDungeonDigRock(int playerId, Engine.Geom2d.Vector2i tilePosition)
	{
		if (!NetworkServer.active)
		{
			Debug.LogError((object)"RPC Function RpcDungeonDigRock called on client.");
			return;
		}
		NetworkWriter networkWriter = new NetworkWriter();
		networkWriter.Write((short)0);
		networkWriter.Write((short)MsgType.Rpc);
		networkWriter.WritePackedUInt32((uint)kRpcRpcDungeonDigRock);
		networkWriter.Write(GetComponent<NetworkIdentity>().netId);
		networkWriter.WritePackedUInt32((uint)playerId);
		Unity.GeneratedNetworkCode._WriteVector2i_None(networkWriter, tilePosition);
		SendRPCInternal(networkWriter, 0, "RpcDungeonDigRock");
	}

	/// <summary>
	/// Sends a lamp placement: the packed player id, the Vector2i position through the helper, then
	/// the lamp id string last.
	/// </summary>
	public void CallRpcDungeonPlaceLamp(int playerId, Engine.Geom2d.Vector2i position, string lampId)
	{
		if (!NetworkServer.active)
		{
			Debug.LogError((object)"RPC Function RpcDungeonPlaceLamp called on client.");
			return;
		}
		NetworkWriter networkWriter = new NetworkWriter();
		networkWriter.Write((short)0);
		networkWriter.Write((short)MsgType.Rpc);
		networkWriter.WritePackedUInt32((uint)kRpcRpcDungeonPlaceLamp);
		networkWriter.Write(GetComponent<NetworkIdentity>().netId);
		networkWriter.WritePackedUInt32((uint)playerId);
		Unity.GeneratedNetworkCode._WriteVector2i_None(networkWriter, position);
		networkWriter.Write(lampId);
		SendRPCInternal(networkWriter, 0, "RpcDungeonPlaceLamp");
	}

	/// <summary>
	/// This call reverses the usual order: chestId is packed before playerId, and the reader must
	/// take them in that order.
	/// </summary>
	public void CallRpcDungeonChestOpen(int chestId, int playerId)
	{
		if (!NetworkServer.active)
		{
			Debug.LogError((object)"RPC Function RpcDungeonChestOpen called on client.");
			return;
		}
		NetworkWriter networkWriter = new NetworkWriter();
		networkWriter.Write((short)0);
		networkWriter.Write((short)MsgType.Rpc);
		networkWriter.WritePackedUInt32((uint)kRpcRpcDungeonChestOpen);
		networkWriter.Write(GetComponent<NetworkIdentity>().netId);
		networkWriter.WritePackedUInt32((uint)chestId);
		networkWriter.WritePackedUInt32((uint)playerId);
		SendRPCInternal(networkWriter, 0, "RpcDungeonChestOpen");
	}

	/// <summary>
	/// The position is a full Vector3 written as raw floats, so a fractional position keeps its
	/// exact value. The packed player id comes after it.
	/// </summary>
	public void CallRpcDungeonCreateFloorCrack(Vector3 position, int playerId)
	{
		if (!NetworkServer.active)
		{
			Debug.LogError((object)"RPC Function RpcDungeonCreateFloorCrack called on client.");
			return;
		}
		NetworkWriter networkWriter = new NetworkWriter();
		networkWriter.Write((short)0);
		networkWriter.Write((short)MsgType.Rpc);
		networkWriter.WritePackedUInt32((uint)kRpcRpcDungeonCreateFloorCrack);
		networkWriter.Write(GetComponent<NetworkIdentity>().netId);
		networkWriter.Write(position);
		networkWriter.WritePackedUInt32((uint)playerId);
		SendRPCInternal(networkWriter, 0, "RpcDungeonCreateFloorCrack");
	}

	/// <summary>
	/// Same layout as the dig message: packed player id, then a Vector2i through the helper. Only
	/// the hash tells the client which of the two events it received.
	/// </summary>
	public void CallRpcDungeonHitByRock(int playerId, Engine.Geom2d.Vector2i tilePosition)
	{
		if (!NetworkServer.active)
		{
			Debug.LogError((object)"RPC Function RpcDungeonHitByRock called on client.");
			return;
		}
		NetworkWriter networkWriter = new NetworkWriter();
		networkWriter.Write((short)0);
		networkWriter.Write((short)MsgType.Rpc);
		networkWriter.WritePackedUInt32((uint)kRpcRpcDungeonHitByRock);
		networkWriter.Write(GetComponent<NetworkIdentity>().netId);
		networkWriter.WritePackedUInt32((uint)playerId);
		Unity.GeneratedNetworkCode._WriteVector2i_None(networkWriter, tilePosition);
		SendRPCInternal(networkWriter, 0, "RpcDungeonHitByRock");
	}

	/// <summary>
	/// Carries only the elapsed time, written as a four-byte float rather than packed. A value such
	/// as 0.02 arrives unchanged.
	/// </summary>
	public void CallRpcUpdateFlora(float deltaTime)
	{
		if (!NetworkServer.active)
		{
			Debug.LogError((object)"RPC Function RpcUpdateFlora called on client.");
			return;
		}
		NetworkWriter networkWriter = new NetworkWriter();
		networkWriter.Write((short)0);
		networkWriter.Write((short)MsgType.Rpc);
		networkWriter.WritePackedUInt32((uint)kRpcRpcUpdateFlora);
		networkWriter.Write(GetComponent<NetworkIdentity>().netId);
		networkWriter.Write(deltaTime);
		SendRPCInternal(networkWriter, 0, "RpcUpdateFlora");
	}

	/// <summary>
	/// Sends a group troop creation. The location and point level are packed ints, followed by the
	/// troop id string.
	/// </summary>
	public void CallRpcCreateTemporaryTroops(int location, int pointLevel, string troopId)
	{
		if (!NetworkServer.active)
		{
			Debug.LogError((object)"RPC Function RpcCreateTemporaryTroops called on client.");
			return;
		}
		NetworkWriter networkWriter = new NetworkWriter();
		networkWriter.Write((short)0);
		networkWriter.Write((short)MsgType.Rpc);
		networkWriter.WritePackedUInt32((uint)kRpcRpcCreateTemporaryTroops);
		networkWriter.Write(GetComponent<NetworkIdentity>().netId);
		networkWriter.WritePackedUInt32((uint)location);
		networkWriter.WritePackedUInt32((uint)pointLevel);
		networkWriter.Write(troopId);
		SendRPCInternal(networkWriter, 0, "RpcCreateTemporaryTroops");
	}

	/// <summary>
	/// Sends a single troop. The position is a Vector2 written as two floats, followed by two
	/// strings, troopId then troopData, in that order.
	/// </summary>
	public void CallRpcCreateTemporaryTroop(int location, Vector2 position, string troopId, string troopData)
	{
		if (!NetworkServer.active)
		{
			Debug.LogError((object)"RPC Function RpcCreateTemporaryTroop called on client.");
			return;
		}
		NetworkWriter networkWriter = new NetworkWriter();
		networkWriter.Write((short)0);
		networkWriter.Write((short)MsgType.Rpc);
		networkWriter.WritePackedUInt32((uint)kRpcRpcCreateTemporaryTroop);
		networkWriter.Write(GetComponent<NetworkIdentity>().netId);
		networkWriter.WritePackedUInt32((uint)location);
		networkWriter.Write(position);
		networkWriter.Write(troopId);
		networkWriter.Write(troopData);
		SendRPCInternal(networkWriter, 0, "RpcCreateTemporaryTroop");
	}

	/// <summary>
	/// Sends a creature death as two packed ints, the player id then the creature id.
	/// </summary>
	public void CallRpcCreatureDie(int playerId, int creatureId)
	{
		if (!NetworkServer.active)
		{
			Debug.LogError((object)"RPC Function RpcCreatureDie called on client.");
			return;
		}
		NetworkWriter networkWriter = new NetworkWriter();
		networkWriter.Write((short)0);
		networkWriter.Write((short)MsgType.Rpc);
		networkWriter.WritePackedUInt32((uint)kRpcRpcCreatureDie);
		networkWriter.Write(GetComponent<NetworkIdentity>().netId);
		networkWriter.WritePackedUInt32((uint)playerId);
		networkWriter.WritePackedUInt32((uint)creatureId);
		SendRPCInternal(networkWriter, 0, "RpcCreatureDie");
	}

	/// <summary>
	/// Sends a creature spawn: the packed creature id and location, then a bool telling the client
	/// whether to ignore players.
	/// </summary>
	public void CallRpcInstantiateCreature(int creatureId, int location, bool ignorePlayers)
	{
		if (!NetworkServer.active)
		{
			Debug.LogError((object)"RPC Function RpcInstantiateCreature called on client.");
			return;
		}
		NetworkWriter networkWriter = new NetworkWriter();
		networkWriter.Write((short)0);
		networkWriter.Write((short)MsgType.Rpc);
		networkWriter.WritePackedUInt32((uint)kRpcRpcInstantiateCreature);
		networkWriter.Write(GetComponent<NetworkIdentity>().netId);
		networkWriter.WritePackedUInt32((uint)creatureId);
		networkWriter.WritePackedUInt32((uint)location);
		networkWriter.Write(ignorePlayers);
		SendRPCInternal(networkWriter, 0, "RpcInstantiateCreature");
	}

	/// <summary>
	/// The Land value is cast to int and written as a fixed four-byte integer, not packed like the
	/// other ids in this file. The reader must read a plain Int32 here.
	/// </summary>
	public void CallRpcDroughtStart(Quavetro.Game.Base.Land landId)
	{
		if (!NetworkServer.active)
		{
			Debug.LogError((object)"RPC Function RpcDroughtStart called on client.");
			return;
		}
		NetworkWriter networkWriter = new NetworkWriter();
		networkWriter.Write((short)0);
		networkWriter.Write((short)MsgType.Rpc);
		networkWriter.WritePackedUInt32((uint)kRpcRpcDroughtStart);
		networkWriter.Write(GetComponent<NetworkIdentity>().netId);
		networkWriter.Write((int)landId);
		SendRPCInternal(networkWriter, 0, "RpcDroughtStart");
	}

	/// <summary>
	/// Mirrors the drought-start layout with a four-byte land value. Only the hash differs.
	/// </summary>
	public void CallRpcDroughtStop(Quavetro.Game.Base.Land landId)
	{
		if (!NetworkServer.active)
		{
			Debug.LogError((object)"RPC Function RpcDroughtStop called on client.");
			return;
		}
		NetworkWriter networkWriter = new NetworkWriter();
		networkWriter.Write((short)0);
		networkWriter.Write((short)MsgType.Rpc);
		networkWriter.WritePackedUInt32((uint)kRpcRpcDroughtStop);
		networkWriter.Write(GetComponent<NetworkIdentity>().netId);
		networkWriter.Write((int)landId);
		SendRPCInternal(networkWriter, 0, "RpcDroughtStop");
	}

	/// <summary>
	/// Sends a troop kill as the packed player id, then the packed troop id.
	/// </summary>
	public void CallRpcTroopKill(int playerId, int troopId)
	{
		if (!NetworkServer.active)
		{
			Debug.LogError((object)"RPC Function RpcTroopKill called on client.");
			return;
		}
		NetworkWriter networkWriter = new NetworkWriter();
		networkWriter.Write((short)0);
		networkWriter.Write((short)MsgType.Rpc);
		networkWriter.WritePackedUInt32((uint)kRpcRpcTroopKill);
		networkWriter.Write(GetComponent<NetworkIdentity>().netId);
		networkWriter.WritePackedUInt32((uint)playerId);
		networkWriter.WritePackedUInt32((uint)troopId);
		SendRPCInternal(networkWriter, 0, "RpcTroopKill");
	}

	/// <summary>
	/// Carries only the packed player id after the header.
	/// </summary>
	public void CallRpcTeleportToAsgard(int playerId)
	{
		if (!NetworkServer.active)
		{
			Debug.LogError((object)"RPC Function RpcTeleportToAsgard called on client.");
			return;
		}
		NetworkWriter networkWriter = new NetworkWriter();
		networkWriter.Write((short)0);
		networkWriter.Write((short)MsgType.Rpc);
		networkWriter.WritePackedUInt32((uint)kRpcRpcTeleportToAsgard);
		networkWriter.Write(GetComponent<NetworkIdentity>().netId);
		networkWriter.WritePackedUInt32((uint)playerId);
		SendRPCInternal(networkWriter, 0, "RpcTeleportToAsgard");
	}

	/// <summary>
	/// Same two-int layout as the troop-kill message. The hash alone separates a birth from a kill.
	/// </summary>
	public void CallRpcTroopBeBorn(int playerId, int troopId)
	{
		if (!NetworkServer.active)
		{
			Debug.LogError((object)"RPC Function RpcTroopBeBorn called on client.");
			return;
		}
		NetworkWriter networkWriter = new NetworkWriter();
		networkWriter.Write((short)0);
		networkWriter.Write((short)MsgType.Rpc);
		networkWriter.WritePackedUInt32((uint)kRpcRpcTroopBeBorn);
		networkWriter.Write(GetComponent<NetworkIdentity>().netId);
		networkWriter.WritePackedUInt32((uint)playerId);
		networkWriter.WritePackedUInt32((uint)troopId);
		SendRPCInternal(networkWriter, 0, "RpcTroopBeBorn");
	}

	/// <summary>
	/// Sends one level value for creatures. A negative level would wrap to a large uint through the
	/// cast, like the ids elsewhere.
	/// </summary>
	public void CallRpcSetCreaturesLevel(int level)
	{
		if (!NetworkServer.active)
		{
			Debug.LogError((object)"RPC Function RpcSetCreaturesLevel called on client.");
			return;
		}
		NetworkWriter networkWriter = new NetworkWriter();
		networkWriter.Write((short)0);
		networkWriter.Write((short)MsgType.Rpc);
		networkWriter.WritePackedUInt32((uint)kRpcRpcSetCreaturesLevel);
		networkWriter.Write(GetComponent<NetworkIdentity>().netId);
		networkWriter.WritePackedUInt32((uint)level);
		SendRPCInternal(networkWriter, 0, "RpcSetCreaturesLevel");
	}

	/// <summary>
	/// Payload order is player id, creature id, position as two floats, speed as a float, the
	/// direction bool, then the packed animation index.
	/// </summary>
	public void CallRpcCreatureMoveStop(int playerId, int creatureId, Vector2 position, float speed, bool direction, int animationIndex)
	{
		if (!NetworkServer.active)
		{
			Debug.LogError((object)"RPC Function RpcCreatureMoveStop called on client.");
			return;
		}
		NetworkWriter networkWriter = new NetworkWriter();
		networkWriter.Write((short)0);
		networkWriter.Write((short)MsgType.Rpc);
		networkWriter.WritePackedUInt32((uint)kRpcRpcCreatureMoveStop);
		networkWriter.Write(GetComponent<NetworkIdentity>().netId);
		networkWriter.WritePackedUInt32((uint)playerId);
		networkWriter.WritePackedUInt32((uint)creatureId);
		networkWriter.Write(position);
		networkWriter.Write(speed);
		networkWriter.Write(direction);
		networkWriter.WritePackedUInt32((uint)animationIndex);
		SendRPCInternal(networkWriter, 0, "RpcCreatureMoveStop");
	}

	/// <summary>
	/// Same fields as the move-stop message, plus a single float target position inserted between
	/// the position and the speed. Readers of the two messages differ at that point.
	/// </summary>
	public void CallRpcCreatureMoveStart(int playerId, int creatureId, Vector2 position, float targetPosition, float speed, bool direction, int animationIndex)
	{
		if (!NetworkServer.active)
		{
			Debug.LogError((object)"RPC Function RpcCreatureMoveStart called on client.");
			return;
		}
		NetworkWriter networkWriter = new NetworkWriter();
		networkWriter.Write((short)0);
		networkWriter.Write((short)MsgType.Rpc);
		networkWriter.WritePackedUInt32((uint)kRpcRpcCreatureMoveStart);
		networkWriter.Write(GetComponent<NetworkIdentity>().netId);
		networkWriter.WritePackedUInt32((uint)playerId);
		networkWriter.WritePackedUInt32((uint)creatureId);
		networkWriter.Write(position);
		networkWriter.Write(targetPosition);
		networkWriter.Write(speed);
		networkWriter.Write(direction);
		networkWriter.WritePackedUInt32((uint)animationIndex);
		SendRPCInternal(networkWriter, 0, "RpcCreatureMoveStart");
	}

	/// <summary>
	/// Same prefix as the move-start message, but it ends after speed: no direction bool and no
	/// animation index are sent.
	/// </summary>
	public void CallRpcCreatureMoveStartOffline(int playerId, int creatureId, Vector2 position, float targetPosition, float speed)
	{
		if (!NetworkServer.active)
		{
			Debug.LogError((object)"RPC Function RpcCreatureMoveStartOffline called on client.");
			return;
		}
		NetworkWriter networkWriter = new NetworkWriter();
		networkWriter.Write((short)0);
		networkWriter.Write((short)MsgType.Rpc);
		networkWriter.WritePackedUInt32((uint)kRpcRpcCreatureMoveStartOffline);
		networkWriter.Write(GetComponent<NetworkIdentity>().netId);
		networkWriter.WritePackedUInt32((uint)playerId);
		networkWriter.WritePackedUInt32((uint)creatureId);
		networkWriter.Write(position);
		networkWriter.Write(targetPosition);
		networkWriter.Write(speed);
		SendRPCInternal(networkWriter, 0, "RpcCreatureMoveStartOffline");
	}

	/// <summary>
	/// Sends an animation start for a creature: the two packed ids, then the animation id string,
	/// then the loop flag.
	/// </summary>
	public void CallRpcCreatureAnimationStart(int playerId, int creatureId, string animationId, bool animationLoop)
	{
		if (!NetworkServer.active)
		{
			Debug.LogError((object)"RPC Function RpcCreatureAnimationStart called on client.");
			return;
		}
		NetworkWriter networkWriter = new NetworkWriter();
		networkWriter.Write((short)0);
		networkWriter.Write((short)MsgType.Rpc);
		networkWriter.WritePackedUInt32((uint)kRpcRpcCreatureAnimationStart);
		networkWriter.Write(GetComponent<NetworkIdentity>().netId);
		networkWriter.WritePackedUInt32((uint)playerId);
		networkWriter.WritePackedUInt32((uint)creatureId);
		networkWriter.Write(animationId);
		networkWriter.Write(animationLoop);
		SendRPCInternal(networkWriter, 0, "RpcCreatureAnimationStart");
	}

	/// <summary>
	/// Carries an explicit hidden or shown flag after the two ids. The hide message further down
	/// sends only the ids.
	/// </summary>
	public void CallRpcCreatureHide(int playerId, int creatureId, bool isHidden)
	{
		if (!NetworkServer.active)
		{
			Debug.LogError((object)"RPC Function RpcCreatureHide called on client.");
			return;
		}
		NetworkWriter networkWriter = new NetworkWriter();
		networkWriter.Write((short)0);
		networkWriter.Write((short)MsgType.Rpc);
		networkWriter.WritePackedUInt32((uint)kRpcRpcCreatureHide);
		networkWriter.Write(GetComponent<NetworkIdentity>().netId);
		networkWriter.WritePackedUInt32((uint)playerId);
		networkWriter.WritePackedUInt32((uint)creatureId);
		networkWriter.Write(isHidden);
		SendRPCInternal(networkWriter, 0, "RpcCreatureHide");
	}

	/// <summary>
	/// Sends a message with no arguments, consisting of the size slot, type, hash and netId only.
	/// </summary>
	public void CallRpcEarthQuakeWarning()
	{
		if (!NetworkServer.active)
		{
			Debug.LogError((object)"RPC Function RpcEarthQuakeWarning called on client.");
			return;
		}
		NetworkWriter networkWriter = new NetworkWriter();
		networkWriter.Write((short)0);
		networkWriter.Write((short)MsgType.Rpc);
		networkWriter.WritePackedUInt32((uint)kRpcRpcEarthQuakeWarning);
		networkWriter.Write(GetComponent<NetworkIdentity>().netId);
		SendRPCInternal(networkWriter, 0, "RpcEarthQuakeWarning");
	}

	/// <summary>
	/// Same header-only message as the warning, told apart only by its hash.
	/// </summary>
	public void CallRpcEarthQuake()
	{
		if (!NetworkServer.active)
		{
			Debug.LogError((object)"RPC Function RpcEarthQuake called on client.");
			return;
		}
		NetworkWriter networkWriter = new NetworkWriter();
		networkWriter.Write((short)0);
		networkWriter.Write((short)MsgType.Rpc);
		networkWriter.WritePackedUInt32((uint)kRpcRpcEarthQuake);
		networkWriter.Write(GetComponent<NetworkIdentity>().netId);
		SendRPCInternal(networkWriter, 0, "RpcEarthQuake");
	}

	/// <summary>
	/// Sends six packed ints in order: player, land, entity type, entity id, force and castle hit
	/// points. A negative hit-point value would be sent as a large uint through the cast.
	/// </summary>
	public void CallRpcCastleHit(int playerId, int landId, int entityType, int entityId, int force, int castleHp)
	{
		if (!NetworkServer.active)
		{
			Debug.LogError((object)"RPC Function RpcCastleHit called on client.");
			return;
		}
		NetworkWriter networkWriter = new NetworkWriter();
		networkWriter.Write((short)0);
		networkWriter.Write((short)MsgType.Rpc);
		networkWriter.WritePackedUInt32((uint)kRpcRpcCastleHit);
		networkWriter.Write(GetComponent<NetworkIdentity>().netId);
		networkWriter.WritePackedUInt32((uint)playerId);
		networkWriter.WritePackedUInt32((uint)landId);
		networkWriter.WritePackedUInt32((uint)entityType);
		networkWriter.WritePackedUInt32((uint)entityId);
		networkWriter.WritePackedUInt32((uint)force);
		networkWriter.WritePackedUInt32((uint)castleHp);
		SendRPCInternal(networkWriter, 0, "RpcCastleHit");
	}

	/// <summary>
	/// Two packed ids with no flag, unlike the creature-hide message that carries a bool.
	/// </summary>
	public void CallRpcHideCreature(int playerId, int creatureId)
	{
		if (!NetworkServer.active)
		{
			Debug.LogError((object)"RPC Function RpcHideCreature called on client.");
			return;
		}
		NetworkWriter networkWriter = new NetworkWriter();
		networkWriter.Write((short)0);
		networkWriter.Write((short)MsgType.Rpc);
		networkWriter.WritePackedUInt32((uint)kRpcRpcHideCreature);
		networkWriter.Write(GetComponent<NetworkIdentity>().netId);
		networkWriter.WritePackedUInt32((uint)playerId);
		networkWriter.WritePackedUInt32((uint)creatureId);
		SendRPCInternal(networkWriter, 0, "RpcHideCreature");
	}

	/// <summary>
	/// Sends the door coordinates as two separate packed ints rather than through the Vector2i
	/// helper, followed by the open flag. A negative coordinate would be sent as a large uint.
	/// </summary>
	public void CallRpcDungeonDoorOpen(int playerId, int location, int x, int y, bool open)
	{
		if (!NetworkServer.active)
		{
			Debug.LogError((object)"RPC Function RpcDungeonDoorOpen called on client.");
			return;
		}
		NetworkWriter networkWriter = new NetworkWriter();
		networkWriter.Write((short)0);
		networkWriter.Write((short)MsgType.Rpc);
		networkWriter.WritePackedUInt32((uint)kRpcRpcDungeonDoorOpen);
		networkWriter.Write(GetComponent<NetworkIdentity>().netId);
		networkWriter.WritePackedUInt32((uint)playerId);
		networkWriter.WritePackedUInt32((uint)location);
		networkWriter.WritePackedUInt32((uint)x);
		networkWriter.WritePackedUInt32((uint)y);
		networkWriter.Write(open);
		SendRPCInternal(networkWriter, 0, "RpcDungeonDoorOpen");
	}

	/// <summary>
	/// Sends the packed player id and then the x and y coordinates, with no location and no flag.
	/// </summary>
	public void CallRpcMakeDoor(int playerId, int x, int y)
	{
		if (!NetworkServer.active)
		{
			Debug.LogError((object)"RPC Function RpcMakeDoor called on client.");
			return;
		}
		NetworkWriter networkWriter = new NetworkWriter();
		networkWriter.Write((short)0);
		networkWriter.Write((short)MsgType.Rpc);
		networkWriter.WritePackedUInt32((uint)kRpcRpcMakeDoor);
		networkWriter.Write(GetComponent<NetworkIdentity>().netId);
		networkWriter.WritePackedUInt32((uint)playerId);
		networkWriter.WritePackedUInt32((uint)x);
		networkWriter.WritePackedUInt32((uint)y);
		SendRPCInternal(networkWriter, 0, "RpcMakeDoor");
	}

	/// <summary>
	/// The ushort ids are widened to uint before packing. For example, even the largest, 65535,
	/// fits the three-byte packed form. The message string sits between the journal id and the two
	/// story ids.
	/// </summary>
	public void CallRpcJournalRecordCreate(int playerId, ushort journalId, string messageId, ushort theStoryLineId, ushort theStoryTellerId)
	{
		if (!NetworkServer.active)
		{
			Debug.LogError((object)"RPC Function RpcJournalRecordCreate called on client.");
			return;
		}
		NetworkWriter networkWriter = new NetworkWriter();
		networkWriter.Write((short)0);
		networkWriter.Write((short)MsgType.Rpc);
		networkWriter.WritePackedUInt32((uint)kRpcRpcJournalRecordCreate);
		networkWriter.Write(GetComponent<NetworkIdentity>().netId);
		networkWriter.WritePackedUInt32((uint)playerId);
		networkWriter.WritePackedUInt32((uint)journalId);
		networkWriter.Write(messageId);
		networkWriter.WritePackedUInt32((uint)theStoryLineId);
		networkWriter.WritePackedUInt32((uint)theStoryTellerId);
		SendRPCInternal(networkWriter, 0, "RpcJournalRecordCreate");
	}

	/// <summary>
	/// Sends three fields: the packed player id, the packed journal id and the message string.
	/// </summary>
	public void CallRpcJournalRecordDestroy(int playerId, ushort journalId, string messageId)
	{
		if (!NetworkServer.active)
		{
			Debug.LogError((object)"RPC Function RpcJournalRecordDestroy called on client.");
			return;
		}
		NetworkWriter networkWriter = new NetworkWriter();
		networkWriter.Write((short)0);
		networkWriter.Write((short)MsgType.Rpc);
		networkWriter.WritePackedUInt32((uint)kRpcRpcJournalRecordDestroy);
		networkWriter.Write(GetComponent<NetworkIdentity>().netId);
		networkWriter.WritePackedUInt32((uint)playerId);
		networkWriter.WritePackedUInt32((uint)journalId);
		networkWriter.Write(messageId);
		SendRPCInternal(networkWriter, 0, "RpcJournalRecordDestroy");
	}

	/// <summary>
	/// Same three-field layout as the destroy message. Only the hash differs.
	/// </summary>
	public void CallRpcJournalRecordExpired(int playerId, ushort journalId, string messageId)
	{
		if (!NetworkServer.active)
		{
			Debug.LogError((object)"RPC Function RpcJournalRecordExpired called on client.");
			return;
		}
		NetworkWriter networkWriter = new NetworkWriter();
		networkWriter.Write((short)0);
		networkWriter.Write((short)MsgType.Rpc);
		networkWriter.WritePackedUInt32((uint)kRpcRpcJournalRecordExpired);
		networkWriter.Write(GetComponent<NetworkIdentity>().netId);
		networkWriter.WritePackedUInt32((uint)playerId);
		networkWriter.WritePackedUInt32((uint)journalId);
		networkWriter.Write(messageId);
		SendRPCInternal(networkWriter, 0, "RpcJournalRecordExpired");
	}

	/// <summary>
	/// Same three-field layout again. Callers must pick the matching sender, because the bytes
	/// alone do not show which outcome is meant.
	/// </summary>
	public void CallRpcJournalRecordComplete(int playerId, ushort journalId, string messageId)
	{
		if (!NetworkServer.active)
		{
			Debug.LogError((object)"RPC Function RpcJournalRecordComplete called on client.");
			return;
		}
		NetworkWriter networkWriter = new NetworkWriter();
		networkWriter.Write((short)0);
		networkWriter.Write((short)MsgType.Rpc);
		networkWriter.WritePackedUInt32((uint)kRpcRpcJournalRecordComplete);
		networkWriter.Write(GetComponent<NetworkIdentity>().netId);
		networkWriter.WritePackedUInt32((uint)playerId);
		networkWriter.WritePackedUInt32((uint)journalId);
		networkWriter.Write(messageId);
		SendRPCInternal(networkWriter, 0, "RpcJournalRecordComplete");
	}

	/// <summary>
	/// Mixes encodings: the ushort story line id is widened before packing, the two uint ids are
	/// packed as they are, and the story id string sits between them. The reader must follow this
	/// exact sequence.
	/// </summary>
	public void CallRpcStoryTellerEvent(int playerId, ushort storyLineId, uint storyTellerId, string storyId, uint eventId)
	{
		if (!NetworkServer.active)
		{
			Debug.LogError((object)"RPC Function RpcStoryTellerEvent called on client.");
			return;
		}
		NetworkWriter networkWriter = new NetworkWriter();
		networkWriter.Write((short)0);
		networkWriter.Write((short)MsgType.Rpc);
		networkWriter.WritePackedUInt32((uint)kRpcRpcStoryTellerEvent);
		networkWriter.Write(GetComponent<NetworkIdentity>().netId);
		networkWriter.WritePackedUInt32((uint)playerId);
		networkWriter.WritePackedUInt32((uint)storyLineId);
		networkWriter.WritePackedUInt32(storyTellerId);
		networkWriter.Write(storyId);
		networkWriter.WritePackedUInt32(eventId);
		SendRPCInternal(networkWriter, 0, "RpcStoryTellerEvent");
	}
}
}
