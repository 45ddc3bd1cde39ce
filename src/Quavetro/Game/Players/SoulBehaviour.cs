/*
 * Drives a player's soul object. Initilaize links it to its Player, places it and snaps it onto
 * the Ground layer, and sets its shader, view and move speed. Each frame it checks whether the
 * living hero has come within 0.5 units horizontally. If so, it resuscitates the player and fades
 * the soul out before destroying it. Update also sends the game to the main map when a
 * single-player hero has lost or is not landlord, and reloads whenever the scene differs from the
 * hero's location. OnDestroy stops the death sound and clears the player's Soul link.
 */
using System.Collections;
using Quavetro.Game.Actors;
using Engine.Audio;
using Engine.Components.Extenstions;
using Spine;
using Spine.Unity;
using UnityEngine;

namespace Quavetro.Game.Players
{
    public class SoulBehaviour : MonoBehaviour
    {
        [SpineAnimation]
        public string nameIdleAnimation = string.Empty;
        [SpineAnimation]
        public string nameRunAnimation;

        protected SkeletonAnimation mSkeletonAnimation;
        public Shader burnShader;
        public SoulMover SoulMover;
        public Player Player;

        /// <summary>
        /// Value fed to the burn shader's "_Light" property; Hide lowers it to 0 over the fade.
        /// </summary>
        private float lightForce = 0.5f;
        private ActorView mActorView;

        public AudioClip deathSound;
        private AudioPlayer deathSoundPlayer;
        public SoulController controller;

        public SkeletonAnimation SkeletonAnimation
        {
            get { return mSkeletonAnimation; }
            set { mSkeletonAnimation = value; }
        }

        public void Start()
        {
            if (deathSound != null)
            {
                deathSoundPlayer = Kernel.SoundManager.Play(deathSound, true, 1, transform);
            }
        }

        private void Update()
        {
            if (!Application.isPlaying)
                return;

            // Recovery is only checked for the local session's player, and only while its game
            // object and soul both exist.
            if (this.Player != null && this.Player == Kernel.GameSession.Actors.Player && this.Player.GameObject != null && this.Player.Soul != null)
            {
                ValidationRecoveryPlayer();
            }

            var hero = Kernel.GameSession.Actors.Player;
            // Scene switches are skipped while a load is in progress, so a switch is not requested
            // again on every frame.
            if (!Kernel.SceneLoader.IsBusy)
            {
                if (this.Player.Soul != null)
                {
                    if (hero.Loser || !hero.IsLandlord())
                    {
                        // In multiplayer a losing or non-landlord hero keeps its soul instead of
                        // being sent to the main map.
                        if (!GM.IsMultiplayer())
                        {
                            hero.Loser = true;
                            Kernel.SceneLoader.SwitchToScene(Base.Location.MainMap);
                        }
                    }

                    if (Kernel.SceneLoader.location != hero.Location)
                    {
                        Kernel.SceneLoader.SwitchToScene(hero.Location);
                    }
                }
            }
        }

        private void OnDestroy()
        {
            if (deathSoundPlayer != null)
            {
                deathSoundPlayer.Stop();
            }
            if (mActorView != null)
            {
                mActorView.Dispose();
                mActorView = null;
            }
            // Clears the back-reference so the Player no longer points at this destroyed object.
            if (this.Player != null)
            {
                this.Player.Soul = null;
                this.Player = null;
            }
        }

        public void Initilaize(Player thePlayer)
        {
            if (thePlayer == null)
                return;

            // The player's Soul is set to this object; Update and ValidationRecoveryPlayer rely on
            // that link.
            thePlayer.Soul = gameObject;
            Player = thePlayer;
            Vector3 thePosition = transform.position;
            // Off the ground locations the soul starts 3 units left of the player; on ground
            // locations it starts at the origin. The raycast below then lowers it onto the floor.
            if (!Base.Locations.IsGound(Player.Location))
            {
                thePosition.x = Player.Position.x - 3;
                thePosition.y = Player.Position.y;
            }
            else
            {
                thePosition.x = 0;
                thePosition.y = 0;
            }

            transform.position = thePosition;
            mSkeletonAnimation = GetComponentInChildren<SkeletonAnimation>();
            if (mSkeletonAnimation != null)
            {
                if (burnShader != null)
                {
                    var aMaterial = mSkeletonAnimation.SetCustomShader(0, burnShader);
                    mSkeletonAnimation.LateUpdate();
                    aMaterial.SetFloat("_Light", lightForce);
                }
                // The animation runs at the player's animation speed.
                mSkeletonAnimation.timeScale = thePlayer.Data.AnimSpeed;
            }
            mActorView = GetComponentInChildren<ActorView>();
            if (mActorView != null)
            {
                mActorView.Actor = Player;
            }
            controller.Initialize();
            if (SoulMover != null)
            {
                // Move speed scales with animation speed and is truncated: RunSpeed 150 at
                // AnimSpeed 1.5 gives 225.
                SoulMover.Speed = (int)(thePlayer.Data.RunSpeed * thePlayer.Data.AnimSpeed);
            }
            // Casts straight down on the Ground layer and rests the soul 0.01 above the hit.
            // Assigning a Vector2 also sets z to 0.
            RaycastHit2D hit = Physics2D.Raycast(transform.position, -Vector2.up, float.MaxValue, LayerMask.GetMask("Ground"));
            if (hit.collider != null)
            {
                transform.position = new Vector2(hit.point.x, hit.point.y + 0.01f);
            }
        }

        private void ValidationRecoveryPlayer()
        {
            if (this.Player == null || this.Player.Transform == null || this.Player.Soul == null)
                return;

            var heroPosition = this.Player.Transform.position.x;
            var soulPosition = this.Player.Soul.transform.position.x;
            // Only horizontal distance counts; the soul is recovered once the hero is within 0.5
            // units.
            var p = Mathf.Abs(heroPosition - soulPosition);

            if (p < 0.5f)
            {
                this.Player.Resuscitate();
                // Clearing Soul here makes the Update condition fail on later frames, so the
                // player is resuscitated only once while the fade runs.
                this.Player.Soul = null;
                StartHide();
                if (GM.IsMultiplayer())
                {
                    Kernel.Multiplayers.HideSoul();
                }
            }
        }

        public void StartHide()
        {
            StartCoroutine(Hide(0.7f));
        }

        private IEnumerator Hide(float timeHide)
        {
            var aMaterial = mSkeletonAnimation.GetCustomMaterial(0);
            // The rate is chosen so the light falls from its current value to 0 in timeHide
            // seconds: 0.5 / 0.7 is about 0.71 per second.
            var timeStep = lightForce / timeHide;
            while (lightForce > 0)
            {
                lightForce -= timeStep * Time.deltaTime;
                aMaterial.SetFloat("_Light", lightForce);
                yield return new WaitForEndOfFrame();
            }
            Debug.Log("Soul destroyed");
            // Destroying the object triggers OnDestroy, which stops the sound and disposes the
            // view.
            Destroy(gameObject);
        }
    }
}
