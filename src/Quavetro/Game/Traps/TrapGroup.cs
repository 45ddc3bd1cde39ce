/*
 * Holds the traps of one game location, keyed by an int id, and stores them in two formats: a
 * block format where the base collection data is followed by the location, and a line-based text
 * format. Text files of version 1 or 2 are parsed here by hand, and newer ones go to the base
 * class. FileVersion picks that path, so it must be set before Load is called. Parent links the
 * group to its TrapManager, which supplies the session and balance data.
 */
using Engine.Common;
using Engine.Storage;
using Engine.Storage.Collections;
using System;
using System.IO;


namespace Quavetro.Game.Traps
{
    public class TrapGroup : Dictionary<int, Trap>,IChild,IOwnerId<ushort>
    {
        private TrapManager mParent;
        /// <summary>
        /// Stays Unknown until the owner id is assigned or data is read.
        /// </summary>
        private Base.Location mLocation = Base.Location.Unknown;

        public uint FileVersion;

        public TrapGroup() : base(false) { }

        #region IChild

        object IChild.Parent
        {
            get { return mParent; }
            // Any parent that is not a TrapManager is stored as null, and then GameSession and
            // GameBalance return null.
            set { mParent = value as TrapManager; }
        }

        ushort IOwnerId<ushort>.Id
        {
            // The location is exposed as a ushort id, so Location values are expected to fit in
            // that range.
            get { return (ushort)mLocation; }
            set { mLocation = (Base.Location)value; }
        }

        #endregion

        public Base.Location Location
        {
            get { return mLocation; }
        }

        public TrapManager Parent
        {
            get { return mParent; }
        }

        public Session.IGameSession GameSession
        {
            get { return mParent != null ? mParent.GameSession : null; }
        }

        public Utils.GameBalance GameBalance
        {
            get { return mParent != null ? mParent.GameBalance : null; }
        }

        protected override int GetUniqueItemId()
        {
            // Probes upward starting at Count and wraps keys that reach int.MaxValue back toward
            // zero. Example: with keys {0, 1, 3}, Count is 3 and key 3 is taken, so i = 1 yields
            // 4.
            for (int i = 0; i < int.MaxValue; i++)
            {
                long aKey = Count + i;
                while (aKey >= int.MaxValue)
                {
                    aKey -= int.MaxValue;
                }

                if (!Contains((int)aKey))
                {
                    return (int)aKey;
                }
            }
            // -1 is the same value as GetInvalidItemId and the AddTrap sentinel.
            return -1; // invalid id
        }

        protected override int GetInvalidItemId()
        {
            return -1;
        }

        public override void ReadData(BlockReader reader)
        {
            base.ReadData(reader);
            // The read order mirrors WriteData: base data first, then the location.
            mLocation = (Base.Location)reader.ReadEnum<Base.Location>();

        }

        public override void WriteData(BlockWriter writer)
        {
            base.WriteData(writer);
            writer.Write<Base.Location>(mLocation);
        }

        public override void Load(StreamReader theReader)
        {
            // Version 1, 2
            if (FileVersion <= 2)
            {
                try
                {
                    var aLine = theReader.ReadLine();
                    if (aLine != null)
                    {
                        // Line one names the location, matched case-insensitively; if the line is
                        // missing, the current location is kept.
                        mLocation = (Base.Location)Enum.Parse(typeof(Base.Location), aLine, true);
                    }
                    aLine = theReader.ReadLine();

                    var aCount = 0;

                    // Line two holds the trap count in invariant culture; if it does not parse,
                    // the group keeps its location but gets no traps.
                    if (!int.TryParse(aLine, System.Globalization.NumberStyles.Integer,
                                     System.Globalization.CultureInfo.InvariantCulture, out aCount))
                    {
                        return;
                    }

                    for (int i = 0; i < aCount; i++)
                    {
                        var aTrap = new Trap();
                        // Each trap reads its own lines from the same reader, so the traps must be
                        // read in sequence.
                        aTrap.Load(theReader);
                        Add(aTrap);
                    }
                }
                catch (Exception e)
                {
                    // An exception stops loading, and traps added before it stay in the group.
                    UnityEngine.Debug.Log(e);
                }
            }
            else
                base.Load(theReader);
        }

        public override void Save(StreamWriter theWriter)
        {
            base.Save(theWriter);
        }

        public void UpdateData()
        {
            foreach (var aTrapData in this)
            {
                aTrapData.UpdateData();
            }
        }

        public Trap AddTrap(int theTrapId = -1)
        {
            if (theTrapId == -1)
            {
                // -1 means pick a free id; an explicit id that is already used gives null instead
                // of replacing the trap.
                theTrapId = GetUniqueItemId();
            }
            else if (Contains(theTrapId))
            {
                return null;
            }

            Trap aTrapData = new Trap();
            ((IOwnerId<int>)aTrapData).Id = theTrapId;

            Add(aTrapData);
            return aTrapData;
        }
    }
}
