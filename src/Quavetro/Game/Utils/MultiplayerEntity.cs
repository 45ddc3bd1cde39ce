/*
 * Converts game entities into a type, Id and subId triple and resolves such triples back into live
 * entities. SetEntity chooses the encoding by entity type. GetEntity reverses it through the
 * multiplayer player list, the session's bot list or the game session's own lookup. MultiplayerHit
 * carries one such reference with damage, critical and effect data, and copies it into or out of a
 * pooled Hit. MultiplayerEffect only holds an effect id, ratio and icon id.
 */
using System;

using UnityEngine;

using Engine.Common;
using Engine.Geom2d;

using Quavetro.Game.Actors;
using Quavetro.Game.Rpgs;
using Quavetro.Game.Settings;
using Quavetro.Game.Dungeons;
using Quavetro.Game.Flora;
using Quavetro.Game.Buildings;
using Quavetro.Game.Fauna;
using Building = Quavetro.Game.Buildings.Building;
using Castle = Quavetro.Game.Buildings.Castle;
using Creature = Quavetro.Game.Fauna.Creature;
using Dungeon = Quavetro.Game.Dungeons.Dungeon;
using Plant = Quavetro.Game.Flora.Plant;
using Actor = Quavetro.Game.Actors.Actor;
using Entity = Quavetro.Game.Rpgs.Entity;
using EntityType = Quavetro.Game.Rpgs.EntityType;

namespace Quavetro.Game.Utils
{
    public class MultiplayerEntity
    {
        /// <summary>
        /// The defaults describe no entity. SetEntity(null) resets only type, so Id and subId keep
        /// whatever they held before.
        /// </summary>
        public EntityType type = EntityType.Undefined;
        public int Id = -1;
        public int subId = -1;

        public MultiplayerEntity()
        {
        }

        /// <summary>
        /// Returns null when there is no game session, and whenever a branch below finds nothing.
        /// Non-actor types are handed to the session's GetEntity with the triple unchanged.
        /// </summary>
        public Entity GetEntity()
        {
            if (Kernel.GameSession != null)
            {
                if (type == EntityType.Actor)
                {
                    // A player subId looks Id up in the multiplayer player list. Any other subId
                    // treats Id as an index into the bot list, and the bounds check turns an
                    // out-of-range Id such as -1 into null.
                    if (subId == (int)EntityActorType.Player)
                    {
                        MultiplayerPlayerData playerData = Kernel.Multiplayers.FindPlayer(Id);
                        if (playerData != null)
                        {
                            return playerData.player;
                        }
                    }
                    else if (Id >= 0 && Id < Kernel.GameSession.Actors.Bots.Count)
                    {
                        return Kernel.GameSession.Actors.Bots[Id];
                    }
                }
                else
                {
                    return Kernel.GameSession.GetEntity(type, Id, subId);
                }
            }

            return null;
        }

        /// <summary>
        /// Each branch writes only the fields it needs, so a field a branch skips keeps the value
        /// from the previous call.
        /// </summary>
        public void SetEntity(Entity entity)
        {
            if (entity == null)
            {
                type = EntityType.Undefined;
                return;
            }

            type = entity.EntityType;
            if (type == EntityType.Actor)
            {
                Actor actor = entity as Actor;
                if (actor != null)
                {
                    // The out argument writes Id whether or not the lookup succeeds, but subId
                    // changes only on success.
                    if (Kernel.Multiplayers.FindPlayerID(actor, out this.Id, out bool bot))
                    {
                        this.subId = (int)(bot ? EntityActorType.Bot : EntityActorType.Player);
                    }
                }
                
            }
            else if (type == EntityType.Building)
            {
                Building building = entity as Building;
                Castle castle = entity as Castle;
                // Castle is tested only when the entity is not a Building.
                if (building != null)
                {
                    // Within one land, Id separates the castle (0), a group's left building (1)
                    // and its other building (2). A building with no parent group keeps its old
                    // Id.
                    subId = (int)building.Land;
                    BuildingGroup parent = building.Parent;
                    if (parent != null)
                    {
                        if (building == parent.LeftBuilding)
                        {
                            Id = 1;
                        }
                        else
                        {
                            Id = 2;
                        }
                    }
                }
                else if (castle != null)
                {
                    Id = 0;
                    subId = (int)castle.Land;
                }
            }
            else if (type == EntityType.Creature)
            {
                Creature creature = entity as Creature;
                if (creature != null)
                {
                    Id = creature.Id;
                }
            }
            else if (type == EntityType.Plant)
            {
                Plant plant = entity as Plant;
                if (plant != null)
                {
                    Id = (int)plant.Id;
                    subId = (int)plant.Location;
                }
            }
            else if (type == EntityType.Rock)
            {
                Rock rock = entity as Rock;
                Vector2i tilePos = rock.TilePos;
                // The tile's x and y are combined into a single value by Bits.Word, which lets one
                // int identify the rock. subId holds the dungeon location only when the rock has a
                // dungeon.
                Id = (int)Engine.Common.Bits.Word((uint)tilePos.x, (uint)tilePos.y);
                Dungeon dungeon = rock.Dungeon;
                if (dungeon != null)
                {
                    subId = (int)dungeon.Location;
                }
            }
        }
    }

    public class MultiplayerHit
    {
        public MultiplayerEntity entity = new MultiplayerEntity();
        public int damage;
        public bool critical;
        /// <summary>
        /// Defaults to the literal string "NULL" rather than a null reference. SetHit replaces it
        /// with the hit's own EffectId.
        /// </summary>
        public string effectId = "NULL";
        public EffectType effectType;

        public MultiplayerHit()
        {
        }

        /// <summary>
        /// Takes a Hit from HitPool and fills it in. The raw Id, subId and type are copied even
        /// when the entity can't be resolved, so a Hit whose Entity is null still records which
        /// entity it referred to.
        /// </summary>
        public Hit GetHit()
        {
            Hit hit = HitPool.AllocateHit();
            hit.Entity = entity.GetEntity();
            if (hit.Entity != null)
            {
                Debug.LogFormat("Hit Entity Id {0} subId {1} type {2}", entity.Id, entity.subId, entity.type);
            }
            else
            {
                Debug.LogFormat("NOT FOUND Hit Entity Id {0} subId {1} type {2}", entity.Id, entity.subId, entity.type);
            }
            hit.EntityId = entity.Id;
            hit.EntitySubId = entity.subId;
            hit.EntityType = entity.type;
            hit.Damage = damage;
            hit.Critical = critical;
            hit.EffectId = effectId;
            hit.EffectType = effectType;
            return hit;
        }

        /// <summary>
        /// Re-encodes the hit's entity through SetEntity, so the Hit's own EntityId, EntitySubId
        /// and EntityType fields are not read here.
        /// </summary>
        public void SetHit(Hit hit)
        {
            entity.SetEntity(hit.Entity);
            damage = hit.Damage;
            critical = hit.Critical;
            effectType = hit.EffectType;
            effectId = hit.EffectId;
        }
    }

    public class MultiplayerEffect
    {
        public string effectId;
        public float ratio;
        public string iconId;

        public MultiplayerEffect()
        {
        }
    }
}
