/*
 * Keeps one Dungeon per entry in the game balance's dungeon settings, each keyed by its location
 * id, and loads and saves every dungeon to its own text file under the session directory. It also
 * runs an hourly earthquake clock: HourUpdate advances a counter, raises the warning event one
 * hour before the period ends and the quake event when the period is reached, and ReadData and
 * WriteData persist the counter and warning flag. Rock falls and chest refreshes run as coroutines
 * that handle one dungeon per frame, and a flag per job keeps a second one from being started
 * while the first runs. The four Get/Set data methods turn the dungeons and their fauna grid files
 * into strings and rebuild them from those strings.
 */
namespace Quavetro.Game.Dungeons
{
    using System;
    using System.Collections;
    using System.IO;
    using System.Text;

    using Engine.Storage;

    using Base;

    using Fauna;

    using Session;

    using Settings;

    using Utils;

    /// <summary>
    /// Менеджер подземелий
    /// </summary>
    public class DungeonManager : LocationContainer<Dungeon>
    {
        /// <summary>
        /// Signature shared by both earthquake events; the manager passes itself as the argument.
        /// </summary>
        public delegate void EventHandler(DungeonManager theManager);

        /// <summary>
        /// Поведение подземелий
        /// </summary>
        public DungeonBehaviour Behaviour;

        /// <summary>
        /// Время, прошедшее с последнего землетрясения
        /// </summary>
        private int mEarthQuakeTime;
        
        /// <summary>
        /// Set by EarthQuakeWarning, cleared by EarthQuake and Expose, and persisted with the
        /// counter.
        /// </summary>
        private bool mIsEarthQuakeWarning;
        
        /// <summary>
        /// Игровые данные
        /// </summary>
        private DungeonSettings mData;

        /// <summary>
        /// Backing delegate for EarthQuakeEvent; the custom accessors below control how handlers
        /// are added to it.
        /// </summary>
        private EventHandler mEarthQuakeEvent;
        
        private EventHandler mEarthQuakeWarningEvent;
        
        /// <summary>
        /// Настройки игровой механики
        /// </summary>
        private readonly GameBalance mGameBalance;

        /// <summary>
        /// Корутины
        /// </summary>
        private readonly Engine.Common.CoroutineManager mCoroutines;

        /// <summary>
        /// True while AsyncRefreshAllChest is running; RefreshAllChest checks it so it does not
        /// start a second refresh.
        /// </summary>
        private bool mRefreshChestCorutineRun;

        /// <summary>
        /// True while AsyncRockFall is running; RockFall checks it so it does not start a second
        /// pass.
        /// </summary>
        private bool mRockFallCorutineRun;

        public const string FileName = "Dungeons.txt";

        /// <summary>
        /// Version number that WriteData writes; ReadData stores the value it reads in
        /// mLoadedFileVersion instead.
        /// </summary>
        public uint FileVersion;

        public DungeonManager(GameBalance theGameBalance, Engine.Common.CoroutineManager theCoroutines)
            : base(FileName)
        {
            mGameBalance = theGameBalance;
            mCoroutines = theCoroutines;
        }

        /// <summary>
        /// Период землетресений
        /// </summary>
        public int EarthQuakePeriod { get { return Data != null ? mData.EarthQuakePeriod : int.MaxValue; } }

        public bool IsEarthQuakeWarning { get { return mIsEarthQuakeWarning; } }

        public DungeonSettings Data
        {
            get
            {
                // The settings are read from the balance on first use and cached until Dispose
                // clears them. While no balance is set this stays null and is retried on each
                // call, and EarthQuakePeriod then reports int.MaxValue.
                if (mData == null) mData = mGameBalance == null ? null : mGameBalance.Dungeons;

                return mData;
            }
        }

        /// <summary>
        /// Настройки игровой механики
        /// </summary>
        public GameBalance GameBalance { get { return mGameBalance; } }

        public event EventHandler EarthQuakeEvent
        {
            add
            {
                // Removing the handler before adding it means a handler subscribed twice is stored
                // once, so it runs only once per quake.
                mEarthQuakeEvent -= value;
                mEarthQuakeEvent += value;
            }

            remove
            {
                mEarthQuakeEvent -= value;
            }
        }

