using System;
using Quavetro.Game.Base;
using Quavetro.Game.Rpgs;
using Quavetro.Game.Settings;
using Quavetro.Game.Utils;
using Engine.Common;
using Engine.Storage;
using UnityEngine;
using IO = System.IO;
using Entity = Quavetro.Game.Rpgs.Entity;
using Variable = Quavetro.Game.Rpgs.Variable;
namespace Quavetro.Game.Fauna
{	
	public class Creature : Entity, IOwnerId<int>
	{
		#region IOwnerId<int>
		int	IOwnerId<int>.Id {
			get {return this.mId;}
			set {this.mId = value;}
		}
		#endregion // IOwnerId<int>
		/// <summary>
		/// Occurs when [event creature].
		/// </summary>
		public delegate void EventHandler(Creature theCreature);
		public Creature() : base (EntityType.Creature) {	}
		public new Troop	Parent	{get {return mParent as Troop;}}
		public const int	InvalidId = -1;
		public int	Id	{get {return this.mId;}}
		protected int mId = InvalidId;

		public String DataId	{
			get {return this.mDataId;}
			set {this.mDataId = value;}
		}
		protected String	mDataId = "NULL";
		
		public CreatureType	CreatureType	{get {Quavetro.Game.Settings.Creature theData = this.Data; return theData != null? theData.CreatureType: CreatureType.None;}}
		public CreatureClass	CreatureClass	{get {return Settings.Creature.GetClass(this.CreatureType);}}
		
		public CreatureBehaviours	TypeAgressive {get {Quavetro.Game.Settings.Creature theData = this.Data; return theData != null? theData.Behaviour: CreatureBehaviours.PASSIVE_AGRESSIVE;}}
		/// <summary>
		/// Gets a value indicating whether this instance is drought resistant.
		/// if true, then the creature can live without a water supply for an indefinite period
		/// </summary>
		/// <value><c>true</c> if this instance is drought resistant; otherwise, <c>false</c>.</value>
		public bool	DroughtResistant	{get {Quavetro.Game.Settings.Creature theData = this.Data; return theData != null && theData.DroughtResistant;}}
		
		public float	HomePositionX;
		public float	MoverSpeed;
		public int	MoverAnimationIndex;
		public bool	AnimationLoop;
		public bool	FacingLeft;
		public int	BoundLayer;
		public bool	Hidden;
		public uint	FileVersion;
		public int	AnimationId = -1;
		/// <summary>
		/// Sets the level.
		/// </summary>
		public int Level {get {return this.mLevel;}
			set {
				int theLevel = Math.Max(0, value);
				theLevel = Math.Min (LevelMax, theLevel);
				if (this.mLevel != theLevel) {
					this.mLevel = theLevel;
					this.mLevelData = null;
					UpdateCharacteristics();
		}
			}
		}
		protected int	mLevel;
		public int LevelMax {get {return this.Data != null? this.mData.LevelCount: 0;}}
		public UInt16 ChestId {get {return this.mChestId;}
			set {this.mChestId = value;}
		}
		protected UInt16	mChestId = UInt16.MaxValue;
		/// <summary>
		/// Gets a value indicating whether this instance is boss.
		/// </summary>
		/// <value><c>true</c> if this instance is boss; otherwise, <c>false</c>.</value>
		public bool	Boss	{get {Quavetro.Game.Settings.Creature theData = this.Data; return theData != null && theData.Boss;}}
		public float	AttackDistance	{get {Quavetro.Game.Settings.Creature theData = this.Data; return theData != null? theData.AttackDistance: 3.0f;}}
		/// <summary>
		/// Дистанция на которую этот персонаж видит цели(в пикселях)
		/// </summary>
		public float	VisibleRange	{get {Quavetro.Game.Settings.Creature theData = this.Data; return theData != null? theData.VisibleRange: 10.0f;}}
		/// <summary>
		/// Gets the walk speed.
		/// Скорость передвижения шагом(пиксели в секунду)
		/// </summary>
		/// <value>The walk speed.</value>
		public int	WalkSpeed	{get {Quavetro.Game.Settings.Creature theData = this.Data; return theData != null? theData.WalkSpeed: 100;}}
		/// <summary>
		/// Gets the run speed.
		/// Скорость передвижения бегом(пиксели в секунду)
		/// </summary>
		/// <value>The run speed.</value>
		public int	RunSpeed	{get {Quavetro.Game.Settings.Creature theData = this.Data; return theData != null? theData.RunSpeed: 100;}}
		public String	AiName	{get {Quavetro.Game.Settings.Creature theData = this.Data; return theData != null? theData.AiType: "NULL";}}
		public String	PrefabName	{get {Quavetro.Game.Settings.Creature theData = this.Data; return theData != null? theData.PrefabName: String.Empty;}}

