/*
 * Persists session statistics to statistics.txt at version 4: the local achievement collection,
 * kill counts per land, every actor's statistics and per-Steam-ID multiplayer achievement
 * collections. Load reads the sections in the order Save writes them, and reads the multiplayer
 * section only if data remains. Game code reports kills and achievements here. In multiplayer a
 * kill may be broadcast as an event, other actors' achievements go to the multiplayer layer, and
 * the server records each player's values by Steam ID. On a client, OnSessionLoaded swaps in the
 * collection saved for its own Steam ID.
 */
using System.Collections.Generic;
using System.IO;
using System;
using Quavetro.Game.Actors;
using Quavetro.Game.Session;
using Quavetro.Game.Players;
using Quavetro.Game.Base;
using Quavetro.Game.Utils;
using Quavetro.Game.Settings;
using Actor = Quavetro.Game.Actors.Actor;

namespace Quavetro.Game.Statistics
{
    public class StatisticManager : SessionData
    {
        public const string FileName = "statistics.txt";
        public const uint FileVersion = 4;

        private bool mDisposed;
        protected GameBalance mGameBalance;
        protected AchievmentCollection mAchievments = new AchievmentCollection();
        /// <summary>
        /// Kill counters keyed by Land cast to ushort. Only the four lands added in the constructor
        /// exist, and no other code here adds any.
        /// </summary>
        protected readonly System.Collections.Generic.Dictionary<ushort, KillData> mKillStats = new System.Collections.Generic.Dictionary<ushort, KillData>();
        protected readonly ActorStatistics mActorStatistics = new ActorStatistics();

        /// <summary>
        /// Per-player achievement collections keyed by Steam ID, filled by the server in
        /// UpdateMultiplayerAchievment and by Load.
        /// </summary>
        protected readonly System.Collections.Generic.Dictionary<ulong, AchievmentCollection> mMultiplayerAchievements = new System.Collections.Generic.Dictionary<ulong, AchievmentCollection>();

        public StatisticManager(GameBalance theGameBalance)
        {
            mGameBalance = theGameBalance;

            mKillStats.Add((ushort)Land.Siberia, new KillData());
            mKillStats.Add((ushort)Land.Stone, new KillData());
            mKillStats.Add((ushort)Land.Swamp, new KillData());
            mKillStats.Add((ushort)Land.Forest, new KillData());
        }

        public ActorStatistics ActorStatistics { get { return mActorStatistics; } }

        public GameBalance GameBalance { get { return mGameBalance; } }
        
        #region SessionData

        public override uint GetFileVersion() { return FileVersion; }

        public override string GetFileName() { return FileName; }

        public override void Expose()
        {
            base.Expose();
            mAchievments.Expose();

            if (!mDisposed)
                return;
            mDisposed = false;
            
        }

        /// <summary>
        /// Also disposes and drops every stored multiplayer collection, so they are gone until the
        /// next Load.
        /// </summary>
        public override void Dispose()
        {
            mAchievments.Dispose();

            foreach (var pair in mMultiplayerAchievements)
                pair.Value.Dispose();

            mMultiplayerAchievements.Clear();

            if (mDisposed)
                return;
            mDisposed = true;
        }

        #region AsyncGeneration

        public override System.Collections.IEnumerator AsyncGenerator()
        {
            yield return base.AsyncGenerator();
        }

        #endregion

        /// <summary>
        /// Layout: base data, local achievements, one block per kill-stat land, actor statistics,
        /// then a count line followed by a Steam ID line and a collection for each entry.
        /// </summary>
        public override void Save(StreamWriter theWriter)
        {
            base.Save(theWriter);
            mAchievments.Save(theWriter);
            foreach (var pair in mKillStats)
                pair.Value.Save(theWriter);

            mActorStatistics.Save(theWriter);

            // Save multiplayer achievments
            theWriter.WriteLine(mMultiplayerAchievements.Count);
            foreach (var pair in mMultiplayerAchievements)
            {
                theWriter.WriteLine(pair.Key.ToString());
                pair.Value.Save(theWriter);
            }
        }

        public override void Load(StreamReader theReader)
        {
            base.Load(theReader);
            mAchievments.Load(theReader);
            foreach (var pair in mKillStats)
                pair.Value.Load(theReader);

            // Must come before the actor-statistics load, because each ActorStatistic receives
            // this version and reads the old layout when it is below 3.
            mActorStatistics.FileVersion = mLoadedFileVersion;
            mActorStatistics.Load(theReader);

            if (!theReader.EndOfStream)
            {
                // Load multiplayer achievments
                int records;
                int.TryParse(theReader.ReadLine(), out records);
                for (int i=0; i<records; i++)
                {
                    string steamIdStr = theReader.ReadLine();
                    ulong steamId;

                    // Each loaded collection is exposed before it reads its data, the same way the
                    // collections made in UpdateMultiplayerAchievment are.
                    if (ulong.TryParse(steamIdStr, out steamId))
                    {
                        var achievments = new AchievmentCollection();
                        achievments.Expose();
                        achievments.Load(theReader);

                        mMultiplayerAchievements.Add(steamId, achievments);
                    }
                }
            }
        }

