/*
 * Models a combat entity whose characteristics, variables (such as Hp) and active effects are kept
 * consistent with each other and exchanged through pooled Hit objects. Expose wires the child
 * maps, the effect list and a one-period time quant to this entity, and Dispose removes each of
 * those subscriptions. An attack runs Hit on the attacker, which fills a pooled Hit in PrepareHit;
 * the target reduces it in HitProcessing, and GetHit applies effects and damage. Effect start and
 * stop callbacks add or subtract effect characteristics and drive the stun, bleed, poison and burn
 * counters. Hp is clamped to HpMax, which is recomputed lazily after HpMax-related characteristics
 * change.
 */
using System;
using System.IO;
using UnityEngine;

using Autofac;

using Engine.Common;
using Engine.Storage;

namespace Quavetro.Game.Rpgs
{
    using Fauna;
    using Settings;
    using Utils;

    using IGameSession = Session.IGameSession;
    using IGameSessionHolder = Session.IGameSessionHolder;

    public abstract class Entity : DataBlock, IChild, IHpOwner, IGameBalanceHolder, IResettable, IDisposable
    {
        public delegate void CharacteristicEventHandler(Entity theEntity, Characteristic theCharacteristic);
        public delegate void VariableEventHandler(Entity theEntity, Variable theVariable);
        public delegate void EffectEventHandler(Entity theEntity, Effect theEffect);
        public delegate void EntityEventHandler(Entity theEntity);

        /// <summary>
        /// Set through IChild.Parent; stays null when the assigned parent does not implement
        /// IGameBalanceHolder, making GameBalance null and MinDamagePercent fall back to its
        /// default.
        /// </summary>
        protected IGameBalanceHolder mParent;
        protected IGameSessionHolder mGameSessionHolder;

        protected EntityType mEntityType = EntityType.Undefined;

        protected Vector2 mPosition = Vector2.zero;

        protected Settings.Entity mEntityData;

        protected string mName = String.Empty;

        protected int mHpMax;
        /// <summary>
        /// Dirty flag set when HpMax or HpMaxPercent changes; the HpMax getter recomputes mHpMax
        /// only while this is true.
        /// </summary>
        protected bool mInvalidHpMax;

        protected readonly CharacteristicMap mCharacteristics = new CharacteristicMap();
        protected readonly VariableMap mVariables = new VariableMap();
        protected readonly EffectList mEffects = new EffectList();

        protected readonly TimeQuant mTimeQuant = new TimeQuant();

        /// <summary>
        /// Scratch map rebuilt on every PrepareHit from the entity's characteristics plus
        /// ammunition, so a hit's bonuses never leak into mCharacteristics.
        /// </summary>
        protected readonly CharacteristicMap mHitCharacteristics = new CharacteristicMap();

        /// <summary>
        /// Count of active effects of each kind; the matching start event fires on the 0 to 1 step
        /// and the stop event on the 1 to 0 step.
        /// </summary>
        protected int mStunCounter;
        protected int mBleedingCounter;
        protected int mPoisonCounter;
        protected int mBurningCounter;

        protected Entity mLastWhoHit;

        protected CharacteristicEventHandler mCharacteristicChangeEvent;
        protected VariableEventHandler mVariableChangeEvent;
        protected EffectEventHandler mEffectStartEvent;
        protected EffectEventHandler mEffectStopEvent;
        protected EntityEventHandler mStunStartEvent;
        protected EntityEventHandler mStunStopEvent;
        protected EntityEventHandler mBleedingStartEvent;
        protected EntityEventHandler mBleedingStopEvent;
        protected EntityEventHandler mPoisonStartEvent;
        protected EntityEventHandler mPoisonStopEvent;
        protected EntityEventHandler mBurningStartEvent;
        protected EntityEventHandler mBurningStopEvent;

        protected RawActionStatistic RawStatistic { get; private set; }

        /// <summary>
        /// Calls the virtual Expose, so a subclass override runs before that subclass's own
        /// constructor body.
        /// </summary>
        protected Entity(EntityType theEntityType)
        {
            mEntityType = theEntityType;

            Expose();
        }

