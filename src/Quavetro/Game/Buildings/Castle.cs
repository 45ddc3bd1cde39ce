/*
 * Models a castle as a game entity made of parts, one per CastlePartPlace value, with a storage
 * holding a weapon and two ammunition cells, and settings looked up lazily by mDataId. Expose
 * builds the parts and must run before anything touches them; Create then sets the default data
 * id, places the parts, creates the storage, refreshes data and fills Hp. Each Update runs tower
 * defense (find a target near each tower, fire when the shared reload timer expires, spend
 * ammunition) and redraws the view when a part has flagged a change. Every Hp change recomputes
 * the parts' visual states and, at zero or below, schedules Die, which raises the destruction
 * event once. The Up*Level methods raise part levels in pairs, grant experience and achievements,
 * refill Hp and report the new level in multiplayer.
 */
using UnityEngine;
using System.IO;
using Engine.Common;

using Quavetro.Game.Base;
using Quavetro.Game.Storages;
using Quavetro.Game.Settings;
using Quavetro.Game.Utils;
using Quavetro.Game.Actors;
using Quavetro.Game.Rpgs;
using Quavetro.Game.Items;
using Quavetro.Game.Fauna;
using Actor = Quavetro.Game.Actors.Actor;
using Variable = Quavetro.Game.Rpgs.Variable;

namespace Quavetro.Game.Buildings
{
	public class Castle : Quavetro.Game.Rpgs.Entity
	{
		/// <summary>
		/// killer can be null: Die passes the last attacker cast with as, so a non-Actor attacker
		/// arrives as null.
		/// </summary>
		public delegate void DestroyEventHandler(Castle theCastle, Quavetro.Game.Actors.Actor killer);

		/// <summary>
		/// Cached settings record; UpdateEntityData replaces it whenever its Id or entity type no
		/// longer matches.
		/// </summary>
		private Quavetro.Game.Settings.Castle mData;

		/// <summary>
		/// Setting the id only stores it; the cached mData is swapped on the next Data access
		/// because UpdateEntityData compares ids.
		/// </summary>
		public string DataId
		{
			get
			{
				return mDataId;
			}
			set
			{
				mDataId = value;
			}
		}

		/// <summary>
		/// Типовые данные
		/// </summary>
		public Quavetro.Game.Settings.Castle Data { get { UpdateEntityData(); return mData; } }

		public delegate void EventHandler(Castle theCastle);

		/// <summary>
		/// Indices of storage cells; CreateStorage sizes the storage to 4 cells, so all three slots
		/// exist.
		/// </summary>
		public enum WeaponSlots
		{
			Weapon = 0,
			Ammunition1,
			Ammunition2,
		}

		/// <summary>
		/// Имя по умолчанию
		/// </summary>
		private const string defaultName = "{STOLNYA}";

		/// <summary>
		/// Уничтожен
		/// </summary>
		private bool mDestroyed;

		/// <summary>
		/// Уничтожен
		/// </summary>
		public bool Destroyed { get { return mDestroyed; } }

		/// <summary>
		/// Обработчик событияя ограбления
		/// </summary>
		private EventHandler mRobberyEvent;

		/// <summary>
		/// Обработчик события уничтожения замка
		/// </summary>
		private DestroyEventHandler mDestructionEvent;

		/// <summary>
		/// Требует обновления представления
		/// </summary>
		private bool mInvalidView;

		//------------------------------
		// Внешнее представление
		//------------------------------

		public static string[] Weapons = { "ID_950", "ID_951", "ID_952" };

		/// <summary>
		/// Представление в сцене
		/// </summary>
		private CastleBehaviour mBehaviour;

		/// <summary>
		/// Представление в сцене
		/// </summary>
		public CastleBehaviour Behaviour { get { return mBehaviour; } set { mBehaviour = value; } }

		/// <summary>
		/// Континент
		/// </summary>
		public Land Land { get { BuildingGroup parent = Parent; return (Parent != null) ? Parent.Land : Land.Unknown; } }

		/// <summary>
		/// Версия файла
		/// </summary>
		public uint FileVersion;

		/// <summary>
		/// Stays "NULL" until Create or ReadData assigns a real settings id, and Data is looked up
		/// by this value.
		/// </summary>
		private string mDataId = "NULL";
		/// <summary>
		/// Indexed by CastlePartPlace; the slots stay null until Expose fills them, and the part
		/// accessors, Dispose and OnUpdateCharacteristics all rely on that.
		/// </summary>
		private CastlePart[] mParts = new CastlePart[(int)CastlePartPlace.Length];

		/// <summary>
		/// Части замка
		/// </summary>
		public CastlePart[] Parts { get { return mParts; } }

		/// <summary>
		/// Левая стена
		/// </summary>
		public CastlePart LeftWall { get { return mParts[(int)CastlePartPlace.LeftWall]; } }

		/// <summary>
		/// Правая стена
		/// </summary>
		public CastlePart RightWall { get { return mParts[(int)CastlePartPlace.RightWall]; } }

		/// <summary>
		/// Левая башня
		/// </summary>
		public CastlePart LeftTower { get { return mParts[(int)CastlePartPlace.LeftTower]; } }

		/// <summary>
		/// Правая башня
		/// </summary>
		public CastlePart RightTower { get { return mParts[(int)CastlePartPlace.RightTower]; } }

		/// <summary>
		/// Крепость
		/// </summary>
		public CastlePart Citadel { get { return mParts[(int)CastlePartPlace.Citadel]; } }
		
		/// <summary>
		/// Здание - родитель
		/// </summary>
		public BuildingGroup Parent { get { return mParent as BuildingGroup; } }

		/// <summary>
		/// Менеджер зданий
		/// </summary>
		public BuildingsManager Buildings { get { BuildingGroup parent = Parent; return (parent != null) ? parent.Parent : null; } }

