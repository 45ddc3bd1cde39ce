/*
 * Plays a Spine animation on track 0 and a sound on a scene object, each after its own delay.
 * Start clears the skeleton's tracks and starts the animation at once when animationDelay is zero.
 * It also plays or schedules the sound when a name is set. Otherwise Update counts startTimer down
 * and starts the animation once it reaches zero.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

namespace Quavetro.Game.Utils
{
public class SceneObjectAnimation : MonoBehaviour
{

    public string soundName;
    public float soundDelay;
    public bool soundLoop;
    public string animationName;
    public float animationDelay;
    public bool animationLoop;


    private SkeletonAnimation   anim;
    /// <summary>
    /// Seconds left before the animation starts; 0 once it has started.
    /// </summary>
    private float startTimer;

    void Start()
    {
        anim = GetComponentInChildren<SkeletonAnimation>();
        if (anim != null)
        {
            // Clearing the tracks keeps the skeleton from playing anything before the delay ends.
            anim.state.ClearTracks();
        }

        startTimer = animationDelay;
        if (Mathf.Approximately(animationDelay, 0))
        {
            // Start immediately
            StartAnimation();
        }

        if (!string.IsNullOrEmpty(soundName))
        {
            if (Mathf.Approximately(soundDelay, 0))
            {
                Kernel.SoundManager.Play(soundName, soundLoop, 1.0f, transform, true);
            }
            else
            {
                Kernel.SoundManager.PlayDelayed(soundName, soundDelay, soundLoop, 1.0f, transform, true);
            }
        }
    }


    void Update()
    {
        // With animationDelay 2, frames subtract deltaTime until the timer drops to 0 or below. It
        // is then clamped to 0, which stops further countdown, so the animation starts only once.
        if (!Mathf.Approximately(animationDelay, 0) && !Mathf.Approximately(startTimer, 0))
        {
            startTimer -= Time.deltaTime;
            if (startTimer <= 0)
            {
                startTimer = 0;
                StartAnimation();
            }
        }
    }


    private void StartAnimation()
    {
        if (string.IsNullOrEmpty(animationName))
            return;

        // The name is looked up in the skeleton data; an unknown name leaves the tracks empty.
        Spine.Animation animation = anim.state.Data.SkeletonData.FindAnimation(animationName);
        if (animation != null)
        {
            anim.state.SetAnimation(0, animation, animationLoop);
        }
    }


}

}
