/*
 * Serializes game values to and from UNET NetworkWriter and NetworkReader streams through paired
 * static read and write methods. Composite types call the helpers of their parts, so a hit record
 * embeds an entity record. Array methods wrap the single-item methods in a UInt16 count prefix.
 * Each reader must consume fields in exactly the order and width its writer produced them; no tags
 * or field names are sent, so changing one side alone shifts every later field. The methods keep
 * no state; only the stream position carries over between calls.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
namespace Unity
{
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet=System.Runtime.InteropServices.CharSet.Auto)]public class GeneratedNetworkCode
    {

        /// <summary>
        /// Reads x then y, each as a packed unsigned 32-bit value cast back to int; the cast
        /// restores negative coordinates, so -1 goes on the wire as 4294967295 and comes back as
        /// -1.
        /// </summary>
        public static Engine.Geom2d.Vector2i _ReadVector2i_None(NetworkReader reader)
        {
            var result = new Engine.Geom2d.Vector2i();
            result.x = (Int32)reader.ReadPackedUInt32();
            result.y = (Int32)reader.ReadPackedUInt32();
            return result;
        }

        /// <summary>
        /// Writes x before y to match the read order; small non-negative coordinates take fewer
        /// bytes than negative ones, which cast to large unsigned numbers.
        /// </summary>
        public static void _WriteVector2i_None(NetworkWriter writer, Engine.Geom2d.Vector2i value)
        {
            writer.WritePackedUInt32((UInt32)value.x);
            writer.WritePackedUInt32((UInt32)value.y);
        }

        /// <summary>
        /// Expects the entity type as a fixed four-byte int, followed by the packed Id and subId,
        /// the layout _WriteMultiplayerEntity_None emits.
        /// </summary>
        public static Quavetro.Game.Utils.MultiplayerEntity _ReadMultiplayerEntity_None(NetworkReader reader)
        {
            var result = new Quavetro.Game.Utils.MultiplayerEntity();
            result.type = (Quavetro.Game.Rpgs.EntityType)reader.ReadInt32();
            result.Id = (Int32)reader.ReadPackedUInt32();
            result.subId = (Int32)reader.ReadPackedUInt32();
            return result;
        }

        /// <summary>
        /// The type goes through Write(Int32), not a packed write, so it always costs four bytes
        /// and must be read back with ReadInt32.
        /// </summary>
        public static void _WriteMultiplayerEntity_None(NetworkWriter writer, Quavetro.Game.Utils.MultiplayerEntity value)
        {
            writer.Write((Int32)value.type);
            writer.WritePackedUInt32((UInt32)value.Id);
            writer.WritePackedUInt32((UInt32)value.subId);
        }

        /// <summary>
        /// Reads the nested entity first, so the hit bytes run: 4-byte type, packed Id, packed
        /// subId, packed damage, 1-byte critical flag, 4-byte effectType, then the effectId string.
        /// </summary>
        public static Quavetro.Game.Utils.MultiplayerHit _ReadMultiplayerHit_None(NetworkReader reader)
        {
            var result = new Quavetro.Game.Utils.MultiplayerHit();
            result.entity = _ReadMultiplayerEntity_None(reader);
            result.damage = (Int32)reader.ReadPackedUInt32();
            result.critical = reader.ReadBoolean();
            result.effectType = (Quavetro.Game.Settings.EffectType)reader.ReadInt32();
            result.effectId = reader.ReadString();
            return result;
        }

        /// <summary>
        /// This field order is the contract with _ReadMultiplayerHit_None; a new field needs a
        /// matching read at the same position. A damage of 100 packs into a single byte.
        /// </summary>
        public static void _WriteMultiplayerHit_None(NetworkWriter writer, Quavetro.Game.Utils.MultiplayerHit value)
        {
            _WriteMultiplayerEntity_None(writer, value.entity);
            writer.WritePackedUInt32((UInt32)value.damage);
            writer.Write((Boolean)value.critical);
            writer.Write((Int32)value.effectType);
            writer.Write((System.String)value.effectId);
        }

        /// <summary>
        /// Reads two strings and a four-byte float, in the order _WriteMultiplayerEffect_None
        /// writes them.
        /// </summary>
        public static Quavetro.Game.Utils.MultiplayerEffect _ReadMultiplayerEffect_None(NetworkReader reader)
        {
            var result = new Quavetro.Game.Utils.MultiplayerEffect();
            result.effectId = (System.String)reader.ReadString();
            result.iconId = (System.String)reader.ReadString();
            result.ratio = (Single)reader.ReadSingle();
            return result;
        }

        /// <summary>
        /// Reads a UInt16 count and then that many effect records, so at most 65535 items come
        /// back.
        /// </summary>
        public static Quavetro.Game.Utils.MultiplayerEffect[] _ReadArrayMultiplayerEffect_None(NetworkReader reader)
        {
            var len = reader.ReadUInt16();
            // A zero count yields an empty array rather than null, so a null array from the writer
            // arrives as empty.
            if (len == 0) return new Quavetro.Game.Utils.MultiplayerEffect[0];
            var result = new Quavetro.Game.Utils.MultiplayerEffect[(int)len];

            for (int i = 0; i < len; ++i)
            {
                {
                    result[i] = _ReadMultiplayerEffect_None(reader);
                }
            }
            return result;
        }

        /// <summary>
        /// No count or tag precedes the record, so whoever reads it must already know an effect
        /// comes next.
        /// </summary>
        public static void _WriteMultiplayerEffect_None(NetworkWriter writer, Quavetro.Game.Utils.MultiplayerEffect value)
        {
            writer.Write((System.String)value.effectId);
            writer.Write((System.String)value.iconId);
            writer.Write((Single)value.ratio);
        }

        /// <summary>
        /// Writes a two-byte count followed by the records; three effects become count 3 and then
        /// three string, string, float records.
        /// </summary>
        public static void _WriteArrayMultiplayerEffect_None(NetworkWriter writer, Quavetro.Game.Utils.MultiplayerEffect[] value)
        {
            // Null is encoded exactly like an empty array, so the reader always finds a count.
            if (value == null)
            {
                writer.Write((UInt16)0);
                return;
            }
            var len = (UInt16)value.Length; writer.Write(len);
            for (UInt16 i = 0; i < value.Length; ++i)
            {
                _WriteMultiplayerEffect_None(writer, value[i]);
            }
        }

        /// <summary>
        /// Emits the same bytes as _WriteArrayMultiplayerEffect_None, so
        /// _ReadArrayMultiplayerEffect_None reads the output of either one.
        /// </summary>
        public static void _WriteMultiplayerEffects_None(NetworkWriter writer, Quavetro.Game.Utils.MultiplayerEffect[] value)
        {
            if (value == null)
            {
                writer.Write((UInt16)0);
                return;
            }
            var len = (UInt16)value.Length; writer.Write(len);
            for (UInt16 i = 0; i < value.Length; ++i)
            {
                _WriteMultiplayerEffect_None(writer, value[i]);
            }
        }

        /// <summary>
        /// The 64-bit steamId is written as a packed UInt64 and networkId as a packed UInt32, then
        /// each of the two flags as one byte.
        /// </summary>
        public static void _WritePlayerId_MessagePlayerIds(NetworkWriter writer, Quavetro.Game.Utils.MessagePlayerIds.PlayerId value)
        {
            writer.WritePackedUInt64((UInt64)value.steamId);
            writer.WritePackedUInt32((UInt32)value.networkId);
            writer.Write((Boolean)value.isServer);
            writer.Write((Boolean)value.isSceneOwner);
        }

        /// <summary>
        /// Uses the same count-prefixed scheme as the effect arrays; a null array writes only a
        /// zero count.
        /// </summary>
        public static void _WriteArrayPlayerId_None(NetworkWriter writer, Quavetro.Game.Utils.MessagePlayerIds.PlayerId[] value)
        {
            if (value == null)
            {
                writer.Write((UInt16)0);
                return;
            }
            var len = (UInt16)value.Length; writer.Write(len);
            for (UInt16 i = 0; i < value.Length; ++i)
            {
                _WritePlayerId_MessagePlayerIds(writer, value[i]);
            }
        }

        /// <summary>
        /// Reverses _WritePlayerId_MessagePlayerIds field by field; networkId is cast back to int
        /// after the packed read.
        /// </summary>
        public static Quavetro.Game.Utils.MessagePlayerIds.PlayerId _ReadPlayerId_MessagePlayerIds(NetworkReader reader)
        {
            var result = new Quavetro.Game.Utils.MessagePlayerIds.PlayerId();
            result.steamId = (System.UInt64)reader.ReadPackedUInt64();
            result.networkId = (System.Int32)reader.ReadPackedUInt32();
            result.isServer = (Boolean)reader.ReadBoolean();
            result.isSceneOwner = (Boolean)reader.ReadBoolean();
            return result;
        }

        /// <summary>
        /// Returns an empty array for a zero count, so receivers get an empty array here, not null.
        /// </summary>
        public static Quavetro.Game.Utils.MessagePlayerIds.PlayerId[] _ReadArrayPlayerId_None(NetworkReader reader)
        {
            var len = reader.ReadUInt16();
            if (len == 0) return new Quavetro.Game.Utils.MessagePlayerIds.PlayerId[0];
            var result = new Quavetro.Game.Utils.MessagePlayerIds.PlayerId[(int)len];

            for (int i = 0; i < len; ++i)
            {
                {
                    result[i] = _ReadPlayerId_MessagePlayerIds(reader);
                }
            }
            return result;
        }

        /// <summary>
        /// Of the twelve fields, position takes eight bytes as two floats, moverTargetPosition and
        /// speed take four bytes each, the three flags take one byte each, and the IDs, layer, Hp
        /// and Level use packed ints.
        /// </summary>
        public static void _WriteEnemyData_MessageEnemy(NetworkWriter writer, Quavetro.Game.Utils.MessageEnemy.EnemyData value)
        {
            writer.WritePackedUInt32((UInt32)value.ID);
            writer.Write((Vector2)value.position);
            writer.Write((Single)value.moverTargetPosition);
            writer.Write((Single)value.speed);
            writer.WritePackedUInt32((UInt32)value.moverAnimationId);
            writer.WritePackedUInt32((UInt32)value.animationId);
            writer.Write((Boolean)value.animationLoop);
            writer.Write((Boolean)value.isFacingLeft);
            writer.Write((Boolean)value.isHidden);
            writer.WritePackedUInt32((UInt32)value.boundLayer);
            writer.WritePackedUInt32((UInt32)value.Hp);
            writer.WritePackedUInt32((UInt32)value.Level);
        }

        /// <summary>
        /// Prefixes each enemy batch with its two-byte count; a null array sends a count of zero.
        /// </summary>
        public static void _WriteArrayEnemyData_None(NetworkWriter writer, Quavetro.Game.Utils.MessageEnemy.EnemyData[] value)
        {
            if (value == null)
            {
                writer.Write((UInt16)0);
                return;
            }
            var len = (UInt16)value.Length; writer.Write(len);
            for (UInt16 i = 0; i < value.Length; ++i)
            {
                _WriteEnemyData_MessageEnemy(writer, value[i]);
            }
        }

        /// <summary>
        /// Reads the same twelve fields in the writer's order; one mismatched field misaligns every
        /// enemy that follows it in an array.
        /// </summary>
        public static Quavetro.Game.Utils.MessageEnemy.EnemyData _ReadEnemyData_MessageEnemy(NetworkReader reader)
        {
            var result = new Quavetro.Game.Utils.MessageEnemy.EnemyData();
            result.ID = (System.Int32)reader.ReadPackedUInt32();
            result.position = (UnityEngine.Vector2)reader.ReadVector2();
            result.moverTargetPosition = (System.Single)reader.ReadSingle();
            result.speed = (System.Single)reader.ReadSingle();
            result.moverAnimationId = (System.Int32)reader.ReadPackedUInt32();
            result.animationId = (System.Int32)reader.ReadPackedUInt32();
            result.animationLoop = (Boolean)reader.ReadBoolean();
            result.isFacingLeft = (Boolean)reader.ReadBoolean();
            result.isHidden = (Boolean)reader.ReadBoolean();
            result.boundLayer = (System.Int32)reader.ReadPackedUInt32();
            result.Hp = (System.Int32)reader.ReadPackedUInt32();
            result.Level = (System.Int32)reader.ReadPackedUInt32();
            return result;
        }

        /// <summary>
        /// Count-prefixed like the other array readers; a zero count returns an empty array.
        /// </summary>
        public static Quavetro.Game.Utils.MessageEnemy.EnemyData[] _ReadArrayEnemyData_None(NetworkReader reader)
        {
            var len = reader.ReadUInt16();
            if (len == 0) return new Quavetro.Game.Utils.MessageEnemy.EnemyData[0];
            var result = new Quavetro.Game.Utils.MessageEnemy.EnemyData[(int)len];

            for (int i = 0; i < len; ++i)
            {
                {
                    result[i] = _ReadEnemyData_MessageEnemy(reader);
                }
            }
            return result;
        }
    }
}