		/// <summary>
		/// Количество частей
		/// </summary>
		public int PartCount { get { return mParts.Length; } }

		/// <summary>
		/// ХП максимальные
		/// </summary>
		public bool IsFullHp { get { return (Hp >= HpMax); } }

		/// <summary>
		/// Попытка к захвату
		/// </summary>
		public bool UnderSiege { get { BuildingGroup parent = Parent; return (parent != null) ? parent.UnderSiege : false; } }

		/// <summary>
		/// ushort.MaxValue marks "no storage yet"; DefenseUpdate creates one as soon as it sees
		/// this value.
		/// </summary>
		private ushort mStorageId = ushort.MaxValue;
		/// <summary>
		/// Re-resolved by UpdateStorage whenever its Id differs from mStorageId, so changing
		/// StorageId takes effect on the next Storage access.
		/// </summary>
		private Quavetro.Game.Storages.Storage mStorage;

		/// <summary>
		/// Хранилище
		/// </summary>
		public ushort StorageId { get { return mStorageId; } set { mStorageId = value; } }

		/// <summary>
		/// Хранилище
		/// </summary>
		public Quavetro.Game.Storages.Storage Storage { get { UpdateStorage(); return mStorage; } }

		/// <summary>
		/// Ячейка оружия
		/// </summary>
		public Cell WeaponCell { get { return (Storage != null) ? mStorage.GetCell((int)WeaponSlots.Weapon) : null; } }

		/// <summary>
		/// Ячейка боеприпасов #1
		/// </summary>
		public Cell AmmunitionCell1 { get { return (Storage != null) ? mStorage.GetCell((int)WeaponSlots.Ammunition1) : null; } }

		/// <summary>
		/// Ячейка боеприпасов #2
		/// </summary>
		public Cell AmmunitionCell2 { get { return (Storage != null) ? mStorage.GetCell((int)WeaponSlots.Ammunition2) : null; } }

		/// <summary>
		/// Вооружение башни
		/// </summary>
		public CastleWeapon Weapon
		{
			get
			{
				Cell cell = WeaponCell;
				// Null when there is no storage, the weapon cell is empty or missing, or the item
				// has no CastleWeapon component.
				return (cell != null && cell.Item != null) ? cell.Item.Get<CastleWeapon>() : null;
			}
		}

		//------------------------------
		// Ремонт
		//------------------------------

		/// <summary>
		/// Рецепт для ремонта
		/// </summary>
		private Recipe mRepairRecipe = new Recipe();

		/// <summary>
		/// События уничтожения замка
		/// </summary>
		public event DestroyEventHandler DestructionEvent
		{
			add
			{
				// Removing before adding keeps a handler at most once, so subscribing the same
				// handler twice still makes Die invoke it only once.
				mDestructionEvent -= value;
				mDestructionEvent += value;
			}
			remove
			{
				mDestructionEvent -= value;
			}
		}

		/// <summary>
		/// События защиты от грабежей
		/// </summary>
		public event EventHandler RobberyEvent
		{
			add
			{
				// Same remove-then-add as the destruction event, so each handler is invoked once
				// per robbery.
				mRobberyEvent -= value;
				mRobberyEvent += value;
			}
			remove
			{
				mRobberyEvent -= value;
			}
		}


		/// <summary>
		/// Конструктор
		/// </summary>
		public Castle()
			: base(EntityType.Building)
		{ }

		/// <summary>
		/// Выделить память для замка
		/// </summary>
		public override void Expose()
		{
			// части замка
			for (int i = 0; i < (int)CastlePartPlace.Length; ++i)
			{
				CastlePartPlace partPlace = (CastlePartPlace)i;
				// The part's type comes from its place, so paired left and right places get the
				// same part type.
				CastlePart part = new CastlePart(partPlace, CastlePart.GetPartType(partPlace));
				mParts[i] = part;
				// Each part is exposed and then attached to this castle as its child before the
				// base class is exposed.
				part.Expose();
				((IChild)part).Parent = this;
			}

			// хранилище
			mStorageId = ushort.MaxValue;

			// состояния
			mDestroyed = false;

			// родительские
			base.Expose();
		}

		/// <summary>
		/// Очищение
		/// </summary>
		public override void Dispose()
		{
			// части замка
			for (int i = 0; i < (int)CastlePartPlace.Length; ++i)
			{
				// Requires Expose to have run; a null slot would throw here.
				CastlePart part = mParts[i];
				part.Dispose();
				((IChild)part).Parent = null;
				mParts[i] = null;
			}

			// хранилище
			mStorage = null;

			// события
			mDestructionEvent = null;

			// родительские
			base.Dispose();
		}

		//------------------------------
		// Загрузка / Сохранение
		//------------------------------

		/// <summary>
		/// Чтение данных
		/// </summary>
		public override void ReadData(Engine.Storage.BlockReader reader)
		{
			// Files older than version 3 store hp, two strings that are read and discarded, the
			// storage id and the data id ahead of the base block; newer files put the base block
			// first, matching WriteData.
			if (FileVersion < 3)
			{
				int hp;
				reader.TryRead(out hp);
				reader.ReadString(); //name
				reader.ReadString(); //data

				reader.TryRead(out mStorageId);

				reader.TryRead(out mDataId);

				base.ReadData(reader);

				// Applied after base.ReadData, so in old files the separately stored hp overrides
				// whatever the base block set.
				Hp = hp;
			}
			else
			{
				base.ReadData(reader);

				reader.TryRead(out mStorageId);

				reader.TryRead(out mDataId);
			}
		}

		/// <summary>
		/// Запись данных
		/// </summary>
		public override void WriteData(Engine.Storage.BlockWriter writer)
		{
			// The order base, storage id, data id must mirror the version 3+ branch of ReadData.
			base.WriteData(writer);

			writer.Write(mStorageId);

			writer.Write(mDataId);
		}

