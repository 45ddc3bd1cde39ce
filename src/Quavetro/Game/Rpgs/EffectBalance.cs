/*
 * Runtime effect state for game entities: CharacteristicMap keeps numeric characteristics keyed by
 * ushort id, and EffectList holds the timed Effect instances of one Entity. Each Effect stores
 * only the id of its balance definition and looks that definition up lazily through its parents
 * (Effect to EffectList to Entity to GameBalance). So only the id and the timing fields are
 * serialized. EffectList.Update clears its VariableMap, then advances each non-null effect from
 * the last index to the first. Each running effect adds Value times its progress step for each of
 * its variables into that map, and the entity is told once per update if anything changed. When an
 * effect begins or ends, its definition can start or stop other effects, and stopping one removes
 * it from the list and returns it to the shared EffectPool.
 */
using System;
using System.Collections.Generic;
using Engine.Common;
using Engine.Storage;
using Engine.Storage.Collections;
using Quavetro.Game.Settings;
using Quavetro.Game.Utils;

using UnityEngine;

namespace Quavetro.Game.Rpgs
{
    /// <summary>
    /// Keyed dictionary of characteristics whose parent, set through IChild, supplies the
    /// GameBalance. Writes go through SetValue, so ChangeEvent fires only when a stored value
    /// actually changes.
    /// </summary>
    public class CharacteristicMap : IndexedDictionary<ushort, Characteristic>, IChild, IGameBalanceHolder, ICopyable<CharacteristicMap>
    {
        /// <summary>
        /// Holder assigned through IChild.Parent. It stays null when the assigned parent is not an
        /// IGameBalanceHolder, which makes GameBalance null.
        /// </summary>
        protected IGameBalanceHolder mParent = null;
        protected CharacteristicEventHandler mChangeEvent = null;

        public CharacteristicMap() : base(true)
        {
        }

        #region Properties

        object IChild.Parent
        {
            get { return mParent; }
            set { mParent = value as IGameBalanceHolder; }
        }

        public GameBalance GameBalance
        {
            get { return mParent != null ? mParent.GameBalance : null; }
        }

        #endregion

        #region Events

        public event CharacteristicEventHandler ChangeEvent
        {
            add
            {
                // Removing the handler before adding it stops it from being registered twice, so
                // subscribing repeatedly still gives one call per change.
                mChangeEvent -= value;
                mChangeEvent += value;
            }
            remove { mChangeEvent -= value; }
        }

        #endregion

        #region Methods

        protected override ushort GetUniqueItemId()
        {
            // Hands id allocation to the base class's generic helper for Characteristic items.
            return GetUniqueItemId<Characteristic>(this);
        }

        protected override ushort GetInvalidItemId()
        {
            // ushort.MaxValue (65535) is the value this map gives the base class as its invalid
            // id.
            return ushort.MaxValue;
        }

        public override void Dispose()
        {
            mChangeEvent = null;
            base.Dispose();
        }

        /// <summary>
        /// Reads the int view of an entry. For a missing id the out value is 0 and the result is
        /// false, which GetIntValue turns into its default.
        /// </summary>
        public virtual bool TryGetValue(ushort theCharId, out int theValue)
        {
            theValue = 0;
            var aCharacteristic = Get(theCharId);
            if (aCharacteristic == null)
            {
                return false;
            }

            theValue = aCharacteristic.IntValue;
            return true;
        }

        public virtual bool TryGetValue(ushort theCharId, out float theValue)
        {
            theValue = 0;
            var aCharacteristic = Get(theCharId);
            if (aCharacteristic == null)
            {
                return false;
            }

            theValue = aCharacteristic.FloatValue;
            return true;
        }

        /// <summary>
        /// Creates the entry on first write, so setting an unknown id succeeds and this always
        /// returns true. ChangeEvent fires only when the stored int differs, so setting 5 over 5
        /// raises nothing.
        /// </summary>
        public virtual bool SetValue(ushort theId, int theValue)
        {
            // Find or create item
            var aCharacteristic = Get(theId);
            if (aCharacteristic == null)
            {
                aCharacteristic = new Characteristic();
                ((IOwnerId<ushort>)aCharacteristic).Id = theId;
                Add(aCharacteristic);
            }

            // Change Value
            if (aCharacteristic.IntValue != theValue)
            {
                aCharacteristic.IntValue = theValue;

                if (mChangeEvent != null)
                {
                    mChangeEvent(this, aCharacteristic);
                }
            }

            return true;
        }

