/*
 * Indexed dictionary of data blocks whose id is their tile position, with helpers that take a
 * column and a row. CreateItem refuses occupied tiles and otherwise stores a new item under that
 * id. GetUniqueItemId finds the first free position, with (-1, -1) as the invalid id.
 */
using Engine.Geom2d;
using Engine.Storage;
using Engine.Storage.Collections;

namespace Quavetro.Game.Dungeons
{
    public class TileDictionary<TItem> : IndexedDictionary<Vector2i, TItem>
        where TItem : DataBlock, Engine.Common.IOwnerId<Vector2i>, new()
    {
        public static readonly Vector2i InvalidTilePos = new Vector2i(-1, -1);

        public TileDictionary() : base(false)
        {
        }

        public TItem this[int theCol, int theRow] { get { return Get(theCol, theRow); } }

        protected override Vector2i GetUniqueItemId()
        {
            var pos = Vector2i.Zero;
            // Scans row 0 from x = 0 upward and returns the first free tile, so with (0,0) and
            // (1,0) taken it returns (2,0). A later row is reached only once the whole row before
            // it is occupied.
            for (var y = 0; y < int.MaxValue; ++y)
            {
                pos.y = y;
                for (var x = 0; x < int.MaxValue; ++x)
                {
                    pos.x = x;
                    if (!Contains(pos)) return pos;
                }
            }

            return GetInvalidItemId();
        }

        protected override Vector2i GetInvalidItemId()
        {
            return InvalidTilePos;
        }

        /// <summary>Получить элемент, занимающий указанную плитку (позицию)</summary>
        public TItem Get(int theCol, int theRow)
        {
            return Get(new Vector2i(theCol, theRow));
        }

        #region Create and Remove
        /// <summary>Создать элемент породы у указанной плитки (позиции)</summary>
        public TItem CreateItem(Vector2i theTilePos)
        {
            // An occupied tile yields default, which is null for these reference items, and the
            // existing item stays.
            if (Contains(theTilePos)) return default(TItem);

            var rock = new TItem {Id = theTilePos};
            Add(rock);
            return rock;
        }

        /// <summary>Создать элемент породы у указанной плитки (позиции)</summary>
        public TItem CreateItem(int theTileX, int theTileY)
        {
            return CreateItem(new Vector2i(theTileX, theTileY));
        }
        #endregion

        /// <summary>Удалить элемент по указанной плитке (позиции)</summary>
        public bool Remove(int theX, int theY)
        {
            return Remove(new Vector2i(theX, theY));
        }
    }
}