		/// <summary>
		/// Загрузка
		/// </summary>
		public override void Load(StreamReader theReader)
		{
			BuildingGroup group = Parent;

			// Old files go straight through ReadData; newer ones through base.Load. The parts then
			// follow in CastlePartPlace order, the same order Save writes them.
			if (FileVersion < 3)
			{
				ReadData(theReader);
			}
			else
			{
				base.Load(theReader);
			}

			// части замка
			for (int i = 0, count = (int)CastlePartPlace.Length; i < count; ++i)
			{
				mParts[i].Load(theReader);
			}

			// The destroyed flag is not saved; it is derived from the loaded Hp.
			mDestroyed = (Hp <= 0);
		}

		/// <summary>
		/// Сохранение
		/// </summary>
		public override void Save(StreamWriter theWriter)
		{
			base.Save(theWriter);

			// части замка
			for (int i = 0, count = (int)CastlePartPlace.Length; i < count; ++i)
			{
				// Part blocks follow the castle block in place order; Load reads them back in the
				// same sequence.
				mParts[i].Save(theWriter);
			}
		}

		/// <summary>
		/// Обновление
		/// </summary>
		public override void Update(float theDelta)
		{
			// Order per frame: base update, tower defense, then at most one view refresh.
			base.Update(theDelta);

			// обновление логики защиты
			DefenseUpdate(theDelta);

			// обновление внешнего вида
			if (mInvalidView)
			{
				// The flag is cleared before the refresh, so several part notifications in one
				// frame lead to a single UpdateParts call.
				mInvalidView = false;
				if (mBehaviour != null)
				{
					mBehaviour.UpdateParts();
				}
			}
		}

		/// <summary>
		/// Обновление типовых данных
		/// </summary>
		public override Quavetro.Game.Settings.Entity UpdateEntityData()
		{
			// Cache hit only when entity type and id both match; otherwise the record is fetched
			// from the game balance, or set to null when there is no balance.
			if (mData != null && mData.EntityType == mEntityType && mDataId == mData.Id) return mData;
			GameBalance gameBalance = GameBalance;
			mData = (gameBalance != null) ? gameBalance.Castles.Get(mDataId) : null;
			// mEntityData is kept pointing at the same record, so the base class reads the same
			// settings as Data.
			mEntityData = mData;
			return mData;
		}

		/// <summary>
		/// Обновление рассчетных данных
		/// </summary>
		protected override void OnUpdateCharacteristics()
		{
			// Characteristics are the base set plus, for every part, its data and, when present,
			// its level characteristics; a part without level data adds only its data.
			base.OnUpdateCharacteristics();

			int partCount = mParts.Length;
			for (int i = 0; i < partCount; ++i)
			{
				CastlePart part = mParts[i];
				mCharacteristics.Add(part.Data);
				if (part.LevelData != null) mCharacteristics.Add(part.LevelData.Characteristics);
			}
		}

		/// <summary>
		/// Пригодный для атаки
		/// </summary>
		public override bool IsValidTarget()
		{
			// Valid only when the base allows it, the castle's land is not offline in multiplayer
			// (ignored in single player), and the scene view, if there is one, is active; a castle
			// with no view counts as valid.
			return base.IsValidTarget() && (GameSession.IsMultiplayer == false || GameSession.Actors.IsLandOffline(Land) == false) && (mBehaviour == null || mBehaviour.isActiveAndEnabled);
		}

		/// <summary>
		/// Живое
		/// </summary>
		public override bool IsAlive()
		{
			// Dying only sets mDestroyed, so the castle counts as dead even if the base would
			// still report it alive.
			return base.IsAlive() && mDestroyed == false;
		}

		/// <summary>
		/// Игровой объект
		/// </summary>
		protected override GameObject GetGameObject()
		{
			return (mBehaviour != null) ? mBehaviour.gameObject : null;
		}

		/// <summary>
		/// Подготавливает удар к обработке
		/// </summary>
		public override Hit PrepareHit(Hit theHit, Quavetro.Game.Rpgs.Entity theTarget)
		{
			base.PrepareHit(theHit, theTarget);

			// Overwrites what the base set: EntityId becomes 0 and EntitySubId the castle's Land
			// cast to int.
			theHit.EntityId = 0;
			theHit.EntitySubId = (int)Land;

			return theHit;
		}

		/// <summary>
		/// Вызывается при получении удара, проверяет действительность удара
		/// </summary>
		public override bool GetHit(IHit theHit)
		{
			// When the base rejects the hit, neither the view nor the building group hears of it.
			if (base.GetHit(theHit) == false) return false;

			// представление для удара
			if (mBehaviour != null) mBehaviour.OnGetHit(theHit);

			// замок
			if (Parent != null) Parent.BuildingGetHit();

			return true;
		}

		/// <summary>
		/// Здание разрушилось
		/// </summary>
		public override bool Die()
		{
			// This guard makes Die run once: every Hp change at or below zero schedules another
			// WaitDie, and later calls return false without raising the event again.
			if (mDestroyed) return false;
			mDestroyed = true;

			// The destroyed flag is set before base.Die, so IsAlive already reports false while
			// the base and the view react.
			base.Die();

			// представление разрушения
			if (mBehaviour != null) mBehaviour.OnDeath();

			// вызвать событие разрушения
			if (mDestructionEvent != null) mDestructionEvent(this, mLastWhoHit as Quavetro.Game.Actors.Actor);

			return true;
		}

