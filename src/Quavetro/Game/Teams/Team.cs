/*
 * Models one team as a persisted list of members, plus id links to a story line, a journal, a
 * prize storage and a quest storage. Each link keeps a ushort id, which is saved, and a cached
 * object, which is resolved lazily. The Update* methods re-fetch the object from the game session
 * only when the cached object's Id differs from the stored id. The session is reached through the
 * parent TeamManager, so the team must have a parent before any lookup can succeed. Urgent story
 * events become journal records and member letters, and expired journal records impose ultimatum
 * sanctions. A fragment list tracks assembly of the portal and moves its state to Open at the
 * fragment cap.
 */
using System;
using System.Collections.Generic;

using Color = Quavetro.Game.Banner.Color;

using Engine.Common;
using Engine.Storage;

using Quavetro.Game.Actors;
using Quavetro.Game.Base;
using Quavetro.Game.Items;
using Quavetro.Game.Journals;
using Quavetro.Game.MailBoxes;
using Quavetro.Game.Players;
using Quavetro.Game.Settings;
using Quavetro.Game.Stories;
using Quavetro.Game.Storages;
using Quavetro.Game.Utils;
using Actor = Quavetro.Game.Actors.Actor;

namespace Quavetro.Game.Teams
{
    /// <summary>
    /// Members are stored in the base list, and the team reaches the session and balance only
    /// through mParent, which is set via IChild.Parent.
    /// </summary>
    public class Team : Engine.Storage.Collections.List<TeamMember>, IOwnerId<ushort>, IChild
    {
        /// <summary>
        /// Assembling is the first member, so a new team's mPortalState starts there; only
        /// ActivatePortalFragment moves it to Open automatically.
        /// </summary>
        public enum AsgardPortalState
        {
            Assembling,
            Open,
            Finished
        }
        public delegate void PortalFragmentActivationHandler(string theItemId);
        /// <summary>
        /// The quest storage has 40 cells laid out in 8 columns, which gives 5 rows; both values
        /// are applied in CreateQuestStorage.
        /// </summary>
        public static readonly int QuestStorageSize   = 40;
        public static readonly int QuestStorageColumn = 8;

        /// <summary>
        /// IsPortalAssembled tests for exactly this count. ActivatePortalFragment skips duplicate
        /// ids, so each new id raises the count by one.
        /// </summary>
        public const int PortalFragmentCountMax = 22;
        /// <summary>
        /// Equals ushort.MaxValue and marks an unset link in every id field.
        /// TeamManager.GetUniqueItemId wraps below it, so it only returns this value on failure.
        /// </summary>
        public const ushort InvalidId = 65535;

        //Variables(16)---------------------------------------------------------
        private TeamManager mParent;

        //ports
        private ushort mId                  = InvalidId;
        /// <summary>
        /// Each link below is an id that is persisted, paired with a cached object that is not
        /// persisted and is resolved from the session on demand.
        /// </summary>
        private Color mBannerColor          = Color.Undefined;
        private ushort mStoryLineId         = InvalidId;
        private StoryLine mStoryLine;
        private ushort mJournalId           = InvalidId;
        private Journal mJournal;
        private ushort mPrizeStorageId      = InvalidId;
        private Storage mPrizeStorage;
        private ushort mQuestStorageId      = InvalidId;
        private Storage mQuestStorage;
        /// <summary>
        /// Holds the item ids of activated fragments, with no duplicates when they are added
        /// through ActivatePortalFragment.
        /// </summary>
        private List<string> mPortalFragmentIds = new List<string>();
        private PortalFragmentActivationHandler mOnPortalFragmentActivate;

        private AsgardPortalState mPortalState;
        //Constructors and Destructor-------------------------------------------
        public Team() { }

        object IChild.Parent
        {
            get
            {
                return mParent;
            }
            set
            {
                // The as cast leaves mParent null for any object that is not a TeamManager, and
                // then GameSession and GameBalance both return null.
                mParent = value as TeamManager;
            }
        }