        public virtual bool SetValue(ushort theId, float theValue)
        {
            // Find or create item
            var aCharacteristic = Get(theId);
            if (aCharacteristic == null)
            {
                aCharacteristic = new Characteristic();
                ((IOwnerId<ushort>)aCharacteristic).Id = theId;
                Add(aCharacteristic);
            }

            // Change Value
            if (!aCharacteristic.FloatValue.Equals(theValue))
            {
                aCharacteristic.FloatValue = theValue;

                if (mChangeEvent != null)
                {
                    mChangeEvent(this, aCharacteristic);
                }
            }

            return true;
        }

        /// <summary>
        /// Sets the int value of each entry to zero without removing any entry and without raising
        /// ChangeEvent.
        /// </summary>
        public void ResetValues()
        {
            var aSize = Count;
            for (var i = 0; i < aSize; i++)
            {
                var aCharacteristic = GetByIndex(i);
                aCharacteristic.IntValue = 0;
            }
        }

        /// <summary>
        /// Reads, adds, then writes back, and a missing id reads as 0. For example, AddValue(7, 3)
        /// on an empty map creates entry 7 holding 3.
        /// </summary>
        public bool AddValue(ushort theId, int theValue)
        {
            return SetValue(theId, GetIntValue(theId) + theValue);
        }

        public bool AddValue(ushort theId, float theValue)
        {
            return SetValue(theId, GetFloatValue(theId) + theValue);
        }

        public int GetIntValue(ushort theCharId, int theDefault = 0)
        {
            int aValue;
            if (TryGetValue(theCharId, out aValue))
            {
                return aValue;
            }

            return theDefault;
        }

        public float GetFloatValue(ushort theCharId, float theDefault = 0f)
        {
            float aValue;
            if (TryGetValue(theCharId, out aValue))
            {
                return aValue;
            }

            return theDefault;
        }

        public bool TryGetValue(CharacteristicType theCharType, out int theValue)
        {
            return TryGetValue((ushort) theCharType, out theValue);
        }

        public bool TryGetValue(CharacteristicType theCharType, out float theValue)
        {
            return TryGetValue((ushort) theCharType, out theValue);
        }

        public bool SetValue(CharacteristicType theCharType, int theValue)
        {
            return SetValue((ushort) theCharType, theValue);
        }

        public bool SetValue(CharacteristicType theCharType, float theValue)
        {
            return SetValue((ushort) theCharType, theValue);
        }

        public int GetIntValue(CharacteristicType theCharType, int theDefault = 0)
        {
            return GetIntValue((ushort) theCharType, theDefault);
        }

        public float GetFloatValue(CharacteristicType theCharType, float theDefault = 0f)
        {
            return GetFloatValue((ushort) theCharType, theDefault);
        }

        /// <summary>
        /// Returns the entry's range-limited value. The default is used only when the id is absent,
        /// not as a replacement for an out-of-range value.
        /// </summary>
        public int GetIntValueInRange(ushort theCharId, int theDefault = 0)
        {
            var aValue = theDefault;
            var aCharacteristic = Get(theCharId);
            if (aCharacteristic == null)
            {
                return aValue;
            }

            return aCharacteristic.IntValueInRange;
        }

        public float GetFloatValueInRange(ushort theCharId, float theDefault = 0f)
        {
            var aValue = theDefault;
            var aCharacteristic = Get(theCharId);
            if (aCharacteristic == null)
            {
                return aValue;
            }

            return aCharacteristic.FloatValueInRange;
        }

        public int GetIntValueInRange(CharacteristicType theCharType, int theDefault = 0)
        {
            return GetIntValueInRange((ushort) theCharType, theDefault);
        }

        public float GetFloatValueInRange(CharacteristicType theCharType, float theDefault = 0f)
        {
            return GetFloatValueInRange((ushort) theCharType, theDefault);
        }

