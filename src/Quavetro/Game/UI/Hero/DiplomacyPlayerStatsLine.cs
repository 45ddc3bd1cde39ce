/*
 * Shows one stat row: the actor's value for this line's StatId, plus a Top marker when no teammate
 * has a higher value. Update runs every frame and again whenever Actor is set. The text is
 * rewritten only when the value differs from the cached lastValue.
 */
using System;
using Engine;
using Engine.UI;
using Quavetro.Game.Actors;
using UnityEngine;
using UnityEngine.UI;

namespace Quavetro.Game.UI.Hero
{
    using StatId = Statistics.ActorStatistic.StatId;

    public class DiplomacyPlayerStatsLine : MonoBehaviour
    {
        // stats value
        private TextLabel text;

        // player data
        private Actor actor;

        // signal childs
        private Transform signTop;

        private StatId statID = StatId.BossesKilled;

        // cached value
        private int lastValue = -1;

        public Actor Actor
        {
            get { return this.actor; }
            set
            {
                this.actor = value;
                this.Update();
            }
        }

        public StatId StatID
        {
            get { return this.statID; }
            set { this.statID = value; }
        }

        private void Awake()
        {
            this.text = GetComponentInChildren<TextLabel>();
            this.signTop = this.transform.Find("Top");
            // The marker starts hidden. Awake needs a child named Top.
            this.signTop.gameObject.SetActive(false);
        }

        public void Update()
        {
            if (this.text == null)
            {
                return;
            }

            // A null actor or a bot shows no text and no marker.
            if (this.actor == null || this.actor.ActorType == ActorType.Bot)
            {
                this.text.Text = String.Empty;
                this.lastValue = -1;
                this.signTop.gameObject.SetActive(false);
                return;
            }

            Statistics.ActorStatistic stat = this.actor.Statistic;
            if (stat == null)
            {
                // A null statistic leaves the previous text and marker in place.
                return;
            }

            int value = stat.GetStat(this.statID);
            if (value != this.lastValue)
            { // display new value
                this.text.Text = "{" + this.statID.ToString() + "}: " + value;
                this.lastValue = value;
                // The leader check runs only when this actor's value changes. A teammate
                // overtaking it does not update the marker until this actor's own value changes.
                this.signTop.gameObject.SetActive(this.IsPlayerLeader());
            }
        }

        private bool IsPlayerLeader()
        {
            // Zero never counts as leading. Ties do count, because only a strictly greater
            // teammate value clears the marker: two teammates at 7 both show Top.
            if (this.lastValue == 0)
            { // // the player has 0 stat value
                return false;
            }

            var team = this.actor.Team;
            if (team == null)
            {
                return false;
            }
            foreach (Teams.TeamMember member in team)
            {
                if (member.Actor != null && member.Actor != this.actor)
                {
                    var memberStat = member.Actor.Statistic;
                    if (memberStat != null && memberStat.GetStat(this.statID) > this.lastValue)
                    {
                        return false;
                    }
                }
            }

            return true;
        }
    }
}