        ushort IOwnerId<ushort>.Id
        {
            get
            {
                return mId;
            }
            set
            {
                mId = value;
            }
        }
        //Public Handlers-------------------------------------------------------
        #region Events
        #region PortalFragmentActivate Event
        public event PortalFragmentActivationHandler OnPortalFragmentActivate
        {
            add
            {
                // Removing first means the same handler is never subscribed twice; removing a
                // delegate that is not present leaves the list unchanged.
                mOnPortalFragmentActivate -= value;
                mOnPortalFragmentActivate += value;
            }
            remove
            {
                mOnPortalFragmentActivate -= value;
            }
        }
        #endregion
        #endregion
        //Properties------------------------------------------------------------
        #region Public properties
        public ushort Id
        {
            get
            {
                return mId;
            }
        }

        public Color BannerColor
        {
            get
            {
                return mBannerColor;
            }

            set
            {
                mBannerColor = value;
            }
        }

        public ushort StoryLineId
        {
            get
            {
                return mStoryLineId;
            }

            set
            {
                mStoryLineId = value;
            }
        }

        /// <summary>
        /// Resolves on every read, so a changed StoryLineId takes effect here; the value is null
        /// while no session is reachable.
        /// </summary>
        public StoryLine StoryLine
        {
            get
            {
                UpdateStoryLine();
                return mStoryLine;
            }
        }

        public ushort JournalId
        {
            get
            {
                return mJournalId;
            }

            set
            {
                mJournalId = value;
            }
        }

        public Journal Journal
        {
            get
            {
                UpdateJournal();
                return mJournal;
            }
        }

        public ushort PrizeStorageId
        {
            get
            {
                return mPrizeStorageId;
            }

            set
            {
                mPrizeStorageId = value;
            }
        }

        public Storage PrizeStorage
        {
            get
            {
                UpdatePrizeStorage();
                return mPrizeStorage;
            }
        }

        public ushort QuestStorageId
        {
            get
            {
                return mQuestStorageId;
            }

            set
            {
                mQuestStorageId = value;
            }
        }

        public Storage QuestStorage
        {
            get
            {
                UpdateQuestStorage();
                return mQuestStorage;
            }
        }

        public TeamManager Parent
        {
            get
            {
                return mParent;
            }
        }

        public Quavetro.Game.Session.IGameSession GameSession
        {
            get
            {
                return mParent != null ? mParent.GameSession : null;
            }
        }

        public GameBalance GameBalance
        {
            get
            {
                return mParent != null ? mParent.GameBalance : null;
            }
        }

        /// <summary>
        /// Counts activated fragments only; fragments that members merely carry as items are not
        /// counted (see IsPortalFragmentFound).
        /// </summary>
        public int PortalFragmentCount
        {
            get
            {
                return mPortalFragmentIds.Count;
            }
        }

        public List<string> PortalFragmentIds
        {
            get
            {
                return mPortalFragmentIds;
            }
        }

        public bool IsPortalAssembled
        {
            get
            {
                return mPortalFragmentIds.Count == PortalFragmentCountMax;
            }
        }

        public bool IsPortalFinished
        {
            get
            {
                return mPortalState == AsgardPortalState.Finished;
            }
        }

        public AsgardPortalState PortalState
        {
            get
            {
                return mPortalState;
            }

            set
            {
                mPortalState = value;
            }
        }

        /// <summary>
        /// Sums the experience level of every member whose actor resolves, and members without one
        /// add 0. For example, actors at levels 3, 5 and 7 give 15.
        /// </summary>
        public int Level
        {
            get
            {
                int aLevel = 0;
                foreach(TeamMember theMember in this)
                {
                    if(theMember.Actor == null)
                    {
                        continue;
                    }

                    aLevel += theMember.Actor.Experience.Level;
                }

                return aLevel;
            }
        }

        /// <summary>
        /// Takes the home land of the first member whose actor resolves, on the assumption that
        /// members share it; it returns Land.Unknown for an empty team.
        /// </summary>
        public Land HomeLand
        {
            get
            {
                foreach(TeamMember aMember in this)
                {
                    if(aMember.Actor == null)
                    {
                        continue;
                    }

                    return aMember.Actor.HomeLand;
                }

                return Land.Unknown;
            }
        }
        #endregion//Public properties

