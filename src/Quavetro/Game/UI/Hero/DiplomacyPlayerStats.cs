/*
 * Shows a stats panel for one actor: a header with name, class and level, plus ten stat lines.
 * Awake clones the Line1 template nine times. It then gives each line the StatId that matches its
 * position and makes every even-position row transparent to produce alternating rows. Setting
 * Actor passes the actor to every line, each of which refreshes at once, and then rewrites the
 * header.
 */
using Engine.UI;
using Quavetro.Game.Actors;
using Quavetro.Game.Teams;
using UnityEngine;
using UnityEngine.UI;

namespace Quavetro.Game.UI.Hero
{
    using StatId = Statistics.ActorStatistic.StatId;

    public class DiplomacyPlayerStats : MonoBehaviour
    {
        // stats panel
        private DiplomacyPlayerStatsLine[] statLines;

        // actor data
        private Actor actor;

        // actor name
        private TextLabel actorName;

        // actor level
        private TextLabel actorLevel;

        public Actor Actor
        {
            get { return this.actor; }
            set
            {
                this.actor = value;

                // statLines is null only before Awake has run.
                if (this.statLines != null)
                {
                    foreach (DiplomacyPlayerStatsLine line in this.statLines)
                    { // set actor for stats lines
                        line.Actor = value;
                    }
                }

                this.UpdateActorInfo();
            }
        }

        private void Awake()
        {
            Transform line1 = this.transform.Find("Line1");
            // Ten lines in total: Line1 plus the nine copies named Line2 to Line10.
            const int linesCount = 10;

            for (int i = 1; i < linesCount; ++i)
            {
                GameObject line = Instantiate(line1.gameObject, line1.parent);
                if (line != null)
                {
                    line.name = "Line" + (i + 1);
                }
            }

            // Lines come back in hierarchy order, inactive ones excluded. Line1 gets the StatId
            // with value 0 and Line10 the one with value 9.
            this.statLines = GetComponentsInChildren<DiplomacyPlayerStatsLine>();

            int index = 0;
            foreach (DiplomacyPlayerStatsLine line in this.statLines)
            {
                line.StatID = (StatId)index;

                // Positions 0, 2, 4 and so on get background alpha 0, so only the second, fourth
                // and later rows keep a visible background.
                if ((index & 1) == 0)
                {
                    var bg = line.GetComponent<RawImage>();
                    if (bg != null)
                    {
                        Color cl = bg.color;
                        cl.a = 0f;
                        bg.color = cl;
                    }
                }
                ++index;
            }

            // find actor name
            this.actorName = this.transform.Find("Header/PlayerName").GetComponent<TextLabel>();
            this.actorLevel = this.transform.Find("Header/PlayerLevel").GetComponent<TextLabel>();
        }

        private void UpdateActorInfo()
        {
            if (this.actorName == null || this.actorLevel == null)
            {
                return;
            }

            // A null actor or a non-player clears both labels. For players, level 0 gives empty
            // level text and level 5 gives "{Level}: 5".
            if (this.actor != null && this.actor.ActorType == ActorType.Player)
            {
                string pname = this.actor.Name;
                this.actorName.Text = pname + " {" + this.actor.ActorClass.ToString() + "}";
                this.actorLevel.Text = (this.actor.Experience.Level == 0) ? string.Empty : "{Level}: " + this.actor.Experience.Level.ToString();
            }
            else
            {
                this.actorName.Text = string.Empty;
                this.actorLevel.Text = string.Empty;
            }
        }
    }
}