		public float MoverTargetPosition	{get; set;}
		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="Quavetro.Game.Fauna.Creature"/> was killed (Dead).
		/// </summary>
		/// <value><c>true</c> if dead; otherwise, <c>false</c>.</value>
		public bool	Dead	{get;
			private set;}
		/// <summary>
		/// Gets a value indicating whether this <see cref="Quavetro.Game.Fauna.Creature"/> is dying.
		/// </summary>
		/// <value><c>true</c> if dying; otherwise, <c>false</c>.</value>
		public bool	Dying	{get {return this.Hp <= 0 && !this.Dead;}}
		protected bool	mSilentDeath;
		public bool	SilentDeath {get {return this.mSilentDeath;}}
		/// <summary>
		/// Silents the die.
		/// </summary>
		public void	SilentDie() {this.mSilentDeath=true; this.Die();}
		//============================================================
		//	Troop's data
		//============================================================
		/// <summary>
		/// Gets the dungeon floor.
		/// Returns -1 on error of troop or this
		/// </summary>
		/// <value>The dungeon floor.</value>
		public int	DungeonFloor	{get {Troop theTroop = this.Parent; return theTroop != null? theTroop.DungeonFloor: -1;}}
		/// <summary>
		/// Gets the activity period.
		/// </summary>
		/// <value>The activity period.</value>
		public PartOfDay	ActivityPeriod	{get {Troop theTroop = this.Parent; return theTroop != null? theTroop.ActivityPeriod: Quavetro.Game.Utils.PartOfDay.Any;}}
		/// <summary>
		/// Gets the location.
		/// </summary>
		/// <value>The location.</value>
		public Location	Location	{get {Troop theTroop = this.Parent; return theTroop != null? theTroop.Location: Quavetro.Game.Base.Location.Unknown;}}
		public Land	Land	{get {Troop theTroop = this.Parent; return theTroop != null? theTroop.Land: Quavetro.Game.Base.Land.Unknown;}}
		public bool	OutDated	{get {Troop theTroop = this.Parent; return theTroop != null && theTroop.OutDated;}}
		
		#region Behaviour
		/// <summary>
		/// Gets the AI.
		/// </summary>
		/// <value>The AI.</value>
		public SimpleAi.CreatureAi	Ai {get {return this.mAi;}}
		/// <summary>
		/// Gets a value indicating whether this instance is instatiated.
		/// </summary>
		/// <value><c>true</c> if this instance is instatiated; otherwise, <c>false</c>.</value>
		public bool	Instatiated {get {return this.mBehaviour != null;}}
		/// <summary>
		/// Gets the data.
		/// </summary>
		/// <value>The data.</value>
		public new Quavetro.Game.Settings.Creature	Data	{get {return this.UpdateEntityData() as Quavetro.Game.Settings.Creature;}}
		/// <summary>
		/// Gets the level data.
		/// </summary>
		/// <value>The level data.</value>
		public CreatureLevel	LevelData	{get {return this.UpdateLevelData();}}
		/// <summary>
		/// Gets the level data effect identifier.
		/// </summary>
		/// <value>The level data effect identifier.</value>
		public String LevelDataEffectId	{get {return this.LevelData != null? this.mLevelData.EffectId: null;}}
		/// <summary>
		/// Gets the effect.
		/// </summary>
		/// <value>The effect.</value>
		public Quavetro.Game.Settings.Effect	Effect	{get {return this.UpdateEffect();}}
		protected override GameObject	GetGameObject() {return this.mBehaviour != null? this.mBehaviour.gameObject: null;}			
		
		protected SimpleAi.CreatureAi	mAi;
		protected CreatureLevel	mLevelData;
		protected Quavetro.Game.Settings.Effect	mEffect;
		public CreatureBehaviour	Behaviour {get {return this.mBehaviour;}}
		protected CreatureBehaviour	mBehaviour;
		#endregion // Behaviour
		
		public Group	Group {get {Troop theTroop=this.Parent; return theTroop != null? theTroop.Parent: null;}}
		public bool NextAnimationLoop { get; set; }
		public String NextAnnimationId { get; set; }

