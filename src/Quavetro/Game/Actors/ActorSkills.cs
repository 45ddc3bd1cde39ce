/*
 * Keeps an actor's skills in an indexed dictionary keyed by skill id. It grants every balance
 * skill whose type level the actor has reached. Assigning the parent actor subscribes to that
 * actor's skill-level changes. Each change re-runs UpdateData, which creates the missing
 * qualifying skills through Create, and Create raises AddSkillEvent. AddCharacteristicTo then adds
 * the characteristics of every resolvable skill into a caller's map.
 */
using System;
using Engine.Common;
using Engine.Storage;
using Engine.Storage.Collections;
using Quavetro.Game;
using Quavetro.Game.Rpgs;
using Quavetro.Game.Settings;
using Quavetro.Game.Utils;

namespace Quavetro.Game.Actors
{
    public class ActorSkills : IndexedDictionary<string, ActorSkill>, IChild, IGameBalanceHolder
    {
        public delegate void SkillEventHandler(ActorSkills theSkills, ActorSkill theSkill);
        Actor mParent;
        readonly CharacteristicMap mCharacteristics = new CharacteristicMap();
        SkillEventHandler mAddSkillEvent;

        public ActorSkills() : base(true)
        {
        }

        object IChild.Parent
        {
            get
            {
                return mParent;
            }

            // The ReferenceEquals check stops the same actor from being subscribed twice. The
            // handler is moved from the old actor's Experience to the new one, so a detached
            // collection stops reacting.
            set
            {
                var actor = value as Actor;
                if (!ReferenceEquals(mParent, actor))
                {
                    if (mParent != null)
                    {
                        mParent.Experience.SkillLevelChanged -= OnSkillLevelChanged;
                    }
                    mParent = actor;
                    if (mParent != null)
                    {
                        mParent.Experience.SkillLevelChanged += OnSkillLevelChanged;
                    }
                }
            }
        }

        public Actor Parent
        {
            get { return mParent; }
        }

        public GameBalance GameBalance
        {
            get { return mParent != null ? mParent.GameBalance : null; }
        }

        public CharacteristicMap Characteristics
        {
            get { return mCharacteristics; }
        }

        public event SkillEventHandler AddSkillEvent
        {
            add { mAddSkillEvent -= value; mAddSkillEvent += value; }
            remove { mAddSkillEvent -= value; }
        }

        protected override string GetUniqueItemId()
        {
            return Dictionary<string, ActorSkill>.GetUniqueItemId(this, "ID_{0}");
        }

        protected override string GetInvalidItemId()
        {
            return "NULL";
        }

        public override void Dispose()
        {
            base.Dispose();
            mAddSkillEvent = null;
        }

        public override void ReadData(BlockReader reader)
        {
            // Data written before file version 6 holds only an item count for this block, so only
            // the count is read and no skills are loaded from it.
            if (mParent != null && mParent.FileVersion < 6)
                reader.TryRead(out mItemCount);
            else
                base.ReadData(reader);
        }

        public void Reset()
        {
            Dispose();
            Expose();
        }

        /// <summary>
        /// Fails on a duplicate id or a rejected Add; on failure the new skill is disposed and no
        /// event fires.
        /// </summary>
        public bool Create(string theId)
        {
            if (Contains(theId))
                return false;
            ActorSkill colony = new ActorSkill();
            ((IOwnerId<string>)colony).Id = theId;
            if (!Add(colony))
            {
                colony.Dispose();
                return false;
            }
            if (mAddSkillEvent != null)
                mAddSkillEvent(this, colony);
            return true;
        }

        /// <summary>
        /// Skips empty slots and skills whose ids no longer resolve in the balance, so stale ids
        /// add nothing.
        /// </summary>
        public void AddCharacteristicTo(CharacteristicMap theCharacteristics)
        {
            for (int index = 0; index < Count; index++)
            {
                ActorSkill data = GetByIndex(index);
                if (data == null)
                    continue;
                var skillType = data.Data;
                if (skillType == null)
                    continue;
                theCharacteristics.Add(skillType.Charecateristics);
            }
        }

        void OnSkillLevelChanged(ActorExperience theActorExperience, SkillType theType)
        {
            UpdateData();
        }

        /// <summary>
        /// Only adds skills and never removes one. Example: a skill with Cost 3 is skipped at level
        /// 2 and created once its type reaches level 3; SkillType.None entries never qualify.
        /// </summary>
        public void UpdateData()
        {
            var gameBalance = GameBalance;
            if (gameBalance == null || mParent == null)
                return;
            foreach (var skillType in gameBalance.Skills)
            {
                if (skillType == null)
                    continue;
                var level = mParent.Experience.GetSkillLevel(skillType.Type);
                if (skillType.Type == SkillType.None || level < skillType.Cost)
                    continue;
                if (!Contains(skillType.Id))
                    Create(skillType.Id);
            }
        }
    }
}
