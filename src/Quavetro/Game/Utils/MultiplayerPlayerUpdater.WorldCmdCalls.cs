#pragma warning disable 108
namespace Quavetro.Game.Utils {
    using UnityEngine.Networking;
    
    
    public partial class MultiplayerPlayerUpdater : UnityEngine.Networking.NetworkBehaviour {
        
        /// <summary>
        /// Sends a plant respawn for a player, location, plant and grid point. playerId and
        /// location are ints that are cast to uint before packing, so a negative value such as -1
        /// becomes 4294967295 and takes the longest packed form. The reading side gets -1 back only
        /// if it casts the uint back to int. plantId and gridPointId are already uint, so their
        /// casts change nothing.
        /// </summary>
        public void CallCmdPlantRespawn(int playerId, int location, uint plantId, uint gridPointId) {
            // The test is whether a client is running, not isServer. A process with only a server
            // active takes this branch, logs and returns, so neither the local Cmd method nor a
            // message runs. Server-only code must not rely on these wrappers to reach the Cmd
            // methods.
            if ((UnityEngine.Networking.NetworkClient.active == false)) {
                UnityEngine.Debug.LogError("Command function CmdPlantRespawn called on server.");
                return;
            }
            // On a host the server is in this same process, so the Cmd method runs immediately
            // with the raw arguments, before this call returns. No casting, packing or network
            // send happens on this path.
            if (base.isServer) {
                this.CmdPlantRespawn(playerId, location, plantId, gridPointId);
                return;
            }
            // Each call builds a new writer, so no buffer is shared between sends.
            UnityEngine.Networking.NetworkWriter networkWriter = new UnityEngine.Networking.NetworkWriter();
            // Each wrapper in this file writes these same two shorts before anything else, so the
            // command key always sits at the same offset after them.
            networkWriter.Write(((short)(0)));
            networkWriter.Write(((short)(5)));
            // The key tells the receiver which Cmd to run. It is written packed, so its byte
            // length depends on its value. The netId that follows names the networked object the
            // command is for.
            networkWriter.WritePackedUInt32(((uint)(MultiplayerPlayerUpdater.kCmdCmdPlantRespawn)));
            // The NetworkIdentity is looked up again on every call. If the object had none,
            // reading netId from the null result would throw a NullReferenceException before
            // anything is sent.
            networkWriter.Write(this.GetComponent<UnityEngine.Networking.NetworkIdentity>().netId);
            networkWriter.WritePackedUInt32(((uint)(playerId)));
            networkWriter.WritePackedUInt32(((uint)(location)));
            networkWriter.WritePackedUInt32(((uint)(plantId)));
            networkWriter.WritePackedUInt32(((uint)(gridPointId)));
            // The name string equals the Cmd method's name and goes to SendCommandInternal
            // together with the writer. Channel 0 is used for every command in this file.
            this.SendCommandInternal(networkWriter, 0, "CmdPlantRespawn");
        }
        
        /// <summary>
        /// Sends a rock dig at a dungeon tile. The writer has no overload for
        /// Engine.Geom2d.Vector2i, so the tile is written through
        /// Unity.GeneratedNetworkCode._WriteVector2i_None after the packed playerId. The reader
        /// must decode it with the matching routine at the same position.
        /// </summary>
        public void CallCmdDungeonDigRock(int playerId, Engine.Geom2d.Vector2i tilePosition) {
            if ((UnityEngine.Networking.NetworkClient.active == false)) {
                UnityEngine.Debug.LogError("Command function CmdDungeonDigRock called on server.");
                return;
            }
            if (base.isServer) {
                this.CmdDungeonDigRock(playerId, tilePosition);
                return;
            }
            UnityEngine.Networking.NetworkWriter networkWriter = new UnityEngine.Networking.NetworkWriter();
            // Same two leading shorts as every other wrapper here; they stay in front of the key.
            networkWriter.Write(((short)(0)));
            networkWriter.Write(((short)(5)));
            networkWriter.WritePackedUInt32(((uint)(MultiplayerPlayerUpdater.kCmdCmdDungeonDigRock)));
            networkWriter.Write(this.GetComponent<UnityEngine.Networking.NetworkIdentity>().netId);
            networkWriter.WritePackedUInt32(((uint)(playerId)));
            Unity.GeneratedNetworkCode._WriteVector2i_None(networkWriter, tilePosition);
            this.SendCommandInternal(networkWriter, 0, "CmdDungeonDigRock");
        }
        
        /// <summary>
        /// Places a lamp, given by id, at a dungeon position. After the netId come the packed
        /// playerId, the Vector2i from the shared helper, then lampId through the writer's string
        /// overload. The string is last, and the reader must consume the fixed-shape fields before
        /// it to stay aligned.
        /// </summary>
        public void CallCmdDungeonPlaceLamp(int playerId, Engine.Geom2d.Vector2i position, string lampId) {
            if ((UnityEngine.Networking.NetworkClient.active == false)) {
                UnityEngine.Debug.LogError("Command function CmdDungeonPlaceLamp called on server.");
                return;
            }
            if (base.isServer) {
                this.CmdDungeonPlaceLamp(playerId, position, lampId);
                return;
            }
            UnityEngine.Networking.NetworkWriter networkWriter = new UnityEngine.Networking.NetworkWriter();
            networkWriter.Write(((short)(0)));
            networkWriter.Write(((short)(5)));
            networkWriter.WritePackedUInt32(((uint)(MultiplayerPlayerUpdater.kCmdCmdDungeonPlaceLamp)));
            networkWriter.Write(this.GetComponent<UnityEngine.Networking.NetworkIdentity>().netId);
            networkWriter.WritePackedUInt32(((uint)(playerId)));
            Unity.GeneratedNetworkCode._WriteVector2i_None(networkWriter, position);
            networkWriter.Write(lampId);
            this.SendCommandInternal(networkWriter, 0, "CmdDungeonPlaceLamp");
        }
        
