/*
 * Runs one player cell in a team view. The cell holds a team member's actor, passes it to the
 * actor view, and dims itself by showing its Shadow child when the slot is empty. Init must run
 * before Set.
 */
using Engine.Attributes;
using Engine.UI;
using Quavetro.Game.Actors;
using Quavetro.Game.Teams;
using UnityEngine;
using Quavetro.Game.Statistics;

namespace Quavetro.Game.UI.Hero
{
    public class DiplomacyPlayer : MonoBehaviour
    {
        [FieldName("Actor View")]
        [SerializeField] private ActorViewUI mActorView;

        private Transform shadow;

        private Actor actor;
        public Actor Actor
        {
            get { return this.actor; }
        }

        public void Init(int theClass)
        {
            // Must run before Set or SetActive, because this is the only place the shadow is
            // looked up.
            this.shadow = transform.Find("Shadow");
        }

        public void Set(TeamMember teamMember)
        {
            this.actor = teamMember == null ? null : teamMember.Actor;
            if (this.actor != null)
            {
                this.SetActive(true);
            }
            else
            {
                this.SetActive(false);
            }

            if (this.mActorView != null)
            {
                this.mActorView.Actor = this.actor;
            }
        }

        public void SetActive(bool isActive)
        {
            // An inactive, empty cell shows the shadow and an active cell hides it.
            this.shadow.gameObject.SetActive(!isActive);
        }
    }
}
