/*
 * Drives a Spine-animated raven that flies in from above one side of a home point, sits there,
 * delivers a story message when the player interacts, then flies off the other side and hides.
 * SetState is the single place where the state changes, and it sets the GameObject, the collider
 * and the track 0 animations. Update moves the transform each frame toward the target of the
 * current state and calls SetState when that target is reached. SetAnimation starts a looped "bat"
 * sound for flight animations and fades it for any other, and it shares mAudioPlayer with SetState
 * and OnAudioStopEvent. GetTask checks the "RAVEN" story teller and the journals, then records the
 * message and shows it in a MessageForm.
 */
using UnityEngine;
using Quavetro.Game.Stories;
using Quavetro.Game.Players;
using Quavetro.Game.UI.Forms;
using Quavetro.Game.Base;
using Engine.Common;
using Quavetro.Game.Audio;
using Spine.Unity;
using Spine;
using Spine.Unity.Modules;
using Engine.Audio;
using FormsEvent = Engine.UI.Forms.Form.EventHandler;

namespace Quavetro.Game.Entities
{
/// <summary>
/// Needs a SkeletonAnimation on the same GameObject, because Start subscribes to its state without
/// a null check; Collider2D is optional.
/// </summary>
public class RavenBehaviour : InteractiveElement
{
    /// <summary>
    /// Horizontal and upward distance from home to the off-screen points where flights start and
    /// end; set to (200, 200) in the constructor.
    /// </summary>
    private Vector2 flyOffset;
   
    public enum State
    {
        Hidden = 0,
        FlyIn,
        FlyOut,
        Sit
    }

    [SerializeField, Engine.Attributes.FieldName("Fly in animation")]  string                   animationFlyIn      = "fly_2";
    [SerializeField, Engine.Attributes.FieldName("Fly away animation")]  string                   animationFlyOut     = "fly_3";
    [SerializeField, Engine.Attributes.FieldName("Landing animation")]  string                   animationLanding    = "fly_end";
    [SerializeField, Engine.Attributes.FieldName("Takeoff animation")]  string                   animationTakeoff    = "fly_end2";
    [SerializeField, Engine.Attributes.FieldName("Idle animation")]  string                   animationIdle       = "sit";
    [SerializeField, Engine.Attributes.FieldName("Random animations")]  string[]                 randomAnimations        = { "sit_1", "caw"};
    [SerializeField, Engine.Attributes.FieldName("Random animation period min (seconds)")]  int                      randomAnimationPeriodMin = 10;
    [SerializeField, Engine.Attributes.FieldName("Random animation period max (seconds)")]  int                      randomAnimationPeriodMax = 20;
    /// <summary>
    /// Built in Start from the min and max fields above; its GetValue rearms randomAnimationTimer.
    /// </summary>
    private                 Engine.Common.RangeI           randomAnimationPeriod;
    /// <summary>
    /// Seconds until the next random variation; counted down in Update only once the raven has
    /// settled at home, and tested for a negative value in OnCompleteAnimation.
    /// </summary>
    private                 float               randomAnimationTimer = 0f;
    /// <summary>
    /// Where the raven sits; when unassigned, the world origin is used.
    /// </summary>
    [SerializeField, Engine.Attributes.FieldName("Home position")]  Transform            homePosition        = null;
    [Engine.Attributes.FieldName("Fly in speed")]  [SerializeField] float               flySpeed            = 6.0f;
    [SerializeField, Engine.Attributes.FieldName("Fly away speed")]  float               flyAwaySpeed        = 8.0f;
    [SerializeField, Engine.Attributes.FieldName("Landing speed")]  float               landingSpeed        = 2.0f;
    /// <summary>
    /// Radius around home at which flying in switches to Sit; the rest of the way is covered at
    /// landingSpeed.
    /// </summary>
    [SerializeField, Engine.Attributes.FieldName("Landing distance")]  float               landingDistance     = 1f;
    private                 bool                isFacingLeft = false;
    private                 SkeletonAnimation   skeletonAnimation;
    private                 Collider2D          collider;
    private                 State               state = State.Hidden;

