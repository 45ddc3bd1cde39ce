/*
 * Relays world events between peers in a UNet multiplayer session. Most pairs are a [Command] that
 * runs on the server and passes its arguments to the matching CallRpc method, which broadcasts the
 * paired [ClientRpc] to every client. Most Rpc handlers that take a playerId return early on the
 * peer whose network id equals it, so the originating peer does not apply its own action a second
 * time; a few use IsServer instead, because the server already did the work in its Command.
 * Handlers resolve players, creatures, troops, plants, dungeons, chests and castles through
 * Kernel, and they skip or log when a lookup returns null. Changes that could raise outgoing
 * multiplayer events are wrapped in BlockEvent/UnBlockEvent or BlockEvents(true/false), so that a
 * replayed change is not sent back over the network.
 */
using System;
using Quavetro.Game.Entities;
using Engine.Geom2d;
using UnityEngine;
using UnityEngine.Networking;

namespace Quavetro.Game.Utils {
public partial class MultiplayerPlayerUpdater : NetworkBehaviour {

	/// <summary>
	/// Выполняет хит удар
	/// </summary>
	[ClientRpc]private void RpcHit(int playerId, MultiplayerHit multiplayerHit, MultiplayerEntity multiplayerTarget) {
		// The peer whose network id equals playerId is treated as the source of the hit, so only
		// the other peers replay it.
		if (Kernel.Multiplayers.GetNetworkID() == playerId) {
			return;
		}

		// Logs the target's and attacker's Id, subId and type together with the damage and effect
		// before they are resolved, so a failed lookup further down can be traced back to the data
		// that arrived.
		Debug.Log("RpcHit " + multiplayerTarget.Id + " "
			+ multiplayerTarget.subId + " " 
			+ multiplayerTarget.type + " hit entity " 
			+ multiplayerHit.entity.Id + " " 
			+ multiplayerHit.entity.subId + " " 
			+ multiplayerHit.entity.type + " damage " 
			+  multiplayerHit.damage + " effect " 
			+ multiplayerHit.effectId + " " 
			+ multiplayerHit.effectType);

		// Both network descriptors are turned back into local objects. Either one can be null when
		// the entity does not exist on this peer, and the else branch then logs which one is
		// missing.
		Rpgs.Hit hit =multiplayerHit.GetHit();
		Rpgs.Entity target = multiplayerTarget.GetEntity();

		if (hit != null && target != null) {
			// Event blocking is switched on only for the duration of GameSession.Hit. Any hit
			// event that this replay raises is therefore suppressed and not broadcast again, and
			// event sending resumes right after the call.
			Kernel.Multiplayers.BlockEvent(BlockEventID.Hit);
			Kernel.GameSession.Hit(target, hit);
			Kernel.Multiplayers.UnBlockEvent(BlockEventID.Hit);
			// The hit goes back to the pool only after GameSession.Hit has returned, so the pooled
			// object is not reused while it is still being processed.
			Rpgs.HitPool.FreeHit(hit);
		} else {
			Debug.Log("Error!"
					+ (hit == null ? " hit == null" : string.Empty)
					+ (target == null ? " target == null" : string.Empty));
		}
	}

	/// <summary>
	/// Добавляет предмет игроку синхронизирует номер итемов
	/// </summary>
	/// <param name="playerId"></param>
	/// <param name="prizeItemId"></param>
	/// <param name="prizeItemCount"></param>
	[Command]public void CmdGivePrize(int playerId, string prizeItemId, int prizeItemCount, int prizeMoney) {
		// The server applies nothing itself and forwards the same arguments to every client.
		CallRpcGivePrize(playerId, prizeItemId, prizeItemCount, prizeMoney);
	}

	[ClientRpc]public void RpcGivePrize(int playerId, string prizeItemId, int prizeItemCount, int prizeMoney) {
		if (Kernel.Multiplayers.GetNetworkID() == playerId) {
			return;
		}

		// The sender must be a known player that has a player object; otherwise the prize is
		// ignored.
		MultiplayerPlayerData player = Kernel.Multiplayers.FindPlayer(playerId);

		if (player == null || player.player == null) {
			return;
		}
		Quavetro.Game.Players.Player recievePlayer = player.player;

		// The prize goes to the local player, and only when the sender is an ally. For example, if
		// player 3 picks up 2 items and 50 money, each client allied with player 3 gives its own
		// player 2 items and 50 money, while non-allied clients do nothing.
		if (recievePlayer.IsAlly(Kernel.GameSession.Actors.Player)) {
			Kernel.GameSession.Actors.Player.GivePrize(prizeItemId, prizeItemCount, prizeMoney);
		}
	}

	/// <summary>
	/// Устанавливает видимость Ворона для союзного игрока
	/// </summary>
	/// <param name="land"></param>
	/// <param name="isVisible"></param>
	[Command]public void CmdSetRavenVisible(int land, bool isVisible) {
		// The Rpc takes no playerId and does no self-check, so the sender also receives and
		// applies it.
		CallRpcSetRavenVisible(land, isVisible);
	}

