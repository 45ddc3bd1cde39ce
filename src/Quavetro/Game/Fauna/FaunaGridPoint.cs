/*
 * A fauna grid point holds a position, a level, a tag and an id set by its owner, and is stored as
 * a DataBlock. WriteData and ReadData use the same field order (Id, Position, Level, Tag), so a
 * change to one must be made in the other too. ComparisonPositionX orders points by x for sorting.
 */
using Engine.Common;
using Engine.Storage;
using UnityEngine;

namespace Quavetro.Game.Fauna {
    public partial class FaunaGridPoint : DataBlock, IOwnerId<int> {
        private int mId;
        
        public int Level;
        public string Tag;

        public const int InvalidId = -1;

        public FaunaGridPoint() {
            this.Position = default(Vector2);
            this.Tag = string.Empty;
        }

        /// <summary>
        /// Copies only the position and level. The copy keeps an empty Tag and an id of 0, not
        /// InvalidId.
        /// </summary>
        public FaunaGridPoint(FaunaGridPoint etalon) {
            this.Position = default(Vector2);
            this.Tag = string.Empty;

            this.Position = new Vector2(etalon.Position.x, etalon.Position.y);
            Level = etalon.Level;
        }

        public FaunaGridPoint(float x, float y, int lvl = 0, int id = InvalidId) {
            this.Position = default(Vector2);
            this.Tag = string.Empty;

            this.Position = new Vector2(x, y);
            Level = lvl;
            mId = id;
        }

        /// <summary>
        /// Only code that uses the point through IOwnerId&lt;int&gt; can set the id. The public Id
        /// below is read-only.
        /// </summary>
        int IOwnerId<int>.Id {
            get { return mId; }
            set { mId = value; }
        }

        public int Id {
            get { return mId; }
        }
        
        public override void WriteData(BlockWriter writer) {
            writer.Write(Id);
            writer.Write(this.Position);
            writer.Write(Level);
            writer.Write(Tag);
        }

        public override void ReadData(BlockReader reader) {
            this.mId = reader.ReadInt();
            this.Position = reader.ReadVector2();
            Level = reader.ReadInt();
            Tag = reader.ReadString();
        }
            
        /// <summary>
        /// The same reference gives 0, and null sorts before any point, so a list that contains
        /// nulls can still be sorted. For example, x 1.5 against x 3 returns -1.
        /// </summary>
        public static int ComparisonPositionX(FaunaGridPoint theLeft, FaunaGridPoint theRight) {
            if (ReferenceEquals(theLeft, theRight)) {
                return 0;
            }

            if (ReferenceEquals(theRight, null)) {
                return 1;
            }

            if (ReferenceEquals(theLeft, null)) {
                return -1;
            }

            return theLeft.Position.x.CompareTo(theRight.Position.x);
        }
    }
}