        /// <summary>
        /// chestId comes before playerId, both in the signature and on the wire, which is the
        /// reverse of most wrappers here. A reader that assumed playerId first would swap the two
        /// values. Both are packed after a uint cast.
        /// </summary>
        public void CallCmdDungeonChestOpen(int chestId, int playerId) {
            if ((UnityEngine.Networking.NetworkClient.active == false)) {
                UnityEngine.Debug.LogError("Command function CmdDungeonChestOpen called on server.");
                return;
            }
            if (base.isServer) {
                this.CmdDungeonChestOpen(chestId, playerId);
                return;
            }
            UnityEngine.Networking.NetworkWriter networkWriter = new UnityEngine.Networking.NetworkWriter();
            networkWriter.Write(((short)(0)));
            networkWriter.Write(((short)(5)));
            networkWriter.WritePackedUInt32(((uint)(MultiplayerPlayerUpdater.kCmdCmdDungeonChestOpen)));
            networkWriter.Write(this.GetComponent<UnityEngine.Networking.NetworkIdentity>().netId);
            networkWriter.WritePackedUInt32(((uint)(chestId)));
            networkWriter.WritePackedUInt32(((uint)(playerId)));
            this.SendCommandInternal(networkWriter, 0, "CmdDungeonChestOpen");
        }
        
        /// <summary>
        /// The position is a full Vector3 written with the writer's Vector3 overload, which gives
        /// three fixed-size floats. It comes before the packed playerId, so here the player id is
        /// the last field.
        /// </summary>
        public void CallCmdDungeonCreateFloorCrack(UnityEngine.Vector3 position, int playerId) {
            if ((UnityEngine.Networking.NetworkClient.active == false)) {
                UnityEngine.Debug.LogError("Command function CmdDungeonCreateFloorCrack called on server.");
                return;
            }
            if (base.isServer) {
                this.CmdDungeonCreateFloorCrack(position, playerId);
                return;
            }
            UnityEngine.Networking.NetworkWriter networkWriter = new UnityEngine.Networking.NetworkWriter();
            // Every wrapper repeats this header unchanged.
            networkWriter.Write(((short)(0)));
            networkWriter.Write(((short)(5)));
            networkWriter.WritePackedUInt32(((uint)(MultiplayerPlayerUpdater.kCmdCmdDungeonCreateFloorCrack)));
            networkWriter.Write(this.GetComponent<UnityEngine.Networking.NetworkIdentity>().netId);
            networkWriter.Write(position);
            networkWriter.WritePackedUInt32(((uint)(playerId)));
            this.SendCommandInternal(networkWriter, 0, "CmdDungeonCreateFloorCrack");
        }
        
        /// <summary>
        /// Same payload shape as CallCmdDungeonDigRock, a packed playerId then a Vector2i tile.
        /// Only the command key tells the receiver which of the two commands this is.
        /// </summary>
        public void CallCmdDungeonHitByRock(int playerId, Engine.Geom2d.Vector2i tilePosition) {
            if ((UnityEngine.Networking.NetworkClient.active == false)) {
                UnityEngine.Debug.LogError("Command function CmdDungeonHitByRock called on server.");
                return;
            }
            if (base.isServer) {
                this.CmdDungeonHitByRock(playerId, tilePosition);
                return;
            }
            UnityEngine.Networking.NetworkWriter networkWriter = new UnityEngine.Networking.NetworkWriter();
            networkWriter.Write(((short)(0)));
            networkWriter.Write(((short)(5)));
            networkWriter.WritePackedUInt32(((uint)(MultiplayerPlayerUpdater.kCmdCmdDungeonHitByRock)));
            networkWriter.Write(this.GetComponent<UnityEngine.Networking.NetworkIdentity>().netId);
            networkWriter.WritePackedUInt32(((uint)(playerId)));
            Unity.GeneratedNetworkCode._WriteVector2i_None(networkWriter, tilePosition);
            this.SendCommandInternal(networkWriter, 0, "CmdDungeonHitByRock");
        }
        
        /// <summary>
        /// No playerId is sent here. The payload is the packed location, the packed pointLevel,
        /// then the troop id string. Small non-negative values such as a location of 3 and a
        /// pointLevel of 2 take the shortest packed form.
        /// </summary>
        public void CallCmdCreateTemporaryTroops(int location, int pointLevel, string troopId) {
            if ((UnityEngine.Networking.NetworkClient.active == false)) {
                UnityEngine.Debug.LogError("Command function CmdCreateTemporaryTroops called on server.");
                return;
            }
            if (base.isServer) {
                this.CmdCreateTemporaryTroops(location, pointLevel, troopId);
                return;
            }
            UnityEngine.Networking.NetworkWriter networkWriter = new UnityEngine.Networking.NetworkWriter();
            networkWriter.Write(((short)(0)));
            networkWriter.Write(((short)(5)));
            networkWriter.WritePackedUInt32(((uint)(MultiplayerPlayerUpdater.kCmdCmdCreateTemporaryTroops)));
            networkWriter.Write(this.GetComponent<UnityEngine.Networking.NetworkIdentity>().netId);
            networkWriter.WritePackedUInt32(((uint)(location)));
            networkWriter.WritePackedUInt32(((uint)(pointLevel)));
            networkWriter.Write(troopId);
            this.SendCommandInternal(networkWriter, 0, "CmdCreateTemporaryTroops");
        }
        