	[ClientRpc]private void RpcSetRavenVisible(int land, bool isVisible) {
		// The land travels as an int and is cast back to Base.Land here; both sides must use the
		// same enum order.
		Kernel.Multiplayers.SetRavenVisible((Base.Land)land, isVisible);
	}

	/// <summary>
	/// Команда Сажает поросль у союзного игрока
	/// </summary>
	/// <param name="location"></param>
	/// <param name="plantId"></param>
	[Command]public void CmdPlantBorn(int playerId, int location, uint plantId) {
		// The server forwards the plant-birth request unchanged; the originating client returns
		// early in the Rpc.
		CallRpcPlantBorn(playerId, location, plantId);
	}

	[ClientRpc]private void RpcPlantBorn(int playerId, int location, uint plantId) {
		if (Kernel.Multiplayers.GetNetworkID() == playerId) {
			return;
		}

		// The plant id travels as uint but is looked up as ushort, so only the low 16 bits count.
		// For example, 65537 becomes 1.
		Flora.Plant plant = Kernel.GameSession.Flora.GetPlant((Base.Location)location, (ushort)plantId);
		if (plant != null) {
			// BeBorn runs before StartGrow, so growth starts from a freshly born plant.
			plant.BeBorn();
			plant.StartGrow();
			// The log reports the grid point the plant occupies after it is born.
			Debug.Log(String.Format("PlantBorn {0} ID {1} gridPoint {2}", (Base.Location)location, plantId, plant.PointId));
		} else {
			Debug.Log("Plant not found!");
		}
	}

	[Command]public void CmdPlantRespawn(int playerId, int location, uint plantId, uint gridPointId) {
		// Server-side relay; the grid point travels with the request so that every peer restores
		// the plant at the same spot.
		CallRpcPlantRespawn(playerId, location, plantId, gridPointId);
	}

	[ClientRpc]private void RpcPlantRespawn(int playerId, int location, uint plantId, uint gridPointId) {
		if (Kernel.Multiplayers.GetNetworkID() == playerId) {
			return;
		}

		Flora.Plant plant = Kernel.GameSession.Flora.GetPlant((Base.Location)location, (ushort)plantId);
		if (plant != null) {
			// Restore receives the sender's grid point instead of choosing one locally, which
			// keeps respawned plants in the same place on all peers.
			plant.Restore(gridPointId);
			Debug.Log(String.Format("PlantRespawn {0} {1} gridPoint {2}", plant.Id, plant.DataId, plant.PointId));
		} else {
			Debug.Log("Plant not found!");
		}
	}

	[Command]public void CmdDungeonDigRock(int playerId, Vector2i tilePosition) {
		// The tile position travels as Vector2i; the dungeon is chosen on the receiving side from
		// the digger's location.
		CallRpcDungeonDigRock(playerId, tilePosition);
	}

	[ClientRpc]public void RpcDungeonDigRock(int playerId, Vector2i tilePosition) {
		if (Kernel.Multiplayers.GetNetworkID() == playerId) {
			return;
		}


		// The digger is looked up because the dungeon is chosen by the digger's Location, not by
		// the local player's, so rock changes apply even in a dungeon this client is not in.
		MultiplayerPlayerData player = Kernel.Multiplayers.FindPlayer(playerId);

		if (player == null || player.player == null) {
			return;
		}
		Quavetro.Game.Players.Player digPlayer = player.player;

		Debug.Log(String.Format("RpcDungeonDigRock {0} {1} player {2} dungeon {3}", 
			tilePosition.x, tilePosition.y, playerId, digPlayer.Location));

		// The Dungeons indexer is keyed by location and can return null, which is logged before
		// the handler returns.
		Dungeons.Dungeon dungeon = Kernel.GameSession.Dungeons [digPlayer.Location];
		if (dungeon == null) {
			Debug.Log("Dungeon not found!");
			return;
		}
			
		// The tile is updated with the digging player passed along, so the dungeon can attribute
		// the change to that player.
		dungeon.UpdateRockStructure(tilePosition.x, tilePosition.y, digPlayer);
	}

	[Command]public void CmdDungeonPlaceLamp(int playerId, Vector2i position, string lampId) {
		// Server relay for lamp placement; the lamp id is passed as a string.
		CallRpcDungeonPlaceLamp(playerId, position, lampId);
	}

	[ClientRpc]private void RpcDungeonPlaceLamp(int playerId, Vector2i position, string lampId) {
		if (Kernel.Multiplayers.GetNetworkID() == playerId) {
			return;
		}

		MultiplayerPlayerData player = Kernel.Multiplayers.FindPlayer(playerId);

		if (player == null || player.player == null) {
			return;
		}
		Quavetro.Game.Players.Player lampPlayer = player.player;

		// Lamp data goes into the digger's dungeon first, whether or not this client is looking at
		// it.
		Dungeons.Dungeon dungeon = Kernel.GameSession.Dungeons [lampPlayer.Location];
		if (dungeon == null) {
			return;
		}

		// The dungeon model is updated on every receiving client, so the lamp exists once the
		// scene is loaded later.
		dungeon.PlaceLightSource (position.x, position.y, lampId);

		// The visible light object is created only when the placing player is on the scene this
		// client is showing.
		if(lampPlayer.IsOnVisibleScene()) {
			Kernel.GameSession.Dungeons.Behaviour.CreateLightSource(position.x, position.y, lampId);
		}
	}