        /// <summary>
        /// Undoes Expose: each handler Expose subscribed is removed before the child is disposed
        /// and detached, so the children stop calling back into this entity.
        /// </summary>
        public virtual void Dispose()
        {
            mLastWhoHit = null;

            mEffects.StartEffectEvent -= OnEffectStart;
            mEffects.StopEffectEvent -= OnStopEffect;
            mEffects.Dispose();
            ((IChild)mEffects).Parent = null;
            

            mVariables.ChangeEvent -= OnVariableChanged;
            mVariables.Dispose();
            ((IChild)mVariables).Parent = null;

            mCharacteristics.ChangeEvent -= OnCharacteristicChanged;
            mCharacteristics.Dispose();
            ((IChild)mCharacteristics).Parent = null;

            mHitCharacteristics.Dispose();
            ((IChild)mHitCharacteristics).Parent = null;

            mTimeQuant.QuantEvent -= OnQuant;
            mTimeQuant.Dispose();

            mCharacteristicChangeEvent = null;
            mVariableChangeEvent = null;
            mEffectStartEvent = null;
            mEffectStopEvent = null;
            mStunStartEvent = null;
            mStunStopEvent = null;
            mBleedingStartEvent = null;
            mBleedingStopEvent = null;
            mPoisonStartEvent = null;
            mPoisonStopEvent = null;
            mBurningStartEvent = null;
            mBurningStopEvent = null;

            // The maps are cleared only after their change events were unsubscribed, so clearing
            // raises nothing on this entity.
            mEntityData = null;

            mCharacteristics.Clear();
            mVariables.Clear();
            mEffects.Clear();
        }

        /// <summary>
        /// Resolves the statistic sink, makes this entity the parent of each child collection,
        /// subscribes to their events and starts the time quant that drives OnQuant, then zeroes
        /// HpMax and the effect counters.
        /// </summary>
        public virtual void Expose()
        {
            RawStatistic = Engine.DContainer.Resolve<RawActionStatistic>();

            ((IChild)mEffects).Parent = this;
            mEffects.Expose();
            mEffects.StartEffectEvent += OnEffectStart;
            mEffects.StopEffectEvent += OnStopEffect;

            ((IChild)mVariables).Parent = this;
            mVariables.Expose();
            mVariables.ChangeEvent += OnVariableChanged;
            // VariableRangeChecker becomes the map's range handler, which is how Hp is capped at
            // HpMax and other variables at their max characteristic.
            mVariables.SetRangeCkeckHandler(VariableRangeChecker);

            ((IChild)mCharacteristics).Parent = this;
            mCharacteristics.Expose();
            mCharacteristics.ChangeEvent += OnCharacteristicChanged;

            ((IChild)mHitCharacteristics).Parent = this;
            mHitCharacteristics.Expose();

            mTimeQuant.Expose();
            mTimeQuant.QuantEvent += OnQuant;
            // With a period of 1.0, OnQuant adds each variable's rate once per period of
            // accumulated Update time.
            mTimeQuant.Period = 1.0f;
            mTimeQuant.Start();

            mHpMax = 0;
            mInvalidHpMax = false;

            mStunCounter = 0;
            mBleedingCounter = 0;
            mPoisonCounter = 0;
            mBurningCounter = 0;
        }

        /// <summary>
        /// Reads in the same order Save writes: base data, then variables, then effects; changing
        /// one order without the other breaks saved data.
        /// </summary>
        public override void Load(StreamReader theReader)
        {
            base.Load(theReader);

            mVariables.Load(theReader);
            mEffects.Load(theReader);
        }

        public override void Save(StreamWriter theWriter)
        {
            base.Save(theWriter);

            mVariables.Save(theWriter);
            mEffects.Save(theWriter);
        }

        /// <summary>
        /// The setter casts the same object to both holder interfaces; either field becomes null if
        /// the parent lacks that interface.
        /// </summary>
        object IChild.Parent
        {
            get { return mParent; }
            set
            {
                mParent = value as IGameBalanceHolder;
                mGameSessionHolder = value as IGameSessionHolder;
            }
        }

        int IHpOwner.Hp
        {
            get { return Hp; }
        }

        int IHpOwner.HpMax
        {
            get { return HpMax; }
        }

        Entity IHpOwner.Entity
        {
            get { return this; }
        }

        public EntityType EntityType
        {
            get { return mEntityType; }
        }