        public override void OnSessionLoaded(IGameSession theGameSession)
        {
            base.OnSessionLoaded(theGameSession);

            // Only a multiplayer client replaces its local achievements. The current collection is
            // disposed and the one saved under its Steam ID takes its place, while the dictionary
            // still holds that same collection too.
            if (theGameSession.IsMultiplayer && !theGameSession.Multiplayer.IsServer() )
            {
                var steamId = (ulong)theGameSession.Multiplayer.GetSteamID();

                if (mMultiplayerAchievements.ContainsKey(steamId))
                {
                    mAchievments.Dispose();
                    mAchievments = mMultiplayerAchievements[steamId];
                }
                else
                    UnityEngine.Debug.Log("Saved player achievements not found!");
            }
        }

        #endregion

        #region Functions

        /// <summary>
        /// In multiplayer, player is looked up as a multiplayer player id, and an unknown id
        /// records nothing. Otherwise the local player is used and player is ignored. sendEvent
        /// controls whether the kill is broadcast with this peer's network id.
        /// </summary>
        public void AddKill(CreatureType type, int player, bool sendEvent = true)
        {
            Player p;

            if (mGameSession.IsMultiplayer)
            {
                var playerData = mGameSession.Multiplayer.FindPlayer(player);

                if (playerData == null)
                    return;

                p = playerData.player;

                if (sendEvent)
                    mGameSession.Multiplayer.SendEvent(MultiplayerEvent.STATS_ADD_KILL, (int)type, mGameSession.Multiplayer.GetNetworkID(), 0, String.Empty);
            }
            else
                p = mGameSession.Actors.Player;

            var land = p.HomeLand;

            Kernel.GameBalance.Trophies.GetCreatureCount(type);

            KillData killData;

            // The kill goes to the player's home land. If that land has no counters, it goes to
            // the first other land in mKillStats the player owns, and it is dropped if there is
            // none. For example, a home land outside the four preset ones, with Swamp owned,
            // counts the kill under Swamp.
            if (mKillStats.TryGetValue((ushort)land, out killData))
                killData.AddKill(type);
            else
            {
                UnityEngine.Debug.Log("Kill stats not found " + land);

                foreach(var pair in mKillStats)
                    if (pair.Key != (int)land && p.OwnsLand(pair.Key))
                    {
                        killData = pair.Value;
                        killData.AddKill(type);
                        return;
                    }
            }
        }

        /// <summary>
        /// An unknown land is logged and reports 0.
        /// </summary>
        public int KillCount(Land theLand, CreatureType type)
        {
            KillData killData;
            if (mKillStats.TryGetValue((ushort)theLand, out killData))
                return killData.KillCount(type);

            UnityEngine.Debug.Log("Kill stats not found " + theLand);
            return 0;
        }

        /// <summary>
        /// Also clears the local player's Statistic when there is a local player.
        /// </summary>
        public void RemoveAllAchievments()
        {
            mAchievments.RemoveAll();

            var player = mGameSession.Actors.Player;
            if (player != null)
                player.Statistic.Clear();
        }

        public void RemoveAchievment(AchievmentType theType)
        {
            mAchievments.Remove(theType);
        }

        /// <summary>
        /// Only the local player's achievements are stored here. Other actors are passed to the
        /// multiplayer layer in a multiplayer session and ignored otherwise.
        /// </summary>
        public void AddAchievment(Actor theActor, AchievmentType type, int value = 1)
        {
            if (!ReferenceEquals(theActor, mGameSession.Actors.Player))
            {
                if(mGameSession.IsMultiplayer)
                    mGameSession.Multiplayer.AddAchievement(theActor, type, value);
                return;
            }

            UnityEngine.Debug.Log("Add to achievment " + type + " - " + value);

            mAchievments.Add(type, value);
        }

        /// <summary>
        /// Runs only on the server. Creates and exposes a collection for the player's Steam ID on
        /// first use, then sets the value, replacing the previous one rather than adding to it.
        /// </summary>
        public void UpdateMultiplayerAchievment(Actor player, AchievmentType type, int value)
        {
            if (mGameSession == null || !mGameSession.IsMultiplayer || !mGameSession.Multiplayer.IsServer())
                return;

            UnityEngine.Debug.LogFormat("Update achievment {0} {1} - {2}", player.Name, type, value);

            var steamId = (ulong)player.SteamID;

            if (!mMultiplayerAchievements.ContainsKey(steamId))
            {
                var achievments = new AchievmentCollection();
                achievments.Expose();
                mMultiplayerAchievements.Add(steamId, achievments);
            }

            mMultiplayerAchievements[steamId].SetValue(type, value);
        }
        
        public ActorStatistic CreateActorStatistic(int theActorStatId = ActorStatistic.InvalidId)
        {
            return mActorStatistics.AddActorStat(theActorStatId);
        }

        public ActorStatistic GetActorStatistic(int theActorStatId)
        {
            return mActorStatistics.Get(theActorStatId);
        }

        #endregion
    }
}
