/*
 * A saveable castle segment that stores its own level, damage state and position, but forwards hit
 * points, alive and target checks, entity, name and hits to the parent Castle set through
 * IChild.Parent. Settings are looked up lazily: Data finds this part's definition in the parent's
 * data by type, and LevelData takes the entry for the current level from it, cached until Level
 * changes. Level and State setters notify the parent only on a change, and GetPrefabName builds an
 * asset name from place, material letter, material level and state. Until a parent is set, Data,
 * LevelData and the IHpOwner members return only defaults.
 */
using Engine;
using Engine.Common;
using Engine.Components;
using Engine.Graphics;
using Quavetro.Game.Base;
using Quavetro.Game.Gui;
using Quavetro.Game.Players;
using Quavetro.Game.Rpgs;
using Quavetro.Game.Settings;
using Quavetro.Game.Utils;
using UnityEngine;
using Entity = Quavetro.Game.Rpgs.Entity;

namespace Quavetro.Game.Buildings
{
    public class CastlePart : Engine.Storage.DataBlock, IHpOwner, IChild, System.IDisposable
    {
        /// <summary>
        /// Upper bound for State: the setter clamps larger values down to it, and new parts start
        /// here.
        /// </summary>
        public const int MaxState = 100;
        private int mLevel;
        private Castle mParent;
        public UnityEngine.Vector2 Position;

        private Quavetro.Game.Settings.CastlePart mData;
        private Quavetro.Game.Settings.CastlePartLevel mLevelData;
        private UnityEngine.GameObject mGameObject;
        private CastlePartPlace mPlace = CastlePartPlace.Unknown;
        private CastlePartType mType = CastlePartType.Unknown;
        private int mState = MaxState;

        /// <summary>
        /// Expose resets level, state and position; place and type come only from these arguments.
        /// </summary>
        public CastlePart(CastlePartPlace thePlace, CastlePartType theType)
        {
            mPlace = thePlace;
            mType = theType;
            Expose();
        }

        /// <summary>
        /// The "as" cast turns any object that is not a Castle into null, which detaches the part.
        /// </summary>
        object IChild.Parent { get { return mParent; } set { mParent = value as Castle; } }

        /// <summary>
        /// Hit points belong to the whole castle, so every part reports the same pool.
        /// </summary>
        int IHpOwner.Hp { get { return mParent != null ? mParent.Hp : 0; } }

        int IHpOwner.HpMax { get { return mParent != null ? mParent.HpMax : 0; } }

        UnityEngine.Vector2 IHpOwner.Position { get { return Position; } }

        bool IHpOwner.Alive { get { return mParent != null && mParent.Alive; } }

        bool IHpOwner.ValidTarget { get { return mParent != null && mParent.IsValidTarget(); } }

        EntityType IHpOwner.EntityType { get { return mParent != null ? mParent.EntityType : EntityType.Undefined; } }

        Entity IHpOwner.Entity { get { return mParent; } }

        string IHpOwner.Name { get { return mParent != null ? mParent.Name : string.Empty; } }

        public CastlePartPlace Place { get { return mPlace; } }

        public CastlePartType Type { get { return mType; } }

        /// <summary>
        /// Reading LevelData fills the mLevelData cache, which is then read directly; an unresolved
        /// level gives None.
        /// </summary>
        public CastlePartMaterial Material { get { return LevelData != null ? mLevelData.Material : CastlePartMaterial.None; } }

        public int MaterialLevel { get { return LevelData != null ? mLevelData.MaterialLevel : 0; } }

        public int Level
        {
            get { return mLevel; }
            set
            {
                // Clearing the cached level entry makes the next LevelData read fetch the entry
                // for the new level.
                if (mLevel != value)
                {
                    mLevel = value;
                    mLevelData = null;
                    OnLevelChanged();
                }
            }
        }

        public int State
        {
            get { return mState; }
            set
            {
                // Equality is checked before clamping, so with State at 100, assigning 150 stores
                // 100 and still notifies the parent.
                if (mState != value)
                {
                    value = UnityEngine.Mathf.Min(value, MaxState);
                    mState = value;
                    OnStateChanged();
                }
            }
        }

        public Quavetro.Game.Settings.CastlePart Data { get { return UpdateData(); } }

        public Quavetro.Game.Settings.CastlePartLevel LevelData { get { return UpdateLevelData(); } }

        public UnityEngine.GameObject GameObject { get { return mGameObject; } set { mGameObject = value; } }