		/// <summary>
		/// Переменная была установлена
		/// </summary>
		protected override void OnVariableChanged(VariableMap theVariables, Variable theVariable)
		{
			base.OnVariableChanged(theVariables, theVariable);

			// хп была изменена
			if (theVariable.Type == VariableType.Hp)
			{
				// Part states follow HpRatio, so they are recomputed on every Hp change, including
				// repairs and upgrades.
				UpdateState();

				if (Hp <= 0)
				{
					// Die is not called inline but through the coroutine manager, running after
					// this variable change completes.
					Kernel.CoroutineManager.StartAction(WaitDie);
				}
			}

			// представление изменения переменной
			if (mBehaviour != null) mBehaviour.OnVariableChanged(theVariables, theVariable);
		}
		
		/// <summary>
		/// Эффект на жертве
		/// </summary>
		public override Settings.Effect GetHitEffect()
		{
			// Without active ammunition there is no hit effect; the effect comes from the
			// ammunition, not the weapon.
			Ammunition ammunition = GetActiveAmmunition(); if (ammunition == null) return null;
			return ammunition.Effect;
		}

		/// <summary>
		/// Характеристики вооружения и боеприпаса текущего орудия и снаряда
		/// </summary>
		public override Rpgs.CharacteristicList GetWeaponAmmunitionCharacteristics()
		{
			Ammunition ammunition = GetActiveAmmunition();
			// Active ammunition's characteristics replace the base ones instead of being added to
			// them.
			if (ammunition != null) return ammunition.Charactersitics;

			return base.GetWeaponAmmunitionCharacteristics();
		}

		/// <summary>
		/// Создать
		/// </summary>
		public void Create()
		{
			// The order matters: the id must be set before UpdateDataState looks up the settings,
			// the storage must exist before UpdateStorage resolves it, and Hp is filled last,
			// after characteristics are recomputed. Expose must already have run because
			// PlaceParts writes into the parts.
			DataId = "CASTLE_0";

			PlaceParts();
			CreateStorage();
			UpdateDataState();

			Hp = HpMax;
		}

		/// <summary>
		/// Ждать конца смерти
		/// </summary>
		private void WaitDie()
		{
			// Callback for the coroutine manager started from OnVariableChanged.
			Die();
		}

		/// <summary>
		/// Обновить имя
		/// </summary>
		public string UpdateName()
		{
			// The title key remains when the citadel's material is none of Wood, Clay or Stone;
			// otherwise the key is built from material and level, e.g. Clay at level 2 gives
			// "{CLAY_2}".
			mName = "{TITLE_CASTLE}";

			switch (Citadel.Material)
			{
				case CastlePartMaterial.Wood:
					mName = "{WOOD_" + Citadel.MaterialLevel + "}";
					break;

				case CastlePartMaterial.Clay:
					mName = "{CLAY_" + Citadel.MaterialLevel + "}";
					break;

				case CastlePartMaterial.Stone:
					mName = "{STONE_" + Citadel.MaterialLevel + "}";
					break;
			}

			return mName;
		}

		public string GetBuildingName()
		{
			// Builds the same key as UpdateName but falls back to defaultName and leaves mName
			// unchanged.
			switch (Citadel.Material)
			{
				case CastlePartMaterial.Wood:
					return "{WOOD_" + Citadel.MaterialLevel + "}";

				case CastlePartMaterial.Clay:
					return "{CLAY_" + Citadel.MaterialLevel + "}";

				case CastlePartMaterial.Stone:
					return "{STONE_" + Citadel.MaterialLevel + "}";

				default:
					return defaultName;
			}
		}

		/// <summary>
		/// Получить часть замка
		/// </summary>
		public CastlePart GetPart(CastlePartPlace thePartPlace)
		{
			// No bounds check: a place outside the array throws, while the int overload below
			// returns null instead.
			return mParts[(int)thePartPlace];
		}

		/// <summary>
		/// Получить часть замка
		/// </summary>
		public CastlePart GetPart(int thePartPlace)
		{
			if (thePartPlace < 0 || thePartPlace >= mParts.Length) return null;
			return mParts[thePartPlace];
		}

		/// <summary>
		///	Обновить необходимые данные
		/// </summary>
		public void UpdateDataState()
		{
			// UpdateState comes last because it reads HpRatio, which depends on the
			// characteristics and variables refreshed just before.
			UpdateEntityData();
			UpdateStorage();
			UpdateCharacteristics();
			UpdateVariables();
			UpdateState();
		}

		/// <summary>
		/// Обновить состояние
		/// </summary>
		public void UpdateState()
		{
			float percent = 100.0f * HpRatio;

			// Rounds up to the next band of ten percent: HpRatio 0.55 gives percent 55,
			// (int)(about 65) / 10 = 6, state 60; HpRatio 0.49 gives 5, state 50.
			int state = (int)(percent + 10.0f - 0.0000001f) / 10;
			// The clamp keeps the lowest state at 10, e.g. at zero Hp the division yields 0 or 1
			// and the result is still 10.
			state = System.Math.Max(1, state);
			state *= 10;

			// Only Citadel is compared; the towers are rewritten together with it, so a tower
			// state set separately via SetTowerState stays until the citadel's state next changes.
			if (state != Citadel.State)
			{
				Citadel.State = state;
				LeftTower.State = state;
				RightTower.State = state;
			}

			// Walls use bands of twenty: HpRatio 0.55 gives (int)(about 75) / 20 = 3, state 60;
			// HpRatio 0.3 gives 2, state 40; the clamp keeps the minimum at 20.
			state = (int)(percent + 20.0f - 0.0000001f) / 20;
			state = System.Math.Max(1, state);
			state *= 20;

			// Only LeftWall is compared, and both walls are written together.
			if (state != LeftWall.State)
			{
				LeftWall.State = state;
				RightWall.State = state;
			}
		}

		/// <summary>
		/// Установить состояние крепости
		/// </summary>
		public void SetCitadelState(int theState)
		{
			Citadel.State = theState;
		}

		/// <summary>
		/// Установить состояние башен
		/// </summary>
		public void SetTowerState(int theState)
		{
			LeftTower.State = theState;
			RightTower.State = theState;
		}

