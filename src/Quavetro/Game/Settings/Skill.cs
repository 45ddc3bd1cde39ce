/*
 * Describes a skill: an id, a localization name key, a type, a point cost and a list of
 * characteristics that the skill owns. The skill is the parent of its characteristic list; that
 * link is set in Expose and cleared in Dispose. The skill's own parent, SkillSettings, supplies
 * the GameBalance and localization. Load and Save handle the skill's own fields first and then the
 * characteristics in the same stream. The Append methods build markup text from the
 * characteristics and the cost.
 */
using Quavetro.Game.Actors;
using Quavetro.Game.Rpgs;
using Engine.Common;
using Engine.Localization;
using Engine.Storage;
using System;
using System.Text;
using Quavetro.Game.Utils;

namespace Quavetro.Game.Settings
{
    public class Skill: DataBlock, IGameBalanceHolder, IChild, IComparable<Skill>, IOwnerId<string>, ICopyable<Skill>
    {
        private SkillSettings mParent;

        public const string InvalidId = "NULL";
        private string mId = InvalidId;
        public string NameId = string.Empty;
        public SkillType Type;

        public int Cost;
        /// <summary>
        /// Created once and kept for the skill's lifetime; Copy fills this list instead of
        /// replacing it.
        /// </summary>
        private readonly CharacteristicList mCharacteristics = new CharacteristicList();

        public Skill()
        {
            // Links the characteristic list to this skill and sets the default id, type and cost.
            Expose();
        }

        string IOwnerId<string>.Id
        {
            get { return mId; }
            set { mId = value; }
        }

        object IChild.Parent
        {
            get { return mParent; }
            set { mParent = value as SkillSettings; }
        }

        public string Id
        {
            get { return mId; }
        }

        public string Name
        {
            get
            {
                var localization = Localization;
                // Looks NameId up in the localization reached through the parent chain.
                return localization.Get(NameId);
            }
        }

        public CharacteristicList Charecateristics
        {
            get { return mCharacteristics; }
        }

        public SkillSettings Parent
        {
            get { return mParent; }
        }

        public GameBalance GameBalance
        {
            get { return mParent != null ? mParent.GameBalance : null; }
        }

        public ILocalization Localization
        {
            get
            {
                var gameBalance = GameBalance;
                return gameBalance != null ? gameBalance.Localization : null;
            }
        }

        public void Dispose()
        {
            // Disposes the list, then detaches it from this skill; Expose reverses both steps.
            mCharacteristics.Dispose();
            (mCharacteristics as IChild).Parent = null;
        }

        public void Expose()
        {
            (mCharacteristics as IChild).Parent = this;
            mCharacteristics.Expose();

            // Expose also resets the id to NULL, the type to Miner and the cost to 0, but leaves
            // NameId unchanged.
            mId = InvalidId;
            Type = SkillType.Miner;
            Cost = 0;
        }

        public override void ReadData(BlockReader reader)
        {
            // Base data comes first, then id, type, cost and name key; WriteData uses the same
            // order.
            base.ReadData(reader);

            reader.TryRead(out mId);
            reader.TryReadEnum(out Type);
            reader.TryRead(out Cost);
            reader.TryRead(out NameId);
        }

        public override void WriteData(BlockWriter writer)
        {
            base.WriteData(writer);

            writer.Write(Id);
            writer.Write(Type);
            writer.Write(Cost);
            writer.Write(NameId);
        }

        public override void Load(System.IO.StreamReader theReader)
        {
            base.Load(theReader);
            // The characteristics follow the skill block in the same stream, so Save must write
            // them in this same order.
            mCharacteristics.Load(theReader);
        }

        public override void Save(System.IO.StreamWriter theWriter)
        {
            base.Save(theWriter);
            mCharacteristics.Save(theWriter);
        }

        public int CompareTo(Skill theOther)
        {
            if (theOther == null)
                return 1;

            return string.Compare(Id, theOther.Id, StringComparison.Ordinal);
        }

        public StringBuilder AppendDescription(StringBuilder theText)
        {
            for (var i = 0; i < mCharacteristics.Count; ++i)
            {
                // Each characteristic goes on its own line, so the text begins with a line break.
                theText.Append("\n");
                
                var characteristic = mCharacteristics.GetByIndex(i);
                characteristic.Format(theText);
            }

            // The braced tokens are written literally. With type Miner and cost 3, the tail reads
            // {MinerLevel} / 3</color>.
            theText.Append("\n{NEED_SKILL_POINTS}: <#FECA42>")
                .Append("{").Append(Type).Append("Level} / ").Append(Cost.ToString() + "</color>");
            return theText;
        }

        /// <summary>
        /// Produces the same characteristic lines as AppendDescription, without the cost line.
        /// </summary>
        public StringBuilder AppendShortDescription(StringBuilder theText)
        {
            for (var i = 0; i < mCharacteristics.Count; ++i)
            {
                theText.Append("\n");
                
                var characteristic = mCharacteristics.GetByIndex(i);
                characteristic.Format(theText);
            }
                        
            return theText;
        }

        public string GetDescription()
        {
            // A null or empty id gives an empty string. The default NULL id is a non-empty string,
            // so it still gets a description.
            if (string.IsNullOrEmpty(Id))
                return string.Empty;
            
            StringBuilder stringBuilder = new StringBuilder();
            
            // The name key is written inside braces and a color tag, followed by the full
            // description.
            stringBuilder.Append("<#FECA42>{").Append(NameId).Append("}</color>");

            AppendDescription(stringBuilder);

            return stringBuilder.ToString();
        }

        public Skill Copy(Skill theOther)
        {
            // A null source leaves this skill unchanged and still returns it.
            if (theOther != null)
            {
                mId = theOther.Id;
                Type = theOther.Type;

                Cost = theOther.Cost;

                NameId = theOther.NameId;

                // The list object stays this skill's own; Copy is called on it with the other
                // skill's list.
                mCharacteristics.Copy(theOther.Charecateristics);
            }

            return this;
        }
    }
}