        public bool AddValue(CharacteristicType theCharType, int theValue)
        {
            return SetValue((ushort) theCharType, GetIntValue((ushort) theCharType) + theValue);
        }

        public bool AddValue(CharacteristicType theCharType, float theValue)
        {
            return SetValue((ushort) theCharType, GetFloatValue((ushort) theCharType) + theValue);
        }

        /// <summary>
        /// Clears this map, then rebuilds it through SetValue from each source entry's IntValue, so
        /// ChangeEvent can fire for rebuilt entries. A null source leaves the map untouched.
        /// </summary>
        public CharacteristicMap Copy(CharacteristicMap theOther)
        {
            if (theOther == null)
            {
                return this;
            }

            Clear();
            var aCount = theOther.Count;
            for (var i = 0; i < aCount; i++)
            {
                var aOtherCharacteristic = theOther.GetByIndex(i);
                SetValue(aOtherCharacteristic.Id, aOtherCharacteristic.IntValue);
            }

            return this;
        }

        /// <summary>
        /// Adds each listed IntValue onto the matching entry, creating the entry when absent and
        /// skipping null items. For example, an entry holding 4 plus a listed 3 becomes 7.
        /// </summary>
        public CharacteristicMap Add(IList<Characteristic> theOther)
        {
            if (theOther == null)
            {
                return this;
            }

            var aSize = theOther.Count;
            for (var i = 0; i < aSize; i++)
            {
                var aOtherCharacteristic = theOther[i];
                if (aOtherCharacteristic == null)
                {
                    continue;
                }

                SetValue(aOtherCharacteristic.Id, aOtherCharacteristic.IntValue + GetIntValue(aOtherCharacteristic.Id));
            }

            return this;
        }

        /// <summary>
        /// Works like Add but subtracts each listed IntValue, so a missing id ends at the negated
        /// value: 0 - 3 gives -3.
        /// </summary>
        public CharacteristicMap Remove(IList<Characteristic> theOther)
        {
            if (theOther == null)
            {
                return this;
            }

            var aSize = theOther.Count;
            for (var i = 0; i < aSize; i++)
            {
                var aOtherCharacteristic = theOther[i];
                if (aOtherCharacteristic == null)
                {
                    continue;
                }

                SetValue(aOtherCharacteristic.Id, GetIntValue(aOtherCharacteristic.Id) - aOtherCharacteristic.IntValue);
            }

            return this;
        }

        /// <summary>
        /// Passes each map in the list to Add. A null list is ignored.
        /// </summary>
        public CharacteristicMap AddRange(IList<CharacteristicMap> theList)
        {
            if (theList == null)
            {
                return this;
            }

            var aSize = theList.Count;
            for (var i = 0; i < aSize; i++)
            {
                Add(theList[i]);
            }

            return this;
        }

        /// <summary>
        /// Percentage roll: Random.Range(0, 100) returns 0 to 99. A range value of 25 succeeds on
        /// 25 of the 100 outcomes, 0 or less never succeeds, and 100 or more always does.
        /// </summary>
        public bool IsChance(CharacteristicType theCharacteristic)
        {
            var aValue = GetIntValueInRange(theCharacteristic);
            var aRandom = UnityEngine.Random.Range(0, 100);

            return aRandom < aValue;
        }

        #endregion

        #region Nested Classes / Structs

        /// <summary>
        /// Signature of ChangeEvent: the map that changed and the entry whose value changed.
        /// </summary>
        public delegate void CharacteristicEventHandler(CharacteristicMap theCharacteristics,
            Characteristic theCharacteristic);

        #endregion
    }


    /// <summary>
    /// One running instance of an effect definition, tracked as a progress ratio from 0 to 1. It is
    /// pooled, serialized as a DataBlock, and reports its lifecycle to its parent EffectList.
    /// </summary>
    public class Effect : DataBlock, IChild, IResettable, IDisposable
    {
        private EffectList mParent = null;
        /// <summary>
        /// Cached definition, valid only while its Id equals mDataId (see UpdateData).
        /// </summary>
        private Quavetro.Game.Settings.Effect mData = null;
        /// <summary>
        /// Definition id, the only link to the definition that gets serialized. "NULL" marks no
        /// definition.
        /// </summary>
        private string mDataId = "NULL";
        private bool mRunning = false;
        /// <summary>
        /// Progress per unit of delta time, set by Start to 1 / Duration.
        /// </summary>
        private float mRate = 0f;
        /// <summary>
        /// Progress, from 0 at Start to 1 at the natural end.
        /// </summary>
        private float mRatio = 0f;
        private string mIconName = string.Empty;