    /// <summary>
    /// Looping flight sound; null when none is held, including after it was handed off to fade out.
    /// </summary>
    private                 Engine.Audio.AudioPlayer    mAudioPlayer;

    public RavenBehaviour()
    {
        flyOffset = new Vector2(200f, 200f);
    }

    public State CurrentState
    {
        get { return state; }
    }

    /// <summary>
    /// FlyOut is not counted as visible, although the object stays active until it reaches its end
    /// point.
    /// </summary>
    public bool IsVisible
    {
        get { return (state == State.FlyIn || state == State.Sit); }
    }

    public bool IsHidden
    {
        get { return (state == State.Hidden); }
    }

    private Vector3 HomePosition
    {
        get
        {
            if (homePosition == null)
                return new Vector3(0, 0, 0);
            else
                return homePosition.position;
        }
    }

    /// <summary>
    /// Example: home (0, 0, 0) facing left gives (200, 200, 0), above and to the right, so the
    /// raven flies leftward onto home; facing right gives (-200, 200, 0).
    /// </summary>
    private Vector3 FlyPositionStart
    {
        get
        {
            Vector3 home = HomePosition;

            if (isFacingLeft)
                return new Vector3(home.x + flyOffset.x, home.y + flyOffset.y, home.z);
            else
                return new Vector3(home.x - flyOffset.x, home.y + flyOffset.y, home.z);
        }
    }

    private Vector3 LandingPositionStart
    {
        get
        {
            Vector3 home = HomePosition;

            if (isFacingLeft)
                return new Vector3(home.x + flyOffset.x, home.y + flyOffset.y, home.z);
            else
                return new Vector3(home.x - flyOffset.x, home.y + flyOffset.y, home.z);
        }
    }

    /// <summary>
    /// Mirror of FlyPositionStart across home, so the raven leaves on the side it was flying
    /// toward: home (0, 0, 0) facing left gives (-200, 200, 0).
    /// </summary>
    private Vector3 FlyPositionEnd
    {
        get
        {
            Vector3 home = HomePosition;

            if (isFacingLeft)
                return new Vector3(home.x - flyOffset.x, home.y + flyOffset.y, home.z);
            else
                return new Vector3(home.x + flyOffset.x, home.y + flyOffset.y, home.z);
        }
    }

    private Vector3 TakeoffPositionEnd
    {
        get
        {
            Vector3 home = HomePosition;

            if (isFacingLeft)
                return new Vector3(home.x - flyOffset.x, home.y + flyOffset.y, home.z);
            else
                return new Vector3(home.x + flyOffset.x, home.y + flyOffset.y, home.z);
        }
    }

    private Vector3 StatePosition
    {
        get
        {
            switch (state)
            {
                case State.Hidden:
                case State.FlyIn:
                    return FlyPositionStart;

                default:
                    return HomePosition;
            } // switch
        }
    }

    public bool IsFacingLeft
    {
        get
        {
            return isFacingLeft;
        }
        set
        {
            // Mirrors the sprite through localScale x = -1 only on a change; any other local scale
            // is replaced by 1.
            if (isFacingLeft != value)
            {
                isFacingLeft = value;

                if (isFacingLeft)
                    transform.localScale = new Vector3(-1, 1, 1);
                else
                    transform.localScale = new Vector3(1, 1, 1);
            }
        }
    }


    void Start()
    {
        randomAnimationPeriod = new RangeI(randomAnimationPeriodMin, randomAnimationPeriodMax);

        skeletonAnimation = GetComponent<SkeletonAnimation>();
        collider = GetComponent<Collider2D>();
        // Every completed track entry, including each pass of a looping one, reaches
        // OnCompleteAnimation.
        skeletonAnimation.state.Complete += OnCompleteAnimation;
        mPostAction = GetTask;
        // Forced because state already holds Hidden; this deactivates the GameObject, so Update
        // stops until a SetState call from outside.
        SetState(State.Hidden, true);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // After this, FindAnimation and SetAnimation return early without touching Spine.
        skeletonAnimation = null;
    }

