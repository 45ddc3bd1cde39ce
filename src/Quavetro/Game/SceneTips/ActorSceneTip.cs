/*
 * Shows a bubble tip above an actor. On expose it finds the ActorBehaviour on itself or a parent.
 * When the fade-in starts it writes the actor's name into the label. Every frame it copies the
 * actor's horizontal scale, so the bubble flips with the actor.
 */
using Quavetro.Game.Actors;
using UnityEngine;

namespace Quavetro.Game.SceneTips
{
    class ActorSceneTip : BaseSceneTip
    {
        protected ActorBehaviour mActor;

        protected override void OnExpose()
        {
            base.OnExpose();

            mActor = this.GetComponentInParent<ActorBehaviour>();
        }

        protected override void OnDispose()
        {
            base.OnDispose();

            mActor = null;
        }

        protected override void OnShowTweenPlay()
        {
            base.OnShowTweenPlay();

            if (mActor != null && mActor.Actor != null && mTextLabel != null)
            {
                mTextLabel.Text = mActor.Actor.Name;
                mTextLabel.InvalidateState();
            }
        }

        protected override void Update()
        {
            base.Update();

            UpdateFlip();
        }

        protected void UpdateFlip()
        {
            if (mActor != null)
            {
                Vector3 actorScale = mActor.transform.localScale;
                Vector3 scale = this.transform.localScale;
                // The value is copied, not just its sign. An actor at x scale -2 sets the bubble
                // to -2 as well. The transform is written only when the two values differ.
                if (actorScale.x != scale.x)
                {
                    scale.x = actorScale.x;
                    this.transform.localScale = scale;
                }
            }
        }

    }
}