        /// <summary>
        /// Setting pushes the value into the GameObject transform through CommitPosition; reading
        /// returns the cached value, which UpdatePosition refreshes from the transform.
        /// </summary>
        public Vector2 Position
        {
            get { return mPosition; }
            set
            {
                mPosition = value;

                CommitPosition();
            }
        }

        public string Name
        {
            get { return GetName(); }
        }

        public FixFloat HpFloat
        {
            get { return mVariables.GetValue(VariableType.Hp); }
            set { mVariables.SetValue(VariableType.Hp, value); }
        }

        public int Hp
        { 
            get { return HpFloat.Int; }
            set { HpFloat = value; } 
        }

        /// <summary>
        /// Recomputes lazily: after an HpMax or HpMaxPercent change, the first read runs
        /// CalculateHpMax and clears the dirty flag.
        /// </summary>
        public int HpMax
        {
            get
            {
                UpdateHpMax();

                return mHpMax;
            }
        }

        public float HpRatio
        {
            get
            {
                return (float)HpFloat / HpMax;
            }
        }

        public bool Alive
        {
            get { return IsAlive(); }
        }

        public bool IsStunned
        {
            get { return mStunCounter > 0; }
        }

        public bool IsBleeding
        {
            get { return mBleedingCounter > 0; }
        }

        public bool IsPoisoned
        {
            get { return mPoisonCounter > 0; }
        }

        public bool IsBurning
        {
            get { return mBurningCounter > 0; }
        }

        public bool ValidTarget
        {
            get { return IsValidTarget(); }
        }

        public VariableMap Variables
        {
            get { return mVariables; }
        }

        public CharacteristicMap Characteristics
        {
            get { return mCharacteristics; }
        }

        public EffectList Effects
        {
            get { return mEffects; }
        }

        public Settings.Entity EntityData
        {
            get { return UpdateEntityData(); }
        }

        public GameBalance GameBalance
        {
            get { return mParent?.GameBalance; }
        }

        public IGameSession GameSession
        {
            get { return mGameSessionHolder?.GameSession; }
        }

        public GameObject GameObject
        {
            get { return GetGameObject(); }
        }
        
        public Entity LastWhoHit
        {
            get { return mLastWhoHit; }
        }

        /// <summary>
        /// Each add removes the handler before adding it, so subscribing the same delegate twice
        /// still leaves one copy and one call per event; every event below follows this pattern.
        /// </summary>
        public event CharacteristicEventHandler CharacteristicChangeEvent
        {
            add
            {
                mCharacteristicChangeEvent -= value;
                mCharacteristicChangeEvent += value;
            }

            remove { mCharacteristicChangeEvent -= value; }
        }
 
        public event VariableEventHandler VariableChangeEvent
        {
            add
            {
                mVariableChangeEvent -= value;
                mVariableChangeEvent += value;
            }

            remove { mVariableChangeEvent -= value; }
        }

        public event EffectEventHandler EffectStartEvent
        {
            add
            {
                mEffectStartEvent -= value;
                mEffectStartEvent += value;
            }

            remove { mEffectStartEvent -= value; }
        }

        public event EffectEventHandler EffectStopEvent
        {
            add
            {
                mEffectStopEvent -= value;
                mEffectStopEvent += value;
            }

            remove { mEffectStopEvent -= value; }
        }

        public event EntityEventHandler StunningStartEvent
        {
            add
            {
                mStunStartEvent -= value;
                mStunStartEvent += value;
            }

            remove { mStunStartEvent -= value; }
        }

        public event EntityEventHandler StunningStopEvent
        {
            add
            {
                mStunStopEvent -= value;
                mStunStopEvent += value;
            }

            remove { mStunStopEvent -= value; }
        }

        public event EntityEventHandler BleedStartEvent
        {
            add
            {
                mBleedingStartEvent -= value;
                mBleedingStartEvent += value;
            }

            remove { mBleedingStartEvent -= value; }
        }

        public event EntityEventHandler BleedStopEvent
        {
            add
            {
                mBleedingStopEvent -= value;
                mBleedingStopEvent += value;
            }

            remove { mBleedingStopEvent -= value; }
        }