        private EventHandler mStartEvent = null;
        private EventHandler mStopEvent = null;

        public Effect()
        {
        }

        #region Properties

        object IChild.Parent
        {
            get { return mParent; }
            set { mParent = value as EffectList; }
        }

        public string DataId
        {
            get { return mDataId; }
            set { mDataId = value; }
        }

        /// <summary>
        /// Reading Data first forces the lazy lookup, so mData is non-null in the true branch.
        /// </summary>
        public EffectType Type
        {
            get { return Data != null ? mData.Type : EffectType.None; }
        }

        public bool IsPermanent
        {
            get { return Data != null && mData.IsPermanent; }
        }

        public float Ratio
        {
            get { return mRatio; }
            set { mRatio = value; }
        }

        /// <summary>
        /// The getter resolves through UpdateData. The setter keeps mDataId in step, so the cache
        /// check holds and the id survives serialization.
        /// </summary>
        public Quavetro.Game.Settings.Effect Data
        {
            get { return UpdateData(); }
            set
            {
                if (value == mData)
                {
                    return;
                }

                mData = value;
                mDataId = mData != null ? mData.Id : "NULL";
            }
        }

        public string IconName
        {
            get { return mIconName; }
            set { mIconName = value; }
        }

        public object Parent
        {
            get { return mParent; }
        }

        public CharacteristicList Characteristics
        {
            get { return Data != null ? mData.Characteristics : null; }
        }

        public VariableList Variables
        {
            get { return Data != null ? mData.Variables : null; }
        }

        public GameBalance GameBalance
        {
            get { return mParent != null ? mParent.GameBalance : null; }
        }

        #endregion

        #region Events

        public event EventHandler StartEvent
        {
            add
            {
                // Same remove-then-add guard as ChangeEvent, giving one call per handler however
                // often it subscribes.
                mStartEvent -= value;
                mStartEvent += value;
            }
            remove { mStartEvent -= value; }
        }

        public event EventHandler StopEvent
        {
            add
            {
                mStopEvent -= value;
                mStopEvent += value;
            }
            remove { mStopEvent -= value; }
        }

        #endregion

        #region IDataBlock Implementation

        /// <summary>
        /// Field order must match WriteData exactly. The definition itself is not stored; it is
        /// looked up again by id on the next Data access.
        /// </summary>
        public override void ReadData(BlockReader reader)
        {
            reader.TryRead(out mDataId);
            reader.TryRead(out mRunning);
            reader.TryRead(out mRatio);
            reader.TryRead(out mRate);
            reader.TryRead(out mIconName);
        }

        public override void WriteData(BlockWriter writer)
        {
            writer.Write(mDataId);
            writer.Write(mRunning);
            writer.Write(mRatio);
            writer.Write(mRate);
            writer.Write(mIconName);
        }

        /// <summary>
        /// Drops the definition and all subscribers. The serialized fields are left for Expose to
        /// reset.
        /// </summary>
        public void Dispose()
        {
            mData = null;

            mStartEvent = null;
            mStopEvent = null;
        }

