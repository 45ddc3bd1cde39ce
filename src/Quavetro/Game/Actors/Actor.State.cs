using UnityEngine;
using Engine.Common;
using Quavetro.Game.Base;
using Quavetro.Game.Packs;
using Quavetro.Game.Settings;

using Entity = Quavetro.Game.Rpgs.Entity;
using EntityType = Quavetro.Game.Rpgs.EntityType;
using Hit = Quavetro.Game.Rpgs.Hit;
using IHit = Quavetro.Game.Rpgs.IHit;
using CharacteristicList = Quavetro.Game.Rpgs.CharacteristicList;
using Variable = Quavetro.Game.Rpgs.Variable;
using VariableMap = Quavetro.Game.Rpgs.VariableMap;

namespace Quavetro.Game.Actors
{
	/// <summary>
	/// This part: health and death, satiety and hunger, stamina, money, characteristics, combat and the dragon.
	/// Rules:
	/// - HpMax comes from the characteristics: class data, level, armour, active weapon, skills, effects.
	/// - A hit that takes the last Hp leaves the actor Dying (still Alive) until Die() is called
	///   (by its behaviour at the end of the death animation); Dead actors take no hits.
	///   Resuscitate() brings it back with full variables.
	/// - A player spends Satiety on game locations: RunSatietyRate per second, AttackSatietyRate and
	///   DigSatietyRate per hit (Player.AfterHitAction). With no Satiety left it loses Hp each second
	///   (HungerDamageRate, underground DungeonDamageRate). Eating starts the food's effect, whose
	///   variables give Satiety back (UseCell).
	/// - On death the actor loses DeathCost percent of its money (SetDeathPenalty).
	/// </summary>
	public partial class Actor
	{
		public const int StaminaMax = 100;

		/// <summary>
		/// Percent of the money lost on death, before ultimatum additions.
		/// </summary>
		public const int BaseDeathCost = 10;

		/// <summary>
		/// Below this Hp ratio the actor is hurt: it walks hurt and can't run.
		/// </summary>
		public const float HurtHpRatio = 0.25f;

		protected bool mDead;
		private int mMoney;
		private int mStamina = StaminaMax;
		private int mAdditionDeathCost;
		private int mShopPriceBonus;
		private bool mDragonAvailable;
		private float mDragonChargeTime;
		private bool mDragonCharged;

		#region Health and death

		/// <summary>
		/// Died (Die() was called) and not resuscitated.
		/// </summary>
		public bool Dead
		{
			get { return mDead; }
		}

		/// <summary>
		/// Lost all Hp, waiting for Die().
		/// </summary>
		public bool Dying
		{
			get { return !mDead && Hp <= 0; }
		}

		public int GetHp()
		{
			return Hp;
		}

		public bool IsHurt()
		{
			return !mDead && HpMax > 0 && HpRatio < HurtHpRatio;
		}

		public override bool IsAlive()
		{
			return !mDead;
		}

		public override bool IsValidTarget()
		{
			return !mDead && Hp > 0;
		}

		public void SetHpToMax()
		{
			HpFloat = new FixFloat(HpMax, 0.0f);
		}

		/// <summary>
		/// Hp to HpMax, Satiety to SatietyMax and every other variable with a limit to its limit.
		/// </summary>
		public void SetVariablesToMax()
		{
			SetHpToMax();
			SatietyFloat = new FixFloat(SatietyMax, 0.0f);

			var aGameBalance = GameBalance;
			if (aGameBalance == null) { return; }

			foreach (var aData in aGameBalance.Variables)
			{
				if (aData == null || aData.Type == VariableType.Hp || aData.Type == VariableType.Satiety) { continue; }
				if (aData.MaxCharId == Settings.Variable.InvalidId) { continue; }

				mVariables.SetValue(aData.Id, new FixFloat(mCharacteristics.GetIntValue(aData.MaxCharId), 0.0f));
			}
		}

		public override bool GetHit(IHit theHit)
		{
			if (mDead || theHit == null) { return false; }

			if (!base.GetHit(theHit)) { return false; }

			if (mBehaviour != null)
			{
				mBehaviour.OnGetHit(theHit);
			}

			return true;
		}

		public override Hit PrepareHit(Hit theHit, Entity theTarget)
		{
			base.PrepareHit(theHit, theTarget);

			theHit.EntityId = mId;
			if (mActorType == ActorType.Player)
			{
				theHit.EntityType = EntityType.Player;
			}

			return theHit;
		}

		public override bool Die()
		{
			if (mDead) { return false; }

			mDead = true;
			base.Die();

			if (mBehaviour != null)
			{
				mBehaviour.OnDeath();
			}

			return true;
		}

		/// <summary>
		/// Brings the actor back to life with full variables.
		/// </summary>
		public virtual bool Resuscitate()
		{
			mDead = false;

			UpdateCharacteristics();
			SetVariablesToMax();
			mStamina = StaminaMax;

			if (mBehaviour != null)
			{
				mBehaviour.OnResuscitate();
			}

			return true;
		}

		#endregion

		#region Satiety and stamina

