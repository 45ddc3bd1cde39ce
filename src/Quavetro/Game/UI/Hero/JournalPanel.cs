/*
 * Lists the journal records of an actor and its team as a pooled set of row objects, filtered by
 * tab and sorted, and forwards a chosen row to a detail view. OnUpdateState calls RefreshRecords,
 * which collects the matching records, sorts them with RecordComparison and binds them to rows
 * cloned from a hidden template. It then invalidates the detail view. Tab selection flows through
 * TabSelected and SetFilter into the Filter property, whose change flags a redraw.
 * ShowJournalRecord passes the actor and a row's record to the JournalMessage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quavetro.Game.Actors;
using Quavetro.Game.Journals;
using Quavetro.Game.Settings;
using Quavetro.Game.UI.Components;
using Engine.Attributes;
using Engine.UI.Components;
using UnityEngine;
using UnityEngine.Serialization;
using Actor = Quavetro.Game.Actors.Actor;

namespace Quavetro.Game.UI.Hero
{
    public class JournalPanel : StatePanel
    {
        public enum Filters
        {
            TasksAndUltimatums,
            Messages,
        }

        /// <summary>
        /// Template row, hidden in Awake, from which every row is cloned under the same parent. The
        /// former serialized name keeps older scene data bound to this field.
        /// </summary>
        [FormerlySerializedAs("questTab")]
        [SerializeField, FieldName("Journal Record Etalon")]
        private GameObject mJournalRecordEtalon;

        [SerializeField, FieldName("Journal Message")]
        private JournalMessage mJournalMessage;

        [SerializeField, FieldName("Navigation")]
        private TabContainer mTabs;

        private Filters mFilter;
        private Actor mActor;
        /// <summary>
        /// Rows are only ever added to this pool, in creation order, and are reused by index on
        /// each refresh.
        /// </summary>
        private readonly List<JournalRecord> mJournalRecords = new List<JournalRecord>();
        private readonly List<Record> mRecords = new List<Record>();

        public Actor Actor
        {
            get
            {
                return this.mActor;
            }
            set
            {
                if (!object.ReferenceEquals(this.mActor, value))
                {
                    this.mActor = value;
                    this.mInvalidState = true;
                }
            }
        }

        public Filters Filter
        {
            get
            {
                return this.mFilter;
            }
            set
            {
                if (this.mFilter != value)
                {
                    this.mFilter = value;
                    this.mInvalidState = true;
                }
            }
        }

        protected override void Awake()
        {
            base.Awake();
            if (this.mJournalRecordEtalon != null)
            {
                this.mJournalRecordEtalon.SetActive(false);
            }
        }

        protected virtual void Start()
        {
            if (this.mTabs != null)
            {
                this.mTabs.SelectTab(0);
            }
        }

        protected override void OnExpose()
        {
            base.OnExpose();

            // Each exposure restarts on the tasks and ultimatums filter. The field is set
            // directly, so this line by itself does not flag a redraw.
            this.mFilter = Filters.TasksAndUltimatums;
            
            if (this.mTabs != null)
            {
                this.mTabs.Expose();
            }

            if (this.mJournalMessage != null)
            {
                this.mJournalMessage.Expose();
            }
        }

        protected override void OnDispose()
        {
            if (this.mTabs != null)
            {
                this.mTabs.Dispose();
            }
            if (this.mJournalMessage != null)
            {
                this.mJournalMessage.Dispose();
            }
            this.mActor = null;
            base.OnDispose();
        }

        protected override void OnUpdateState()
        {
            this.RefreshRecords();

            if (this.mJournalMessage != null)
            {
                // Flags the detail view rather than redrawing it here, so it recomputes its button
                // and panel when it next updates its state.
                this.mJournalMessage.InvalidateState();
            }
        }

        public JournalRecord FindJournalRecord(Record theRecord)
        {
            foreach (JournalRecord quest in mJournalRecords)
            {
                if (ReferenceEquals(quest.Record, theRecord))
                {
                    return quest;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns null for an out-of-range index instead of throwing. RefreshRecords uses that
        /// null to decide when to grow the pool.
        /// </summary>
        public JournalRecord Get(int theIndex)
        {
            if (theIndex < 0 || theIndex >= mJournalRecords.Count)
            {
                return null;
            }

            return mJournalRecords[theIndex];
        }

        public bool FilterFunction(Record theRecord)
        {
            if (theRecord == null || theRecord.Message == null)
            {
                return false;
            }

            // An integer outside the two enum values reaches the default case, which rejects every
            // record, so the list comes out empty.
            switch (this.mFilter)
            {
                case Filters.TasksAndUltimatums:
                    return theRecord.Message.Type == MessageType.Task || theRecord.Message.Type == MessageType.Ultimatum;

                case Filters.Messages:
                    return theRecord.Message.Type == MessageType.Message;

                default:
                    return false;
            }
        }
        
        /// <summary>
        /// Sorts from first to last: null records first, then by ascending State. Among equal
        /// states, records without a message come first, then descending message Type, then
        /// ascending storyteller OrderIndex. For example, when both states match and the first Type
        /// is lower than the second, the result is 1 and the first record goes after the second.
        /// Ties, including a missing storyteller on either side, return 0.
        /// </summary>
        public int RecordComparison(Record theFirst, Record theSecond)
        {
            if (theFirst == null && theSecond == null)
            {
                return 0;
            }

            if (ReferenceEquals(theFirst, theSecond))
            {
                return 0;
            }

            if (theFirst == null && theSecond != null)
            {
                return -1;
            }
            else if (theFirst != null && theSecond == null)
            {
                return 1;
            }

            if (theFirst.State != theSecond.State)
            {
                return theFirst.State > theSecond.State ? 1 : -1;
            }

            if (theFirst.Message == null && theSecond.Message == null)
            {
                return 0;
            }

            if (theFirst.Message == null && theSecond.Message != null)
            {
                return -1;
            }
            
            if (theFirst.Message != null && theSecond.Message == null)
            {
                return 1;
            }

            if (theFirst.Message.Type != theSecond.Message.Type)
            {
                return theFirst.Message.Type < theSecond.Message.Type ? 1 : -1;
            }

            if (theFirst.StoryTeller != null && theSecond.StoryTeller != null)
            {
                return theFirst.StoryTeller.OrderIndex.CompareTo(theSecond.StoryTeller.OrderIndex);
            }

            return 0;
        }

        public void RefreshRecords()
        {
            // Every pooled row is hidden first, and rows beyond the new record count stay hidden.
            // With five pooled rows and three records, rows 3 and 4 remain inactive.
            foreach (JournalRecord record in this.mJournalRecords)
            {
                record.gameObject.SetActive(false);
            }

            this.mRecords.Clear();
            
            if (this.mActor != null)
            {
                if (this.mActor.Journal != null)
                {
                    // Personal entries are added before team entries, but the sort below decides
                    // the final order.
                    this.mRecords.AddRange(this.mActor.Journal.Where(FilterFunction));
                }

                if (this.mActor.Team != null && this.mActor.Team.Journal != null)
                {
                    this.mRecords.AddRange(this.mActor.Team.Journal.Where(FilterFunction));
                }
            }
            
            // List.Sort is not stable, so records that compare equal may swap places between
            // refreshes.
            this.mRecords.Sort(this.RecordComparison);

            int anIndex = 0;
            foreach (var record in this.mRecords)
            {
                // Row i shows record i. Once the pool is used up, for example for a fourth record
                // with only three rows, a new row is cloned and appended, so the next index lines
                // up with it.
                var journalRecord = Get(anIndex++);
                if (journalRecord == null)
                {
                    journalRecord = CreateJournalRecord();
                }

                journalRecord.gameObject.SetActive(true);
                journalRecord.Record = record;
                journalRecord.UpdateState();
            }
        }

        private JournalRecord CreateJournalRecord()
        {
            if (this.mJournalRecordEtalon == null)
            {
                return null;
            }

            // Cloning the inactive template gives an inactive clone under the same parent, which
            // RefreshRecords activates after binding.
            var go = UnityEngine.Object.Instantiate(this.mJournalRecordEtalon, this.mJournalRecordEtalon.transform.parent);

            var journalRecord = go.GetComponent<JournalRecord>();
            if (journalRecord != null)
            {
                this.mJournalRecords.Add(journalRecord);
            }
            else
            {
                // A clone without a JournalRecord component is destroyed and null is returned, so
                // the pool holds only rows that have the component.
                UnityEngine.Object.Destroy(go);
            }

            return journalRecord;
        }

        public void ShowJournalRecord(JournalRecord theJournalRecord)
        {
            // Rows with no record are ignored. The setters below flag the detail view only when a
            // reference actually changes.
            if (theJournalRecord.Record == null || this.mJournalMessage == null)
            {
                return;
            }

            this.mJournalMessage.Actor = this.mActor;
            this.mJournalMessage.Record = theJournalRecord.Record;
            this.mJournalMessage.UpdateState();
        }

        public void SetFilter(int theFilter)
        {
            // The integer is cast without a range check, so it must match a Filters value. The
            // same number is used as the tab index, so tab order must follow enum order.
            this.Filter = (Filters) theFilter;

            if (this.mTabs != null)
            {
                this.mTabs.SelectTab(theFilter);
            }
        }

        public void TabSelected()
        {
            var tab = this.mTabs != null ? mTabs.SelectedTab : null;
            if (tab != null)
            {
                this.SetFilter(tab.Data);
            }
        }
    }
}
