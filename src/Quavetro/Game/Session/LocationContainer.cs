/*
 * Mirrors the land container for TLocation records keyed by Location cast to ushort: callers fetch
 * through the indexer or Get, test with Contains and add through CreateLocation, while GetFileName
 * returns the name fixed at construction.
 */
namespace Quavetro.Game.Session
{
    using System.Collections;
    using Base;
    using Engine.Common;
    using Engine.Storage;

    public class LocationContainer<TLocation> : Dictionary<ushort, TLocation>
        where TLocation : DataBlock, IChild, IOwnerId<ushort>, new()
    {
        #region Constructor

        public LocationContainer(string theFileName)
        {
            mFileName = theFileName;
        }

        #endregion

        #region Properties

        public TLocation this[Location theLocation]
        {
            get { return Get(theLocation); }
        }

        #endregion

        public override ushort GetInvalidItemId()
        {
            // ushort.MaxValue, reported as the invalid id.
            return 65535;
        }

        public override ushort GetUniqueItemId()
        {
            return GetUniqueItemId((Dictionary<ushort, TLocation>)this);
        }

        public override string GetFileName()
        {
            return mFileName;
        }

        public override IEnumerator AsyncGenerator()
        {
            // Yields the base generator as one element instead of stepping through it, so the
            // caller receives a nested enumerator.
            yield return base.AsyncGenerator();
        }

        #region Members

        public bool Contains(Location theLocation)
        {
            return Contains((ushort)theLocation);
        }

        public TLocation CreateLocation(Location theLocation)
        {
            // Returns null for a location already present, and below when Add rejects the item, so
            // callers must check for null.
            if (Contains(theLocation)) return null;
            var newLocation = new TLocation();
            newLocation.Id = (ushort)theLocation;
            if (!Add(newLocation)) return null;
            return newLocation;
        }

        public TLocation Get(Location theLocation)
        {
            return Get((ushort)theLocation);
        }

        #endregion

        #region Fields

        protected readonly string mFileName;

        #endregion
    }
}