        public event EntityEventHandler PoisonStartEvent
        {
            add
            {
                mPoisonStartEvent -= value;
                mPoisonStartEvent += value;
            }

            remove { mPoisonStartEvent -= value; }
        }

        public event EntityEventHandler PoisonStopEvent
        {
            add
            {
                mPoisonStopEvent -= value;
                mPoisonStopEvent += value;
            }

            remove { mPoisonStopEvent -= value; }
        }

        public event EntityEventHandler BurningStartEvent
        {
            add
            {
                mBurningStartEvent -= value;
                mBurningStartEvent += value;
            }

            remove { mBurningStartEvent -= value; }
        }

        public event EntityEventHandler BurningStopEvent
        {
            add
            {
                mBurningStopEvent -= value;
                mBurningStopEvent += value;
            }

            remove { mBurningStopEvent -= value; }
        }

        /// <summary>
        /// Falls back to 10 percent when no game balance is reachable through the parent.
        /// </summary>
        public int MinDamagePercent
        {
            get
            {
                var aGameBalance = GameBalance;

                return aGameBalance != null ? aGameBalance.Different.MinDamagePercent : 10;
            }
        }

        public virtual Settings.Entity UpdateEntityData()
        {
            return null;
        }

        /// <summary>
        /// Dead entities neither tick the time quant nor advance effects, so per-quant rates and
        /// effect timers freeze once Hp reaches zero.
        /// </summary>
        public virtual void Update(float theDelta)
        {
            if (Alive)
            {
                mTimeQuant.Update(theDelta);

                mEffects.Update(theDelta);
            }
        }

        /// <summary>
        /// Adds each variable's rate characteristic, scaled by theDelta, to the variable; with a
        /// rate of 2 and a delta of 1.0 the variable grows by 2 each quant.
        /// </summary>
        protected virtual void OnQuant(float theDelta)
        {
            for (int i = 0; i < Variables.Count; ++i)
            {
                var aVariable = Variables.GetByIndex(i);
                if (aVariable == null || aVariable.Data == null) { continue; }

                // Variables whose rate id equals this value get no rate lookup and never change
                // here.
                if (aVariable.Data.RateCharId == 65535) { continue; }

                var aRate = mCharacteristics.GetFloatValue(aVariable.Data.RateCharId);
                // A zero rate is skipped, so zero-rate variables cause no AddValue call.
                if (aRate.Equals(0.0f)) { continue; }

                mVariables.AddValue(aVariable.Id, aRate * theDelta);
            }
        }

        /// <summary>
        /// Pulls the transform position into the cache; the base GetGameObject returns null, so
        /// this and CommitPosition do nothing unless a subclass supplies an object.
        /// </summary>
        public virtual void UpdatePosition()
        {
            var aTransform = GameObject != null ? GameObject.transform : null;
            if (aTransform != null)
            {
                mPosition = aTransform.position;
            }
        }

        public virtual void CommitPosition()
        {
            var aTransform = GameObject != null ? GameObject.transform : null;
            if (aTransform != null)
            {
                // Only x and y come from the entity; the transform keeps its own z.
                aTransform.position = new Vector3(mPosition.x, mPosition.y, aTransform.position.z);
            }
        }

        protected virtual GameObject GetGameObject()
        {
            return null;
        }

        public virtual Settings.Effect GetHitEffect()
        {
            return null;
        }

        public virtual int GetHpMax()
        {
            return mHpMax;
        }

        public virtual CharacteristicList GetWeaponAmmunitionCharacteristics()
        {
            return null;
        }

        /// <summary>
        /// Runs one attack: prepare a pooled hit, let the target reduce it, notify the game session
        /// only when the target accepted it, then return the hit to the pool.
        /// </summary>
        public virtual bool Hit(Entity theTarget)
        {
            if (theTarget == null || !theTarget.ValidTarget)
            {
                return false;
            }

            var aHit = HitPool.AllocateHit();

            PrepareHit(aHit, theTarget);

            // Returns false when the target blocked the hit; in that case the session never sees
            // it.
            var aResult = theTarget.HitProcessing(aHit);

            var aGameSession = GameSession;
            if (aResult && aGameSession != null)
            {
                aGameSession.Hit(theTarget, aHit);
            }

            HitPool.FreeHit(aHit);

            var aStatistic = RawStatistic;
            if (aStatistic == null) { return aResult; }

            aStatistic.AddAction(this, "Hit", theTarget, aHit);

            return aResult;
        }

