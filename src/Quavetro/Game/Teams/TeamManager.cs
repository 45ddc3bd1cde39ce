/*
 * Keeps every team keyed by a ushort id and builds them during generation by grouping session
 * actors into one team per banner color. After a session loads, it upgrades data written under
 * older file versions and then resolves each team's story and journal links. It also answers
 * game-wide portal queries and kills the members of teams that did not finish the portal.
 */
using System.Collections;

using Engine.Common;
using Engine.Storage;

using Color = Quavetro.Game.Banner.Color;

using Quavetro.Game.Journals;
using Quavetro.Game.Packs;
using Quavetro.Game.Settings;
using Quavetro.Game.Session;
using Quavetro.Game.Traps;
using Quavetro.Game.Actors;
using Quavetro.Game.Stories;
using Quavetro.Game.Utils;

namespace Quavetro.Game.Teams
{
    public class TeamManager : Dictionary<ushort, Team>
    {
        /// <summary>
        /// FileVersion is compared with the loaded version in VersionConvertor to decide which
        /// upgrade steps run.
        /// </summary>
        public const string FileName    = "Teams.txt";
        public const uint   FileVersion = 2;

        //Variables(16)---------------------------------------------------------
        //instances
        private readonly GameBalance mGameBalance;

        //properties
        public TeamManager(GameBalance theGameBalance)
        {
            mGameBalance = theGameBalance;
        }

        //Properties------------------------------------------------------------
        #region Public properties
        public GameBalance GameBalance
        {
            get
            {
                return mGameBalance;
            }
        }

        /// <summary>
        /// True as soon as any team has reached AsgardPortalState.Finished; false when there are no
        /// teams.
        /// </summary>
        public bool IsPortalFinished
        {
            get
            {
                foreach(Team team in this)
                {
                    if (team.IsPortalFinished)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        #endregion//Public properties

        //Public methods--------------------------------------------------------
        public override ushort GetInvalidItemId()
        {
            return Team.InvalidId;
        }

        /// <summary>
        /// Probes upward from Count and wraps modulo 65535, so InvalidId is never produced. For
        /// example, with ids {0,1,3} and a Count of 3, the probe tries 3 (taken) and then returns
        /// 4. It returns InvalidId only when all 65535 ids are in use.
        /// </summary>
        public override ushort GetUniqueItemId()
        {
            for(int i = 0; i < ushort.MaxValue; ++i)
            {
                int aId = Count + i;
                while(aId >= ushort.MaxValue)
                {
                    aId -= ushort.MaxValue;
                }
                if(Contains((ushort)aId) == false)
                {
                    return (ushort)aId;
                }
            }

            return GetInvalidItemId();
        }

        public override string GetFileName()
        {
            return FileName;
        }

        public override uint GetFileVersion()
        {
            return FileVersion;
        }

        /// <summary>
        /// After the base step, each session actor joins the team of its banner color, and the team
        /// is created on the first actor with that color. CreateMember ignores an actor that is
        /// already a member.
        /// </summary>
        public override IEnumerator AsyncGenerator()
        {
            yield return base.AsyncGenerator();

            foreach(var actor in mGameSession.Actors)
            {
                Team theTeam = Find(actor.BannerColor) ?? CreateTeam(actor.BannerColor);

                theTeam.CreateMember(actor);
            }
        }

        /// <summary>
        /// Conversion runs before UpdateLinks, so any storages it creates and any tellers it adds
        /// exist before the links are re-resolved.
        /// </summary>
        public override void OnSessionLoaded(IGameSession theGameSession)
        {
            base.OnSessionLoaded(theGameSession);

            VersionConvertor();
            UpdateLinks();
        }

        /// <summary>
        /// Linear scan that returns the first team with this banner color, or null.
        /// </summary>
        public Team Find(Color theBannerColor)
        {
            foreach(var team in this)
            {
                if (team.BannerColor == theBannerColor)
                {
                    return team;
                }
            }

            return null;
        }

        /// <summary>
        /// Each new team gets a Team-type story line, a journal, a prize storage filled from the
        /// balance and an empty quest storage. The storage calls reach GameSession through the
        /// team's own parent link, not through this manager.
        /// </summary>
        public Team CreateTeam(Color theBannerColor)
        {
            Team theTeam = new Team();
            Add(theTeam);
            theTeam.BannerColor = theBannerColor;

            //story
            {
                StoryLine theStoryLine = mGameSession.Stories.CreateStoryLine(StoryType.Team);
                theTeam.StoryLineId = theStoryLine.Id;
            }

            //journal
            {
                Journal theJournal = mGameSession.Journals.CreateJournal();
                theTeam.JournalId  = theJournal.Id;
            }

            //storage
            {
                theTeam.CreatPrizeStorage();
                theTeam.CreateQuestStorage();
            }
            return theTeam;
        }

        public void Update(float theDelta)
        {
        }
        #region private methods
        /// <summary>
        /// Version 0 data may lack prize storages, which are created here. Because the check is
        /// &lt;= 2 and FileVersion is 2, missing story tellers are re-created on every load.
        /// </summary>
        private void VersionConvertor()
        {
            if(mLoadedFileVersion == 0)
            {
                foreach(var team in this)
                {
                    if(team.PrizeStorageId == Team.InvalidId)
                    {
                        team.CreatPrizeStorage();
                    }
                }
            }

            if(mLoadedFileVersion <= 2)
            {
                foreach (var team in this)
                {
                    bool anEmpty = true;
                    // anEmpty stays true when the leader or its actor is missing; otherwise it
                    // takes the leader's HomeLandVisited flag.
                    TeamMember aLeader = team[0];
                    if(aLeader != null && aLeader.Actor != null)
                    {
                        anEmpty = aLeader.Actor.HomeLandVisited;
                    }

                    StoryLine theStory = team.StoryLine;
                    if(theStory != null)
                    {
                        theStory.CreateMissingTellers(StoryType.Team, anEmpty);
                    }
                }
            }
        }

        public void UpdateLinks()
        {
            foreach(Team team in this)
            {
                team.UpdateLinks();
            }
        }

        /// <summary>
        /// Returns the largest number of empty prize-storage cells among all teams. For example,
        /// teams with 2 and 5 empty cells give 5; no teams give 0.
        /// </summary>
        public int GetCreaturesLevel()
        {
            int aLevel = 0;
            foreach(Team theTeam in this)
            {
                int aCreatureCount = theTeam.PrizeStorage.GetEmptyCellCount();
                if (aCreatureCount > aLevel)
                {
                    aLevel = aCreatureCount;
                }
            }
            return aLevel;
        }

        /// <summary>
        /// Every team whose portal state is not Finished, including Open, has all of its members
        /// killed.
        /// </summary>
        public void KillLoserTeams()
        {
            foreach(Team theTeam in this)
            {
                if (theTeam.PortalState != Team.AsgardPortalState.Finished)
                {
                    theTeam.KillMembers();
                }
            }
        }
        #endregion
    }
}//Quavetro.Game