    protected override void Update()
    {
        base.Update();
        // Arriving: a fixed step per frame straight toward home. At flySpeed 6 and a 0.02 s frame
        // the step is 0.12 units, so the roughly 283-unit diagonal of a (200, 200) offset takes
        // about 47 seconds.
        if (state == State.FlyIn) // In the sky
        {
            Vector3 position = this.transform.position;
            Vector3 offset = HomePosition - position;

            float dist = flySpeed * Time.deltaTime;


            // Squared comparison avoids a square root: with landingDistance 1 the switch to Sit
            // happens within 1 unit of home.
            if (offset.sqrMagnitude <= (landingDistance * landingDistance))
            {
                SetState(State.Sit);
            }
            else
            {
                offset.Normalize();

                offset *= dist;
                position += offset;

                this.transform.position = position;
            }

        }  
        else if (state == State.FlyOut)
        {
            Vector3 position = this.transform.position;
            Vector3 offset = FlyPositionEnd - position;

            float dist = flyAwaySpeed * Time.deltaTime;

            // Ends once the target is within one frame's step, so the raven never steps past it;
            // Hidden then deactivates the object.
            if (offset.sqrMagnitude <= (dist * dist))
            {
                position = FlyPositionEnd;
                SetState(State.Hidden);
            }
            else
            {
                offset.Normalize();

                offset *= dist;
                position += offset;

                this.transform.position = position;
            }
        }
        else if (state == State.Sit)
        {
            Vector3 position = this.transform.position;
            Vector3 offset = HomePosition - position;

            // Settled means within 0.1 units of home (squared 0.01); until then the raven glides
            // at landingSpeed.
            if (offset.sqrMagnitude > 0.01f)
            {
                float dist = landingSpeed * Time.deltaTime;

                // The squared distance is compared with the step itself: at landingSpeed 2 and a
                // 0.02 s frame the step is 0.04, so the raven snaps once it is within 0.2 units.
                if (offset.sqrMagnitude > dist)
                {
                    offset.Normalize();

                    offset *= dist;
                    position += offset;

                    this.transform.position = position;
                }
                else
                {
                    // The snap puts it exactly on home, so the next frame takes the countdown
                    // branch; the timer is armed here for the first variation.
                    this.transform.position = HomePosition;
                    randomAnimationTimer = randomAnimationPeriod.GetValue();
                }
            }
            else
            {
                // Play random animation
                if (randomAnimationTimer > 0.0f)
                    randomAnimationTimer -= Time.deltaTime;
            }

            // Runs every frame while sitting: in multiplayer the raven leaves as soon as
            // Multiplayers reports it hidden for the current location's land.
            if (Kernel.GameSession.IsMultiplayer &&
                !(Kernel.Multiplayers.IsRavenVisible(Locations.GetLand(Kernel.SceneLoader.location))))
            {
                SetState(State.FlyOut);
            }
        }        
    }