        /// <summary>
        /// Fills theHit with this entity's identity, final damage, critical and armor-ignore rolls,
        /// and an optional effect, all taken from a fresh copy of the characteristics plus weapon
        /// ammunition.
        /// </summary>
        public virtual Hit PrepareHit(Hit theHit, Entity theTarget)
        {
            theHit.EntityType = mEntityType;
            theHit.Entity = this;

            // Copying first discards whatever the previous hit left in the scratch map.
            mHitCharacteristics.Copy(mCharacteristics);

            var aAmmunition = GetWeaponAmmunitionCharacteristics();
            if (aAmmunition != null)
            {
                mHitCharacteristics.Add(aAmmunition);
            }

            // Damage calculation
            var aDamage = mHitCharacteristics.GetIntValueInRange(CharacteristicType.Damage);

            // A creature target adds the flat damage bonus for its creature class; a building
            // target adds the flat building bonus.
            var aCreature = theTarget.EntityType == EntityType.Creature ? theTarget as Fauna.Creature : null;

            if (aCreature != null)
            {
                var aCreatureClass = aCreature.CreatureClass;

                var aCharacteristicType = Settings.Characteristic.GetCreatureDamage(aCreatureClass);
                
                    aDamage += mHitCharacteristics.GetIntValueInRange(aCharacteristicType);
            }

            if (theTarget.EntityType == EntityType.Building)
            {
                aDamage += mHitCharacteristics.GetIntValueInRange(CharacteristicType.BuildingDamage);
            }

            // Percentage bonuses are all taken from this flat total, so they add up rather than
            // compound: base 20 plus creature bonus 5 gives 25, and +20% creature with +10%
            // general gives 25 + 5 + 2 = 32 (integer division drops the half).
            var aDamage100Percent = aDamage; // 100%

            if (aCreature != null)
            {
                var aCreatureClass = aCreature.CreatureClass;

                var aCharacteristicType = Settings.Characteristic.GetCreatureDamagePercent(aCreatureClass);

                aDamage += (aDamage100Percent * mHitCharacteristics.GetIntValueInRange(aCharacteristicType)) / 100;
            }

            if (theTarget.EntityType == EntityType.Building)
            {
                aDamage += (aDamage100Percent * mHitCharacteristics.GetIntValueInRange(CharacteristicType.BuildingDamagePercent)) / 100;
            }

            aDamage += (aDamage100Percent * mHitCharacteristics.GetIntValueInRange(CharacteristicType.DamagePercent)) / 100;
            
            theHit.Critical = mHitCharacteristics.IsChance(CharacteristicType.CriticalHitChance);
            if (theHit.Critical)
            {
                var aCriticalHitMultiplier = mHitCharacteristics.GetIntValueInRange(CharacteristicType.CriticalHitMultiplier);

                // The multiplier is a percentage of the summed damage: 32 with a multiplier of 150
                // gives 48.
                aDamage = (aDamage * aCriticalHitMultiplier) / 100;
            }

            theHit.Damage = aDamage;

            theHit.IgnoreArmor = mHitCharacteristics.IsChance(CharacteristicType.IgnoreArmor);

            // Effect calculation
            if (mHitCharacteristics.IsChance(CharacteristicType.EffectChance))
            {
                var aEffect = GetHitEffect();
                if (aEffect != null)
                {
                    theHit.EffectType = aEffect.Type;
                    theHit.EffectId = aEffect.Id;
                }
            }

            return theHit;
        }