		public override void Expose() {
			base.Expose();
			this.mSilentDeath = false;
		}
		public override void Dispose() {
			this.mData = null;
			if(this.mAi != null) {
				this.mAi.Dispose();
			this.mAi = null;
		}
			this.mLevelData = null;
			this.mEffect = null;
			base.Dispose();
		}
		public override void	ReadData (BlockReader theReader)
		{
			base.ReadData (theReader);
			theReader.TryRead(out this.mId);
		theReader.TryRead(out this.mDataId);
		theReader.TryRead(out this.mPosition);
			theReader.TryRead(out this.HomePositionX);
			String theHp;
			theReader.TryRead(out theHp);
			FixFloat theHpTmp;
			if(!String.IsNullOrEmpty(theHp) && FixFloat.TryParse(theHp, out theHpTmp)) {
				this.Hp = (int)theHpTmp;
			}
			if(!theReader.Eob)	theReader.TryRead(out this.mLevel);
			if(!theReader.Eob)	theReader.TryRead(out this.mChestId);		
			if(!theReader.Eob)	theReader.TryRead(out this.mSilentDeath);		
		}
		public override void	WriteData(BlockWriter theWriter) {
			base.WriteData(theWriter);
			theWriter.Write(this.mId);
			theWriter.Write(this.mDataId);
			theWriter.Write(this.mPosition);
			theWriter.Write(this.HomePositionX);
			theWriter.Write(String.Empty);
			theWriter.Write(this.mLevel);
			theWriter.Write(this.mChestId);		
			theWriter.Write(this.mSilentDeath);		
		}
		public override void Load (IO.StreamReader theReader)
		{
			if(this.FileVersion < 6u) {
				this.ReadData(theReader, ' ');
			}
			else {
				base.Load(theReader);
			}
			this.Dead = this.Hp <= 0;
		}
		public override void	Update(float theDelta) {
			base.Update(theDelta);
			
			Troop theTroop = this.Parent;
			if(this.mAi != null && theTroop != null) {
				Group theGroup = this.Group;
				if(theTroop.Borned && !this.Dead && !this.Dying && this.mBehaviour == null && theGroup != null && !Kernel.GameSession.Actors.IsAnyHumanPlayersOnLocation(theGroup.Location)
					&& (!GM.IsMultiplayer() || Kernel.Multiplayers.IsServer())) {
						this.mAi.Start();
				}
				else {
					this.mAi.Stop();
					this.mAi.Target = null;
				}

				this.mAi.Update(theDelta);
			}
			if(this.mHealthRegenerationTime <= 0.0f) {
				if(this.Alive && this.Hp < this.HpMax) {
					Quavetro.Game.Settings.Creature theData = this.Data;
					if(theData != null) {this.HpFloat += theData.HpRegenerationSpeed;}
				}
			}
			else {
				this.mHealthRegenerationTime -= theDelta;
			}
		}
		public override Settings.Entity	UpdateEntityData ()
		{
			if(this.mData != null && this.mData.EntityType == this.mEntityType && this.mData.Id == this.mDataId) {
				return this.mData;
		}
		GameBalance	theBalance = GameBalance;
		this.mData = theBalance != null? theBalance.Creatures.Get(this.mDataId): null;
		this.mName = this.mData != null? '{' + this.mData.NameId + '}': String.Empty;
		this.mEntityData = this.mData;
		return this.mEntityData;
		}
		protected Quavetro.Game.Settings.Creature	mData;
		/// <summary>
		/// Determines whether this instance is alive.
		/// </summary>
		/// <returns><c>true</c> if this instance is alive; otherwise, <c>false</c>.</returns>
		public override bool IsAlive ()
		{
			return base.IsAlive() && !this.Dead;
		}
		