        /// <summary>
        /// Returns the serialized fields to their starting values. Because mDataId becomes "NULL",
        /// a leftover mData no longer matches its id, so Data looks the definition up again on next
        /// access.
        /// </summary>
        public void Expose()
        {
            mDataId = "NULL";
            mRunning = false;
            mRate = 0f;
            mRatio = 0f;
            mIconName = string.Empty;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns the cached definition while its Id still equals mDataId. Otherwise it looks
        /// mDataId up in the GameBalance reached through the parent, and yields null when the
        /// effect has no parent or the id is unknown.
        /// </summary>
        public Quavetro.Game.Settings.Effect UpdateData()
        {
            if (mData != null && mData.Id == mDataId)
            {
                return mData;
            }

            var aGameBalance = GameBalance;
            mData = aGameBalance != null ? aGameBalance.Effects.Get(mDataId) : null;
            return mData;
        }

        /// <summary>
        /// Advances progress by delta times rate and clamps the last step so the ratio lands
        /// exactly on 1. For example, Duration 4 gives rate 0.25, so at ratio 0.9 a delta of 1
        /// gives a step of 0.25, clamped to 0.1. The same clamped step scales the variables, so the
        /// steps summed over the effect's life add each Value exactly once.
        /// </summary>
        public void Update(float theDelta)
        {
            if (!mRunning)
            {
                return;
            }

            var aTheDelta = theDelta * mRate;
            if (mRatio + aTheDelta > 1f)
            {
                aTheDelta = 1f - mRatio;
            }

            // Process Variables
            UpdateVariables(aTheDelta);

            mRatio += aTheDelta;

            // OnEnd runs before OnStop, so end triggers fire while this effect is still in its
            // list. OnStop then has the parent remove it and return it to the pool, so the caller
            // must not use it afterwards.
            if (mRatio >= 1.0f)
            {
                mRunning = false;
                OnEnd();
                OnStop();
            }
        }

        /// <summary>
        /// Fails when the effect is already running or its definition can't be resolved. A Duration
        /// of 0 or less gives rate 0, so Update never advances the ratio and the effect runs until
        /// it is stopped.
        /// </summary>
        public bool Start()
        {
            if (mRunning || Data == null)
            {
                return false;
            }

            mRunning = true;
            mRatio = 0f;
            mRate = mData.Duration > 0 ? 1f / mData.Duration : 0f;

            // Start listeners hear about the effect before its begin triggers start or stop other
            // effects.
            OnStart();
            OnBegin();

            return true;
        }

        /// <summary>
        /// Only a running effect stops, and OnStop leads the parent to remove it and return it to
        /// the pool. A non-running effect returns false and stays in the list.
        /// </summary>
        public bool Stop()
        {
            if (!mRunning)
            {
                return false;
            }

            mRunning = false;
            OnStop();

            return true;
        }

        private void OnStart()
        {
            if (mStartEvent != null)
            {
                mStartEvent(this);
            }

            if (mParent != null)
            {
                mParent.OnEffectStart(this);
            }
        }

        private void OnStop()
        {
            if (mStopEvent != null)
            {
                mStopEvent(this);
            }

            if (mParent != null)
            {
                mParent.OnEffectStop(this);
            }
        }

        protected void OnBegin()
        {
            if (mParent != null)
            {
                mParent.OnEffectBegin(this);
            }
        }

        protected void OnEnd()
        {
            if (mParent != null)
            {
                mParent.OnEffectEnd(this);
            }
        }
        
        /// <summary>
        /// Returns early when there is no parent, no data, no variables or a zero step. Otherwise
        /// it sends Value times delta for each variable to the parent, so Value 10 at a 0.25 step
        /// adds 2.5. It reads mData directly because Start has already resolved it.
        /// </summary>
        protected void UpdateVariables(float theDelta)
        {
            if(mParent == null || mData == null || mData.Variables.Count == 0 || theDelta.Equals(0f))
            {
                return;
            }

            var aSize = mData.Variables.Count;
            for(var i = aSize - 1; i >= 0; i--)
            {
                var aVariable = mData.Variables.GetByIndex(i);
                mParent.VariableChanged(aVariable.Type, aVariable.Value * theDelta);
            }
        }

        /// <summary>
        /// Appends the definition's text when the definition resolves; otherwise the buffer comes
        /// back unchanged.
        /// </summary>
        public System.Text.StringBuilder FormatDescription(System.Text.StringBuilder theBuffer)
        {
            if (Data != null)
            {
                mData.FormatDescription(theBuffer);
            }

            return theBuffer;
        }

        #endregion

        #region Nested Classes / Structs

        public delegate void EventHandler(Effect theEffect);

        #endregion
    }