        /// <summary>
        /// Runs on the target: a successful block zeroes the hit and returns false; otherwise
        /// damage is reduced by armor and resistance and the effect may be blocked. Hp is not
        /// touched here; GetHit subtracts it.
        /// </summary>
        protected virtual bool HitProcessing(Hit theHit)
        {
            if (mCharacteristics.IsChance(CharacteristicType.DamageBlockChance))
            {
                theHit.Damage = 0;
                theHit.EffectId = "NULL";
                theHit.EffectType = EffectType.None;

                return false;
            }

            // calculate damage
            var aDamage = theHit.Damage;
            // Critical and armor-ignoring hits skip armor entirely; otherwise armor is subtracted
            // with a floor of 0, so 48 damage against 8 armor leaves 40.
            if(!theHit.Critical && !theHit.IgnoreArmor)
            { 
                aDamage -= mCharacteristics.GetIntValueInRange(CharacteristicType.Armor);
                aDamage = Mathf.Max(0, aDamage);
            }

            var aDamageResistance = mCharacteristics.GetIntValueInRange(CharacteristicType.DamageResistance);
            
            // Resistances are chosen by the attacker's type and creature class recorded in the
            // hit, and read from the target's own characteristics.
            var aCreature = theHit.EntityType == EntityType.Creature ? theHit.Entity as Fauna.Creature : null;
            if (aCreature != null)
            {
                var aCreatureClass = aCreature.CreatureClass;

                var aResistanceType = Settings.Characteristic.GetCreatureResistance(aCreatureClass);

                aDamageResistance += mCharacteristics.GetIntValueInRange(aResistanceType);
            }

            if (theHit.EntityType == EntityType.Building)
            {
                aDamageResistance += mCharacteristics.GetIntValueInRange(CharacteristicType.BuildingResistance);
            }

            // Total resistance is clamped to 0..100, so 40 damage at 25% resistance becomes 40 *
            // 75 / 100 = 30, and over-100 resistance can never heal.
            aDamageResistance = Math.Min(100, aDamageResistance);
            aDamageResistance = Math.Max(0, aDamageResistance);

            aDamage = (aDamage * (100 - aDamageResistance)) / 100;

            // Fully absorbed damage is replaced by MinDamagePercent of the incoming damage, which
            // theHit.Damage still holds, and never less than 1: 30 incoming at 10% gives 3, and 5
            // incoming gives 0, raised to 1.
            if (aDamage == 0)
            {
                aDamage = (theHit.Damage * MinDamagePercent) / 100;
                aDamage = Mathf.Max(1, aDamage);
            }

            theHit.Damage = aDamage;

            // Effect
            if (theHit.EffectType != EffectType.None)
            {
                // The block chance is chosen per effect type; a successful roll strips the effect
                // but keeps the damage.
                var aEffectBlockChance = Settings.Characteristic.GetEffectBlockChance(theHit.EffectType);
                if (mCharacteristics.IsChance(aEffectBlockChance))
                {
                    theHit.EffectType = EffectType.None;
                    theHit.EffectId = "NULL";
                }
            }

            return true;
        }

        /// <summary>
        /// Applies an already-reduced hit: records the attacker, starts the hit's effect if it
        /// carries one, then subtracts damage from Hp. Dead entities ignore the hit and return
        /// false.
        /// </summary>
        public virtual bool GetHit(IHit theHit)
        {
            if (!Alive) { return false; }

            mLastWhoHit = theHit.Entity;

            // Effect
            if (theHit.EffectType != EffectType.None &&
                !String.IsNullOrEmpty(theHit.EffectId) && 
                theHit.EffectId != "NULL")
            {
                var aEffect = Effects.StartEffect(theHit.EffectId);
                theHit.IsEffectAdded = aEffect != null;
            }

            // Apply damage
            mVariables.RemoveValue(VariableType.Hp, theHit.Damage);

            var aStatistic = RawStatistic;
            if (aStatistic == null) { return true; }

            aStatistic.AddAction(mLastWhoHit, "GetHit", this, theHit);

            return true;
        }

        public virtual void AfterHitAction(IHit theHit, Entity theTarget)
        {
        }

        public virtual bool IsAlive()
        {
            return Hp > 0;
        }

        public virtual bool IsValidTarget()
        {
            return IsAlive();
        }

        /// <summary>
        /// Stops non-permanent effects first, so their stop callbacks subtract their
        /// characteristics, then rebuilds characteristics and HpMax before forcing Hp to zero.
        /// </summary>
        public virtual bool Die()
        {
            Effects.StopNonPermanentEffects();

            UpdateCharacteristics();
            HpFloat = FixFloat.Zero;

            var aStatistic = RawStatistic;
            if (aStatistic == null) { return true; }

            aStatistic.AddAction(null, "Die", this);

            return true;
        }