		/// <summary>
		/// Установить состояние стен
		/// </summary>
		public void SetWallState(int theState)
		{
			LeftWall.State = theState;
			RightWall.State = theState;
		}

		/// <summary>
		/// Поднять уровень башен
		/// </summary>
		public void UpTowerLevel(Actor theActor)
		{
			int level = LeftTower.Level + 1;

			// The next level is derived from the left tower only; a null result means no such
			// level exists in the settings, and the levels stay as they are.
			CastlePartLevel partLevel = Data.GetPartLevel(LeftTower.Type, level);
			if (partLevel != null)
			{
				LeftTower.Level = level;
				RightTower.Level = level;

				Cell cell = WeaponCell;
				// The weapon changes only when the new level names a different weapon id and the
				// weapon cell exists.
				if (string.IsNullOrEmpty(partLevel.WeaponId) == false && cell != null && partLevel.WeaponId != cell.ItemId)
				{
					// установка оружия
					cell.CreatePack(partLevel.WeaponId, 1);
					
					// удаление боеприпасов
					Cell ammunitionCell;
					// Both ammunition cells are emptied with the weapon swap; DefenseHit fires
					// only when the ammunition type matches the weapon's.
					ammunitionCell = AmmunitionCell1; if (ammunitionCell != null) ammunitionCell.RemoveItems();
					ammunitionCell = AmmunitionCell2; if (ammunitionCell != null) ammunitionCell.RemoveItems();
				}

				AddBuildExperience(partLevel, theActor);

				// Parent is dereferenced without a null check, so the castle must belong to a
				// building group when an upgrade succeeds.
				if (Parent.IsBuildingsUpgradedToMax())
					GameSession.Statistics.AddAchievment(theActor, AchievmentType.ID_6013, 1);

				switch (partLevel.Material)
				{
					case CastlePartMaterial.Wood:
						GameSession.Statistics.AddAchievment(theActor, AchievmentType.ID_6022, 1);
						break;
					case CastlePartMaterial.Clay:
						GameSession.Statistics.AddAchievment(theActor, AchievmentType.ID_6021, 1);
						break;
					case CastlePartMaterial.Stone:
						GameSession.Statistics.AddAchievment(theActor, AchievmentType.ID_6020, 1);
						break;
				}
			}

			// Runs even when no level was found, so a failed upgrade still recomputes
			// characteristics, refills Hp and sends the current level in multiplayer.
			UpdateCharacteristics();
			Hp = HpMax;

			// Refilling Hp clears the destroyed flag whenever HpMax is above zero, so an upgrade
			// also revives a destroyed castle.
			mDestroyed = (Hp <= 0);

			if (GameSession.IsMultiplayer == true)
			{
				GameSession.Multiplayer.SetCastleLevel(Land, LeftTower.Type, LeftTower.Level);
			}
		}

		public void SetTowerLevel(int level)
		{
			// Sets both towers to the given level without checking the settings, changing the
			// weapon, granting experience or reporting to multiplayer.
			Debug.Log($"SetTowerLevel {level}");

			LeftTower.Level = level;
			RightTower.Level = level;

			UpdateCharacteristics();
			Hp = HpMax;

			mDestroyed = (Hp <= 0);
		}

		/// <summary>
		/// Поднять уровень стен
		/// </summary>
		public void UpWallLevel(Actor theActor)
		{
			int level = LeftWall.Level + 1;

			// Same flow as UpTowerLevel but with no weapon change.
			CastlePartLevel partLevel = Data.GetPartLevel(LeftWall.Type, level);
			if (partLevel != null)
			{
				LeftWall.Level = level;
				RightWall.Level = level;

				AddBuildExperience(partLevel, theActor);

				if (Parent.IsBuildingsUpgradedToMax())
					GameSession.Statistics.AddAchievment(theActor, AchievmentType.ID_6013, 1);

				switch (partLevel.Material)
				{
					case CastlePartMaterial.Wood:
						GameSession.Statistics.AddAchievment(theActor, AchievmentType.ID_6022, 1);
						break;
					case CastlePartMaterial.Clay:
						GameSession.Statistics.AddAchievment(theActor, AchievmentType.ID_6021, 1);
						break;
					case CastlePartMaterial.Stone:
						GameSession.Statistics.AddAchievment(theActor, AchievmentType.ID_6020, 1);
						break;
				}
			}

			UpdateCharacteristics();
			Hp = HpMax;

			mDestroyed = (Hp <= 0);

			if (GameSession.IsMultiplayer == true)
			{
				GameSession.Multiplayer.SetCastleLevel(Land, LeftWall.Type, LeftWall.Level);
			}
		}

		public void SetWallLevel(int level)
		{
			Debug.Log($"SetWallLevel {level}");

			// Like SetTowerLevel: no settings check, experience or multiplayer report.
			LeftWall.Level = level;
			RightWall.Level = level;

			UpdateCharacteristics();
			Hp = HpMax;

			mDestroyed = (Hp <= 0);
		}

		/// <summary>
		/// Поднять уровень крепости
		/// </summary>
		public void UpCitadelLevel(Actor theActor)
		{
			int level = Citadel.Level + 1;

			// Only the citadel is raised; there is no paired part.
			CastlePartLevel partLevel = Data.GetPartLevel(Citadel.Type, level);
			if (partLevel != null)
			{
				Citadel.Level = level;

				AddBuildExperience(partLevel, theActor);

				if (Parent.IsBuildingsUpgradedToMax()) 
					GameSession.Statistics.AddAchievment(theActor, AchievmentType.ID_6013, 1);

				switch (partLevel.Material)
				{
					case CastlePartMaterial.Wood:
						GameSession.Statistics.AddAchievment(theActor, AchievmentType.ID_6022, 1);
						break;
					case CastlePartMaterial.Clay:
						GameSession.Statistics.AddAchievment(theActor, AchievmentType.ID_6021, 1);
						break;
					case CastlePartMaterial.Stone:
						GameSession.Statistics.AddAchievment(theActor, AchievmentType.ID_6020, 1);
						break;
				}

				if (mBehaviour != null)
				{
					// The door view is refreshed only when a level was actually found and applied.
					mBehaviour.UpdateDoor(false);
				}
			}

			UpdateCharacteristics();
			Hp = HpMax;

			mDestroyed = (Hp <= 0);

			if (GameSession.IsMultiplayer == true)
			{
				GameSession.Multiplayer.SetCastleLevel(Land, Citadel.Type, Citadel.Level);
			}
		}