        /// <summary>
        /// Singular counterpart of CallCmdCreateTemporaryTroops. Instead of a point level it
        /// carries an exact Vector2 position, written as two floats between the packed location and
        /// the troop id string.
        /// </summary>
        public void CallCmdCreateTemporaryTroop(int location, UnityEngine.Vector2 position, string troopId) {
            if ((UnityEngine.Networking.NetworkClient.active == false)) {
                UnityEngine.Debug.LogError("Command function CmdCreateTemporaryTroop called on server.");
                return;
            }
            if (base.isServer) {
                this.CmdCreateTemporaryTroop(location, position, troopId);
                return;
            }
            UnityEngine.Networking.NetworkWriter networkWriter = new UnityEngine.Networking.NetworkWriter();
            networkWriter.Write(((short)(0)));
            networkWriter.Write(((short)(5)));
            networkWriter.WritePackedUInt32(((uint)(MultiplayerPlayerUpdater.kCmdCmdCreateTemporaryTroop)));
            networkWriter.Write(this.GetComponent<UnityEngine.Networking.NetworkIdentity>().netId);
            networkWriter.WritePackedUInt32(((uint)(location)));
            networkWriter.Write(position);
            networkWriter.Write(troopId);
            this.SendCommandInternal(networkWriter, 0, "CmdCreateTemporaryTroop");
        }
        
        /// <summary>
        /// Reports a creature death with two packed ints, playerId then creatureId, in that order.
        /// </summary>
        public void CallCmdCreatureDie(int playerId, int creatureId) {
            if ((UnityEngine.Networking.NetworkClient.active == false)) {
                UnityEngine.Debug.LogError("Command function CmdCreatureDie called on server.");
                return;
            }
            if (base.isServer) {
                this.CmdCreatureDie(playerId, creatureId);
                return;
            }
            UnityEngine.Networking.NetworkWriter networkWriter = new UnityEngine.Networking.NetworkWriter();
            networkWriter.Write(((short)(0)));
            networkWriter.Write(((short)(5)));
            networkWriter.WritePackedUInt32(((uint)(MultiplayerPlayerUpdater.kCmdCmdCreatureDie)));
            networkWriter.Write(this.GetComponent<UnityEngine.Networking.NetworkIdentity>().netId);
            networkWriter.WritePackedUInt32(((uint)(playerId)));
            networkWriter.WritePackedUInt32(((uint)(creatureId)));
            this.SendCommandInternal(networkWriter, 0, "CmdCreatureDie");
        }
        
        /// <summary>
        /// ignorePlayers is written with the bool overload after the two packed ints. On the host
        /// path it reaches CmdInstantiateCreature unchanged.
        /// </summary>
        public void CallCmdInstantiateCreature(int creatureId, int location, bool ignorePlayers) {
            if ((UnityEngine.Networking.NetworkClient.active == false)) {
                UnityEngine.Debug.LogError("Command function CmdInstantiateCreature called on server.");
                return;
            }
            if (base.isServer) {
                this.CmdInstantiateCreature(creatureId, location, ignorePlayers);
                return;
            }
            UnityEngine.Networking.NetworkWriter networkWriter = new UnityEngine.Networking.NetworkWriter();
            networkWriter.Write(((short)(0)));
            networkWriter.Write(((short)(5)));
            networkWriter.WritePackedUInt32(((uint)(MultiplayerPlayerUpdater.kCmdCmdInstantiateCreature)));
            networkWriter.Write(this.GetComponent<UnityEngine.Networking.NetworkIdentity>().netId);
            networkWriter.WritePackedUInt32(((uint)(creatureId)));
            networkWriter.WritePackedUInt32(((uint)(location)));
            networkWriter.Write(ignorePlayers);
            this.SendCommandInternal(networkWriter, 0, "CmdInstantiateCreature");
        }
        
        /// <summary>
        /// The Land enum is cast to int and written with the fixed-width int overload, not the
        /// packed one used for the other ints, so it always takes four bytes. The cast does not
        /// check its value, so a Land value outside the named members is sent as it is.
        /// </summary>
        public void CallCmdDroughtStart(Quavetro.Game.Base.Land landId) {
            if ((UnityEngine.Networking.NetworkClient.active == false)) {
                UnityEngine.Debug.LogError("Command function CmdDroughtStart called on server.");
                return;
            }
            if (base.isServer) {
                this.CmdDroughtStart(landId);
                return;
            }
            UnityEngine.Networking.NetworkWriter networkWriter = new UnityEngine.Networking.NetworkWriter();
            networkWriter.Write(((short)(0)));
            networkWriter.Write(((short)(5)));
            networkWriter.WritePackedUInt32(((uint)(MultiplayerPlayerUpdater.kCmdCmdDroughtStart)));
            networkWriter.Write(this.GetComponent<UnityEngine.Networking.NetworkIdentity>().netId);
            // Fixed four-byte int, unlike the packed ints in the other wrappers.
            networkWriter.Write(((int)(landId)));
            this.SendCommandInternal(networkWriter, 0, "CmdDroughtStart");
        }
        
        /// <summary>
        /// Mirrors CallCmdDroughtStart with its own command key. Start and stop for the same land
        /// carry identical payloads and differ only in that key.
        /// </summary>
        public void CallCmdDroughtStop(Quavetro.Game.Base.Land landId) {
            if ((UnityEngine.Networking.NetworkClient.active == false)) {
                UnityEngine.Debug.LogError("Command function CmdDroughtStop called on server.");
                return;
            }
            if (base.isServer) {
                this.CmdDroughtStop(landId);
                return;
            }
            UnityEngine.Networking.NetworkWriter networkWriter = new UnityEngine.Networking.NetworkWriter();
            networkWriter.Write(((short)(0)));
            networkWriter.Write(((short)(5)));
            networkWriter.WritePackedUInt32(((uint)(MultiplayerPlayerUpdater.kCmdCmdDroughtStop)));
            networkWriter.Write(this.GetComponent<UnityEngine.Networking.NetworkIdentity>().netId);
            networkWriter.Write(((int)(landId)));
            this.SendCommandInternal(networkWriter, 0, "CmdDroughtStop");
        }
        