		public override bool IsValidTarget ()
		{
			return base.IsValidTarget () && (this.Data == null || !this.mData.Npc) && (this.mBehaviour == null || this.mBehaviour.isActiveAndEnabled);
		}
		public override Quavetro.Game.Settings.Effect GetHitEffect ()
		{
			return this.Effect;
		}
		public override Hit	PrepareHit (Hit theHit, Entity theTarget)
		{
			base.PrepareHit (theHit, theTarget);
			theHit.EntityId = this.Id;
			return theHit;
		}
		public override bool	GetHit(IHit theHit)
		{
			if(this.Dead || this.Dying) {return false;}
			base.GetHit(theHit);
			Quavetro.Game.Settings.Creature theData = this.Data;
			if(this.mBehaviour != null) {this.mBehaviour.OnGetHit(theHit);}
			this.mHealthRegenerationTime = theData != null? theData.HpRegenerationDeleay: 0.0f;
			return true;
		}
		protected override void	OnUpdateCharacteristics() {
			base.OnUpdateCharacteristics();
			if(this.LevelData != null) {this.mCharacteristics.Add(mLevelData);}
		}
		protected override void OnVariableChanged (VariableMap theVariables, Variable theVariable)
		{
			base.OnVariableChanged (theVariables, theVariable);
			if(this.mBehaviour != null) {this.mBehaviour.OnVariableChanged(theVariables, theVariable);}
			// creature died before behaviour instatiated
			if(this.Hp <= 0 && !this.Instatiated) {this.Die();}
		}
		public override bool	Die()
		{
			if(this.Dead) {return false;}
			this.Dead = true;
			base.Die();
			if(this.mBehaviour != null) {this.mBehaviour.OnDeath();}
		if(this.GameSession != null && this.GameSession.IsMultiplayer) {
			Kernel.Multiplayers.CreatureDie(this);
		}
			return true;
		}
		public void	SetBehaviour(CreatureBehaviour theBehaviour) {this.mBehaviour = theBehaviour;}
		protected float	mHealthRegenerationTime;
		public void	UpdateDataState()
		{
			this.UpdateEntityData();
			this.UpdateCharacteristics();
			this.UpdateVariables();
			this.UpdateAi();
			this.UpdateEffectStateCounters();
		}
		public Quavetro.Game.Settings.CreatureLevel	UpdateLevelData() {
			if(this.mLevelData != null) {return this.mLevelData;}
			this.mLevelData	= this.Data != null? this.mData.GetLevel(this.mLevel): null;
			return this.mLevelData;
		}
		private Quavetro.Game.Settings.Effect	UpdateEffect() {
			String theEffectId = this.LevelDataEffectId;
			if(this.mEffect != null && this.mEffect.Id == theEffectId) {return this.mEffect;}
			if(String.IsNullOrEmpty(theEffectId) || theEffectId == "NULL") {
				this.mEffect = null;
				return null;
			}
			GameBalance	theBalance = GameBalance;
			this.mEffect = theBalance != null? theBalance.Effects.Get(theEffectId): null;
			return this.mEffect;
		}
		public void RestoreHp()
		{
			this.Hp = this.HpMax;
		}
		
		/// <summary>
		/// Updates the ai.
		/// </summary>
		/// <returns>The ai.</returns>
		public SimpleAi.CreatureAi	UpdateAi()
		{
			if(this.mAi != null) {return this.mAi;}
			Quavetro.Game.Settings.Creature theData = this.Data;
			this.mAi = theData != null? SimpleAi.Factory.CreateAi(theData.AiType): null;
			if(this.mAi != null)
				this.mAi.Initialize(this);
			return this.mAi;
		}
		#region Network
		/// <summary>
		/// Networks the serialize.
		/// </summary>
		/// <param name="data">Data.</param>
		public void	NetworkSerialize(ref MessageEnemy.EnemyData data)
		{
			if(this.Behaviour != null)
				this.Behaviour.UpdatePawn(true);

			data.ID					= this.Id;
			data.position			= this.Position;
			data.speed				= this.MoverSpeed;

			data.moverAnimationId	= this.MoverAnimationIndex;
			data.moverTargetPosition = this.MoverTargetPosition;

			data.animationId		= this.AnimationId;
			data.animationLoop		= this.AnimationLoop;
			data.isFacingLeft		= this.FacingLeft;

			data.boundLayer			= this.BoundLayer;
			data.isHidden			= this.Hidden;
			data.Hp					= this.Hp;
			data.Level				= this.mLevel;
		}
		/// <summary>
		/// Networks the deserialize.
		/// </summary>
		/// <param name="data">Data.</param>
		/// <param name="serializeHp">If set to <c>true</c> serialize hp.</param>
		public void	NetworkDeserialize(MessageEnemy.EnemyData data, bool serializeHp = false)
		{
			this.mPosition	= data.position;
			this.MoverSpeed	= data.speed;
			this.MoverAnimationIndex = data.moverAnimationId;
			this.MoverTargetPosition	= data.moverTargetPosition;

			this.AnimationId = data.animationId;
			this.AnimationLoop = data.animationLoop;
			this.FacingLeft	= data.isFacingLeft;			

			this.BoundLayer	=  data.boundLayer;
			this.Hidden		= data.isHidden;
			if(serializeHp)	
				this.Hp = data.Hp;
			this.mLevel		= data.Level;
			if(this.Behaviour != null)
			    this.Behaviour.UpdateFromPawn();
		}
		#endregion
	}
}