	[Command]public void CmdDungeonChestOpen(int chestId, int playerId) {
		CallRpcDungeonChestOpen(chestId, playerId);
	}

	[ClientRpc]private void RpcDungeonChestOpen(int chestId, int playerId) {
		if (Kernel.Multiplayers.GetNetworkID() == playerId) {
			return;
		}

		MultiplayerPlayerData player = Kernel.Multiplayers.FindPlayer(playerId);

		if (player == null || player.player == null) {
			return;
		}
		Quavetro.Game.Players.Player openPlayer = player.player;

		// The chest is looked up in the opener's location, and its id is narrowed to ushort the
		// same way as plant ids.
		Chests.Chest chest = Kernel.GameSession.Chests.GetChest(openPlayer.Location, (ushort)chestId);
		
		if (chest != null) {
			// Only the lock flag changes here; no contents or other effects are applied on the
			// remote side.
			chest.Locked = false;

		}
	}

	[Command] public void CmdDungeonCreateFloorCrack(Vector3 position, int playerId) {
		// Server relay for a floor crack at a world position.
		CallRpcDungeonCreateFloorCrack(position, playerId);
	}

	[ClientRpc] private void RpcDungeonCreateFloorCrack(Vector3 position, int playerId) {
		if (Kernel.Multiplayers.GetNetworkID() == playerId) {
			return;
		}

		MultiplayerPlayerData player = Kernel.Multiplayers.FindPlayer(playerId);

		if (player == null || player.player == null) {
			return;
		}
		Quavetro.Game.Players.Player crackPlayer = player.player;

		// The crack is purely visual, so clients in a different location than the sender skip it.
		if (crackPlayer.Location != Kernel.GameSession.Actors.Player.Location) {
			return;
		}

		// The crack is created at the world position that was sent, with no tile lookup.
		Kernel.GameSession.Dungeons.Behaviour.CreateFloorCrack(position);
	}

	[Command] public void CmdDungeonHitByRock(int playerId, Vector2i tilePosition) {
		// Server relay for a player being hit by a falling rock at a tile.
		CallRpcDungeonHitByRock(playerId, tilePosition);
	}

	[ClientRpc] private void RpcDungeonHitByRock(int playerId, Vector2i tilePosition) {
		if (Kernel.Multiplayers.GetNetworkID() == playerId) {
			return;
		}

		MultiplayerPlayerData player = Kernel.Multiplayers.FindPlayer(playerId);

		if (player == null || player.player == null) {
			return;
		}
		Quavetro.Game.Players.Player hitPlayer = player.player;

		Debug.Log(String.Format("RpcDungeonHitByRock player {0} dungeon {1}",
			playerId, hitPlayer.Location));			
					
		// Only clients in the same location as the hit player touch the dungeon; others just keep
		// the log line.
		if (hitPlayer.Location == Kernel.GameSession.Actors.Player.Location) {
			Dungeons.Dungeon dungeon = Kernel.GameSession.Dungeons[hitPlayer.Location];
			if (dungeon == null) {
				Debug.Log("Dungeon not found!");
				return;
			}

			// GetRock is called for the given tile and its result is not used here.
			dungeon.GetRock(tilePosition);
		}			
	}

	/// <summary>
	/// This Rpc has no sender or server check, so every client, the host included, advances flora
	/// groups by the deltaTime supplied by the caller. All peers therefore step growth by the same
	/// amount.
	/// </summary>
	[ClientRpc] public void RpcUpdateFlora(float deltaTime) {
		if (Kernel.GameSession.Flora != null) {
			Kernel.GameSession.Flora.GameUpdateGroups(deltaTime);
		}
	}

    [Command] public void CmdCreateTemporaryTroops(int location, int pointLevel, string troopId) {
		// The server creates nothing itself; creation happens only in the Rpc, which a host also
		// receives as a client.
		CallRpcCreateTemporaryTroops(location, pointLevel, troopId);
	}

	[ClientRpc] private void RpcCreateTemporaryTroops(int location, int pointLevel, string troopId) {
		// Each client creates the troop from location, point level and troop id alone, so the
		// result depends on each client's own Fauna state.
		Kernel.GameSession.Fauna.CreateTemporaryTroop((Base.Location)location, pointLevel, troopId);            
    }

