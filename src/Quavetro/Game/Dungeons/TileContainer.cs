using System.Collections;
using System.Collections.Generic;
using Engine.Geom2d;

namespace Quavetro.Game.Dungeons
{
    /// <summary>
    /// Sparse map from tile position to value. Enumeration yields only the positions that hold an
    /// entry.
    /// </summary>
    public class TileContainer<TValue> : IEnumerable<Vector2i>
    {
        private readonly Dictionary<Vector2i, TValue> mTiles = new Dictionary<Vector2i, TValue>();
        /// <summary>
        /// This value is never stored: setting it removes the entry.
        /// </summary>
        private TValue mInvalidValue;

        #region Свойства

        /// <summary>Число элементов</summary>
        public int Count { get { return mTiles.Count; } }

        /// <summary>Получить/установить значение по заданной позиции</summary>
        public TValue this[int theCol, int theRow]
        {
            get { return GetValue(theCol, theRow); }
            set { SetValue(theCol, theRow, value); }
        }

        /// <summary>Получить/установить значение по заданной позиции</summary>
        public TValue this[Vector2i thePosition]
        {
            get { return GetValue(thePosition); }
            set { SetValue(thePosition, value); }
        }

        #endregion

        public TileContainer(TValue theInvalidValue = default(TValue))
        {
            mInvalidValue = theInvalidValue;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return mTiles.Keys.GetEnumerator();
        }

        IEnumerator<Vector2i> IEnumerable<Vector2i>.GetEnumerator()
        {
            return mTiles.Keys.GetEnumerator();
        }

        /// <summary>Получить значение по указанной позиции, если его нет, то null</summary>
        public TValue GetValue(int theCol, int theRow)
        {
            return GetValue(new Vector2i(theCol, theRow));
        }

        /// <summary>Получить значение по указанной позиции, если его нет, то null</summary>
        public TValue GetValue(Vector2i thePosition)
        {
            TValue value;
            // A missing tile returns default(TValue), which is not necessarily the invalid value
            // given to the constructor.
            mTiles.TryGetValue(thePosition, out value);
            return value;
        }
        
        /// <summary>Установить значение по указанной позиции, при null удаляет запись-владельца</summary>
        public void SetValue(int theCol, int theRow, TValue theValue)
        {
            SetValue(new Vector2i(theCol, theRow), theValue);
        }

        /// <summary>Установить значение по указанной позиции, при null удаляет запись-владельца</summary>
        public void SetValue(Vector2i thePosition, TValue theValue)
        {
            // Null or the invalid value never creates an entry and deletes an existing one, so
            // Count covers only meaningful tiles.
            if (!mTiles.ContainsKey(thePosition))
            {
                // The ReferenceEquals check keeps Equals from being called on a null reference
                // value.
                if (!ReferenceEquals(theValue, null) &&
                    !theValue.Equals(mInvalidValue))
                    mTiles.Add(thePosition, theValue);
            }
            else
            {
                if (ReferenceEquals(theValue, null) ||
                    theValue.Equals(mInvalidValue))
                    mTiles.Remove(thePosition);
                else
                    mTiles[thePosition] = theValue;
            }
        }

        /// <summary>Получить значение по указанной позиции, если его нет, то null</summary>
        public bool TryGetValue(int theCol, int theRow, out TValue theValue)
        {
            // Unlike GetValue, the result tells whether the tile has an entry at all.
            return mTiles.TryGetValue(new Vector2i(theCol, theRow), out theValue);
        }

        /// <summary>Получить значение по указанной позиции, если его нет, то null</summary>
        public bool TryGetValue(Vector2i thePosition, out TValue theValue)
        {
            return mTiles.TryGetValue(thePosition, out theValue);
        }

        /// <summary>Удаляет все элементы</summary>
        public void Clear()
        {
            mTiles.Clear();
        }
    }
}