        /// <summary>
        /// Floors every variable at zero; Hp is capped at HpMax and other variables at their max
        /// characteristic when one exists, with no upper cap otherwise. With HpMax 120, a request
        /// for 150 yields 120.
        /// </summary>
        protected virtual FixFloat VariableRangeChecker(VariableMap theVariables, Variable theVariable, FixFloat theValue)
        {
            theValue = FixFloat.Max(theValue, FixFloat.Zero);

            if (theVariable.Type == VariableType.Hp)
            {
                theValue = FixFloat.Min(theValue, new FixFloat(HpMax, 0.0f));
            }
            else
            {
                int aMax;

                if (theVariable.Data != null && mCharacteristics.TryGetValue(theVariable.Data.MaxCharId, out aMax))
                {
                    theValue = FixFloat.Min(theValue, new FixFloat(aMax, 0.0f));
                }
            }

            return theValue;
        }

        protected virtual void OnVariableChanged(VariableMap theVariables, Variable theVariable)
        {
            if (mVariableChangeEvent != null)
            {
                mVariableChangeEvent(this, theVariable);
            }
        }

        /// <summary>
        /// Only HpMax and HpMaxPercent changes invalidate the cached maximum; every change is still
        /// forwarded to subscribers.
        /// </summary>
        protected virtual void OnCharacteristicChanged(CharacteristicMap theCharacteristics, Characteristic theCharacteristic)
        {
            switch (theCharacteristic.Type)
            {
                case CharacteristicType.HpMax:
                case CharacteristicType.HpMaxPercent:
                    mInvalidHpMax = true;
                    break;
            }

            if (mCharacteristicChangeEvent != null)
            {
                mCharacteristicChangeEvent(this, theCharacteristic);
            }
        }

        /// <summary>
        /// Adds each characteristic of the starting effect onto the entity's characteristics;
        /// OnStopEffect subtracts the same values, so the pair must stay symmetric or
        /// characteristics drift.
        /// </summary>
        protected virtual void OnEffectStart(EffectList theEffects, Effect theEffect)
        {
            var aCharacteristics = theEffect.Characteristics;
            if (aCharacteristics != null)
            {
                for (int i = 0; i < aCharacteristics.Count; ++i)
                {
                    var aCharacteristic = aCharacteristics.GetByIndex(i);

                    mCharacteristics.AddValue(aCharacteristic.Id, aCharacteristic.IntValue);
                }
            }

            switch (theEffect.Type)
            {
                case EffectType.Stunning:
                    {
                        // With two poison effects, only the first start raises PoisonStartEvent
                        // and only the last stop raises PoisonStopEvent.
                        ++mStunCounter;
                        if (mStunCounter == 1 && mStunStartEvent != null)
                        {
                            mStunStartEvent(this);
                        }
                    }
                    break;

                case EffectType.Bleed:
                    {
                        ++mBleedingCounter;
                        if (mBleedingCounter == 1 && mBleedingStartEvent != null)
                        {
                            mBleedingStartEvent(this);
                        }
                    }
                    break;

                case EffectType.Poison:
                    {
                        ++mPoisonCounter;
                        if (mPoisonCounter == 1 && mPoisonStartEvent != null)
                        {
                            mPoisonStartEvent(this);
                        }
                    }
                    break;

                case EffectType.Burning:
                    {
                        ++mBurningCounter;
                        if (mBurningCounter == 1 && mBurningStartEvent != null)
                        {
                            mBurningStartEvent(this);
                        }
                    }
                    break;
            }

            if (mEffectStartEvent != null)
            {
                mEffectStartEvent(this, theEffect);
            }
        }