    /// <summary>
    /// Создает врем. отряд
    /// Команда выполняется на сервере и шлется клиентам
    /// </summary>
    /// <param name="location"></param>
    /// <param name="position"></param>
    /// <param name="troopId"></param>
    [Command] public void CmdCreateTemporaryTroop(int location, Vector2 position, string troopId) {
        // Unlike the plural version, the server creates the troop itself and serializes it with
        // GetData. If creation returns null, nothing is broadcast and clients never hear of it.
        Fauna.Troop troop = Kernel.GameSession.Fauna.CreateTemporaryTroop((Base.Location)location, position, troopId);            
        if (troop != null) {
            Debug.Log("CreateTemporaryTroop [" + troop.GetData() + "]");
            // The serialized troop data is sent along with the position, so clients can rebuild
            // the exact troop the server made.
            CallRpcCreateTemporaryTroop(location, position, troopId, troop.GetData());
        }
	}

    /// <summary>
    /// Создает врем. отряд
    /// Команда выполняется на клиенте
    /// </summary>
    /// <param name="location"></param>
    /// <param name="position"></param>
    /// <param name="troopId"></param>
    [ClientRpc] private void RpcCreateTemporaryTroop(int location, Vector2 position, string troopId, string troopData) {
        // The server already created this troop in the Command; returning here keeps a host from
        // creating a duplicate.
        if (Kernel.Multiplayers.IsServer()) {
            return;
        }

        Debug.Log("RpcCreateTemporaryTroop [" + troopData + "]");
        // Clients use the overload that builds from the server's troop data rather than from the
        // position. UpdateDataState then applies the restored state.
        Fauna.Troop troop = Kernel.GameSession.Fauna.CreateTemporaryTroop((Base.Location)location, troopData);
        troop.UpdateDataState();
    }

	[Command] public void CmdCreatureDie(int playerId, int creatureId) {
		// Server relay for a creature death that one client reports.
		CallRpcCreatureDie(playerId, creatureId);
	}

	[ClientRpc] private void RpcCreatureDie(int playerId, int creatureId) {
		if (Kernel.Multiplayers.GetNetworkID() == playerId) {
			return;
		}

		// The handler acts only when the creature has a behaviour and an AI, and the AI is not
		// running.
		Fauna.Creature creature = Kernel.GameSession.Fauna.GetCreature(creatureId);
		if (creature != null && creature.Behaviour != null && creature.Behaviour.Ai != null && !creature.Behaviour.Ai.IsRun) {
			// A creature that is neither dying nor dead plays a passive death. One that already is
			// dying or dead is only faded out, so death is not triggered twice.
			if (!creature.Behaviour.Ai.Dying && !creature.Behaviour.Dead) {
				Debug.Log("pawn.ai.DiePassive()");

				Debug.Log("animation " + creature.AnimationId + " " + creature.AnimationLoop);

				// Blocking CreatureDie events keeps DiePassive from sending its own death message
				// back out.
				Kernel.Multiplayers.BlockEvent(BlockEventID.CreatureDie);
				creature.Behaviour.DiePassive();
				Kernel.Multiplayers.UnBlockEvent(BlockEventID.CreatureDie);
			} else {
				// Fade-out needs a Fader; if there is none, a creature that is already dying is
				// left unchanged.
				if (creature.Behaviour != null && creature.Behaviour.Fader != null) {
					Debug.Log("pawn.ai.Behaviour.trigger.HidePassive()");
					Debug.Log("animation " + creature.AnimationId + " " + creature.AnimationLoop);
					Kernel.Multiplayers.BlockEvent(BlockEventID.CreatureDie);
					creature.Behaviour.Fader.StartFadeOut();
					Kernel.Multiplayers.UnBlockEvent(BlockEventID.CreatureDie);
				}
			}
		}
    }

    /// <summary>
    /// Takes a hit from HitPool, sets its damage to force and fills in the attacker only when the
    /// lookup succeeds. For Actor, entityId is used as a network player id; for Creature, it is
    /// used as a Fauna creature id. For any other type, or when the lookup fails, only Damage is
    /// set. The caller owns the returned hit and must free it.
    /// </summary>
    private Rpgs.Hit AllocateHit(int force, int entityId, Rpgs.EntityType entityType) {
        Rpgs.Hit hit = Rpgs.HitPool.AllocateHit();
        hit.Damage = force;

        switch (entityType) {
            case Rpgs.EntityType.Actor:
                MultiplayerPlayerData actorPlayerData = Kernel.Multiplayers.FindPlayer(entityId);
                if (actorPlayerData != null && actorPlayerData.player != null) {
                    hit.EntityId = entityId;
                    hit.EntityType = Rpgs.EntityType.Actor;
                    hit.Entity = actorPlayerData.player;
                }
                break;

            case Rpgs.EntityType.Creature:
                Fauna.Creature creature = Kernel.GameSession.Fauna.GetCreature(entityId);
                if (creature != null) {
                    hit.EntityId = entityId;
                    hit.EntityType = Rpgs.EntityType.Creature;
                    hit.Entity = creature;
                }
                break;
        }
        return hit;
    }
            
