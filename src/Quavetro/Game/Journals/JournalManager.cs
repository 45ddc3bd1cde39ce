/*
 * Owns the journals keyed by ushort ids and holds the game balance that each journal reads through
 * its Parent. It names the save file and its version, hands out journal ids, and ticks every
 * journal on Update.
 */
using System.Collections.Generic;
using Quavetro.Game.Session;
using Quavetro.Game.Utils;
using System.Collections;

namespace Quavetro.Game.Journals
{
    public class JournalManager : Quavetro.Game.Session.Dictionary<ushort, Journal>
    {
        public const string FileName = "Journals.txt";
        public const uint FileVersion = 0;
        public const int Period = 2;

        private readonly GameBalance mGameBalance;

        public JournalManager(GameBalance theGameBalance, SceneLoader theSceneLoader)
        {
            mGameBalance = theGameBalance;
            Expose();
        }

        public GameBalance GameBalance
        {
            get { return mGameBalance; }
        }

        public override uint GetFileVersion()
        {
            return FileVersion;
        }

        public override string GetFileName()
        {
            return FileName;
        }

        public override ushort GetUniqueItemId()
        {
            // Uses the same wrapping search as Journal's record ids but below ushort.MaxValue,
            // which is Journal.InvalidId. With journals 0 and 1, Count is 2 and 2 is returned; if
            // all ids are taken the invalid id comes back.
            for (int i = 0; i < (int)ushort.MaxValue; ++i)
            {
                int index = Count + i;
                while (index >= (int)ushort.MaxValue)
                {
                    index -= (int)ushort.MaxValue;
                }
                if (!Contains((ushort)index))
                {
                    return (ushort)index;
                }
            }
            return GetInvalidItemId();
        }

        public override ushort GetInvalidItemId()
        {
            return Journal.InvalidId;
        }

        public override void Expose()
        {
            base.Expose();
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        public override IEnumerator AsyncGenerator()
        {
            yield return base.AsyncGenerator();
        }

        public void Update(float theDelta)
        {
            foreach (Journal aJournal in this)
            {
                aJournal.Update(theDelta);
            }
        }

        public Journal CreateJournal()
        {
            Journal aNewJournal = new Journal();
            ((Engine.Common.IOwnerId<ushort>)aNewJournal).Id = GetUniqueItemId();
            Add(aNewJournal);
            return aNewJournal;
        }
    }
}