        /// <summary>
        /// Reverses OnEffectStart: the same characteristic values are subtracted and the matching
        /// counter is decremented.
        /// </summary>
        protected virtual void OnStopEffect(EffectList theEffects, Effect theEffect)
        {
            var aCharacteristics = theEffect.Characteristics;
            if (aCharacteristics != null)
            {
                for (int i = 0; i < aCharacteristics.Count; ++i)
                {
                    var aCharacteristic = aCharacteristics.GetByIndex(i);

                    mCharacteristics.AddValue(aCharacteristic.Id, -aCharacteristic.IntValue);
                }
            }

            switch (theEffect.Type)
            {
                case EffectType.Stunning:
                    {
                        --mStunCounter;
                        if (mStunCounter == 0 && mStunStopEvent != null)
                        {
                            mStunStopEvent(this);
                        }
                    }
                    break;

                case EffectType.Bleed:
                    {
                        --mBleedingCounter;
                        if (mBleedingCounter == 0 && mBleedingStopEvent != null)
                        {
                            mBleedingStopEvent(this);
                        }
                    }
                    break;

                case EffectType.Poison:
                    {
                        --mPoisonCounter;
                        if (mPoisonCounter == 0 && mPoisonStopEvent != null)
                        {
                            mPoisonStopEvent(this);
                        }
                    }
                    break;

                case EffectType.Burning:
                    {
                        --mBurningCounter;
                        if (mBurningCounter == 0 && mBurningStopEvent != null)
                        {
                            mBurningStopEvent(this);
                        }
                    }
                    break;
            }

            if (mEffectStopEvent != null)
            {
                mEffectStopEvent(this, theEffect);
            }
        }

        protected virtual string GetName()
        {
            return mName;
        }

        /// <summary>
        /// Reading EntityData calls the virtual UpdateEntityData, while the add reads the
        /// mEntityData field, so a subclass supplying data is expected to store it there; active
        /// effect characteristics are then added on top.
        /// </summary>
        protected virtual void OnUpdateCharacteristics()
        {
            if (EntityData != null)
            {
                mCharacteristics.Add(mEntityData.Characteristics);
            }

            mEffects.AddCharacteristicTo(mCharacteristics);
        }

        public void SetName(string theName)
        {
            mName = theName;
        }

        /// <summary>
        /// Rebuilds characteristics from scratch: values are reset, base data and effects are
        /// re-added, then HpMax is computed immediately instead of lazily.
        /// </summary>
        public void UpdateCharacteristics()
        {
            mCharacteristics.ResetValues();

            OnUpdateCharacteristics();

            CalculateHpMax();
        }

        /// <summary>
        /// Writes each variable's current value back through SetValue, so whatever SetValue does
        /// runs again on the existing values.
        /// </summary>
        public void UpdateVariables()
        {
            for (int i = 0; i < mVariables.Count; ++i)
            {
                var aVariable = mVariables.GetByIndex(i);

                mVariables.SetValue(aVariable.Id, aVariable.Value);
            }
        }

        protected void UpdateHpMax()
        {
            if(!mInvalidHpMax) { return; }
            mInvalidHpMax = false;

            CalculateHpMax();
        }

        /// <summary>
        /// HpMax plus its percentage of itself: 200 with HpMaxPercent 15 gives 200 + 30 = 230,
        /// using integer division.
        /// </summary>
        protected void CalculateHpMax()
        {
            mHpMax = mCharacteristics.GetIntValue(CharacteristicType.HpMax);
            mHpMax += (mHpMax * mCharacteristics.GetIntValueInRange(CharacteristicType.HpMaxPercent)) / 100;
        }

        /// <summary>
        /// Recounts the effect counters from the current effect list without raising any start or
        /// stop events.
        /// </summary>
        public void UpdateEffectStateCounters()
        {
            mStunCounter = 0;
            mBleedingCounter = 0;
            mPoisonCounter = 0;
            mBurningCounter = 0;

            for (int i = mEffects.Count, j = 0; j < i; ++j)
            {
                var aEffect = mEffects.GetByIndex(j);

                switch (aEffect.Type)
                {
                    case EffectType.Stunning:
                        {
                            ++mStunCounter;
                        }
                        break;

                    case EffectType.Bleed:
                        {
                            ++mBleedingCounter;
                        }
                        break;

                    case EffectType.Poison:
                        {
                            ++mPoisonCounter;
                        }
                        break;

                    case EffectType.Burning:
                        {
                            ++mBurningCounter;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Adds each variable held by the effect list onto the entity's variable of the same id.
        /// </summary>
        public void EffectVariableChanged(EffectList theEffects)
        {
            for (int i = 0; i < theEffects.Variables.Count; ++i)
            {
                var aVariable = theEffects.Variables.GetByIndex(i);

                mVariables.AddValue(aVariable.Id, aVariable.Value);
            }
        }
    }
} // namespace Quavetro.Game.Rpgs