        /// <summary>
        /// Kills a troop: packed playerId, then packed troopId.
        /// </summary>
        public void CallCmdTroopKill(int playerId, int troopId) {
            if ((UnityEngine.Networking.NetworkClient.active == false)) {
                UnityEngine.Debug.LogError("Command function CmdTroopKill called on server.");
                return;
            }
            if (base.isServer) {
                this.CmdTroopKill(playerId, troopId);
                return;
            }
            UnityEngine.Networking.NetworkWriter networkWriter = new UnityEngine.Networking.NetworkWriter();
            networkWriter.Write(((short)(0)));
            networkWriter.Write(((short)(5)));
            networkWriter.WritePackedUInt32(((uint)(MultiplayerPlayerUpdater.kCmdCmdTroopKill)));
            networkWriter.Write(this.GetComponent<UnityEngine.Networking.NetworkIdentity>().netId);
            networkWriter.WritePackedUInt32(((uint)(playerId)));
            networkWriter.WritePackedUInt32(((uint)(troopId)));
            this.SendCommandInternal(networkWriter, 0, "CmdTroopKill");
        }
        
        /// <summary>
        /// The smallest payload in the file: after the netId there is only the packed playerId.
        /// </summary>
        public void CallCmdTeleportToAsgard(int playerId) {
            if ((UnityEngine.Networking.NetworkClient.active == false)) {
                UnityEngine.Debug.LogError("Command function CmdTeleportToAsgard called on server.");
                return;
            }
            if (base.isServer) {
                this.CmdTeleportToAsgard(playerId);
                return;
            }
            UnityEngine.Networking.NetworkWriter networkWriter = new UnityEngine.Networking.NetworkWriter();
            networkWriter.Write(((short)(0)));
            networkWriter.Write(((short)(5)));
            networkWriter.WritePackedUInt32(((uint)(MultiplayerPlayerUpdater.kCmdCmdTeleportToAsgard)));
            networkWriter.Write(this.GetComponent<UnityEngine.Networking.NetworkIdentity>().netId);
            networkWriter.WritePackedUInt32(((uint)(playerId)));
            this.SendCommandInternal(networkWriter, 0, "CmdTeleportToAsgard");
        }
        
        /// <summary>
        /// Same payload shape as CallCmdTroopKill, playerId then troopId. Only the key separates a
        /// birth from a kill.
        /// </summary>
        public void CallCmdTroopBeBorn(int playerId, int troopId) {
            if ((UnityEngine.Networking.NetworkClient.active == false)) {
                UnityEngine.Debug.LogError("Command function CmdTroopBeBorn called on server.");
                return;
            }
            if (base.isServer) {
                this.CmdTroopBeBorn(playerId, troopId);
                return;
            }
            UnityEngine.Networking.NetworkWriter networkWriter = new UnityEngine.Networking.NetworkWriter();
            networkWriter.Write(((short)(0)));
            networkWriter.Write(((short)(5)));
            networkWriter.WritePackedUInt32(((uint)(MultiplayerPlayerUpdater.kCmdCmdTroopBeBorn)));
            networkWriter.Write(this.GetComponent<UnityEngine.Networking.NetworkIdentity>().netId);
            networkWriter.WritePackedUInt32(((uint)(playerId)));
            networkWriter.WritePackedUInt32(((uint)(troopId)));
            this.SendCommandInternal(networkWriter, 0, "CmdTroopBeBorn");
        }
        
        /// <summary>
        /// Carries only the level and no player id. A negative level such as -2 is cast to
        /// 4294967294 before packing.
        /// </summary>
        public void CallCmdSetCreaturesLevel(int level) {
            if ((UnityEngine.Networking.NetworkClient.active == false)) {
                UnityEngine.Debug.LogError("Command function CmdSetCreaturesLevel called on server.");
                return;
            }
            if (base.isServer) {
                this.CmdSetCreaturesLevel(level);
                return;
            }
            UnityEngine.Networking.NetworkWriter networkWriter = new UnityEngine.Networking.NetworkWriter();
            networkWriter.Write(((short)(0)));
            networkWriter.Write(((short)(5)));
            networkWriter.WritePackedUInt32(((uint)(MultiplayerPlayerUpdater.kCmdCmdSetCreaturesLevel)));
            networkWriter.Write(this.GetComponent<UnityEngine.Networking.NetworkIdentity>().netId);
            networkWriter.WritePackedUInt32(((uint)(level)));
            this.SendCommandInternal(networkWriter, 0, "CmdSetCreaturesLevel");
        }
        
        /// <summary>
        /// Stops a creature's movement. The payload, in order, is packed playerId, packed
        /// creatureId, the Vector2 position as two floats, speed as a float, direction as a bool,
        /// and packed animationIndex. An animationIndex of -1 goes out as 4294967295.
        /// </summary>
        public void CallCmdCreatureMoveStop(int playerId, int creatureId, UnityEngine.Vector2 position, float speed, bool direction, int animationIndex) {
            if ((UnityEngine.Networking.NetworkClient.active == false)) {
                UnityEngine.Debug.LogError("Command function CmdCreatureMoveStop called on server.");
                return;
            }
            if (base.isServer) {
                this.CmdCreatureMoveStop(playerId, creatureId, position, speed, direction, animationIndex);
                return;
            }
            UnityEngine.Networking.NetworkWriter networkWriter = new UnityEngine.Networking.NetworkWriter();
            networkWriter.Write(((short)(0)));
            networkWriter.Write(((short)(5)));
            networkWriter.WritePackedUInt32(((uint)(MultiplayerPlayerUpdater.kCmdCmdCreatureMoveStop)));
            networkWriter.Write(this.GetComponent<UnityEngine.Networking.NetworkIdentity>().netId);
            networkWriter.WritePackedUInt32(((uint)(playerId)));
            networkWriter.WritePackedUInt32(((uint)(creatureId)));
            networkWriter.Write(position);
            networkWriter.Write(speed);
            networkWriter.Write(direction);
            networkWriter.WritePackedUInt32(((uint)(animationIndex)));
            this.SendCommandInternal(networkWriter, 0, "CmdCreatureMoveStop");
        }
        