    /// <summary>
    /// Active effects of one Entity plus the per-frame sums of their variable changes. Effects
    /// remove themselves through the On callbacks, so the index loops that can stop effects walk
    /// from the last index to the first.
    /// </summary>
    public class EffectList : Engine.Storage.Collections.List<Effect>, IChild, IGameBalanceHolder
    {
        /// <summary>
        /// Sums of this frame's variable deltas, cleared at the start of each Update that has
        /// effects.
        /// </summary>
        private readonly VariableMap mVariables = new VariableMap();

        private Entity mParent = null;
        /// <summary>
        /// Set by VariableChanged so that Update notifies the entity once per frame instead of once
        /// per variable.
        /// </summary>
        private bool mVariableChanged = false;

        private EffectEventHandler mEffectStartEvent = null;
        private EffectEventHandler mEffectStopEvent = null;

        public EffectList()
        {
        }

        #region Properties

        object IChild.Parent
        {
            get { return mParent; }
            set { mParent = value as Entity; }
        }

        public Entity Parent
        {
            get { return mParent; }
        }

        public GameBalance GameBalance
        {
            get { return mParent != null ? mParent.GameBalance : null; }
        }

        public VariableMap Variables
        {
            get { return mVariables; }
        }

        #endregion

        #region Events

        public event EffectEventHandler StartEffectEvent
        {
            add
            {
                // Same remove-then-add guard against duplicate subscribers as the other events in
                // this file.
                mEffectStartEvent -= value;
                mEffectStartEvent += value;
            }
            remove { mEffectStartEvent -= value; }
        }

        public event EffectEventHandler StopEffectEvent
        {
            add
            {
                mEffectStopEvent -= value;
                mEffectStopEvent += value;
            }
            remove { mEffectStopEvent -= value; }
        }

        #endregion

        #region IList Implementation

        public override void Expose()
        {
            base.Expose();
            mVariableChanged = false;
        }

        public override void Dispose()
        {
            mEffectStartEvent = null;
            mEffectStopEvent = null;
            base.Dispose();
        }

        #endregion
        #region IResettable Implementation
        /// <summary>
        /// Disposes first so subscribers are dropped, then Expose returns the base list and the
        /// change flag to their starting state.
        /// </summary>
        public void Reset()
        {
            Dispose();
            Expose();
        }

        #endregion
        #region Methods

        /// <summary>
        /// An empty list returns before the reset, so Variables keeps the sums from the last frame
        /// that had effects. Effects are updated from the last index down because an effect that
        /// reaches its end removes itself from this list during its own Update.
        /// </summary>
        public void Update(float theDelta)
        {
            if (Count == 0)
            {
                return;
            }

            // Reset values
            mVariables.ResetValues();

            // Process Effects
            var aSize = Count;
            for (var i = aSize - 1; i >= 0; i--)
            {
                var aEffect = GetByIndex(i);
                if (aEffect == null)
                {
                    continue;
                }

                aEffect.Update(theDelta);
            }

            if(mVariableChanged)
            {
                mVariableChanged = false;
                if(mParent != null)
                {
                    mParent.EffectVariableChanged(this);
                }
            }
        }

        /// <summary>
        /// Creates an effect but does not start it. Returns null when there is no GameBalance, when
        /// the id is unknown, or when the stack is full; for example, StackSize 2 with two matching
        /// effects already present, running or not, yields null.
        /// </summary>
        public Effect CreateEffect(string theDataId)
        {
            // Get the Data
            var aGameBalance = GameBalance;
            if (aGameBalance == null)
            {
                return null;
            }

            var aData = aGameBalance.Effects.Get(theDataId);
            if (aData == null)
            {
                return null;
            }

            // Check stack - If the stack is full, create nothing
            var aCount = GetEffectCount(theDataId);
            if (aCount >= aData.StackSize)
            {
                return null;
            }

            // Allocate
            var aEffect = EffectPool.Singleton.Allocate();
            // Setting Data also sets DataId, so the pooled instance resolves and serializes under
            // the new id.
            aEffect.Data = aData;
            Add(aEffect);

            return aEffect;
        }

        /// <summary>
        /// A null icon name falls back to the definition's sprite. Start runs the begin triggers,
        /// which may start or stop further effects before this method returns.
        /// </summary>
        public Effect StartEffect(string theDataId, string theIconName = null)
        {
            var aEffect = CreateEffect(theDataId);
            if (aEffect == null)
            {
                return null;
            }

            aEffect.IconName = theIconName != null ? theIconName : aEffect.Data.SpriteName;
            aEffect.Start();
            return aEffect;
        }