    /// <summary>
    /// Does nothing when newState equals the current state unless forceUpdate is set, so repeated
    /// calls neither restart animations nor move the raven.
    /// </summary>
    public void SetState(State newState, bool forceUpdate = false)
    {
 
        if (state != newState || forceUpdate == true)
        {
            state = newState;
            // Unity skips Update on an inactive object, so a Hidden raven only comes back through
            // a call from outside.
            gameObject.SetActive((state != State.Hidden));

            if (collider != null)
            {
                // Clickable only while sitting on a land the local player owns; ownership is read
                // once, at this state change.
                collider.enabled = (state == State.Sit) &&
                    Kernel.GameSession.Actors.Player.OwnsLand(Locations.GetLand(Kernel.SceneLoader.location));
            }

            switch (state)
            {
                case State.FlyIn:
                    SetAnimation(animationFlyIn, true);
                    // Each fly-in restarts at the off-screen start point, wherever the raven was.
                    this.transform.position = FlyPositionStart;
                    break;
                case State.Sit:
                    // Landing plays once and idle is queued to loop after it; queueing idle fades
                    // the flight sound at once, because the sound follows the requested name, not
                    // the playing track.
                    SetAnimation(animationLanding, false);
                    SetAnimation(animationIdle, true, true);
                    break;
                case State.FlyOut:
                    // Takeoff and fly-out are both flight names, so the existing sound keeps
                    // playing.
                    SetAnimation(animationTakeoff, false);
                    SetAnimation(animationFlyOut, true, true);
                    break;
                case State.Hidden:
                    // Stops the sound at once, without SetAnimation's fade, and drops the
                    // reference.
                    if (mAudioPlayer != null)
                    {
                        mAudioPlayer.Stop();
                        mAudioPlayer = null;
                    }
                    break;
            } // switch

        } // if
    }


    private Spine.Animation FindAnimation(string animationName)
    {
        // Null when Spine is not ready, after OnDestroy, or for a null name; a name missing from
        // the skeleton data also gives null.
        if (skeletonAnimation == null || skeletonAnimation.state == null || animationName == null)
            return null;

        Spine.Animation animation = skeletonAnimation.state.Data.SkeletonData.FindAnimation(animationName);
        return animation;
    }


    private bool SetAnimation(string animationName, bool loop = true, bool queue = false)
    {
        if (skeletonAnimation == null || skeletonAnimation.state == null)
            return false;

        Spine.Animation animation = FindAnimation(animationName);

        if (animation == null)
            return false; // No animations found

        // Everything uses track 0: a queued entry follows the current one, otherwise it replaces
        // it at once.
        if (queue)
        {
            skeletonAnimation.state.AddAnimation(0, animation, loop, 0f);
        }
        else
        {
            TrackEntry entry = skeletonAnimation.state.SetAnimation(0, animation, loop);
        }

        // Creates a sound only when none is held, so chained flight animations share one loop
        // attached to the transform.
        if (animationName == animationFlyIn || 
            animationName == animationFlyOut ||
            animationName == animationLanding ||
            animationName == animationTakeoff)
        {
            if (mAudioPlayer == null)
            {
                mAudioPlayer = Kernel.SoundManager.Play("bat", true, 1f, transform, true);

                if (mAudioPlayer != null)
                {
                    mAudioPlayer.StopEvent += OnAudioStopEvent;
                }
            }
        }
        else
        {
            // Any other animation that was found fades the sound over 0.3 s and forgets it, so the
            // next flight starts a fresh loop; a name that is not found returns earlier and leaves
            // the sound alone.
            if (mAudioPlayer != null)
            {
                mAudioPlayer.FadeOut(0.3f);
                mAudioPlayer = null;
            }
        }


        return true;
    }


    /// <summary>
    /// Checks the player's own story line first, then the team's; null when there is no player or
    /// neither story line has the teller.
    /// </summary>
    StoryTeller FindTeller()
    {
        var player = mGameSession.Actors.Player;
        if (player == null)
            return null;

        StoryTeller teller = player.StoryLine != null ? player.StoryLine.FindTeller("RAVEN") : null;
        if (teller == null)
        {
            if (player.Team != null && player.Team.StoryLine != null)
            {
                teller = player.Team.StoryLine.FindTeller("RAVEN");
            }

            if (teller == null)
            {
                return null;
            }
        }

        return teller;
    }