        public Castle Parent {  get { return mParent; } }

        bool IHpOwner.GetHit(IHit theHit)
        {
            if (mParent != null)
            {
                return mParent.GetHit(theHit);
            }
            return false;
        }

        /// <summary>
        /// Fields are read in the order WriteData writes them; place is not saved and comes from
        /// the constructor, and these direct assignments neither notify the parent nor clear the
        /// cached level entry.
        /// </summary>
        public override void ReadData(Engine.Storage.BlockReader reader)
        {
            reader.TryReadEnum(out mType);
            reader.TryRead(out mLevel);
            reader.TryRead(out mState);
            reader.TryRead(out Position);
        }

        public override void WriteData(Engine.Storage.BlockWriter writer)
        {
            writer.Write(mType);
            writer.Write(mLevel);
            writer.Write(mState);
            writer.Write(Position);
        }

        /// <summary>
        /// Resets the fields without notifying the parent and without clearing cached settings.
        /// </summary>
        public void Expose()
        {
            mLevel = 0;
            mState = MaxState;
            Position = UnityEngine.Vector2.zero;
        }

        public void Dispose()
        {
            mGameObject = null;
            mData = null;
            mLevelData = null;
        }

        public Quavetro.Game.Settings.CastlePart UpdateData()
        {
            // The cached definition stays valid only while its PartType matches Type, which
            // ReadData can change.
            if (mData != null && mData.PartType == Type)
            {
                return mData;
            }

            // With no parent or no parent data, this returns null and caches nothing, so a later
            // call retries.
            var cd = mParent != null ? mParent.Data : null;
            mData = cd != null ? cd.GetPart(Type) : null;
            return mData;
        }

        public Quavetro.Game.Settings.CastlePartLevel UpdateLevelData()
        {
            // Only the Level setter and Dispose clear this cache.
            if (mLevelData != null)
            {
                return mLevelData;
            }

            // Reading Data refreshes mData first, so mData is current when GetLevel is called on
            // it.
            mLevelData = Data != null ? mData.GetLevel(mLevel) : null;
            return mLevelData;
        }

        public string GetPrefabName()
        {
            return GetPrefabName(mPlace, Material, MaterialLevel, mState);
        }

        /// <summary>
        /// Example: LeftTower, material None, level 0, state 100 gives "NTL_0_100", since
        /// GetStrType(None) is "N".
        /// </summary>
        public static string GetPrefabName(CastlePartPlace place, CastlePartMaterial material, int materialLevel, int state)
        {
            switch (place)
            {
                case CastlePartPlace.Citadel:
                    return string.Format("{0}C_{1}_{2}", GetStrType(material), materialLevel, state);
                case CastlePartPlace.LeftWall:
                    return string.Format("{0}WL_{1}_{2}", GetStrType(material), materialLevel, state);
                case CastlePartPlace.RightWall:
                    return string.Format("{0}WR_{1}_{2}", GetStrType(material), materialLevel, state);
                case CastlePartPlace.LeftTower:
                    return string.Format("{0}TL_{1}_{2}", GetStrType(material), materialLevel, state);
                case CastlePartPlace.RightTower:
                    return string.Format("{0}TR_{1}_{2}", GetStrType(material), materialLevel, state);

                // Any other place gives an empty name.
                default:
                    return string.Empty;
            }
        }

        public static string GetStrType(CastlePartMaterial theMaterial)
        {
            // Only the first character of the enum name is kept, so materials sharing an initial
            // share a prefix.
            return theMaterial.ToString()[0].ToString();
        }

        private void OnLevelChanged()
        {
            if (mParent != null)
            {
                mParent.NotifyOnLevelChange(this);
            }
        }

        private void OnStateChanged()
        {
            if (mParent != null)
            {
                mParent.NotifyOnStateChange(this);
            }
        }

        /// <summary>
        /// Left and right placements map to the same type, so both walls share one settings
        /// definition, as do both towers.
        /// </summary>
        public static CastlePartType GetPartType(CastlePartPlace thePlace)
        {
            switch (thePlace)
            {
                case CastlePartPlace.Citadel:
                    return CastlePartType.Citadel;

                case CastlePartPlace.LeftWall:
                case CastlePartPlace.RightWall:
                    return CastlePartType.Wall;

                case CastlePartPlace.LeftTower:
                case CastlePartPlace.RightTower:
                    return CastlePartType.Tower;

                default:
                    return CastlePartType.Unknown;
            }
        }

    }

}