		public int Satiety
		{
			get { return SatietyFloat.Int; }
			set { SatietyFloat = value; }
		}

		public FixFloat SatietyFloat
		{
			get { return mVariables.GetValue(VariableType.Satiety); }
			set { mVariables.SetValue(VariableType.Satiety, value); }
		}

		public int SatietyMax
		{
			get { return mCharacteristics.GetIntValue(CharacteristicType.SatietyMax); }
		}

		public float SatietyRatio
		{
			get
			{
				var aMax = SatietyMax;
				return aMax > 0 ? Mathf.Clamp01((float)SatietyFloat / aMax) : 0.0f;
			}
		}

		public int Stamina
		{
			get { return mStamina; }
			set { mStamina = System.Math.Min(StaminaMax, System.Math.Max(0, value)); }
		}

		public bool CanUseStamina
		{
			get { return !mDead && mStamina > 0 && !IsStunned && !IsHurt(); }
		}

		/// <summary>
		/// Players get hungry on the game locations; not on the world map, in Asgard or in a workshop.
		/// </summary>
		public bool CanSatietySpendOnCurrentLocation()
		{
			if (mActorType != ActorType.Player) { return false; }

			if (mLocation == Location.Unknown || mLocation <= Location.MainMap || mLocation == Location.Asgard) { return false; }

			return !Locations.IsWorkshop(mLocation);
		}

		/// <summary>
		/// Once a second: the variable rates (Entity), then hunger.
		/// </summary>
		protected override void OnQuant(float theDelta)
		{
			base.OnQuant(theDelta);

			if (mDead || Hp <= 0 || !CanSatietySpendOnCurrentLocation()) { return; }

			var aGameSession = GameSession;
			if (aGameSession != null && aGameSession.IsMultiplayer && !ReferenceEquals(aGameSession.Actors.Player, this)) { return; }

			var aData = Data;
			if (aData == null) { return; }

			if (SatietyFloat > FixFloat.Zero)
			{
				mVariables.AddValue(VariableType.Satiety, -aData.RunSatietyRate * theDelta);
			}
			else
			{
				var aRate = Locations.IsUnderGround(mLocation) ? aData.DungeonDamageRate : aData.HungerDamageRate;
				mVariables.AddValue(VariableType.Hp, -aRate * theDelta);
				Effects.StartEffect(GameBalance.Different.WeakOnHungerEffectName);
			}
		}

		protected override FixFloat VariableRangeChecker(VariableMap theVariables, Variable theVariable, FixFloat theValue)
		{
			theValue = base.VariableRangeChecker(theVariables, theVariable, theValue);

			if (theVariable.Type == VariableType.Satiety)
			{
				theValue = FixFloat.Min(theValue, new FixFloat(SatietyMax, 0.0f));
			}

			return theValue;
		}

		protected override void OnVariableChanged(VariableMap theVariables, Variable theVariable)
		{
			base.OnVariableChanged(theVariables, theVariable);

			switch (theVariable.Type)
			{
				case VariableType.Hp:
					if (mHpChanged != null)
					{
						mHpChanged(this);
					}
					break;

				case VariableType.Satiety:
					if (mSatietyChanged != null)
					{
						mSatietyChanged(this);
					}
					break;
			}
		}

		#endregion

		#region Money

		public int Money
		{
			get { return mMoney; }
			set
			{
				value = Mathf.Max(0, value);
				if (mMoney == value) { return; }

				mMoney = value;

				if (mMoneyChanged != null)
				{
					mMoneyChanged(this);
				}
			}
		}

		public void SetStartMoney(int theMoney)
		{
			mMoney = Mathf.Max(0, theMoney);
		}

		/// <summary>
		/// Percent of the money lost on death.
		/// </summary>
		public int DeathCost
		{
			get { return System.Math.Min(100, System.Math.Max(0, BaseDeathCost + mAdditionDeathCost)); }
		}

		/// <summary>
		/// Death cost added by ultimatums (percent).
		/// </summary>
		public int AdditionDeathCost
		{
			get { return mAdditionDeathCost; }
			set { mAdditionDeathCost = value; }
		}

		public void AddDeathCost(int theValue)
		{
			mAdditionDeathCost += theValue;
		}

		/// <summary>
		/// Markup of the shop prices added by ultimatums (percent).
		/// </summary>
		public int ShopPriceBonus
		{
			get { return mShopPriceBonus; }
			set { mShopPriceBonus = value; }
		}

		public void AddShopPriceBonus(int theValue)
		{
			mShopPriceBonus += theValue;
		}

		public void SetDeathPenalty()
		{
			var aPenalty = (mMoney * DeathCost) / 100;
			if (aPenalty > 0)
			{
				Money = mMoney - aPenalty;
			}
		}

		#endregion

		#region Characteristics and combat

