/*
 * Holds TLand records in a ushort-keyed storage dictionary and lets callers test, fetch and create
 * them by Land value, each method casting the Land to ushort and calling the base overload; the
 * constructor's file name is what GetFileName returns.
 */
namespace Quavetro.Game.Session
{
    using System.Collections;
    using Base;
    using Engine.Common;
    using Engine.Storage;

    public class LandContainer<TLand> : Dictionary<ushort, TLand>
        where TLand : DataBlock, IChild, IOwnerId<ushort>, new()
    {
        #region Constructors

        public LandContainer(string theFileName)
        {
            mFileName = theFileName;
        }

        #endregion

        #region Properties

        public TLand this[Land theLand]
        {
            get { return Get(theLand); }
        }

        #endregion

        #region Overrides

        public override void Dispose()
        {
            base.Dispose();
        }

        public override void Expose()
        {
            base.Expose();
        }

        public override ushort GetInvalidItemId()
        {
            // 65535 is ushort.MaxValue, the id reported as invalid.
            return 65535;
        }

        public override ushort GetUniqueItemId()
        {
            // The cast selects the base overload that takes a dictionary; calling the
            // parameterless form would recurse into this override.
            return GetUniqueItemId((Dictionary<ushort, TLand>)this);
        }

        public override string GetFileName()
        {
            return mFileName;
        }

        public override IEnumerator AsyncGenerator()
        {
            yield return base.AsyncGenerator();
        }

        #endregion

        #region Members

        public bool Contains(Land theLand)
        {
            return Contains((ushort)theLand);
        }

        public TLand Create(Land theLand)
        {
            // An existing entry is never replaced; null is returned then, and also when Add fails.
            if (Contains(theLand)) return null;
            TLand newLand = new TLand();
            // Id is set first, since Add receives only the item.
            newLand.Id = (ushort)theLand;
            if (!Add(newLand)) return null;
            return newLand;
        }

        public TLand Get(Land theLand)
        {
            return Get((ushort)theLand);
        }

        #endregion

        #region Fields

        protected readonly string mFileName;

        #endregion
    }
}