		public void SetCastleLevel(int level)
		{
			Debug.Log($"SetCastleLevel {level}");

			// Unlike UpCitadelLevel, the door view is not refreshed here.
			Citadel.Level = level;

			UpdateCharacteristics();
			Hp = HpMax;

			mDestroyed = (Hp <= 0);
		}

		/// <summary>
		/// Полностью улучшенный
		/// </summary>
		public bool IsUpgradedToMax()
		{
			foreach (CastlePart part in mParts)
			{
				// Every part must be Stone with MaterialLevel at least 3.
				if (part.Material != CastlePartMaterial.Stone || part.MaterialLevel < 3) return false;
			}

			return true;
		}

		/// <summary>
		/// Полностью улучшенный
		/// </summary>
		public bool IsMaterialUpgradedToMax()
		{
			CastlePartMaterial material = Citadel.Material;

			foreach (CastlePart part in mParts)
			{
				// Every part must share the citadel's material at level 3 or higher; this is what
				// lets RandomUpgradeCastle move the citadel on to its next level.
				if (part.Material != material || part.MaterialLevel < 3) return false;
			}

			return true;
		}

		/// <summary>
		/// Случайное улучшение
		/// </summary>
		public void RandomUpgradeCastle(Actor theActor)
		{
			// The priority is: stop when fully upgraded; the citadel leads when it has no material
			// or every part has maxed its material; walls and then towers catch up to the
			// citadel's material; otherwise a random part type is chosen.
			if(IsUpgradedToMax()) return;

			if (Citadel.Material == CastlePartMaterial.None || IsMaterialUpgradedToMax())
			{
				UpCitadelLevel(theActor);
				return;
			}

			if (Citadel.Material != LeftWall.Material)
			{
				UpWallLevel(theActor);
				return;
			}

			if (Citadel.Material != LeftTower.Material)
			{
				UpTowerLevel(theActor);
				return;
			}

			// The integer Range excludes its upper bound, so one of three values is drawn and cast
			// to a part type.
			CastlePartType rnd = (CastlePartType)(sbyte)UnityEngine.Random.Range(0, 3);

			if (rnd == CastlePartType.Citadel && Citadel.MaterialLevel < 3)
			{
				UpCitadelLevel(theActor);
				return;
			}
			else if (rnd == CastlePartType.Wall && LeftWall.MaterialLevel < 3)
			{
				UpWallLevel(theActor);
				return;
			}
			else if (rnd == CastlePartType.Tower && LeftTower.MaterialLevel < 3)
			{
				UpTowerLevel(theActor);
				return;
			}
			else if (LeftWall.MaterialLevel < 3)
			{
				UpWallLevel(theActor);
				return;
			}
			else if (LeftTower.MaterialLevel < 3)
			{
				UpTowerLevel(theActor);
				return;
			}
			else
			{
				UpCitadelLevel(theActor);
				return;
			}
		}

		/// <summary>
		/// Добавить опыт навыку после строительства
		/// </summary>
		private void AddBuildExperience(CastlePartLevel lvl, Actor theActor)
		{
			// Experience is granted only when the actor, the level, its recipe and the actor's
			// experience all exist; any null skips it.
			if (theActor != null)
			{
				if (lvl != null)
				{
					if (lvl.Recipe != null)
					{
						if (theActor.Experience != null)
						{
							theActor.Experience.AddSkillExperience(SkillType.Craftsman, lvl.Recipe.Experience.GetValue(), true);
						}
					}
				}
			}
		}

		//------------------------------
		// Ремонт
		//------------------------------

		/// <summary>
		/// Починка
		/// </summary>
		public void Repair(Actor theActor, bool theEventNotify = true)
		{
			// Repair only refills Hp from recomputed characteristics and clears the destroyed
			// flag; nothing is charged here.
			UpdateCharacteristics();
			Hp = HpMax;
			
			mDestroyed = (Hp <= 0);

			// Passing false for theEventNotify applies the repair locally without reporting it to
			// multiplayer.
			if (theEventNotify == true && GameSession.IsMultiplayer == true)
			{
				GameSession.Multiplayer.CastleRepair(Land);
			}
		}

		/// <summary>
		/// Рецепт ремонта
		/// </summary>
		public Recipe GetRepairRecipe()
		{
			Quavetro.Game.Settings.Castle castle = Data;

			// Without a game balance the coefficient defaults to 1.
			float repairCoef = (GameBalance != null) ? GameBalance.Different.CastleRepairCoef : 1.0f;

			int count = 0;
			if (Citadel.Level > 0) ++count;
			if (LeftTower.Level > 0) ++count;
			if (LeftWall.Level > 0) ++count;
			// Scales the missing Hp by the number of levelled part types among citadel, left tower
			// and left wall, e.g. HpRatio 0.6, coefficient 1 and all three levelled give 0.4 × 1 ×
			// 3 = 1.2.
			float ratio = (1.0f - HpRatio) * repairCoef * count;

			// The same recipe instance is cleared and refilled on every call, so a caller holding
			// an earlier result sees it overwritten.
			mRepairRecipe.Clear();
			// Only the citadel's type and level select the recipe; the other parts contribute only
			// through count. Data must be non-null here.
			castle.TryGetRepairRecipe(Citadel.Type, Citadel.Level, ratio, mRepairRecipe);
			mRepairRecipe.Normalize(1);

			return mRepairRecipe;
		}

