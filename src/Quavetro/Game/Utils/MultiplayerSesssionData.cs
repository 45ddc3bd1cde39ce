/*
 * Session data that remembers player names by 64-bit Steam ID and stores them as text after the
 * base class's own data. The text is a count line, then an ID line and a name line per player. The
 * binary block form holds only the file version. AddName keeps the first name seen for an ID, and
 * GetName returns null for unknown IDs.
 */
using System.IO;
using System.Collections.Generic;
using System.Globalization;

using Steamworks;

using Engine.Storage;

using Quavetro.Game.Session;


namespace Quavetro.Game.Utils 
{
    public class MultiplayerSesssionData : global::Quavetro.Game.Session.SessionData
    {
        public const string FileName = "MultiplayerSession.txt";
        public const uint FileVersion = 1;

        private readonly System.Collections.Generic.Dictionary<ulong, string> playerNameIndex = new System.Collections.Generic.Dictionary<ulong, string>();

        public override uint GetFileVersion()
        {
            return FileVersion;
        }

        public override string GetFileName()
        {
            return FileName;
        }

        public override void Dispose()
        {
            playerNameIndex.Clear();
        }

        public override void Expose()
        {
            base.Expose();
        }

        /// <summary>
        /// Reads back the version that WriteData writes and discards it.
        /// </summary>
        public override void ReadData(BlockReader reader)
        {
            reader.ReadUInt();
        }

        public override void WriteData(BlockWriter writer)
        {
            writer.Write(GetFileVersion());
        }

        public override void Save(StreamWriter writer)
        {
            base.Save(writer);

            int n = playerNameIndex.Count;
            writer.WriteLine(n.ToString(CultureInfo.InvariantCulture));

            foreach (KeyValuePair<ulong, string> kvp in playerNameIndex)
            {
                writer.WriteLine(kvp.Key.ToString(CultureInfo.InvariantCulture));
                writer.WriteLine(kvp.Value);
            }
        }

        /// <summary>
        /// An unreadable count leaves the index empty. A pair whose ID line fails to parse is
        /// skipped, but both of its lines are still consumed, so later pairs stay aligned. Save
        /// writes each ID once, so a file it produced never gives Add a duplicate key.
        /// </summary>
        public override void Load(StreamReader reader)
        {
            base.Load(reader);

            playerNameIndex.Clear();

            string n = reader.ReadLine();
            int num = 0;
            if (int.TryParse(n, NumberStyles.Integer, CultureInfo.InvariantCulture, out num))
            {
                for (int i = 0; i < num; ++i)
                {
                    string key = reader.ReadLine();
                    string value = reader.ReadLine();
                    ulong k = 0uL;
                    if (ulong.TryParse(key, NumberStyles.Integer, CultureInfo.InvariantCulture, out k))
                    {
                        playerNameIndex.Add(k, value);
                    }
                }
            }
        }

        /// <summary>
        /// A name for an ID already present is ignored rather than replacing the stored one.
        /// </summary>
        public void AddName(CSteamID id, string name)
        {
            ulong uid = (ulong)id;
            string n;
            if (!playerNameIndex.TryGetValue(uid, out n))
            {
                playerNameIndex.Add(uid, name);
            }
        }

        public string GetName(CSteamID id)
        {
            string n;
            if (playerNameIndex.TryGetValue((ulong)id, out n))
            {
                return n;
            }
            return null;
        }
    }
}