        /// <summary>
        /// Starts a creature's movement. targetPosition is a single float, not a Vector2, and is
        /// written between the Vector2 position and the speed. The rest matches
        /// CallCmdCreatureMoveStop, so the two messages differ in length by one float and in their
        /// key.
        /// </summary>
        public void CallCmdCreatureMoveStart(int playerId, int creatureId, UnityEngine.Vector2 position, float targetPosition, float speed, bool direction, int animationIndex) {
            if ((UnityEngine.Networking.NetworkClient.active == false)) {
                UnityEngine.Debug.LogError("Command function CmdCreatureMoveStart called on server.");
                return;
            }
            if (base.isServer) {
                this.CmdCreatureMoveStart(playerId, creatureId, position, targetPosition, speed, direction, animationIndex);
                return;
            }
            UnityEngine.Networking.NetworkWriter networkWriter = new UnityEngine.Networking.NetworkWriter();
            networkWriter.Write(((short)(0)));
            networkWriter.Write(((short)(5)));
            networkWriter.WritePackedUInt32(((uint)(MultiplayerPlayerUpdater.kCmdCmdCreatureMoveStart)));
            networkWriter.Write(this.GetComponent<UnityEngine.Networking.NetworkIdentity>().netId);
            networkWriter.WritePackedUInt32(((uint)(playerId)));
            networkWriter.WritePackedUInt32(((uint)(creatureId)));
            networkWriter.Write(position);
            networkWriter.Write(targetPosition);
            networkWriter.Write(speed);
            networkWriter.Write(direction);
            networkWriter.WritePackedUInt32(((uint)(animationIndex)));
            this.SendCommandInternal(networkWriter, 0, "CmdCreatureMoveStart");
        }
        
        /// <summary>
        /// Same fields as CallCmdCreatureMoveStart up to speed, but with no direction or
        /// animationIndex. The payload ends after the speed float.
        /// </summary>
        public void CallCmdCreatureMoveStartOffline(int playerId, int creatureId, UnityEngine.Vector2 position, float targetPosition, float speed) {
            if ((UnityEngine.Networking.NetworkClient.active == false)) {
                UnityEngine.Debug.LogError("Command function CmdCreatureMoveStartOffline called on server.");
                return;
            }
            if (base.isServer) {
                this.CmdCreatureMoveStartOffline(playerId, creatureId, position, targetPosition, speed);
                return;
            }
            UnityEngine.Networking.NetworkWriter networkWriter = new UnityEngine.Networking.NetworkWriter();
            networkWriter.Write(((short)(0)));
            networkWriter.Write(((short)(5)));
            networkWriter.WritePackedUInt32(((uint)(MultiplayerPlayerUpdater.kCmdCmdCreatureMoveStartOffline)));
            networkWriter.Write(this.GetComponent<UnityEngine.Networking.NetworkIdentity>().netId);
            networkWriter.WritePackedUInt32(((uint)(playerId)));
            networkWriter.WritePackedUInt32(((uint)(creatureId)));
            networkWriter.Write(position);
            networkWriter.Write(targetPosition);
            networkWriter.Write(speed);
            this.SendCommandInternal(networkWriter, 0, "CmdCreatureMoveStartOffline");
        }
        
        /// <summary>
        /// Starts a creature animation. The packed playerId and creatureId are followed by the
        /// animation id string and then the loop flag as a bool.
        /// </summary>
        public void CallCmdCreatureAnimationStart(int playerId, int creatureId, string animationId, bool animationLoop) {
            if ((UnityEngine.Networking.NetworkClient.active == false)) {
                UnityEngine.Debug.LogError("Command function CmdCreatureAnimationStart called on server.");
                return;
            }
            if (base.isServer) {
                this.CmdCreatureAnimationStart(playerId, creatureId, animationId, animationLoop);
                return;
            }
            UnityEngine.Networking.NetworkWriter networkWriter = new UnityEngine.Networking.NetworkWriter();
            networkWriter.Write(((short)(0)));
            networkWriter.Write(((short)(5)));
            networkWriter.WritePackedUInt32(((uint)(MultiplayerPlayerUpdater.kCmdCmdCreatureAnimationStart)));
            networkWriter.Write(this.GetComponent<UnityEngine.Networking.NetworkIdentity>().netId);
            networkWriter.WritePackedUInt32(((uint)(playerId)));
            networkWriter.WritePackedUInt32(((uint)(creatureId)));
            networkWriter.Write(animationId);
            networkWriter.Write(animationLoop);
            this.SendCommandInternal(networkWriter, 0, "CmdCreatureAnimationStart");
        }
        