		/// <summary>
		/// Стоимость ремонта
		/// </summary>
		public int GetRepairCost()
		{
			int cost = 0;
			Quavetro.Game.Settings.Castle castle = Data;
			// The missing fraction of Hp is applied to each part type's cost, with no repair
			// coefficient, unlike GetRepairRecipe.
			float ratio = 1.0f - HpRatio;
			cost += castle.GetRepairCost(Citadel.Type, Citadel.Level, ratio);
			cost += castle.GetRepairCost(LeftTower.Type, LeftTower.Level, ratio);
			cost += castle.GetRepairCost(LeftWall.Type, LeftWall.Level, ratio);
			return cost;
		}

		//------------------------------
		// Части замка
		//------------------------------

		/// <summary>
		/// Позиции частей
		/// </summary>
		private static Vector3[] sPartPositions =
		{
				new Vector3(  0.0f, 5.9f, 0.0f ),
				new Vector3( -11.0f, 5.9f, 0.0f ),
				new Vector3(  11.0f, 5.9f, 0.0f ),
				new Vector3( -12.0f, 5.9f, 0.0f ),
				new Vector3(  12.0f, 5.9f, 0.0f ),
		};

		/// <summary>
		/// Позиции оружия в башнях
		/// </summary>
		public static Vector3[] TowerWeaponPosition =
		{
			new Vector3( -12.0f, -2.5f, 0.0f ),
			new Vector3(  11.4f, -2.5f, 0.0f ),
		};

		/// <summary>
		/// Расстановка частей в замке
		/// </summary>
		public bool PlaceParts()
		{
			int partCount = mParts.Length;
			// Assigns positions by index, so mParts.Length must not exceed sPartPositions and the
			// position order must follow CastlePartPlace.
			for (int i = 0; i < partCount; ++i) mParts[i].Position = sPartPositions[i];
			return true;
		}

		/// <summary>
		/// Полностью улучшенный
		/// </summary>
		public bool IsFullSet()
		{
			bool isFull = false;
			// Only citadel, left wall and left tower count; the right-hand parts are assumed to
			// match their pairs.
			int matLvlSum = Citadel.MaterialLevel + LeftWall.MaterialLevel + LeftTower.MaterialLevel;

			if ((Citadel.Material == LeftWall.Material) && (Citadel.Material == LeftTower.Material))
			{
				// The three must share a material and their material levels must sum to exactly 9
				// (three at level 3) or 0.
				if (matLvlSum == 9 || matLvlSum == 0) isFull = true;
			}

			return isFull;
		}

		/// <summary>
		/// Обновить хранилище
		/// </summary>
		public Quavetro.Game.Storages.Storage UpdateStorage()
		{
			// Uses the cache while ids match; otherwise looks the storage up in the game session,
			// or returns null when there is none.
			if (mStorage != null && mStorage.Id == mStorageId) return mStorage;
			Quavetro.Game.Session.IGameSession gameSession = GameSession;
			mStorage = (gameSession != null) ? gameSession.Storages.GetStorage(mStorageId) : null;
			return mStorage;
		}

		/// <summary>
		/// Создать хранилище
		/// </summary>
		public void CreateStorage()
		{
			// Without a game session nothing is created and StorageId keeps its previous value.
			Quavetro.Game.Session.IGameSession gameSession = GameSession; if (gameSession == null) return;

			Quavetro.Game.Storages.Storage storage = gameSession.Storages.CreateStorage();
			// 4 cells laid out in 2 columns; WeaponSlots uses the first three.
			storage.Resize(4);
			storage.ColumnCount = 2;
			StorageId = storage.Id;

			UpdateStorage();
		}

		//------------------------------
		// Ограбление
		//------------------------------

		/// <summary>
		/// Ограбить.
		/// Вернет true, если верно!
		/// </summary>
		public bool RobCastle(float theFraction = 1.0f)
		{
			// Only a castle with Hp at or below zero can be robbed; otherwise false is returned
			// and nothing happens.
			if (Hp > 0) return false;

			// In multiplayer only the server robs, so clients return false.
			if (GameSession.IsMultiplayer == true && GameSession.Multiplayer.IsServer() == false) return false;

			// ResourceRobbery is scaled by the fraction and by 0.01, e.g. a value of 50 with
			// fraction 0.5 gives 0.25.
			float worth = GameBalance.Different.ResourceRobbery.GetValue() * theFraction * 0.01f;

			GameSession.Chests.RobChests(Quavetro.Game.Base.Lands.GetWorkshop(Land), worth);

			if (mRobberyEvent != null) mRobberyEvent(this);

			return true;
		}

		//------------------------------
		// Замок
		//------------------------------

		/// <summary>
		/// Защита. Обновление
		/// </summary>
		private void DefenseUpdate(float delta)
		{
			// Storage is created lazily here, so a castle loaded without one receives it on its
			// first update.
			if (StorageId == ushort.MaxValue) CreateStorage();

			// Defense stays idle when the castle has no parent or when any human player is on its
			// ground location.
			if (mParent == null || GameSession.Actors.IsAnyHumanPlayersOnLocation(Base.Lands.GetGround(Parent.Land))) return;

			if (GameSession.IsMultiplayer == true && GameSession.Multiplayer.IsServer() == false) return;

			// One timer serves both towers: at zero or below each tower searches and may fire, and
			// the timer only counts down once a shot attempt has reset it.
			if (mTowerReloadTimer <= 0.0f)
			{
				IHpOwner target;

				target = FindDefenseTarget(CastlePartPlace.LeftTower);
				if (target != null) DefenseHit(target);

				target = FindDefenseTarget(CastlePartPlace.RightTower);
				if (target != null) DefenseHit(target);
			}
			else
			{
				mTowerReloadTimer -= delta;
			}
		}