    /// <summary>
    /// Server relay; the location tells which clients should build the creature.
    /// </summary>
    [Command] public void CmdInstantiateCreature(int creatureId, int location, bool ignorePlayers) {
		CallRpcInstantiateCreature(creatureId, location, ignorePlayers);
	}

	[ClientRpc] private void RpcInstantiateCreature(int creatureId, int location, bool ignorePlayers) {
		// Only clients whose loaded scene location matches create the creature's game object.
		if ((int)Kernel.SceneLoader.location == location) {
			Fauna.Creature creature = Kernel.GameSession.Fauna.GetCreature(creatureId);
            if (creature != null && Kernel.GameSession.Fauna.Updater != null) {
                // InstantiateCreature reports success; activity and hiding are applied only when
                // an object was actually built.
                if (Kernel.GameSession.Fauna.Updater.InstantiateCreature(creature)) {
                    if (creature.GameObject != null) {
                        // The order matters: activity comes from the updater first, then a Hidden
                        // creature is forced inactive, and then the check below can deactivate it
                        // again. Each later step can only turn the object off.
                        creature.GameObject.SetActive(Kernel.GameSession.Fauna.Updater.GetCreatureActivity(creature, ignorePlayers));
                        if (creature.Behaviour != null && creature.GameObject != null) {
                            creature.Behaviour.Hidden = creature.Hidden;
                            if (creature.Hidden) {
                                creature.GameObject.SetActive(false);
                            }

                            // В мультиплеере деактивировать созданного в инстансах спаун монстра за пределами сцены
                            if (!Kernel.Multiplayers.IsServer() && !Kernel.Multiplayers.IsSceneOwner(creature.DungeonFloor) && !IsStorylineCreature(creature.DataId)) { 
                                // Creatures whose data id is a storyline id stay active even on a
                                // non-owner client.
                                creature.GameObject.SetActive(false);
                            }
                        }
                    }
                }
			}
		}
	}

    /// <summary>
    /// Exact, case-sensitive match against three fixed data ids; any other id, including null,
    /// returns false.
    /// </summary>
    private bool IsStorylineCreature(string creatureId){
        return creatureId == "ID_3116" ||
            creatureId == "ID_3117" ||
            creatureId == "ID_3118";
    }
            
    /// <summary>
    /// Server relay; the land enum is sent directly.
    /// </summary>
    [Command] public void CmdDroughtStart(Base.Land landId) {
		CallRpcDroughtStart(landId);
	}
	[ClientRpc] public void RpcDroughtStart(Base.Land landId) {
		// The host skips this because the Command side is expected to have started the drought
		// already.
		if (Kernel.Multiplayers.IsServer()) {
			return;
		}

		Debug.Log("RPC Drought start " + landId);

		Lands.LandGroup landGroup = Kernel.GameSession.Lands.Get(landId);
		if (landGroup != null) {
			// All outgoing events are blocked while the drought starts, so its side effects are
			// not re-sent.
			Kernel.Multiplayers.BlockEvents(true);
			landGroup.StartDrought();
			Kernel.Multiplayers.BlockEvents(false);
		}
	}

	/// <summary>
	/// Server relay for the end of a drought.
	/// </summary>
	[Command] public void CmdDroughtStop(Base.Land landId) {
		CallRpcDroughtStop(landId);
	}

	[ClientRpc] private void RpcDroughtStop(Base.Land landId) {
		// Unlike the start handler, stop has no server check and runs on every client, the host
		// included.
		Debug.Log("RPC Drought stop " + landId);

		Lands.LandGroup landGroup = Kernel.GameSession.Lands.Get(landId);
		if (landGroup != null) {
			// Stopping the drought is likewise wrapped in a full event block.
			Kernel.Multiplayers.BlockEvents(true);
			landGroup.StopDrought();
			Kernel.Multiplayers.BlockEvents(false);
		}
	}

	/// <summary>
	/// Запрос убийства отряда
	/// </summary>
	/// <param name="playerId"></param>
	/// <param name="troopId"></param>
	[Command] public void CmdTroopKill(int playerId, int troopId) {
		// Server relay for a troop kill that a client requests.
		CallRpcTroopKill(playerId, troopId);
	}

	/// <summary>
	/// Убиваем отряд по запросу клиента
	/// </summary>
	/// <param name="playerId"></param>
	/// <param name="troopId"></param>
	[ClientRpc] private void RpcTroopKill(int playerId, int troopId) {
		if (Kernel.Multiplayers.GetNetworkID() == playerId) {
			return;
		}
		Debug.Log("RpcTroopKill " + troopId);

		Fauna.Troop troop = Kernel.GameSession.Fauna.GetTroop(troopId);
		if (troop != null) {
			// Die and ClearTroop both run inside one event block, so neither sends a death or
			// removal message back.
			Kernel.Multiplayers.BlockEvents(true);
			troop.Die();
			troop.ClearTroop();
			Kernel.Multiplayers.BlockEvents(false);
		}
	}

