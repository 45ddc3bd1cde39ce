/*
 * Holds a dungeon's rock data blocks keyed by tile position and reaches the game session and
 * balance through the parent dungeon. The parent arrives through IChild.Parent, and session and
 * balance read null until it is a Dungeon. Update and UpdateDataState pass each call on to every
 * stored rock. IsRockType answers for any tile, occupied or not.
 */
using Engine.Common;
using Engine.Storage;
using Quavetro.Game.Session;
using Quavetro.Game.Settings;
using Quavetro.Game.Utils;

namespace Quavetro.Game.Dungeons
{
    public class RockContainer : TileDictionary<Rock>, IChild, IGameBalanceHolder, IGameSessionHolder
    {
        private Dungeon mParent;
        private uint mFileVersion;

        #region Properties

        object IChild.Parent
        {
            get { return mParent; }
            // A parent that is not a Dungeon is stored as null.
            set { mParent = value as Dungeon; }
        }

        public uint FileVersion
        {
            get { return mFileVersion; }
            set { mFileVersion = value; }
        }

        /// <summary>Владелец-парент</summary>
        public Dungeon Parent { get { return mParent; } }

        public IGameSession GameSession { get { return mParent != null ? mParent.GameSession : null; } }
        public GameBalance GameBalance { get { return mParent != null ? mParent.GameBalance : null; } }

        #endregion

        protected override void BeforeLoadItem(Rock theItem)
        {
            base.BeforeLoadItem(theItem);
            // Each rock receives the container's file version before it is loaded.
            theItem.FileVersion = mFileVersion;
        }

        public void Update(float theDelta)
        {
            // Count is read once, before the loop, and null entries are skipped.
            int count = Count;
            for (int i = 0; i < count; ++i)
            {
                var rock = this.GetByIndex(i);
                if (rock == null) continue;
                rock.Update(theDelta);
            }
        }

        /// <summary>Обновить внутреннее состояние породы в соответствии с данными контейнера породы</summary>
        public void UpdateDataState()
        {
            int count = Count;
            for (int i = 0; i < count; ++i)
            {
                var rock = this.GetByIndex(i);
                if (rock == null) continue;
                rock.UpdateDataState();
            }
        }

        /// <summary>Проверить, является ли порода указанным типом. При отстусвии породы, проверяется на пустоту</summary>
        public bool IsRockType(int theX, int theY, RockType theType)
        {
            var rock = Get(theX, theY);
            // An empty tile matches only RockType.Empty.
            if (rock == null) return theType == RockType.Empty;
            return rock.Type == theType;
        }
    }
}