        public event EventHandler EarthQuakeWarningEvent
        {
            add
            {
                // Same remove-then-add pattern as EarthQuakeEvent, so repeated subscriptions do
                // not stack.
                mEarthQuakeWarningEvent -= value;
                mEarthQuakeWarningEvent += value;
            }

            remove
            {
                mEarthQuakeWarningEvent -= value;
            }
        }

        public override void Dispose()
        {
            // Dropping the cached settings makes the next Data access read them from the balance
            // again.
            mData = null;

            base.Dispose();
        }

        public override void Expose()
        {
            base.Expose();

            // Resets the quake clock after the base reset, so the next HourUpdate starts counting
            // from zero.
            mEarthQuakeTime = 0;
            mIsEarthQuakeWarning = false;
        }

        public override ushort GetUniqueItemId()
        {
            return GetUniqueItemId<Dungeon>(this);
        }

        public override ushort GetInvalidItemId()
        {
            // Dungeon ids are location values cast to ushort, and this value marks an id that is
            // not valid.
            return ushort.MaxValue;
        }

        public override IEnumerator AsyncGenerator()
        {
            yield return base.AsyncGenerator();
        }

        public override void ReadData(BlockReader reader)
        {
            // Fields must be read in the same order WriteData writes them: version, safe flag,
            // quake time, then warning flag.
            mLoadedFileVersion = reader.ReadUInt();
            ReadSafeFlag(reader);

            reader.TryRead(out mEarthQuakeTime);
            reader.TryRead(out mIsEarthQuakeWarning);
        }

        public override void WriteData(BlockWriter writer)
        {
            writer.Write(FileVersion);
            WriteSafeFlag(writer);

            writer.Write(mEarthQuakeTime);
            writer.Write(mIsEarthQuakeWarning);
        }

        public override void Load(StreamReader theReader)
        {
            ReadData(theReader, ' ');
        }

        public override void Save(StreamWriter theWriter)
        {
            WriteData(theWriter, ' ');
        }

        public override IEnumerator AsyncLoad()
        {
            // Does the same work as Load, but yields after each dungeon so loading is spread over
            // frames. Its file path is built from the Profiles directory.
            if (mGameSession == null || mGameSession.Profiles == null)
                yield break;

            if (string.IsNullOrEmpty(mGameSession.DirectoryPath))
                yield break;

            // Clearing first stops a repeated load from adding a second copy of each dungeon.
            Clear();

            DungeonSettings aSettings = mGameBalance.Dungeons;

            for (int anIndex = 0; anIndex < aSettings.Count; anIndex++)
            {
                var aDungeonData = aSettings[anIndex];
                var aDungeon = new Dungeon();

                var aPath = Engine.IO.PathEx.Combine(mGameSession.Profiles.DirectoryPath, aDungeonData.Location + ".txt");

                aDungeon.Load(aPath);
                ((Engine.Common.IOwnerId<ushort>)aDungeon).Id = (ushort)aDungeonData.Location;

                Add(aDungeon);

                yield return null;
            }

            yield return null;
        }

        public override bool Load()
        {
            // The base load always runs, even when this method then returns false because no
            // session or directory is set.
            base.Load();

            if (mGameSession == null)
                return false;

            string aUserDir = mGameSession.DirectoryPath;

            if (string.IsNullOrEmpty(aUserDir))
                return false;

            Clear();

            DungeonSettings aSettings = mGameBalance.Dungeons;

            for (int anIndex = 0; anIndex < aSettings.Count; anIndex++)
            {
                var aDungeonData = aSettings[anIndex];
                var aDungeon = new Dungeon();

                string aPath = Engine.IO.PathEx.Combine(aUserDir, aDungeonData.Location + ".txt");

                aDungeon.Load(aPath);
                ((Engine.Common.IOwnerId<ushort>)aDungeon).Id = (ushort)aDungeonData.Location;

                Add(aDungeon);
            }

            return true;
        }

        public override bool Save()
        {
            base.Save();

            if (mGameSession == null)
                return false;

            string aUserDir = mGameSession.DirectoryPath;

            if (string.IsNullOrEmpty(aUserDir))
                return false;

            int aCount = Count;

            // Index slots that hold no dungeon are skipped. Each remaining dungeon is written to a
            // file named after its location in the session directory.
            for (int anIndex = 0; anIndex < aCount; anIndex++)
            {
                var aDungeon = GetByIndex(anIndex);

                if (aDungeon == null)
                    continue;

                string aPath = Engine.IO.PathEx.Combine(aUserDir, aDungeon.Location + ".txt");

                aDungeon.Save(aPath);
            }

            return true;
        }