	/// <summary>
	/// Запрос клиента на телепортацию в Асгард
	/// </summary>
	/// <param name="playerId"></param>
	[Command] public void CmdTeleportToAsgard(int playerId) {
		// Server relay for a teleport request.
		CallRpcTeleportToAsgard(playerId);
	}

	/// <summary>
	/// Телепортируем все клинты в Асгард
	/// </summary>
	/// <param name="playerId"></param>
	[ClientRpc] private void RpcTeleportToAsgard(int playerId) {
		if (Kernel.Multiplayers.GetNetworkID() == playerId) {
			return;
		}

		// If the requester and their team are found, that team's portal is marked finished. The
		// local team is marked too when it has the same Id.
		MultiplayerPlayerData player = Kernel.Multiplayers.FindPlayer(playerId);

		if (player != null && player.player != null && player.player.Team != null) {
			player.player.Team.PortalState = Teams.Team.AsgardPortalState.Finished;
			Teams.Team commonTeam = Kernel.GameSession.Actors.Player.Team;
			// Teams are compared by Id, because the local player's Team can be a different object
			// than the remote player's.
			if (commonTeam != null && commonTeam.Id == player.player.Team.Id) {
				commonTeam.PortalState = Teams.Team.AsgardPortalState.Finished;
			}
		}

		// The scene switch runs whether or not the player lookup succeeded, so every receiving
		// client except the requester goes to Asgard.
		SceneLoader sceneLoader = Engine.DContainer.Resolve<SceneLoader>();
		if (sceneLoader != null) {
			sceneLoader.SwitchToScene(Base.Location.Asgard);
		}
	}

	/// <summary>
	/// Запрос клиента на возобновление врем. отряда
	/// </summary>
	/// <param name="playerId"></param>
	/// <param name="troopId"></param>
	[Command] public void CmdTroopBeBorn(int playerId, int troopId) {
		// Server relay for reviving a temporary troop.
		CallRpcTroopBeBorn(playerId, troopId);
	}

	[ClientRpc] private void RpcTroopBeBorn(int playerId, int troopId) {
		if (Kernel.Multiplayers.GetNetworkID() == playerId) {
			return;
		}

		Fauna.Troop troop = Kernel.GameSession.Fauna.GetTroop(troopId);
		if (troop != null) {
			// BeBorn runs with all events blocked so the revival is not echoed.
			Kernel.Multiplayers.BlockEvents(true);
			troop.BeBorn();
			Kernel.Multiplayers.BlockEvents(false);
		}
	}

	/// <summary>
	/// Server relay for the global creature level.
	/// </summary>
	[Command]public void CmdSetCreaturesLevel(int level) {
		CallRpcSetCreaturesLevel(level);
	}

	[ClientRpc] private void RpcSetCreaturesLevel(int level) {
		// No sender check: every client, the sender included, stores the new level.
		Kernel.GameSession.Fauna.CreaturesLevel = level;
	}

	[Command]
	public void CmdCreatureMoveStop(int playerId, int creatureId, Vector2 position, float speed, bool direction, int animationIndex) {
		// Server relay for a creature movement stop.
		CallRpcCreatureMoveStop(playerId, creatureId, position, speed, direction, animationIndex); 
	}

	[ClientRpc]
	private void RpcCreatureMoveStop(int playerId, int creatureId, Vector2 position, float speed, bool direction, int animationIndex) {
		if (Kernel.Multiplayers.GetNetworkID() == playerId) {
			return;
		}

		Fauna.Creature creature = Kernel.GameSession.Fauna.GetCreature(creatureId);
		if (creature != null) {
			Fauna.CreatureBehaviour behaviour = creature.Behaviour;
			if (behaviour != null) {
				// The position snaps only when it has drifted more than 1 unit on either axis. For
				// example, a local x of 10.4 against 11.2 differs by 0.8 and is left to the mover,
				// while 11.6 differs by 1.2 and snaps.
				if (Mathf.Abs(position.y - creature.Position.y) > 1.0f || Mathf.Abs(position.x - creature.Position.x) > 1.0f) {
	                creature.Position = position;
				}
				Fauna.CreatureAI creatureAI = behaviour.Ai;
				if (creatureAI != null) {
					creatureAI.MoverAnimationIndex = animationIndex;
				}
				Fauna.CreatureAnimator creatureAnimator = behaviour.animator;
				// Movement is not applied while the die animation is playing, so a dying creature
				// is not pulled back into motion.
				if (creatureAnimator != null && creatureAnimator.GetCurrentAnimationName() != creatureAnimator.dieAnimation) { 
					Fauna.CreatureMover creatureMover = behaviour.Mover;
	                if (creatureMover != null) {
	                    creatureMover.Speed = speed;
	                    // For a stop, the target x is the sent position itself, so the mover
	                    // settles where the sender's creature stopped.
	                    creatureMover.MoveUpdate(position.x, speed);
	                    creatureMover.IsFacingLeft = direction;
	                }
				}
			} else {
				// A creature with no behaviour just takes the sent position.
				creature.Position = position;
			}
		}
	}