        /// <summary>
        /// Carries an explicit isHidden bool after the two packed ids, so it can both hide and show
        /// a creature. CallCmdHideCreature carries no flag and uses a different key.
        /// </summary>
        public void CallCmdCreatureHide(int playerId, int creatureId, bool isHidden) {
            if ((UnityEngine.Networking.NetworkClient.active == false)) {
                UnityEngine.Debug.LogError("Command function CmdCreatureHide called on server.");
                return;
            }
            if (base.isServer) {
                this.CmdCreatureHide(playerId, creatureId, isHidden);
                return;
            }
            UnityEngine.Networking.NetworkWriter networkWriter = new UnityEngine.Networking.NetworkWriter();
            networkWriter.Write(((short)(0)));
            networkWriter.Write(((short)(5)));
            networkWriter.WritePackedUInt32(((uint)(MultiplayerPlayerUpdater.kCmdCmdCreatureHide)));
            networkWriter.Write(this.GetComponent<UnityEngine.Networking.NetworkIdentity>().netId);
            networkWriter.WritePackedUInt32(((uint)(playerId)));
            networkWriter.WritePackedUInt32(((uint)(creatureId)));
            networkWriter.Write(isHidden);
            this.SendCommandInternal(networkWriter, 0, "CmdCreatureHide");
        }
        
        /// <summary>
        /// Five packed ints in parameter order: playerId, landId, entityType, entityId, force.
        /// Unlike the Land-typed drought commands, landId here is a plain int and is packed, so a
        /// land id of 2 takes one byte here instead of four. A negative force wraps to a large
        /// uint.
        /// </summary>
        public void CallCmdCastleHit(int playerId, int landId, int entityType, int entityId, int force) {
            if ((UnityEngine.Networking.NetworkClient.active == false)) {
                UnityEngine.Debug.LogError("Command function CmdCastleHit called on server.");
                return;
            }
            if (base.isServer) {
                this.CmdCastleHit(playerId, landId, entityType, entityId, force);
                return;
            }
            UnityEngine.Networking.NetworkWriter networkWriter = new UnityEngine.Networking.NetworkWriter();
            networkWriter.Write(((short)(0)));
            networkWriter.Write(((short)(5)));
            networkWriter.WritePackedUInt32(((uint)(MultiplayerPlayerUpdater.kCmdCmdCastleHit)));
            networkWriter.Write(this.GetComponent<UnityEngine.Networking.NetworkIdentity>().netId);
            networkWriter.WritePackedUInt32(((uint)(playerId)));
            networkWriter.WritePackedUInt32(((uint)(landId)));
            networkWriter.WritePackedUInt32(((uint)(entityType)));
            networkWriter.WritePackedUInt32(((uint)(entityId)));
            networkWriter.WritePackedUInt32(((uint)(force)));
            this.SendCommandInternal(networkWriter, 0, "CmdCastleHit");
        }
        
        /// <summary>
        /// Sends only playerId and creatureId, with no visibility flag; see CallCmdCreatureHide for
        /// the variant that has one.
        /// </summary>
        public void CallCmdHideCreature(int playerId, int creatureId) {
            if ((UnityEngine.Networking.NetworkClient.active == false)) {
                UnityEngine.Debug.LogError("Command function CmdHideCreature called on server.");
                return;
            }
            if (base.isServer) {
                this.CmdHideCreature(playerId, creatureId);
                return;
            }
            UnityEngine.Networking.NetworkWriter networkWriter = new UnityEngine.Networking.NetworkWriter();
            networkWriter.Write(((short)(0)));
            networkWriter.Write(((short)(5)));
            networkWriter.WritePackedUInt32(((uint)(MultiplayerPlayerUpdater.kCmdCmdHideCreature)));
            networkWriter.Write(this.GetComponent<UnityEngine.Networking.NetworkIdentity>().netId);
            networkWriter.WritePackedUInt32(((uint)(playerId)));
            networkWriter.WritePackedUInt32(((uint)(creatureId)));
            this.SendCommandInternal(networkWriter, 0, "CmdHideCreature");
        }
        
        /// <summary>
        /// The door cell is sent as two separate packed ints, x then y, not as a Vector2i, followed
        /// by the open flag as a bool. A negative coordinate such as x = -1 becomes 4294967295 on
        /// the wire.
        /// </summary>
        public void CallCmdDungeonDoorOpen(int playerId, int location, int x, int y, bool open) {
            if ((UnityEngine.Networking.NetworkClient.active == false)) {
                UnityEngine.Debug.LogError("Command function CmdDungeonDoorOpen called on server.");
                return;
            }
            if (base.isServer) {
                this.CmdDungeonDoorOpen(playerId, location, x, y, open);
                return;
            }
            UnityEngine.Networking.NetworkWriter networkWriter = new UnityEngine.Networking.NetworkWriter();
            networkWriter.Write(((short)(0)));
            networkWriter.Write(((short)(5)));
            networkWriter.WritePackedUInt32(((uint)(MultiplayerPlayerUpdater.kCmdCmdDungeonDoorOpen)));
            networkWriter.Write(this.GetComponent<UnityEngine.Networking.NetworkIdentity>().netId);
            networkWriter.WritePackedUInt32(((uint)(playerId)));
            networkWriter.WritePackedUInt32(((uint)(location)));
            networkWriter.WritePackedUInt32(((uint)(x)));
            networkWriter.WritePackedUInt32(((uint)(y)));
            networkWriter.Write(open);
            this.SendCommandInternal(networkWriter, 0, "CmdDungeonDoorOpen");
        }
        
        /// <summary>
        /// Like CallCmdDungeonDoorOpen but with no location and no flag: packed playerId, x, y.
        /// </summary>
        public void CallCmdMakeDoor(int playerId, int x, int y) {
            if ((UnityEngine.Networking.NetworkClient.active == false)) {
                UnityEngine.Debug.LogError("Command function CmdMakeDoor called on server.");
                return;
            }
            if (base.isServer) {
                this.CmdMakeDoor(playerId, x, y);
                return;
            }
            UnityEngine.Networking.NetworkWriter networkWriter = new UnityEngine.Networking.NetworkWriter();
            networkWriter.Write(((short)(0)));
            networkWriter.Write(((short)(5)));
            networkWriter.WritePackedUInt32(((uint)(MultiplayerPlayerUpdater.kCmdCmdMakeDoor)));
            networkWriter.Write(this.GetComponent<UnityEngine.Networking.NetworkIdentity>().netId);
            networkWriter.WritePackedUInt32(((uint)(playerId)));
            networkWriter.WritePackedUInt32(((uint)(x)));
            networkWriter.WritePackedUInt32(((uint)(y)));
            this.SendCommandInternal(networkWriter, 0, "CmdMakeDoor");
        }
        