        public override void OnSessionLoaded(IGameSession theGameSession)
        {
            for (int anIndex = 0; anIndex < Count; anIndex++)
            {
                var aDungeon = GetByIndex(anIndex);

                if (aDungeon == null)
                    continue;

                // Runs only after every dungeon has been added, so each one first processes its
                // loaded data and then refreshes its state.
                aDungeon.ProcessData();
                aDungeon.UpdateDataState();
            }
        }

        /// <summary>
        /// Обновление
        /// </summary>
        /// <param name="theDelta">Дельта-тайм</param>
        public void Update(float theDelta)
        {
            for (int anIndex = 0; anIndex < Count; anIndex++)
            {
                var aDungeon = GetByIndex(anIndex);

                if (aDungeon == null)
                    continue;

                aDungeon.Update(theDelta);
            }
        }

        /// <summary>
        /// Событие сменые часа
        /// </summary>
        /// <param name="theDelta">В часах</param>
        public void HourUpdate(int theDelta)
        {
            // In a multiplayer session only the server advances the clock, so clients never raise
            // the events from here.
            if (mGameSession.IsMultiplayer && !mGameSession.Multiplayer.IsServer())
                return;

            // Запускаем процесс
            mEarthQuakeTime += theDelta;

            // An exact match is required. With a period of 24 and steps of one hour, the warning
            // fires at 23 and the quake at 24, after which the counter returns to 0. A two-hour
            // step from 22 to 24 skips the warning entirely.
            if (mEarthQuakeTime == EarthQuakePeriod - 1)
            {
                EarthQuakeWarning();
            }

            if (mEarthQuakeTime >= EarthQuakePeriod)
            {
                // Subtracting instead of resetting keeps any overshoot. With a period of 24, a
                // counter of 25 becomes 1.
                mEarthQuakeTime -= EarthQuakePeriod;
                EarthQuake();
            }
        }

        /// <summary>
        /// Предупреждение о начале землетресений
        /// </summary>
        public void EarthQuakeWarning()
        {
            mIsEarthQuakeWarning = true;

            if (mEarthQuakeWarningEvent != null)
                mEarthQuakeWarningEvent(this);
        }

        /// <summary>
        /// Начало землетресения
        /// </summary>
        public void EarthQuake()
        {
            mIsEarthQuakeWarning = false;

            if (mEarthQuakeEvent != null)
                mEarthQuakeEvent(this);
        }

        public void RockFall()
        {
            if (mRockFallCorutineRun)
                return;

            mCoroutines.Start(AsyncRockFall());
        }

        /// <summary>
        /// Handles one dungeon per frame. Count is read again on every pass, so dungeons added or
        /// removed during the run change how far it goes.
        /// </summary>
        public IEnumerator AsyncRockFall()
        {
            mRockFallCorutineRun = true;

            for (int anIndex = 0; anIndex < Count; anIndex++)
            {
                var aDungeon = GetByIndex(anIndex);

                if (aDungeon == null)
                    continue;

                aDungeon.RockFall();

                yield return null;
            }

            mRockFallCorutineRun = false;
        }

        public void RefreshAllChest()
        {
            if (mRefreshChestCorutineRun)
                return;

            mCoroutines.Start(AsyncRefreshAllChest());
        }

        /// <summary>
        /// Works the same way as AsyncRockFall, but refreshes chests and clears its own flag when
        /// it finishes.
        /// </summary>
        public IEnumerator AsyncRefreshAllChest()
        {
            mRefreshChestCorutineRun = true;

            for (int anIndex = 0; anIndex < Count; anIndex++)
            {
                var aDungeon = GetByIndex(anIndex);

                if (aDungeon == null)
                    continue;

                aDungeon.RefereshChests();

                yield return null;
            }

            mRefreshChestCorutineRun = false;
        }

        public string GetDungeonsData()
        {
            var aSB = new StringBuilder();

            for (int anIndex = 0; anIndex < Count; anIndex++)
            {
                // The separator is added before the null check, so an empty slot still takes a
                // position in the output. SetDungeonsData then pairs each piece with a settings
                // entry by its position.
                if (aSB.Length > 0)
                    aSB.Append("<nd>");

                var aDungeon = GetByIndex(anIndex);

                if (aDungeon == null)
                    continue;

                aSB.Append(aDungeon.GetData());
            }

            return aSB.ToString();
        }

