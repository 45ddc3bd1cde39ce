/*
 * Holds a four-part build number, stores it as a data block, reads and writes it through files and
 * bumps its parts. ReadData and WriteData handle the four integers in one order, which must stay
 * matched. Load and Save wrap the file stream in a text reader or writer and pass it, with '.', to
 * their other overloads.
 */
using System.IO;
using Engine.IO;
using Engine.Storage;

namespace Quavetro.Game.Utils
{
    public class BuildVersion : DataBlock
    {
        #region Fields
        public int Major;
        public int Minor;
        public int Maintenance;
        public int Build;
        #endregion

        #region Funcs
        public override void ReadData(BlockReader reader)
        {
            base.ReadData(reader);

            reader.TryRead(out Major);
            reader.TryRead(out Minor);
            reader.TryRead(out Maintenance);
            reader.TryRead(out Build);
        }

        public override void WriteData(BlockWriter writer)
        {
            base.WriteData(writer);

            writer.Write(Major);
            writer.Write(Minor);
            writer.Write(Maintenance);
            writer.Write(Build);
        }
        #endregion

        #region Funcs
        public override string ToString()
        {
            return Get();
        }

        public bool Load(string thePath)
        {
            // A null stream means the file could not be opened, which is reported as false.
            // Closing the reader also closes the stream.
            var vStream = FileManager.OpenRead(thePath);
            if (vStream == null)
            {
                return false;
            }

            var vReader = new StreamReader(vStream);
            Load(vReader, '.');
            vReader.Close();

            return true;
        }

        public bool Save(string thePath)
        {
            var vStream = FileManager.OpenWrite(thePath);
            if (vStream == null)
            {
                return false;
            }

            var vWriter = new StreamWriter(vStream);
            Save(vWriter, '.');
            vWriter.Close();

            return true;
        }

        public void UpBuild()
        {
            Build++;
        }

        public void UpMaintenance()
        {
            Maintenance++;
        }

        public void UpMinor()
        {
            if (Minor < 9)
            {
                Minor++;
                Maintenance = 0;
                Build = 0;
            }
            else
            {
                Major++;
                Minor = 0;
                Maintenance = 0;
                Build = 0;
            }
        }

        /// <summary>
        /// Unlike UpMinor, only Major changes here, and the lower parts are kept.
        /// </summary>
        public void UpMajor()
        {
            Major++;
        }

        public string Get()
        {
            return string.Format("{0}.{1}.{2:000}.{3}", Major, Minor, Maintenance, Build);
        }

        public string GetShort()
        {
            return string.Format("{0}.{1}.{2:000}", Major, Minor, Maintenance);
        }
        #endregion
    }
}
