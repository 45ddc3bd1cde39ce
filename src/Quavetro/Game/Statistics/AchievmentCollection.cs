/*
 * Owns one progress counter per achievement type and keeps them in step with the multiplayer
 * session and Steam user stats. Add is the main path: it raises a local counter and forwards the
 * new total to multiplayer. It then raises the matching Steam stat if that stat is lower, and
 * unlocks the Steam achievement once the threshold from GameBalance is reached. Remove and
 * RemoveAll zero counters locally and clear them on Steam, while SetValue changes only the local
 * value.
 */
using System.Collections.Generic;
using System.IO;

using Engine.Storage;

using Quavetro.Game.Settings;

using Steamworks;

namespace Quavetro.Game.Statistics
{
	public class AchievmentCollection : DataBlock
	{
        readonly Dictionary<int, Achievment> mAchievments = new Dictionary<int, Achievment>();
        
		public AchievmentCollection ()
		{
            // Every integer from ID_6001 up to but not including MAX gets an entry, so Get returns
            // null only for values outside that range.
            for (AchievmentType type = AchievmentType.ID_6001; (int)type < (int)AchievmentType.MAX; type++)
            {
                mAchievments.Add((int)type, new Achievment(type));
            }
		}

        private bool mDisposed = false;

		public void Expose()
        {
            if (!mDisposed)
                return;

            mDisposed = false;

            foreach (Achievment ach in mAchievments.Values)
            {
                ach.value = 0;
            }
        }

        public void Dispose()
        {
            if (mDisposed)
                return;

            mDisposed = true;

        }

		public void Reset()
        {
            Dispose();
            Expose();
        }

		public override void Load (StreamReader theReader)
		{
            // Entries are read in dictionary enumeration order, which must match the order in
            // which Save wrote them.
            foreach (var kvp in mAchievments)
            {
                kvp.Value.Load( theReader );
            }
		}

		public override void Save (StreamWriter theWriter)
		{
            foreach (var kvp in mAchievments)
            {
                kvp.Value.Save( theWriter );
            }
		}

        public Achievment Get( AchievmentType theType )
        {
            Achievment ach;
            mAchievments.TryGetValue( (int)theType, out ach );
            return ach;
        }

        public void Add( AchievmentType theType, int theValue = 1 )
        {
            Achievment ach = Get(theType);
            if (ach == null)
                return;

            ach.value += theValue;
            // The multiplayer session receives the new total, not the increment.
            if (Kernel.GameSession.IsMultiplayer) Kernel.GameSession.Multiplayer.UpdateAchievment(theType, ach.value);
            var data = Kernel.GameBalance.Achievments.GetAchievmentData(theType);
        
            if (SteamManager.Initialized) 
            {
                int statValue;
                // Both branches produce the type name with an "s" appended, for example ID_6001s.
                string strStatType = theType == AchievmentType.ID_6001 ? "ID_6001s" : theType.ToString() + "s";

                if (SteamUserStats.GetStat(strStatType, out statValue))
                {
                    // The Steam stat only moves upward: a local total at or below the stored stat
                    // leaves it unchanged.
                    if(ach.value > statValue)
                    {
                        statValue = ach.value;
                        SteamUserStats.SetStat(strStatType, statValue);
                        SteamUserStats.GetStat(strStatType, out statValue);
                    }
                }

                bool earned;
                // Unlocks the achievement once the total reaches the threshold from GameBalance,
                // but only if Steam reports it as not yet earned.
                if(ach.value >= data.value && SteamUserStats.GetAchievement(theType.ToString(), out earned) )
                {
                    if (!earned)
                    {
                        SteamUserStats.SetAchievement(theType.ToString());
                    }                       
                }

                // Stats are stored on every Add while Steam is initialized, whether or not
                // anything changed.
                SteamUserStats.StoreStats();
            }
        }

        public void SetValue(AchievmentType type, int value)
        {
            Achievment ach = Get(type);
            if (ach == null)
                return;

            // Sets only the local counter; neither multiplayer nor Steam is told of the change.
            ach.value = value;
        }

        public void RemoveAll()
        {

            // Zeroes only the types listed in the GameBalance achievement data. It then resets all
            // Steam stats, and through the true argument the achievements as well.
            foreach (AchievmentData data in Kernel.GameBalance.Achievments.data)
            {
                Achievment ach = Get(data.type);
                if (ach != null)
                    ach.value = 0;
            }

            if (SteamManager.Initialized)
            {
                SteamUserStats.ResetAllStats(true);
                SteamUserStats.StoreStats();
            }
        }

        public void Remove(AchievmentType theType)
        {
            Achievment ach = Get(theType);
            if (ach != null)
                ach.value = 0;

            if (SteamManager.Initialized)
            {
                // Clears the Steam achievement but leaves its stat counter as stored.
                SteamUserStats.ClearAchievement(theType.ToString());
                SteamUserStats.StoreStats();
            }
        }
	}
}
