/*
 * A saveable workshop with a type and level, attached to a BuildingGroup through IChild.Parent.
 * Its settings come lazily from the parent's GameBalance, keyed by the type's name, and MaxLevel
 * is the entry count there. SetLevel raises LevelChangeEvent only on a real change.
 */
using Engine;
using Engine.Attributes;
using Engine.Common;
using Engine.Graphics;
using Quavetro.Game.Base;
using Quavetro.Game.Settings;
using Quavetro.Game.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Quavetro.Game.Buildings
{
    public class Workshop : Engine.Storage.DataBlock, IChild
    {
        public delegate void EventHandler(Workshop theWorkshop);

        private WorkshopType mType;
        private int mLevel;
        private BuildingGroup mParent;

        private Quavetro.Game.Buildings.Workshop.EventHandler mLevelChangeEvent;
        private Quavetro.Game.Settings.Workshop mData;

        public Workshop (WorkshopType theType)
        {
            mType = theType;
        }

        object IChild.Parent { get { return mParent; } set { mParent = value as BuildingGroup; } }

        public WorkshopType Type { get { return mType; } }

        public int Level { get { return mLevel; } }

        /// <summary>
        /// This is 0 without settings, so a detached workshop at level 0 counts as max level.
        /// </summary>
        public int MaxLevel { get { return (Data != null) ? mData.Count : 0; } }

        public bool IsMaxLevel { get { return mLevel == MaxLevel; } }

        public BuildingGroup Parent { get { return mParent; } }

        public Quavetro.Game.Settings.Workshop Data { get { return UpdateData(); } }

        public Land Land { get { return (mParent != null) ? mParent.Land : Land.Unknown; } }

        /// <summary>
        /// Unlike IsMaxLevel, this holds for levels above the count too: with 3 entries and level
        /// 4, IsMaxLevel is false and IsTopLevel is true.
        /// </summary>
        public bool IsTopLevel { get { return (Data != null)? (Data.Count <= mLevel) : false; } }

        public GameBalance GameBalance { get { return (mParent != null) ? mParent.GameBalance : null; } }

        public event Quavetro.Game.Buildings.Workshop.EventHandler LevelChangeEvent
        {
            // Removing first keeps a handler registered at most once.
            add { mLevelChangeEvent -= value; mLevelChangeEvent += value; }
            remove { mLevelChangeEvent -= value; }
        }

        /// <summary>
        /// Reads in WriteData's order; assigning the level here raises no LevelChangeEvent.
        /// </summary>
        public override void ReadData(Engine.Storage.BlockReader reader)
        {
            mType = reader.ReadEnum<WorkshopType>();
            mLevel = reader.ReadInt();
        }

        public override void WriteData(Engine.Storage.BlockWriter writer)
        {
            writer.Write(mType);
            writer.Write(mLevel);
        }

        public void Update(float theDelta)
        {
            
        }

        /// <summary>
        /// Unchanged levels return early, so subscribers fire only on a real change.
        /// </summary>
        public void SetLevel(int level)
        {
            if (mLevel == level)
            {
                return;
            }
            mLevel = level;
            if (mLevelChangeEvent != null)
            {
                mLevelChangeEvent(this);
            }
        }

        public void Dispose()
        {
            mLevelChangeEvent = null;
            mData = null;
        }

        public void Expose()
        {
            // Resets the level without raising LevelChangeEvent.
            mLevel = 0; 
        }

        public Quavetro.Game.Settings.Workshop UpdateData()
        {
            // The cache is kept only while its Name matches the type's name.
            if (mData != null && mData.Name == mType.ToString())
            {
                return mData;
            }

            var gb = GameBalance;
            // Without a parent or balance, this returns null and caches nothing, so the lookup is
            // retried later.
            mData = (gb != null) ? gb.Workshops.Get(mType.ToString()) : null;
            return mData;
        }

        public void UpdateDataState()
        {
        }
    }
}