	[Command]
	public void CmdCreatureMoveStart(int playerId, int creatureId, Vector2 position, float targetPosition, float speed, bool direction, int animationIndex) {
        // Server relay for the start of a creature move toward targetPosition.
        CallRpcCreatureMoveStart(playerId, creatureId, position, targetPosition, speed, direction, animationIndex);
    }

	[ClientRpc]
	private void RpcCreatureMoveStart(int playerId, int creatureId, Vector2 position, float targetPosition, float speed, bool direction, int animationIndex) {
		if (Kernel.Multiplayers.GetNetworkID() == playerId) {
			return;
		}

		Fauna.Creature creature = Kernel.GameSession.Fauna.GetCreature(creatureId);
		if (creature != null) {
            Fauna.CreatureBehaviour behaviour = creature.Behaviour;
            
			if (behaviour != null) {
                if (creature.GameObject != null) {
                    // The object is activated before moving, since a move implies the creature is
                    // visible to the sender.
                    creature.GameObject.SetActive(true);
                }
                if (Mathf.Abs(position.y - creature.Position.y) > 1.0f || Mathf.Abs(position.x - creature.Position.x) > 1.0f) {
                    creature.Position = position;
                }
				Fauna.CreatureAI creatureAI = behaviour.Ai;
				if (creatureAI != null) {
					creatureAI.MoverAnimationIndex = animationIndex;
				}
				Fauna.CreatureAnimator creatureAnimator = behaviour.animator;
				if (creatureAnimator != null && creatureAnimator.GetCurrentAnimationName() != creatureAnimator.dieAnimation) { 
					Fauna.CreatureMover creatureMover = behaviour.Mover;
	                if (creatureMover != null) {
	                    creatureMover.Speed = speed;
	                    // Unlike the stop handler, the mover is sent toward targetPosition from
	                    // the current, possibly snapped, position.
	                    creatureMover.MoveUpdate(targetPosition, speed);
	                    creatureMover.IsFacingLeft = direction;
	                }
				}
			} else {
				// With no behaviour to animate the walk, the creature is placed straight at the
				// target x, keeping the sent y.
				creature.Position = new Vector2(targetPosition, position.y);
			}
        }
	}

	[Command] public void CmdCreatureMoveStartOffline(int playerId, int creatureId, Vector2 position, float targetPosition, float speed) {
		// Server relay for movement of creatures driven by the simple AI.
		CallRpcCreatureMoveStartOffline(playerId, creatureId, position, targetPosition, speed); 
	}

	[ClientRpc] public void RpcCreatureMoveStartOffline(int playerId, int creatureId, Vector2 position, float targetPosition, float speed) {
		if (Kernel.Multiplayers.GetNetworkID() == playerId) {
			return;
		}

		Fauna.Creature creature = Kernel.GameSession.Fauna.GetCreature(creatureId);
		if (creature != null) {
			// This path always snaps to the sent position with no drift threshold, and then moves
			// through the simple AI's Mover.
			creature.Position = position;
			Fauna.SimpleAi.CreatureAi creatureAi = creature.Ai;
			if (creatureAi != null) {
				Fauna.SimpleAi.Mover mover = creatureAi.Mover;
				if (mover != null) {
					mover.MoveTo(targetPosition, speed);
				}
			}
		}
	}

	/// <summary>
	/// Устанавливает анимацию для Существа
	/// </summary>
	/// <param name="playerId"></param>
	/// <param name="creatureId"></param>
	/// <param name="animationId"></param>
	[Command] public void CmdCreatureAnimationStart(int playerId, int creatureId, string animationId, bool animationLoop) {
		// Server relay for starting a creature animation.
		CallRpcCreatureAnimationStart(playerId, creatureId, animationId, animationLoop);
	}