        /// <summary>
        /// Each pass removes the newest match. A running match is removed and pooled through Stop
        /// and OnEffectStop; a non-running one is removed and pooled here. The loop ends when no
        /// match is left and always returns true.
        /// </summary>
        public bool StopEffects(string theDataId)
        {
            var aEffect = FindLast(theDataId);
            while (aEffect != null)
            {
                if (!aEffect.Stop())
                {
                    Remove(aEffect);
                    EffectPool.Singleton.Free(aEffect);
                }
                aEffect = FindLast(theDataId);
            }
            return true;
        }

        public bool StopEffects(EffectType theEffectType)
        {
            var aEffect = FindLast(theEffectType);
            while (aEffect != null)
            {
                if (!aEffect.Stop())
                {
                    Remove(aEffect);
                    EffectPool.Singleton.Free(aEffect);
                }
                aEffect = FindLast(theEffectType);
            }
            return true;
        }

        /// <summary>
        /// Unlike StopEffects, this leaves effects that are not running in the list, because Stop
        /// returns false for them and nothing here removes them.
        /// </summary>
        public bool StopAllEffects()
        {
            var aSize = Count;
            for (var i = aSize - 1; i >= 0; i--)
            {
                var aEffect = GetByIndex(i);
                if (aEffect == null)
                {
                    continue;
                }

                aEffect.Stop();
            }
            return true;
        }

        /// <summary>
        /// Same as StopAllEffects but skips effects whose definition is permanent.
        /// </summary>
        public bool StopNonPermanentEffects()
        {
            var aSize = Count;
            for (var i = aSize - 1; i >= 0; i--)
            {
                var aEffect = GetByIndex(i);
                if (aEffect == null || aEffect.IsPermanent)
                {
                    continue;
                }

                aEffect.Stop();
            }
            return true;
        }

        /// <summary>
        /// Returns the newest match, comparing ids case-insensitively.
        /// </summary>
        public Effect FindLast(string theDataId)
        {
            var aSize = Count;
            for (var i = aSize - 1; i >= 0; i--)
            {
                var aEffect = GetByIndex(i);
                if (aEffect != null && aEffect.DataId.Equals(theDataId, StringComparison.InvariantCultureIgnoreCase))
                {
                    return aEffect;
                }
            }

            return null;
        }

        /// <summary>
        /// Index of the newest match, or -1 when there is none.
        /// </summary>
        public int IndexOf(string theDataId)
        {
            Effect aEffect = null;
            var aSize = Count;
            for (var i = aSize - 1; i >= 0; i--)
            {
                aEffect = GetByIndex(i);
                if (aEffect != null && aEffect.DataId.Equals(theDataId, StringComparison.InvariantCultureIgnoreCase))
                {
                    return i;
                }
            }

            return -1;
        }

        public int GetEffectCount(string theDataId)
        {
            Effect aEffect = null;
            var aSize = Count;
            var aCount = 0;
            for (var i = aSize - 1; i >= 0; i--)
            {
                aEffect = GetByIndex(i);
                if (aEffect != null && aEffect.DataId.Equals(theDataId, StringComparison.InvariantCultureIgnoreCase))
                {
                    aCount++;
                }
            }

            return aCount;
        }

        public Effect FindLast(EffectType theEffectType)
        {
            var aSize = Count;
            for (var i = aSize - 1; i >= 0; i--)
            {
                var aEffect = GetByIndex(i);
                if (aEffect != null && aEffect.Type == theEffectType)
                {
                    return aEffect;
                }
            }

            return null;
        }

        /// <summary>
        /// Adds into the given map the characteristics of every effect whose definition resolves,
        /// whether or not that effect is running.
        /// </summary>
        public void AddCharacteristicTo(CharacteristicMap theCharacteristics)
        {
            var aSize = Count;
            for (var i = 0; i < aSize; i++)
            {
                var aEffect = GetByIndex(i);
                if (aEffect == null)
                {
                    continue;
                }

                var aData = aEffect.Data;
                if (aData == null)
                {
                    continue;
                }

                theCharacteristics.Add(aData.Characteristics);
            }
        }

