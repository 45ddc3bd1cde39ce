/*
 * Represents one breakable rock tile in a dungeon grid as a game entity with HP, optional ore and
 * an attached scene behaviour. The owning container sets the tile position through the explicit
 * IOwnerId interface, and the dungeon is reached through that container. Characteristics are
 * rebuilt from the dungeon's per-row HP maximum plus the ore's own characteristics. An HP change
 * at or below zero calls Die, which marks the rock destroyed once, informs the behaviour and then
 * the dungeon. DropLoot turns the ore's item chances into loot for an actor or onto the floor.
 */
using System;
using Quavetro.Game.Actors;
using Quavetro.Game.Base;
using Engine.Common;
using Engine.Storage;
using Quavetro.Game.Items;
using Quavetro.Game.Rpgs;
using Quavetro.Game.Session;
using Quavetro.Game.Settings;
using UnityEngine;
using Actor = Quavetro.Game.Actors.Actor;
using Entity = Quavetro.Game.Rpgs.Entity;
using Variable = Quavetro.Game.Rpgs.Variable;

namespace Quavetro.Game.Dungeons
{
    public class Rock : Entity, IOwnerId<Engine.Geom2d.Vector2i>
    {
        /// <summary>
        /// Changing this through Type invalidates the behaviour's state, so visuals follow the new
        /// rock type.
        /// </summary>
        protected RockType mType;
        protected Settings.Ore mOre;
        protected RockBehaviour mBehaviour;
        protected Engine.Geom2d.Vector2i mTilePos = Engine.Geom2d.Vector2i.Zero;
        /// <summary>
        /// Starts at ushort.MaxValue, and the ore is resolved lazily from this id by UpdateOgre.
        /// </summary>
        protected ushort mOreId = ushort.MaxValue;
        /// <summary>
        /// Once true, IsAlive reports false and Die returns early, so death side effects run at
        /// most once.
        /// </summary>
        protected bool mDestroyed;
        protected uint mFileVersion;

        public delegate void EventHandler(Rock theRock);

        public Rock()
            : base(Rpgs.EntityType.Rock)
        {
        }

        #region Свойства

        /// <summary>
        /// Explicit implementation lets the owning container assign the tile position, while
        /// TilePos stays read-only for other callers.
        /// </summary>
        Engine.Geom2d.Vector2i IOwnerId<Engine.Geom2d.Vector2i>.Id
        {
            get { return mTilePos; }
            set { mTilePos = value; }
        }

        /// <summary>Позиция в сетке данжа</summary>
        public Engine.Geom2d.Vector2i TilePos { get { return mTilePos; } }

        /// <summary>Тип породы</summary>
        public RockType Type
        {
            get { return mType; }
            set
            {
                if (mType == value) return;
                mType = value;
                if (mBehaviour != null) mBehaviour.InvalidateState();
            }
        }

        /// <summary>Тип руды</summary>
        public OreType OreType { get { return Ore != null ? mOre.OreType : OreType.None; } }

        /// <summary>Идентификатор руды</summary>
        public ushort OreId
        {
            get { return mOreId; }
            set { mOreId = value; }
        }

        /// <summary>Руда</summary>
        public Settings.Ore Ore { get { return UpdateOgre(); } }

        /// <summary>Поведение породы</summary>
        public RockBehaviour Behaviour
        {
            get { return mBehaviour; }
            set { mBehaviour = value; }
        }

        /// <summary>Владелец породы</summary>
        public RockContainer Parent { get { return mParent as RockContainer; } }

        /// <summary>Подземелие-владелец породы</summary>
        public Dungeon Dungeon
        {
            get
            {
                var p = Parent;
                return p != null ? p.Parent : null;
            }
        }

        public uint FileVersion
        {
            get { return mFileVersion; }
            set { mFileVersion = value; }
        }

        #endregion

        #region Методы

