/*
 * Holds the metadata of one saved profile, whose file is Profile.txt inside the profile's own
 * directory, with a .nif archive path beside that directory. Load opens that file and hands the
 * reader to the inherited Load, which drives ReadData; Save does the same with WriteData. ReadData
 * accepts an older layout with no leading version number and the versioned layout that WriteData
 * produces. The group supplies the group type, and the player fields exist only from version 2 on.
 */
using System;
using System.Globalization;
using System.IO;
using Quavetro.Game.Actors;
using Quavetro.Game.Base;
using Engine.Storage;

namespace Quavetro.Game.Profiles
{
    public class Profile: VerDataBlock
    {
        public const string ArchiveExtension = ".nif";
        public const string FileName = "Profile.txt";

        private string mName = string.Empty;
        private readonly string mDirectoryPath = string.Empty;
        private ProfileGroup mGroup;
        private Land mLand = Land.Unknown;
        private ActorClass mActorClass = ActorClass.Undefined;
        private string mPlayerName = string.Empty;
        private int mPlayerLevel;
        private int mPlayTime;
        private int mFragmentCount;

        public DateTime DateTime = DateTime.MinValue;
        public string Data = string.Empty;
        /// <summary>
        /// Returned by GetFileVersion as the version this class writes; the fields after Data are
        /// read back only when the loaded version is 2 or more.
        /// </summary>
        public uint FileVersion = 2;
        public bool WorldCreated;
        public bool RestoreBackup;

        public Profile(ProfileGroup theGroup, string theDirectoryPath, string theName)
        {
            mDirectoryPath = theDirectoryPath;
            Name = theName;
            mGroup = theGroup;
        }

        public ProfileGroup Group
        {
            get { return mGroup; }
            set { mGroup = value; }
        }

        public string Name
        {
            get { return mName; }
            set { mName = value; }
        }

        public string Path
        {
            get { return System.IO.Path.Combine(mDirectoryPath, FileName); }
        }

        public string DirectoryPath
        {
            get { return mDirectoryPath; }
        }

        public string DirectoryName
        {
            get { return System.IO.Path.GetFileName(mDirectoryPath); }
        }

        /// <summary>
        /// For a directory path "saves/Slot1", DirectoryName is "Slot1", and this gives
        /// "Slot1.nif".
        /// </summary>
        public string ArchiveFileName
        {
            get { return System.IO.Path.ChangeExtension(DirectoryName, ArchiveExtension); }
        }

        /// <summary>
        /// Gives the archive as a sibling of the profile directory, so "saves/Slot1" yields
        /// "saves/Slot1.nif".
        /// </summary>
        public string ArchivePath
        {
            get { return System.IO.Path.ChangeExtension(mDirectoryPath, ArchiveExtension); }
        }

        public ProfileGroup.GroupType GroupType
        {
            get { return mGroup != null ? mGroup.Type : ProfileGroup.GroupType.Undefined; }
        }

        public bool IsCreated
        {
            get { return File.Exists(Path); }
        }

        /// <summary>
        /// Any group type other than Begin counts, including Undefined, so a profile with a null
        /// group reports true.
        /// </summary>
        public bool IsMultiplayer
        {
            get { return GroupType != ProfileGroup.GroupType.Begin; }
        }

        public Land Land
        {
            get { return mLand; }
            set { mLand = value; }
        }

        public ActorClass ActorClass
        {
            get { return mActorClass; }
            set { mActorClass = value; }
        }

        public string PlayerName
        {
            get { return mPlayerName; }
            set { mPlayerName = value; }
        }

        public int PlayerLevel
        {
            get { return mPlayerLevel; }
            set { mPlayerLevel = value; }
        }

        public int PlayTime
        {
            get { return mPlayTime; }
            set { mPlayTime = value; }
        }

        public int FragmentCount
        {
            get { return mFragmentCount; }
            set { mFragmentCount = value; }
        }

        public override uint GetFileVersion()
        {
            return FileVersion;
        }

        public void Reset()
        {
            Name = string.Empty;
            WorldCreated = false;
            DateTime = DateTime.MinValue;
            Data = string.Empty;
            RestoreBackup = false;
            mLand = Land.Unknown;
            mActorClass = ActorClass.Undefined;
            mPlayerName = string.Empty;
            mPlayTime = 0;
            mFragmentCount = 0;
        }

        public override void ReadData(BlockReader reader)
        {
            string aName = string.Empty;
            reader.TryRead(out aName);

            // If the first token is not a number, it is taken as the name in the older layout, and
            // the loaded version is treated as 0.
            if (!uint.TryParse(aName, out mLoadedFileVersion))
            {
                mLoadedFileVersion = 0;
                mName = aName;
                // In the older layout, each bare ReadString drops a value that this class does not
                // keep.
                reader.ReadString();
                string aDateTime = reader.ReadString().Replace("_", " ");
                // This uses the current culture, and a date that fails to parse leaves DateTime at
                // MinValue.
                DateTime.TryParse(aDateTime, out this.DateTime);
                reader.ReadString();
                reader.TryRead(out WorldCreated);
                reader.ReadString();
                reader.ReadString();
                reader.TryRead(out Data);
            }
            else
            {
                reader.TryRead(out mName);
                // Underscores always come back as spaces, so a name that was saved with a real
                // underscore loads with a space in its place.
                mName = mName.Replace("_", " ");
                string aDateTime = reader.ReadString().Replace("_", " ");
                // This parses with the invariant culture, matching the format WriteData uses.
                DateTime.TryParse(aDateTime, CultureInfo.InvariantCulture, new DateTimeStyles(), out this.DateTime);
                reader.TryRead(out WorldCreated);
                reader.TryRead(out Data);
                // Files of version 1 stop after Data, and the fields below keep their current
                // values.
                if (mLoadedFileVersion >= 2)
                {
                    reader.TryReadEnum(out mLand);
                    reader.TryReadEnum(out mActorClass);
                    reader.TryRead(out mPlayerName);
                    reader.TryRead(out mPlayTime);
                    reader.TryRead(out mFragmentCount);
                    reader.TryRead(out mPlayerLevel);
                }
            }
        }

        public override void WriteData(BlockWriter writer)
        {
            // The base block data is written first, then the fields in the same order as the
            // versioned branch of ReadData, with player level last.
            base.WriteData(writer);
            // Spaces become underscores here and in the date, and ReadData reverses this.
            writer.Write(mName.Replace(" ", "_"));
            string aDateTime = DateTime.ToString(CultureInfo.InvariantCulture).Replace(" ", "_");
            writer.Write(aDateTime);
            writer.Write(WorldCreated);
            writer.Write(Data);
            writer.Write(mLand);
            writer.Write(mActorClass);
            writer.Write(mPlayerName);
            writer.Write(mPlayTime);
            writer.Write(mFragmentCount);
            writer.Write(mPlayerLevel);
        }

        public bool Load()
        {
            string aFilePath = Path;
            // A missing file returns false, leaving every field as it was.
            if (!File.Exists(aFilePath))
                return false;

            var aReader = new StreamReader(aFilePath);
            Load(aReader);
            aReader.Close();
            return true;
        }

        public bool Save()
        {
            // Only the directory is checked. The StreamWriter creates Profile.txt, or overwrites
            // it if it already exists.
            if (!Directory.Exists(DirectoryPath))
                return false;

            var aWriter = new StreamWriter(Path);
            Save(aWriter);
            aWriter.Flush();
            aWriter.Close();
            return true;
        }
    }
}