        //Public methods--------------------------------------------------------
        public override void Dispose()
        {
            // Clears only the cached story line and journal; the ids remain, so a later property
            // read can resolve them again.
            base.Dispose();
            mStoryLine = null;
            mJournal   = null;
        }

        public override void ReadData(BlockReader reader)
        {
            // Cleared before reading so that fragments from the previous state don't survive a
            // reload.
            mPortalFragmentIds.Clear();
            base.ReadData(reader);
            // The read order must mirror WriteData field for field, or every later value is read
            // into the wrong field.
            reader.TryRead(out mId);
            reader.TryReadEnum(out mBannerColor);
            reader.TryRead(out mStoryLineId);
            reader.TryRead(out mJournalId);
            reader.TryRead(out mPrizeStorageId);
            reader.TryRead(out mQuestStorageId);
            {
                reader.TryRead(mPortalFragmentIds);
                reader.TryReadEnum(out mPortalState);
                // Drops null or empty ids that came from the stream so they don't count toward
                // PortalFragmentCountMax.
                mPortalFragmentIds.RemoveAll(string.IsNullOrEmpty);
            }
        }

        public override void WriteData(BlockWriter writer)
        {
            base.WriteData(writer);
            writer.Write(mId);
            writer.Write(mBannerColor);
            writer.Write(mStoryLineId);
            writer.Write(mJournalId);
            writer.Write(mPrizeStorageId);
            writer.Write(mQuestStorageId);
            {
                writer.WriteArray(mPortalFragmentIds);
                writer.Write(mPortalState);
            }
        }
        /// <summary>
        /// Returns true if the fragment is already activated, or if any member's actor holds at
        /// least one item with that id.
        /// </summary>
        public bool IsPortalFragmentFound(string fragmentId)
        {
            //если фрагмент уже собран, то альтернативный проход через предметы больше не идет.
            if(mPortalFragmentIds.IndexOf(fragmentId) != -1)
            {
                return true;
            }
            foreach(TeamMember aMember in this)
            {
                Actor theActor = aMember.Actor;
                if(theActor != null && theActor.GetItemCountEx(fragmentId) > 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Rejects an actor that is already a member by matching ActorId. Otherwise it adds a new
        /// member and points the actor's TeamId back at this team, so both sides link.
        /// </summary>
        public bool CreateMember(Actor theActor)
        {
            TeamMember aMember = mItems.Find(delegate (TeamMember theMember) { return theMember.ActorId == theActor.Id; });
            if(aMember != null)
            {
                return false;
            }

            aMember = new TeamMember();
            Add(aMember);
            aMember.ActorId = theActor.Id;
            theActor.TeamId = mId;
            return true;
        }

        /// <summary>
        /// Needs both GameSession and GameBalance through the parent. The new storage is sized to
        /// exactly the number of prize packs before they are added, and its id replaces any earlier
        /// one.
        /// </summary>
        public void CreatPrizeStorage()
        {
            mPrizeStorage   = GameSession.Storages.CreateStorage();
            mPrizeStorageId = mPrizeStorage.Id;

            Engine.Storage.Collections.List<ItemPack> thePrizes = GameBalance.Teams.PrizeCollection;
            mPrizeStorage.Resize(thePrizes.Count);
            mPrizeStorage.AddItems(thePrizes);
        }

        /// <summary>
        /// Creates a fresh storage and stores its id, then applies the fixed 40-cell, 8-column
        /// layout; the storage starts without items.
        /// </summary>
        public void CreateQuestStorage()
        {
            mQuestStorage   = GameSession.Storages.CreateStorage();
            mQuestStorageId = mQuestStorage.Id;

            mQuestStorage.Resize(QuestStorageSize);
            mQuestStorage.ColumnCount = QuestStorageColumn;
        }

        /// <summary>
        /// Keeps the cached story line when its Id still matches. On a switch it unsubscribes from
        /// the old line before subscribing to the new one, so teller events arrive from one story
        /// only.
        /// </summary>
        public void UpdateStoryLine()
        {
            var aGameSession = GameSession;
            if(aGameSession == null)
            {
                return;
            }

            if(mStoryLine != null && mStoryLine.Id == mStoryLineId)
            {
                return;
            }

            if(mStoryLine != null)
            {
                mStoryLine.TellerEvent -= OnStoryTellerEvent;
            }

            mStoryLine = aGameSession.Stories.Get(mStoryLineId);

            if(mStoryLine != null)
            {
                mStoryLine.TellerEvent += OnStoryTellerEvent;
            }
        }

        /// <summary>
        /// Follows the same pattern as UpdateStoryLine for the journal's RecordExpiredEvent, but it
        /// checks the cache before the session.
        /// </summary>
        public void UpdateJournal()
        {
            if(mJournal != null && mJournal.Id == mJournalId)
            {
                return;
            }

            var aGameSession = GameSession;
            if(aGameSession == null)
            {
                return;
            }

            if(mJournal != null)
            {
                mJournal.RecordExpiredEvent -= OnJournalRecordExpired;
            }

            mJournal = aGameSession.Journals.Get(mJournalId);

            if(mJournal != null)
            {
                mJournal.RecordExpiredEvent += OnJournalRecordExpired;
            }
        }

        /// <summary>
        /// With no session reachable, the cache is set to null rather than kept.
        /// </summary>
        public void UpdatePrizeStorage()
        {
            if(mPrizeStorage != null && mPrizeStorage.Id == mPrizeStorageId)
            {
                return;
            }

            Quavetro.Game.Session.IGameSession g = GameSession;
            mPrizeStorage = g != null ? g.Storages.GetStorage(mPrizeStorageId) : null;
        }

        public void UpdateQuestStorage()
        {
            if(mQuestStorage != null && mQuestStorage.Id == mQuestStorageId)
            {
                return;
            }

            Quavetro.Game.Session.IGameSession g = GameSession;
            mQuestStorage = g != null ? g.Storages.GetStorage(mQuestStorageId) : null;
        }

        /// <summary>
        /// Only urgent events are handled. Storable events are also written to the journal. Every
        /// member whose actor has a mailbox gets a letter, which is marked when the message is a
        /// comment or when the event is not storable.
        /// </summary>
        private void OnStoryTellerEvent(StoryTeller theTeller, KeyEvent theKeyEvent)
        {
            if(theKeyEvent.Urgent == false)
            {
                return;
            }

            // Reading the Journal property resolves the journal first, which is why mJournal can
            // be used directly on the next line.
            if(Journal != null && theKeyEvent.Storable)
            {
                mJournal.CreateRecord(theKeyEvent.MessageId, theTeller);
            }

            foreach(TeamMember aMember in this)
            {
                if(aMember.Actor == null || aMember.Actor.MailBox == null)
                {
                    continue;
                }

                Letter theLetter = aMember.Actor.MailBox.CreateLetter(theKeyEvent.MessageId);
                theLetter.Mark = theKeyEvent.Message.Type == StoryMarkType.Comment || theKeyEvent.Storable == false;
            }
        }

        /// <summary>
        /// An expired record triggers its ultimatum sanction, if the message is an ultimatum, and
        /// then the story continues from that record's message id.
        /// </summary>
        private void OnJournalRecordExpired(Journal theJournal, Record theRecord)
        {
            // A message that is not an UltimatumMessage arrives as null, and ImposeSanction then
            // returns false without acting.
            ImposeSanction(theRecord.Message as UltimatumMessage);
            if(StoryLine != null)
            {
                mStoryLine.ContinueStory(theRecord.MessageId);
            }
        }
        #region Public methods
        /// <summary>
        /// Resolves only the story line and journal links, which carry event subscriptions; the
        /// storages resolve when their properties are read.
        /// </summary>
        public void UpdateLinks()
        {
            UpdateStoryLine();
            UpdateJournal();
        }
        #endregion
        #region Sanctions
        /// <summary>
        /// Returns true for the four handled ultimatum types even when nothing could be applied,
        /// for example when the team has no leader. It returns false for null and for any other
        /// type.
        /// </summary>
        public bool ImposeSanction(UltimatumMessage theUltimatum)
        {
            if(theUltimatum == null)
            {
                return false;
            }

            switch(theUltimatum.UltimatumType)
            {
                case UltimatumType.SkeletonAttack:
                    {
                        // The leader is the first member in the list; with no members or no
                        // resolvable actor, the troop is not created.
                        Actor aLeader = Count > 0 ? mItems[0].Actor : null;
                        if(aLeader != null)
                        {
                            GameSession.Fauna.CreateTemporaryTroop(aLeader.HomeLocation, 6, theUltimatum.Data);
                        }
                    }
                    return true;
                case UltimatumType.DeathPrice:
                    {
                        foreach(var member in this)
                        {
                            Player player = member.Actor as Player;
                            if(player == null)
                            {
                                continue;
                            }
                            // The bonus is added to every Player member. In multiplayer, the
                            // resulting AdditionDeathCost total is sent for that player's pawn,
                            // not the increment.
                            player.AddDeathCost(theUltimatum.Value);
                            if(GameSession.IsMultiplayer)
                            {
                                GameSession.Multiplayer.SendEvent(MultiplayerEvent.PLAYER_SET_DEATH_COST, player.AdditionDeathCost, GameSession.Multiplayer.FindPawn(player).networkID, 0, string.Empty);
                            }
                        }

                    }
                    return true;
                case UltimatumType.Drought:
                    {
                        Actor aLeader = Count > 0 ? mItems[0].Actor : null;
                        if(aLeader != null)
                        {
                            // The drought is started on the leader's home land, looked up in the
                            // session's lands; nothing happens if the land or the leader is
                            // missing.
                            var territory = GameSession.Lands.Get(aLeader.HomeLand);
                            if(territory != null)
                            {
                                territory.StartDrought();
                            }
                        }
                    }
                    return true;
                case UltimatumType.ShopPrice:
                    {
                        foreach(var member in this)
                        {
                            Player player = member.Actor as Player;
                            if(player == null)
                            {
                                continue;
                            }
                            // Mirrors DeathPrice: each Player member gets the bonus, and
                            // multiplayer broadcasts the resulting ShopPriceBonus.
                            player.AddShopPriceBonus(theUltimatum.Value);
                            if(GameSession.IsMultiplayer)
                            {
                                GameSession.Multiplayer.SendEvent(MultiplayerEvent.PLAYER_SET_SHOP_BONUS, player.ShopPriceBonus, GameSession.Multiplayer.FindPawn(player).networkID, 0, string.Empty);
                            }
                        }
                    }
                    return true;
            }

            return false;
        }
        #endregion//Sanctions
        #region assembling portal
        /// <summary>
        /// Empties the fragment list only; mPortalState keeps its value.
        /// </summary>
        public void ClearPortalFragments()
        {
            mPortalFragmentIds.Clear();
        }

        //проверка активации фрагмента портала (альтернативно).
        public bool IsPortalFragmentActive(string anItemId)
        {
            if(mPortalFragmentIds.IndexOf(anItemId) >= 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Duplicate ids are ignored and raise no event. Adding the 22nd distinct id sets the state
        /// to Open. Passing anEvent false records the fragment without notifying subscribers.
        /// </summary>
        public void ActivatePortalFragment(string anItemId, bool anEvent = true)
        {
            if(mPortalFragmentIds.IndexOf(anItemId) >= 0)
            {
                return;
            }

            mPortalFragmentIds.Add(anItemId);
            if(IsPortalAssembled)
            {
                mPortalState = AsgardPortalState.Open;
            }
            if(anEvent && mOnPortalFragmentActivate != null)
            {
                mOnPortalFragmentActivate(anItemId);
            }
        }
        #endregion//assembling portal

        #region Public methods
        /// <summary>
        /// Calls Die on every member whose actor resolves; the members themselves stay in the team.
        /// </summary>
        public void KillMembers()
        {
            foreach (TeamMember aMember in this)
            {
                Actor theActor = aMember.Actor;
                if(theActor != null)
                {
                    theActor.Die();
                }
            }
        }
        #endregion
        //Private methods-------------------------------------------------------
    }
}//namespace Quavetro
