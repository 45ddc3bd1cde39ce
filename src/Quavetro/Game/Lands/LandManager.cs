/*
 * Keeps one LandGroup per Land value, from Siberia up to but not including Land.Count, in a
 * LandContainer stored under "Lands.txt". It relays each group's drought start and stop to
 * subscribers of its own events. Groups are created either during async generation or, on session
 * load, when the loaded file version is 0 and nothing was loaded. Relay handlers are attached in
 * OnSessionLoaded and detached in Dispose. GameUpdate passes the hour delta to every non-null
 * group.
 */
using System.Collections;
using Quavetro.Game.Base;
using Quavetro.Game.Session;
using Quavetro.Game.Utils;

namespace Quavetro.Game.Lands
{
    public class LandManager : LandContainer<LandGroup>
    {
        #region Constructor

        public LandManager(GameBalance theGameBalance, DayCycleManager theGameTimer) : base(LandManager.FileName)
        {
            mGameBalance = theGameBalance;

            Expose();
        }

        #endregion Constructor

        #region Properties

        public GameBalance GameBalance
        {
            get
            {
                return mGameBalance;
            }
        }

        #endregion Properties

        #region Fields

        protected readonly GameBalance mGameBalance;

        #endregion Fields

        #region Events

        public event LandEventHandler LandDroughtStartEvent
        {
            add
            {
                // Removing before adding makes subscription idempotent, so a handler added twice
                // still runs once per raised event.
                mLandDroughtStartEvent -= value;
                mLandDroughtStartEvent += value;
            }

            remove
            {
                mLandDroughtStartEvent -= value;
            }
        }

        public event LandEventHandler LandDroughtStopEvent
        {
            add
            {
                mLandDroughtStopEvent -= value;
                mLandDroughtStopEvent += value;
            }

            remove
            {
                mLandDroughtStopEvent -= value;
            }
        }

        #endregion Events

        #region Methods

        public override uint GetFileVersion()
        {
            return FileVersion;
        }

        public override string GetFileName()
        {
            return LandManager.FileName;
        }

        #region Cleanup

        public override void Dispose()
        {
            for (int i = Count - 1; i >= 0; --i)
            {
                LandGroup aLandGroup = GetByIndex(i);
                if (aLandGroup == null) continue;

                // Detaches the relay handlers attached in OnSessionLoaded, so the groups no longer
                // call back into this manager.
                aLandGroup.DroughtStartEvent -= OnLandDroughtStart;
                aLandGroup.DroughtStopEvent -= OnLandDroughtStop;
            }

            base.Dispose();
        }

        #endregion Cleanup

        #region Loading

        public override IEnumerator AsyncGenerator()
        {
            // Runs the base generator to completion first, then creates one group per Land,
            // yielding null after each creation.
            yield return base.AsyncGenerator();

            for (Land aLocation = Land.Siberia; aLocation < Land.Count; aLocation++)
            {
                Create(aLocation);

                yield return null;
            }
        }

        protected override void BeforeLoadItem(LandGroup theItem)
        {
            // Hands each group the version read from the file before that group loads its own
            // data.
            theItem.FileVersion = mLoadedFileVersion;
        }

        #endregion Loading

        public override void OnSessionLoaded(IGameSession theGameSession)
        {
            base.OnSessionLoaded(theGameSession);

            // Example: a session with no saved lands leaves mLoadedFileVersion at 0 and Count at
            // 0, so every land is created fresh. Because FileVersion is 1, the first test is
            // already implied by the third.
            if (mLoadedFileVersion != LandManager.FileVersion && Count == 0 && mLoadedFileVersion == 0)
            {
                for (Land aLocation = Land.Siberia; aLocation < Land.Count; aLocation++)
                    Create(aLocation);
            }

            for (int i = Count - 1; i >= 0; --i)
            {
                LandGroup aLandGroup = GetByIndex(i);
                if (aLandGroup == null) continue;

                // Runs after the creation block above, so freshly created groups are wired as well
                // as loaded ones.
                aLandGroup.DroughtStartEvent += OnLandDroughtStart;
                aLandGroup.DroughtStopEvent += OnLandDroughtStop;
            }
        }

        public void Update(float theDelta)
        {
        }

        public void GameUpdate(float theHourDelta)
        {
            for (int i = Count - 1; i >= 0; --i)
            {
                LandGroup aLandGroup = GetByIndex(i);
                if (aLandGroup == null) continue;

                aLandGroup.GameUpdate(theHourDelta);
            }
        }

        private void OnLandDroughtStart(LandGroup theLandGroup)
        {
            // The null check skips raising the event when nobody is subscribed. The manager passes
            // itself as the sender.
            if (mLandDroughtStartEvent != null)
                mLandDroughtStartEvent(this, theLandGroup);
        }

        private void OnLandDroughtStop(LandGroup theLandGroup)
        {
            if (mLandDroughtStopEvent != null)
                mLandDroughtStopEvent(this, theLandGroup);
        }

        #endregion Methods

        #region Constants

        public const string FileName = "Lands.txt";
        /// <summary>
        /// Returned by GetFileVersion and compared with the loaded version in OnSessionLoaded.
        /// </summary>
        public const uint FileVersion = 1;

        #endregion Constants

        #region Nested type: LandEventHandler

        /// <summary>
        /// Signature shared by both relay events: the raising manager and the group whose drought
        /// state changed.
        /// </summary>
        public delegate void LandEventHandler(LandManager theManager, LandGroup theLand);

        #endregion Nested type: LandEventHandler

        #region Fields

        protected LandEventHandler mLandDroughtStartEvent;
        protected LandEventHandler mLandDroughtStopEvent;

        #endregion Fields
    }
}
