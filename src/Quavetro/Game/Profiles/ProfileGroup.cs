/*
 * Holds an ordered list of profiles of one GroupType and offers lookup by name or index. It saves
 * or loads them all, either to a shared stream or through each profile's own storage. The stream
 * format is a count line followed by each profile's data in list order. Load only fills the
 * profiles already added and fails if the stored count differs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Quavetro.Game.Profiles
{
    public class ProfileGroup : IEnumerable<Profile>
    {
        private readonly List<Profile> mProfiles = new List<Profile>();
        private readonly GroupType mType;

        public const int ProfileCount = 4;


        public ProfileGroup(GroupType theType)
        {
            mType = theType;
        }

        public List<Profile> Profiles
        {
            get { return mProfiles; }
        }

        public int Count
        {
            get { return mProfiles.Count; }
        }

        public GroupType Type
        {
            get { return mType; }
        }

        IEnumerator<Profile> IEnumerable<Profile>.GetEnumerator()
        {
            return mProfiles.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return mProfiles.GetEnumerator();
        }

        public void AddProfile(string thePath, string theName)
        {
            Profile aProfile = new Profile(this, thePath, theName);
            mProfiles.Add(aProfile);
        }

        public Profile GetProfile(string theName)
        {
            // Returns the first profile with that name, or null if there is none.
            return mProfiles.Find(theProfile => theProfile.Name == theName);
        }

        public bool ContainProfile(string theName)
        {
            return GetProfile(theName) != null;
        }

        public Profile GetProfile(int theIndex)
        {
            // An out-of-range index gives null instead of throwing.
            return theIndex >= 0 && theIndex < mProfiles.Count ? mProfiles[theIndex] : null;
        }

        public int IndexOf(Profile theProfile)
        {
            return mProfiles.IndexOf(theProfile);
        }

        public bool Save(StreamWriter theWriter)
        {
            // The count is written first so Load can reject data saved with a different number of
            // profiles.
            theWriter.WriteLine(Count);
            foreach (var aProfile in mProfiles)
            {
                aProfile.Save(theWriter);
            }
            return true;
        }

        public bool Load(StreamReader theReader)
        {
            int aCount;
            string aCountText = theReader.ReadLine();
            // An unreadable count or a count different from the current list returns false before
            // any profile is read. Otherwise the result is true whatever each profile's Load does.
            if (!int.TryParse(aCountText, NumberStyles.Integer, CultureInfo.InvariantCulture, out aCount))
                return false;
            if (aCount != Count)
                return false;
            foreach (var aProfile in mProfiles)
            {
                aProfile.Load(theReader);
            }
            return true;
        }

        public void Save()
        {
            foreach (var aProfile in mProfiles)
            {
                aProfile.Save();
            }
        }

        public void Load()
        {
            foreach (var aProfile in mProfiles)
            {
                aProfile.Load();
            }
        }

        public enum GroupType : byte
        {
            /// <summary>
            /// Begin shares 0 with Singleplayer, and End is one past Temporary. Undefined uses 255,
            /// outside that range.
            /// </summary>
            Begin = 0,
            Singleplayer = 0,
            Multiplayer = 1,
            Temporary = 2,
            End = 3,
            Undefined = byte.MaxValue
        }

    }


}