	[ClientRpc] private void RpcCreatureAnimationStart(int playerId, int creatureId, string animationId, bool animationLoop) {
		if (Kernel.Multiplayers.GetNetworkID() == playerId) {
			return;
		}

		Fauna.Creature creature = Kernel.GameSession.Fauna.GetCreature(creatureId);
		// Hidden creatures ignore animation changes.
		if (creature != null && !creature.Hidden) {
			Fauna.CreatureBehaviour behaviour = creature.Behaviour;
			if (behaviour != null) {
                if (creature.GameObject != null) {
                    creature.GameObject.SetActive(true);
                }
				Fauna.CreatureAnimator animator = behaviour.animator;
				if (animator != null) {
					Fauna.CreatureMover mover = behaviour.Mover;
					// While the mover is running, any animation except the die animation is queued
					// as the next animation instead of being played. The die animation is always
					// applied at once.
					if (mover != null && mover.IsRun && animationId != animator.dieAnimation) {
						creature.NextAnnimationId = animationId;
						creature.NextAnimationLoop = animationLoop;
					} else {
						// A null animation id is ignored when applied directly.
						if (animationId != null) {
							animator.CheckAndSetAnimation(animationId, animationLoop);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Устанавливает флагов видимости Существа
	/// </summary>
	/// <param name="playerId"></param>
	/// <param name="creatureId"></param>
	/// <param name="isHidden"></param>
	[Command] public void CmdCreatureHide(int playerId, int creatureId, bool isHidden) {
		// Server relay for the hidden flag.
		CallRpcCreatureHide(playerId, creatureId, isHidden);
	}

	[ClientRpc] private void RpcCreatureHide(int playerId, int creatureId, bool isHidden) {
		if (Kernel.Multiplayers.GetNetworkID() == playerId) {
			return;
		}

		Debug.Log("RpcCreatureHide " + creatureId + " " + isHidden);

		Fauna.Creature creature = Kernel.GameSession.Fauna.GetCreature(creatureId);
		if (creature != null) {
			// The flag is set on both the creature data and its behaviour, when there is one, so
			// both stay consistent.
			creature.Hidden = isHidden;

			Fauna.CreatureBehaviour b = creature.Behaviour;
			if (b != null) {
				b.Hidden = isHidden;
			}
		}
	}

	[ClientRpc] public void RpcEarthQuakeWarning() {
		// The host skips the warning; only pure clients show it.
		if (Kernel.Multiplayers.IsServer()) {
			return;
		}

		Kernel.GameSession.Dungeons.EarthQuakeWarning();
	}

	[ClientRpc] public void RpcEarthQuake() {
		// Same server skip as the warning.
		if (Kernel.Multiplayers.IsServer()) {
			return;
		}

		Kernel.GameSession.Dungeons.EarthQuake();
	}

	[Command] public void CmdCastleHit(int playerId, int landId, int entityType, int entityId, int force) {
		// The server owns castle HP: it subtracts force and broadcasts the result. For example,
		// 100 HP hit with force 30 sends castleHp 70.
		Buildings.BuildingGroup castleGroup = Kernel.GameSession.Buildings.GetGroup((Base.Land)landId);
		if (castleGroup == null) {
			return;
		}

		castleGroup.Castle.Hp = castleGroup.Castle.Hp - force;
		CallRpcCastleHit(playerId, landId, entityType, entityId, force, castleGroup.Castle.Hp);
	}

	[ClientRpc] public void RpcCastleHit(int playerId, int landId, int entityType, int entityId, int force, int castleHp) {
		Base.Land land = (Base.Land)landId;
		// A land with no building group is ignored on the client as well.
		Buildings.BuildingGroup castleGroup = Kernel.GameSession.Buildings.GetGroup((Base.Land)landId);
		if (castleGroup == null) {
			return;
		}

		// The hit starts with no attacker; attacker fields are filled only on the visual path, and
		// an entity object only for actors.
		Rpgs.Hit hit = Rpgs.HitPool.AllocateHit(force, Rpgs.EntityType.Undefined, null);
		// The full visual handler runs only when the castle is on this client's current land and
		// has a behaviour; otherwise only the data-side GetHit runs.
		if (land == Kernel.SceneLoader.CurrentLand && castleGroup.Castle.Behaviour != null) {
			hit.EntityType = (Rpgs.EntityType)entityType;
			hit.EntityId = entityId;

			if (hit.EntityType == Rpgs.EntityType.Actor) {
				Actors.Actor actor = Kernel.GameSession.Actors.GetActor((ushort)entityId);
				if (actor != null) {
					hit.Entity = actor;
				}
			}

			// HP is reset to the value before the hit (castleHp + force, for example 70 + 30 =
			// 100) before the hit is applied, so the hit starts from the same HP the server used.
			castleGroup.Castle.Hp = castleHp + force;			
			castleGroup.Castle.Behaviour.OnGetHit(hit);
		} else {
			castleGroup.Castle.Hp = castleHp + force;
			castleGroup.Castle.GetHit(hit);
		}
		// The pooled hit is freed on both paths once the handler has run.
		Rpgs.HitPool.FreeHit(hit);
	}

	[Command] public void CmdHideCreature(int playerId, int creatureId) {
		// Server relay for hiding a creature.
		CallRpcHideCreature(playerId, creatureId);
	}

	[ClientRpc]	private void RpcHideCreature(int playerId, int creatureId) {
		if (Kernel.Multiplayers.GetNetworkID() == playerId) {
			return;
		}

		Fauna.Creature creature = Kernel.GameSession.Fauna.GetCreature(creatureId);
		if (creature != null && creature.Behaviour != null) {
			// Outgoing is cleared and the object is deactivated only when the creature has a
			// behaviour.
			creature.Behaviour.Outgoing = false;
			creature.GameObject.SetActive(false);
		}
	}

	[Command] public void CmdDungeonDoorOpen(int playerId, int location, int x, int y, bool open) {
		// The server passes the door coordinates and the open flag on unchanged.
		CallRpcDungeonDoorOpen(playerId, location, x, y, open);
	}
}
}