        public void SetDungeonsData(string strData)
        {
            Clear();

            DungeonSettings aDungeonSettings = mGameBalance.Dungeons;
            string[] aDungeonDatas = strData.Split(new[] { "<nd>" }, StringSplitOptions.None);

            // Only as many dungeons are built as both lists allow. For example, 3 pieces and 5
            // settings entries give 3 dungeons, with ids taken from the first 3 entries.
            for (int anIndex = 0, aLength = Math.Min(aDungeonDatas.Length, aDungeonSettings.Count); anIndex < aLength; anIndex++)
            {
                var aDungeonData = aDungeonSettings[anIndex];
                var aDungeon = new Dungeon();

                aDungeon.SetData(aDungeonDatas[anIndex]);
                ((Engine.Common.IOwnerId<ushort>)aDungeon).Id = (ushort)aDungeonData.Location;

                Add(aDungeon);
            }
        }

        public Dungeon GetDungeon(ushort theLocation)
        {
            return Get(theLocation);
        }

        public Dungeon GetDungeon(Location theLocation)
        {
            return Get(theLocation);
        }

        public string GetGridData()
        {
            var aSB = new StringBuilder();

            if (!string.IsNullOrEmpty(mGameSession.DirectoryPath))
            {
                // The output is a dungeon count, then for each dungeon its location, a line count
                // and that many grid lines. For example, one grid file with lines a and b plus one
                // missing file gives "2", loc1, "2", a, b, loc2, "0". Without a session directory
                // the result is empty.
                aSB.AppendLine(Count.ToString());
                
                for (int anIndex = 0; anIndex < Count; anIndex++)
                {
                    var aDungeon = GetByIndex(anIndex);
                    var aGrid = new FaunaGrid { Location = aDungeon.Location };

                    var aPath = Engine.IO.PathEx.Combine(mGameSession.DirectoryPath, aGrid.FileName);

                    aSB.AppendLine(aDungeon.Location.ToString());

                    if (File.Exists(aPath))
                    {
                        StreamReader aReader = new StreamReader(aPath);
                        // Blank lines and line breaks are dropped here, so the count written next
                        // matches the lines that follow it.
                        string[] aLines = aReader.ReadToEnd().TrimEnd().Split(new char[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);

                        aSB.AppendLine(aLines.Length.ToString());

                        for (int aLineIndex = 0; aLineIndex < aLines.Length; aLineIndex++)
                            aSB.AppendLine(aLines[aLineIndex]);

                        aReader.Close();
                    }
                    else
                    {
                        aSB.AppendLine("0");
                    }
                }
            }

            return aSB.ToString();
        }

        public void SetGridData(string data)
        {
            if (!string.IsNullOrEmpty(mGameSession.DirectoryPath))
            {
                UTF8Encoding aEncoding = new UTF8Encoding();
                MemoryStream aStream = new MemoryStream(aEncoding.GetBytes(data));
                StreamReader aReader = new StreamReader(aStream);
                
                // Reads the layout that GetGridData produces. A count that is not a number makes
                // int.Parse throw.
                int aCount = int.Parse(aReader.ReadLine());

                for (int anIndex = 0; anIndex < aCount; anIndex++)
                {
                    string aLine = aReader.ReadLine();
                    var aGrid = new FaunaGrid { Location = Locations.Parse(aLine) };

					var aFilePath = Engine.IO.PathEx.Combine(mGameSession.DirectoryPath, aGrid.FileName);
                    int aLinesCount = int.Parse(aReader.ReadLine());

                    // Each listed grid file is created or overwritten with exactly the number of
                    // lines given for it.
                    StreamWriter aWriter = new StreamWriter(aFilePath);

                    for (int aLineIndex = 0; aLineIndex < aLinesCount; aLineIndex++)
                        aWriter.WriteLine(aReader.ReadLine());

                    aWriter.Close();
                }

            }
        }

        public bool CheckSafeFlagEx()
        {
            for (int anIndex = 0; anIndex < Count; anIndex++)
            {
                // Dungeons are looked up through the location table by index rather than by
                // container slot. Missing dungeons are ignored, and the first failed check returns
                // false.
                var aLocation = Locations.GetDungeonByIndex(anIndex);
                var aDungeon = GetDungeon(aLocation);

                if (aDungeon != null && !aDungeon.CheckSafeFlag())
                    return false;
            }

            return true;
        }
    }
}