        /// <summary>
        /// The ushort ids are widened to uint before packing, which never loses a value; 65535
        /// stays 65535. The messageId string sits between journalId and the two story ids, so the
        /// reader must read it before theStoryLineId and theStoryTellerId.
        /// </summary>
        public void CallCmdJournalRecordCreate(int playerId, ushort journalId, string messageId, ushort theStoryLineId, ushort theStoryTellerId) {
            if ((UnityEngine.Networking.NetworkClient.active == false)) {
                UnityEngine.Debug.LogError("Command function CmdJournalRecordCreate called on server.");
                return;
            }
            if (base.isServer) {
                this.CmdJournalRecordCreate(playerId, journalId, messageId, theStoryLineId, theStoryTellerId);
                return;
            }
            UnityEngine.Networking.NetworkWriter networkWriter = new UnityEngine.Networking.NetworkWriter();
            networkWriter.Write(((short)(0)));
            networkWriter.Write(((short)(5)));
            networkWriter.WritePackedUInt32(((uint)(MultiplayerPlayerUpdater.kCmdCmdJournalRecordCreate)));
            networkWriter.Write(this.GetComponent<UnityEngine.Networking.NetworkIdentity>().netId);
            networkWriter.WritePackedUInt32(((uint)(playerId)));
            networkWriter.WritePackedUInt32(((uint)(journalId)));
            networkWriter.Write(messageId);
            networkWriter.WritePackedUInt32(((uint)(theStoryLineId)));
            networkWriter.WritePackedUInt32(((uint)(theStoryTellerId)));
            this.SendCommandInternal(networkWriter, 0, "CmdJournalRecordCreate");
        }
        
        /// <summary>
        /// Payload is packed playerId, packed journalId, then the messageId string.
        /// CallCmdJournalRecordExpired and CallCmdJournalRecordComplete send the same shape and
        /// differ only in their keys.
        /// </summary>
        public void CallCmdJournalRecordDestroy(int playerId, ushort journalId, string messageId) {
            if ((UnityEngine.Networking.NetworkClient.active == false)) {
                UnityEngine.Debug.LogError("Command function CmdJournalRecordDestroy called on server.");
                return;
            }
            if (base.isServer) {
                this.CmdJournalRecordDestroy(playerId, journalId, messageId);
                return;
            }
            UnityEngine.Networking.NetworkWriter networkWriter = new UnityEngine.Networking.NetworkWriter();
            networkWriter.Write(((short)(0)));
            networkWriter.Write(((short)(5)));
            networkWriter.WritePackedUInt32(((uint)(MultiplayerPlayerUpdater.kCmdCmdJournalRecordDestroy)));
            networkWriter.Write(this.GetComponent<UnityEngine.Networking.NetworkIdentity>().netId);
            networkWriter.WritePackedUInt32(((uint)(playerId)));
            networkWriter.WritePackedUInt32(((uint)(journalId)));
            networkWriter.Write(messageId);
            this.SendCommandInternal(networkWriter, 0, "CmdJournalRecordDestroy");
        }
        
        /// <summary>
        /// Same layout as CallCmdJournalRecordDestroy; only the command key differs.
        /// </summary>
        public void CallCmdJournalRecordExpired(int playerId, ushort journalId, string messageId) {
            if ((UnityEngine.Networking.NetworkClient.active == false)) {
                UnityEngine.Debug.LogError("Command function CmdJournalRecordExpired called on server.");
                return;
            }
            if (base.isServer) {
                this.CmdJournalRecordExpired(playerId, journalId, messageId);
                return;
            }
            UnityEngine.Networking.NetworkWriter networkWriter = new UnityEngine.Networking.NetworkWriter();
            networkWriter.Write(((short)(0)));
            networkWriter.Write(((short)(5)));
            networkWriter.WritePackedUInt32(((uint)(MultiplayerPlayerUpdater.kCmdCmdJournalRecordExpired)));
            networkWriter.Write(this.GetComponent<UnityEngine.Networking.NetworkIdentity>().netId);
            networkWriter.WritePackedUInt32(((uint)(playerId)));
            networkWriter.WritePackedUInt32(((uint)(journalId)));
            networkWriter.Write(messageId);
            this.SendCommandInternal(networkWriter, 0, "CmdJournalRecordExpired");
        }
        
        /// <summary>
        /// Same layout as the other journal record wrappers, with its own key.
        /// </summary>
        public void CallCmdJournalRecordComplete(int playerId, ushort journalId, string messageId) {
            if ((UnityEngine.Networking.NetworkClient.active == false)) {
                UnityEngine.Debug.LogError("Command function CmdJournalRecordComplete called on server.");
                return;
            }
            if (base.isServer) {
                this.CmdJournalRecordComplete(playerId, journalId, messageId);
                return;
            }
            UnityEngine.Networking.NetworkWriter networkWriter = new UnityEngine.Networking.NetworkWriter();
            networkWriter.Write(((short)(0)));
            networkWriter.Write(((short)(5)));
            networkWriter.WritePackedUInt32(((uint)(MultiplayerPlayerUpdater.kCmdCmdJournalRecordComplete)));
            networkWriter.Write(this.GetComponent<UnityEngine.Networking.NetworkIdentity>().netId);
            networkWriter.WritePackedUInt32(((uint)(playerId)));
            networkWriter.WritePackedUInt32(((uint)(journalId)));
            networkWriter.Write(messageId);
            this.SendCommandInternal(networkWriter, 0, "CmdJournalRecordComplete");
        }
        
