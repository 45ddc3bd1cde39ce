/*
 * Plays a looping "active" or "stand" animation on track 0 of the flag's Spine skeleton and
 * applies the skin named for the given banner color. It does nothing when the animation or its
 * state is missing.
 */
using UnityEngine;
using Spine.Unity;

namespace Quavetro.Game.Entities
{
    public class MapFlag : MonoBehaviour
    {
        public SkeletonAnimation anim;

        public void Set(Banner.Color color, bool isActive)
        {
            if (anim != null && anim.state != null)
            {
                if (isActive)
                {
                    anim.state.SetAnimation(0, "active", true);
                }
                else
                {
                    anim.state.SetAnimation(0, "stand", true);
                }

                // The skin name comes from Banner.GetName, so it must match a skin defined in the
                // skeleton data.
                anim.skeleton.SetSkin(Banner.GetName(color));
            }
        }
    }
}