        public override void Expose()
        {
            base.Expose();
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        public override void ReadData(BlockReader reader)
        {
            // Field order here must match WriteData: tile position, type, ore id, then two
            // strings.
            reader.TryRead(out mTilePos);
            reader.TryReadEnum(out mType);
            reader.TryRead(out mOreId);

            string value;
            reader.TryRead(out value);
            // An empty string leaves Hp unchanged, and WriteData always writes an empty one here.
            if (!string.IsNullOrEmpty(value)) Hp = int.Parse(value);

            reader.TryRead(out value);

            base.ReadData(reader);
        }

        public override void WriteData(BlockWriter writer)
        {
            writer.Write(mTilePos);
            writer.Write(mType);
            writer.Write(mOreId);
            // These two empty strings keep the block layout that ReadData expects to read.
            writer.Write(string.Empty);
            writer.Write(string.Empty);

            base.WriteData(writer);
        }

        public override void Load(System.IO.StreamReader theReader)
        {
            // Files older than version 4 go through a separate ReadData overload that takes a
            // space separator instead of the base loader.
            if (FileVersion < 4) ReadData(theReader, ' ');
            else base.Load(theReader);
        }

        public override bool IsValidTarget()
        {
            // A rock whose behaviour is disabled or inactive cannot be targeted, but a rock with
            // no behaviour still can.
            return base.IsValidTarget() &&
                   (mBehaviour == null || mBehaviour.isActiveAndEnabled);
        }

        public override bool IsAlive()
        {
            return base.IsAlive() && !mDestroyed;
        }

        protected override GameObject GetGameObject()
        {
            return mBehaviour != null ? mBehaviour.gameObject : null;
        }

        public override Hit PrepareHit(Hit theHit, Entity theTarget)
        {
            base.PrepareHit(theHit, theTarget);

            // Packs the tile x and y into one id so the hit names this rock by grid position; the
            // sub id is the dungeon location, or -1 with no dungeon.
            theHit.EntityId = (int)Engine.Common.Bits.Word((uint)mTilePos.x, (uint)mTilePos.y);
            theHit.EntitySubId = (int)(Dungeon != null ? Dungeon.Location : (Location)(-1));

            return theHit;
        }

        public override bool GetHit(IHit theHit)
        {
            if (!base.GetHit(theHit)) return false;
            if (mBehaviour != null) mBehaviour.OnGetHit(theHit);

            return true;
        }

        public override bool Die()
        {
            // Guards against repeated calls, for example from further HP changes after death.
            if (mDestroyed) return false;
            mDestroyed = true;

            base.Die();

            // The last hitter is passed on only if it is an Actor; otherwise the behaviour and the
            // dungeon receive null.
            if (mBehaviour != null) mBehaviour.OnDeath(mLastWhoHit as Actor);
            
            var dungeon = Dungeon;
            if (dungeon != null) dungeon.RockDestroyNotify(this, mLastWhoHit as Actor);

            return true;
        }

        protected override void OnVariableChanged(VariableMap theVariables, Variable theVariable)
        {
            base.OnVariableChanged(theVariables, theVariable);

            if ((int)theVariable.Type == (int)VariableType.Hp)
            {
                if (mBehaviour != null) mBehaviour.InvalidateState();
                // Any HP update that lands at or below zero triggers Die, which is a no-op after
                // the first time.
                if (Hp <= 0) Die();
            }
        }

        protected override void OnUpdateCharacteristics()
        {
            base.OnUpdateCharacteristics();

            var dungeon = Dungeon;
            // Without a dungeon the rock sits at the origin and gets an HP maximum of 10 instead
            // of the dungeon's value for its row.
            mPosition = dungeon != null ? dungeon.GetTileLocation4X(mTilePos) : Vector2.zero;

            mCharacteristics.AddValue(CharacteristicType.HpMax,
                                      dungeon != null ? dungeon.GetRockHpMax(TilePos.y) : 10);

            // Ore characteristics are added on top of the base and HP values, so ore rocks can
            // differ from plain rock of the same row.
            if (Ore != null) mCharacteristics.Add(mOre.Characteristics);
        }

        /// <summary>Обновить внутреннее состояние породы в соответствии с данными контейнера породы</summary>
        public void UpdateDataState()
        {
            // Ore must be refreshed first, because OnUpdateCharacteristics reads it while
            // rebuilding characteristics.
            UpdateOgre();

            UpdateCharacteristics();
            UpdateVariables();
        }

        /// <summary>Обновить ссылку на руду в соответствии с данными руководителя</summary>
        private Settings.Ore UpdateOgre()
        {
            // Reuses the cached ore while its id still matches mOreId; otherwise it looks the ore
            // up again in the dungeon's ore distribution, or yields null when there is no dungeon
            // or data.
            if (mOre != null && mOreId == mOre.Id) return mOre;

            var dungeon = Dungeon;
            mOre = dungeon != null && dungeon.Data != null ? dungeon.Data.OreDistribution.Get(mOreId) : null;

            return mOre;
        }

        /// <summary>Выдать на руки актера, либо дропнуть в данже дроп из породы</summary>
        public void DropLoot(Actor theActor)
        {
            if (GameSession == null) throw new ArgumentNullException("GameSession");
            if (Ore == null) throw new ArgumentNullException("Ore");

            var gameSession = GameSession;
            var dungeon = Dungeon;
            // In multiplayer, loot is produced only for the local player or for a floor drop with
            // no actor.
            if (gameSession.IsMultiplayer && theActor != null && theActor != gameSession.Actors.Player) return;

            var loot = ItemSetPool.Singleton.Allocate();
            // Loot comes from a pooled item set and is returned to the pool at the end of this
            // method.
            loot.Fill(Ore.ItemChances, null, null);

            // Выдача игроку, если actor задан либо в самом этаже
            if (theActor != null && theActor.ActorBehaviour != null)
                theActor.ActorBehaviour.AddOrDrop(loot);
            else if (dungeon != null)
            {
                var pos = dungeon.GetTileLocation4X(TilePos);
                // Fixed offsets move the drop point away from the tile's location.
                pos.y -= 4.55f; pos.x += 1.28f;

                gameSession.Loots.Drop(dungeon.Location, loot, pos, 1, 13);
            }

            ItemSetPool.Singleton.Free(loot);
        }

        /// <summary>Обновляет характеристики породы, после чего полностью заполняет её HP</summary>
        public void RestoreHp()
        {
            // Characteristics are rebuilt first, so HpMax reflects the current dungeon row and ore
            // before HP is filled.
            UpdateCharacteristics();
            Hp = HpMax;
        }

        #endregion
    }
}