        /// <summary>
        /// Mixes widths. storyLineId is a ushort widened to uint, while storyTellerId and eventId
        /// are already uint, so their casts change nothing. The storyId string comes between
        /// storyTellerId and eventId.
        /// </summary>
        public void CallCmdStoryTellerEvent(int playerId, ushort storyLineId, uint storyTellerId, string storyId, uint eventId) {
            if ((UnityEngine.Networking.NetworkClient.active == false)) {
                UnityEngine.Debug.LogError("Command function CmdStoryTellerEvent called on server.");
                return;
            }
            if (base.isServer) {
                this.CmdStoryTellerEvent(playerId, storyLineId, storyTellerId, storyId, eventId);
                return;
            }
            UnityEngine.Networking.NetworkWriter networkWriter = new UnityEngine.Networking.NetworkWriter();
            networkWriter.Write(((short)(0)));
            networkWriter.Write(((short)(5)));
            networkWriter.WritePackedUInt32(((uint)(MultiplayerPlayerUpdater.kCmdCmdStoryTellerEvent)));
            networkWriter.Write(this.GetComponent<UnityEngine.Networking.NetworkIdentity>().netId);
            networkWriter.WritePackedUInt32(((uint)(playerId)));
            networkWriter.WritePackedUInt32(((uint)(storyLineId)));
            networkWriter.WritePackedUInt32(((uint)(storyTellerId)));
            networkWriter.Write(storyId);
            networkWriter.WritePackedUInt32(((uint)(eventId)));
            this.SendCommandInternal(networkWriter, 0, "CmdStoryTellerEvent");
        }
        
        /// <summary>
        /// Starts a storyline: packed playerId, then the ushort storyLineId widened and packed.
        /// </summary>
        public void CallCmdStartStoryline(int playerId, ushort storyLineId) {
            if ((UnityEngine.Networking.NetworkClient.active == false)) {
                UnityEngine.Debug.LogError("Command function CmdStartStoryline called on server.");
                return;
            }
            if (base.isServer) {
                this.CmdStartStoryline(playerId, storyLineId);
                return;
            }
            UnityEngine.Networking.NetworkWriter networkWriter = new UnityEngine.Networking.NetworkWriter();
            networkWriter.Write(((short)(0)));
            networkWriter.Write(((short)(5)));
            networkWriter.WritePackedUInt32(((uint)(MultiplayerPlayerUpdater.kCmdCmdStartStoryline)));
            networkWriter.Write(this.GetComponent<UnityEngine.Networking.NetworkIdentity>().netId);
            networkWriter.WritePackedUInt32(((uint)(playerId)));
            networkWriter.WritePackedUInt32(((uint)(storyLineId)));
            this.SendCommandInternal(networkWriter, 0, "CmdStartStoryline");
        }
        
        /// <summary>
        /// Same as CallCmdStartStoryline, plus a trailing messageId string.
        /// </summary>
        public void CallCmdContinueStoryline(int playerId, ushort storyLineId, string messageId) {
            if ((UnityEngine.Networking.NetworkClient.active == false)) {
                UnityEngine.Debug.LogError("Command function CmdContinueStoryline called on server.");
                return;
            }
            if (base.isServer) {
                this.CmdContinueStoryline(playerId, storyLineId, messageId);
                return;
            }
            UnityEngine.Networking.NetworkWriter networkWriter = new UnityEngine.Networking.NetworkWriter();
            networkWriter.Write(((short)(0)));
            networkWriter.Write(((short)(5)));
            networkWriter.WritePackedUInt32(((uint)(MultiplayerPlayerUpdater.kCmdCmdContinueStoryline)));
            networkWriter.Write(this.GetComponent<UnityEngine.Networking.NetworkIdentity>().netId);
            networkWriter.WritePackedUInt32(((uint)(playerId)));
            networkWriter.WritePackedUInt32(((uint)(storyLineId)));
            networkWriter.Write(messageId);
            this.SendCommandInternal(networkWriter, 0, "CmdContinueStoryline");
        }
        
        /// <summary>
        /// Creates a mailbox letter. It has the same shape as CallCmdContinueStoryline, playerId
        /// then a ushort id then a string, but the ushort here is a mailbox id and the key is
        /// different.
        /// </summary>
        public void CallCmdMailBoxCreateLetter(int playerId, ushort mailboxId, string messageId) {
            if ((UnityEngine.Networking.NetworkClient.active == false)) {
                UnityEngine.Debug.LogError("Command function CmdMailBoxCreateLetter called on server.");
                return;
            }
            if (base.isServer) {
                this.CmdMailBoxCreateLetter(playerId, mailboxId, messageId);
                return;
            }
            UnityEngine.Networking.NetworkWriter networkWriter = new UnityEngine.Networking.NetworkWriter();
            networkWriter.Write(((short)(0)));
            networkWriter.Write(((short)(5)));
            networkWriter.WritePackedUInt32(((uint)(MultiplayerPlayerUpdater.kCmdCmdMailBoxCreateLetter)));
            networkWriter.Write(this.GetComponent<UnityEngine.Networking.NetworkIdentity>().netId);
            networkWriter.WritePackedUInt32(((uint)(playerId)));
            networkWriter.WritePackedUInt32(((uint)(mailboxId)));
            networkWriter.Write(messageId);
            this.SendCommandInternal(networkWriter, 0, "CmdMailBoxCreateLetter");
        }
    }
}