		/// <summary>
		/// Защита. Удар
		/// </summary>
		private void DefenseHit(IHpOwner target)
		{
			// No weapon or no matching ammunition returns early without touching the timer, so the
			// search repeats every frame.
			CastleWeapon weapon = Weapon; if (weapon == null) return;

			Ammunition ammunition = GetActiveAmmunition();
			if (ammunition == null || weapon.AmmoType != ammunition.Type) return;

			// Ammunition is spent only on a successful hit, but the reload timer is reset either
			// way.
			if (Hit(target.Entity) == true)
			{
				Cell cell = GetActiveAmmuntionCell();
				if (cell != null) cell.RemoveItem(1);
			}

			mTowerReloadTimer = weapon.ReloadTime;
		}

		/// <summary>
		/// Starts at zero, so the first defense update with a target fires immediately.
		/// </summary>
		private float mTowerReloadTimer = 0.0f;

		/// <summary>
		/// Защита. Поиск цели
		/// </summary>
		private IHpOwner FindDefenseTarget(CastlePartPlace thePartPlace)
		{
			// The tower's x position from sPartPositions defines the search window.
			Vector3 partPosition = Castle.sPartPositions[(int)thePartPlace];

			if (Storage == null) return null;

			CastleWeapon weapon = Weapon; if (weapon == null) return null;

			// The window spans Range / 100 on either side, e.g. a tower at x 11 with Range 500
			// covers x 6 to 16.
			float minX = partPosition.x - weapon.Range / 100.0f;
			float maxX = partPosition.x + weapon.Range / 100.0f;
			Location location = Base.Lands.GetGround(Parent.Land);

			foreach (Quavetro.Game.Bot.BotPlayer bot in GameSession.Actors.Bots)
			{
				// Bots on another location or owning this castle's land are skipped; the first bot
				// inside the window is returned before any creature is checked.
				if (bot.Location != location || bot.OwnsLand(Parent.Land)) continue;
				if (bot.Position.x < minX || bot.Position.x > maxX) continue;

				return bot;
			}

			Group group = GameSession.Fauna.GetGroup(location);
			if (group == null) return null;

			foreach (Fauna.Troop troop in group)
			{
				// Only born troops and aggressive creatures are considered; inside the switch,
				// continue moves on to the next creature.
				if (troop.Borned == false) continue;

				foreach (Fauna.Creature creature in troop)
				{
					switch (creature.TypeAgressive)
					{
						case CreatureBehaviours.AGRESSIVE:
							if (creature.Position.x < minX || creature.Position.x > maxX) continue;
							if (creature.ValidTarget == true) return creature;
							break;
					}
				}
			}

			return null;
		}

		//------------------------------
		// Смена частей
		//------------------------------

		/// <summary>
		/// Изменение материала
		/// </summary>
		public void NotifyOnMaterialChange(CastlePart thePart)
		{
			// Material and level changes rename the castle, because the name is built from the
			// citadel's material and level.
			UpdateName();
			mInvalidView = true;
		}

		/// <summary>
		/// Изменение уровня
		/// </summary>
		public void NotifyOnLevelChange(CastlePart thePart)
		{
			UpdateName();
			mInvalidView = true;
		}

		/// <summary>
		/// Изменения состояния
		/// </summary>
		public void NotifyOnStateChange(CastlePart thePart)
		{
			// State changes alter only the visuals, so only the view flag is set.
			mInvalidView = true;
		}

		//------------------------------
		// Оружие
		//------------------------------

		/// <summary>
		/// Активная ячейка боеприпасов
		/// </summary>
		public Cell GetActiveAmmuntionCell()
		{
			// DefenseHit spends ammunition from this cell and GetHitEffect reads its item, so the
			// ammunition spent is the same ammunition whose effect is applied.
			Storage storage = Storage; if (storage == null) return null;

			// вторая ячейка активна, если не пуста, в противном случае - первая
			Cell cell = storage.GetCell((int)WeaponSlots.Ammunition2);
			if (cell == null || cell.IsEmpty == true)
			{
				cell = storage.GetCell((int)WeaponSlots.Ammunition1); if (cell == null || cell.IsEmpty == true) return null;
			}

			return cell;
		}
		
		/// <summary>
		/// Активные боеприпасы
		/// </summary>
		public Ammunition GetActiveAmmunition()
		{
			Cell cell = GetActiveAmmuntionCell();
			// Null when no ammunition cell is active or its item has no Ammunition component.
			return (cell != null && cell.Item != null) ? cell.Item.Get<Ammunition>() : null;
		}

		//------------------------------
		// Служебные
		//------------------------------

		public static CastlePartPlace GetLeftPartPlace(CastlePartType thePartType)
		{
			// The citadel maps to the same place on both sides; walls and towers map to their left
			// member, and any other type to Unknown.
			switch (thePartType)
			{
				case CastlePartType.Citadel: return CastlePartPlace.Citadel;

				case CastlePartType.Wall: return CastlePartPlace.LeftWall;

				case CastlePartType.Tower: return CastlePartPlace.LeftTower;

				default: return CastlePartPlace.Unknown;
			}
		}

		public static CastlePartPlace GetRightPartPlace(CastlePartType thePartType)
		{
			// Mirror of GetLeftPartPlace, returning the right-hand member of each pair.
			switch (thePartType)
			{
				case CastlePartType.Citadel: return CastlePartPlace.Citadel;

				case CastlePartType.Wall: return CastlePartPlace.RightWall;

				case CastlePartType.Tower: return CastlePartPlace.RightTower;

				default: return CastlePartPlace.Unknown;
			}
		}
	}
}