    public bool HasTask()
    {
        StoryTeller teller = FindTeller();

        if (teller == null)
            return false;

        Player player = mGameSession.Actors.Player;
        if (player == null)
            return false;

        // A task exists only while the teller runs, is paused and has a key event.
        if (!teller.Run || teller.KeyEvent == null || !teller.Pause)
            return false;

        // A player with no journal gets no task, and neither does one whose journal already holds
        // this message.
        if (player.Journal == null || player.Journal.FindRecord(teller.KeyEvent.MessageId) != null)
            return false;

        // The same check applies to the team journal when there is a team, so each message id is
        // handed out once.
        if (player.Team != null && (player.Team.Journal == null || player.Team.Journal.FindRecord(teller.KeyEvent.MessageId) != null))
            return false;

        return true;
    }

    public bool TryContinueToStoryTeller()
    {
        StoryTeller teller = FindTeller();
        if (teller == null)
            return false;

        return teller.TryToContinue();
    }

    public bool GetTask()
    {
        // Only a sitting raven with a pending task responds; false means nothing was shown.
        if (state != State.Sit || HasTask() == false)
        {
            return false;
        }

        // In multiplayer the request goes to Multiplayers, and nothing is recorded or shown
        // locally.
        if (Kernel.GameSession.IsMultiplayer)
        {
            Kernel.Multiplayers.GetRavenTask();
            return false;
        }

        StoryTeller teller = FindTeller();

        Player player = mGameSession.Actors.Player;
        // Recording the id is what makes HasTask false afterwards: personal stories go to the
        // player's journal, other types go to the team journal if there is one.
        if (teller.KeyEvent.Storable)
        {
            if (teller.Story.StoryType == StoryType.Personal)
            {
                player.Journal.CreateRecord(teller.KeyEvent.MessageId, teller);
            }
            else if (player.Team != null && player.Team.Journal != null)
            {
                player.Team.Journal.CreateRecord(teller.KeyEvent.MessageId, teller);
            }
        }

        // The lambda parameter named state is the deactivated Form, not the raven's State field.
        FormsEvent onDeactivate = state => OnMessageDialogDeactivate(state);
        var form = UI.Forms.MessageForm.Show(player, teller.KeyEvent.Message, UI.Forms.MessageForm.OnDialogActivate, onDeactivate);
        if (form != null)
        {
            // The story continues when the dialog closes for Normal messages and for messages that
            // are not stored.
            form.ContinueStoryOnDeactivate = teller.KeyEvent.Message.Type == Settings.MessageType.Normal || teller.KeyEvent.Storable == false;
        }

        return true;
    }

    /// <summary>
    /// Runs when the message dialog closes: forwards to MessageForm's own handler, then sends the
    /// raven away.
    /// </summary>
    private void OnMessageDialogDeactivate(Engine.UI.Forms.Form form)
    {
        UI.Forms.MessageForm.OnDialogDeactivate(form);

        SetState(State.FlyOut);
        if (Kernel.GameSession.IsMultiplayer)
        {
            Kernel.Multiplayers.HideRaven(false);
        }
    }

    private void OnCompleteAnimation(Spine.TrackEntry theTrackEntry)
    {
        // A variation starts only while sitting and after the countdown has dropped below zero.
        if (state == State.Sit && randomAnimationTimer < 0f)
        {
            var track = theTrackEntry;
            if (track == null || track.Animation == null)
                return;

            // Waits for an idle loop to finish, so a variation never interrupts the landing or
            // another variation.
            if (track.Animation.Name == animationIdle)
            {
                // Random.Range on ints excludes the upper bound, so with the two default names num
                // is 0 or 1.
                int num = UnityEngine.Random.Range(0, randomAnimations.Length);
                string name = randomAnimations[num];
                SetAnimation(name, false);

                SetAnimation(animationIdle, true, true);
                randomAnimationTimer = randomAnimationPeriod.GetValue();
            }
        }
    }

    private void OnAudioStopEvent(Engine.Audio.AudioPlayer thePlayer)
    {
        thePlayer.StopEvent -= OnAudioStopEvent;

        // Clears the field only if it still holds this player, so a player that was faded out
        // earlier cannot clear its replacement.
        if (mAudioPlayer == thePlayer)
            mAudioPlayer = null;
    }

}

}