		/// <summary>
		/// Class data and effects (Entity), then the level, the armour, the active weapon and the skills.
		/// </summary>
		protected override void OnUpdateCharacteristics()
		{
			base.OnUpdateCharacteristics();

			var aData = Data;
			if (aData != null)
			{
				var aLevel = aData.Levels.GetLevel(mExperience.Level);
				if (aLevel != null)
				{
					mCharacteristics.Add(aLevel);
				}
			}

			var anInventory = Inventory;
			if (anInventory != null)
			{
				anInventory.Armors.AddCharacteristicTo(mCharacteristics);

				var aWeapon = anInventory.Equipment.Weapon;
				if (aWeapon != null)
				{
					mCharacteristics.Add(aWeapon.Charactersitics);
				}
			}

			mSkills.AddCharacteristicTo(mCharacteristics);
		}

		public override Effect GetHitEffect()
		{
			var anEquipment = Equipment;
			if (anEquipment == null) { return null; }

			var aWeapon = anEquipment.Weapon;
			if (aWeapon != null && aWeapon.Effect != null)
			{
				return aWeapon.Effect;
			}

			var anAmmunition = anEquipment.CanWeaponUseAmmunition ? anEquipment.Ammunition : null;
			return anAmmunition != null ? anAmmunition.Effect : null;
		}

		public override CharacteristicList GetWeaponAmmunitionCharacteristics()
		{
			var anEquipment = Equipment;
			var anAmmunition = anEquipment != null && anEquipment.CanWeaponUseAmmunition ? anEquipment.Ammunition : null;
			return anAmmunition != null ? anAmmunition.Charactersitics : null;
		}

		public int GetArmorValue()
		{
			return mCharacteristics.GetIntValueInRange(CharacteristicType.Armor);
		}

		public int GetDamage()
		{
			return mCharacteristics.GetIntValueInRange(CharacteristicType.Damage);
		}

		public float AttackDistance
		{
			get { return GetAttackDistance(); }
		}

		/// <summary>
		/// The range of the active weapon, else the class attack range.
		/// </summary>
		public float GetAttackDistance()
		{
			var aWeapon = GetActiveWeapon();
			if (aWeapon != null && aWeapon.Range > 0)
			{
				return aWeapon.Range;
			}

			var aData = Data;
			return aData != null ? aData.AttackRange.Max : 1.0f;
		}

		public bool IsShieldAvailable()
		{
			var anArmors = Armors;
			return anArmors != null && anArmors.IsShield;
		}

		public Weapon GetActiveWeapon()
		{
			var anEquipment = Equipment;
			return anEquipment != null ? anEquipment.Weapon : null;
		}

		public Pack GetActiveWeaponPack()
		{
			var anEquipment = Equipment;
			return anEquipment != null ? anEquipment.WeaponPack : null;
		}

		public bool SelectAttackWeapon()
		{
			var anEquipment = Equipment;
			return anEquipment != null && anEquipment.SelectAttackWeapon();
		}

		public bool SelectCleaverTool()
		{
			var anEquipment = Equipment;
			return anEquipment != null && anEquipment.SelectCleaverTool();
		}

		public bool SelectPickTool()
		{
			var anEquipment = Equipment;
			return anEquipment != null && anEquipment.SelectPickTool();
		}

		#endregion

		#region Dragon

		public bool DragonAvailable
		{
			get { return mDragonAvailable; }
		}

		/// <summary>
		/// Seconds the dragon needs to charge after a call.
		/// </summary>
		public int DragonChargeDuration
		{
			get
			{
				var aGameBalance = GameBalance;
				return aGameBalance != null && aGameBalance.FaunaOther != null ? aGameBalance.FaunaOther.Dragon.ChargeDuration : 0;
			}
		}

		/// <summary>
		/// Seconds charged since the last call.
		/// </summary>
		public float DragonChargeTime
		{
			get { return mDragonChargeTime; }
			set
			{
				mDragonChargeTime = Mathf.Max(0.0f, value);
				mDragonCharged = DragonReady;

				if (mDragonChargeChanged != null)
				{
					mDragonChargeChanged(this);
				}
			}
		}

		public bool DragonReady
		{
			get { return mDragonAvailable && mDragonChargeTime >= DragonChargeDuration; }
		}

		public float DragonChargeRatio
		{
			get
			{
				var aDuration = DragonChargeDuration;
				return aDuration > 0 ? Mathf.Clamp01(mDragonChargeTime / aDuration) : 1.0f;
			}
		}

		public void SetDragonAvailable(bool theAvailable)
		{
			if (mDragonAvailable == theAvailable) { return; }

			mDragonAvailable = theAvailable;
			mDragonCharged = DragonReady;

			if (mDragonAvailableChange != null)
			{
				mDragonAvailableChange();
			}
		}

		public void SetDragonChargeTime(int theTime)
		{
			DragonChargeTime = theTime;
		}

		private void UpdateDragonCharge(float theDelta)
		{
			if (!mDragonAvailable || mDragonCharged) { return; }

			mDragonChargeTime += theDelta;

			if (mDragonChargeChanged != null)
			{
				mDragonChargeChanged(this);
			}

			if (DragonReady)
			{
				mDragonCharged = true;

				if (mDragonChargeStop != null)
				{
					mDragonChargeStop(this);
				}
			}
		}

		#endregion
	}
}