        public void OnEffectStart(Effect theEffect)
        {
            if (mEffectStartEvent != null)
            {
                mEffectStartEvent(this, theEffect);
            }
        }

        /// <summary>
        /// Listeners run before removal, so they still see the effect in the list. After Free the
        /// instance belongs to the pool and must not be kept.
        /// </summary>
        public void OnEffectStop(Effect theEffect)
        {
            if (mEffectStopEvent != null)
            {
                mEffectStopEvent(this, theEffect);
            }

            // Remove
            Remove(theEffect);

            // Free
            EffectPool.Singleton.Free(theEffect);
        }

        /// <summary>
        /// Begin triggers run in a fixed order: listed effects are started, then listed ids are
        /// stopped, then effects of one type are stopped, with empty and "NULL" entries skipped.
        /// Because starting comes first, an id named in both lists ends with all its matches
        /// stopped, including any effect just started.
        /// </summary>
        public void OnEffectBegin(Effect theEffect)
        {
            if (theEffect == null || theEffect.Data == null)
            {
                return;
            }

            // Add Effects
            var aEffects = theEffect.Data.BeginAddEffects;
            var i = 0;
            for (i = 0; i < aEffects.Count; i++)
            {
                var aAddEffect = aEffects[i];
                if (string.IsNullOrEmpty(aAddEffect) || aAddEffect == "NULL")
                {
                    continue;
                }

                StartEffect(aEffects[i]);
            }

            // Remove Effects by ID
            var aRemoveEffects = theEffect.Data.BeginRemoveEffects;
            for (i = 0; i < aRemoveEffects.Count; i++)
            {
                var aRemoveEffect = aRemoveEffects[i];
                if (string.IsNullOrEmpty(aRemoveEffect) || aRemoveEffect == "NULL")
                {
                    continue;
                }

                StopEffects(aRemoveEffect);
            }

            // Remove Effects by Type
            if (theEffect.Data.BeginRemoveEffectType != EffectType.None)
            {
                StopEffects(theEffect.Data.BeginRemoveEffectType);
            }
        }

        /// <summary>
        /// Runs while the ending effect is still in the list. Added ids go straight to StartEffect,
        /// and an id the balance does not resolve starts nothing.
        /// </summary>
        public void OnEffectEnd(Effect theEffect)
        {
            if (theEffect == null || theEffect.Data == null)
            {
                return;
            }

            // Add Effects
            var aEffects = theEffect.Data.EndAddEffects;
            var i = 0;
            for (i = 0; i < aEffects.Count; i++)
            {
                StartEffect(aEffects[i]);
            }

            // Remove Effects
            var aRemoveEffects = theEffect.Data.EndRemoveEffects;
            for (i = 0; i < aRemoveEffects.Count; i++)
            {
                var aRemoveEffect = aRemoveEffects[i];
                if (string.IsNullOrEmpty(aRemoveEffect) || aRemoveEffect == "NULL")
                {
                    continue;
                }

                StopEffects(aRemoveEffect);
            }

            // Remove Effects by Type
            if (theEffect.Data.EndRemoveEffectType != EffectType.None)
            {
                StopEffects(theEffect.Data.EndRemoveEffectType);
            }
        }

        /// <summary>
        /// Called by each running effect for each of its variables on every step. It adds into
        /// mVariables and sets the flag that Update reports to the entity.
        /// </summary>
        public void VariableChanged(VariableType theVariableType, float theDelta)
        {
            mVariables.AddValue(theVariableType, theDelta);
            mVariableChanged = true;
        }

        #endregion

        #region Nested Classes / Structs

        public delegate void EffectEventHandler(EffectList theEffects, Effect theEffect);

        #endregion
    }

    /// <summary>
    /// Shared pool of Effect instances: CreateEffect allocates from Singleton and the removal paths
    /// above free instances back to it. The protected constructor means code outside the class can
    /// create a pool only through a subclass.
    /// </summary>
    public class EffectPool : Engine.Collections.Pool<Effect>
    {
        public static readonly EffectPool Singleton = new EffectPool();

        protected EffectPool()
        {
        }
    }
}
