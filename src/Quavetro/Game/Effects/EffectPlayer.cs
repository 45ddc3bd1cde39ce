/*
 * Drives a group of child particle systems as one effect and reports when all of them have
 * finished. Awake gathers every child ParticleSystem, including inactive ones. Play, or a delay
 * counted down in Update, starts them and sets the running flag. While running, each Update calls
 * UpdateState, which clears the flag and raises StopEvent once no system reports isPlaying. Stop
 * only halts the systems, so the end is still reported through UpdateState. OnExpose and OnDispose
 * reset the transform, flags, subscribers and Data.
 */
using UnityEngine;
using Engine;
using Engine.Attributes;
using Engine.Components;

namespace Quavetro.Game.Effects
{
    /// <summary>
    /// 播放器
    /// </summary>
    public class EffectPlayer : ResettableComponent
    {
        #region Field Define

        private ParticleSystem[] mParticleSystems = null;

        private bool mRun;

        private float mDelay;

        #endregion

        #region Field Define

        /// <summary>
        /// Free slot for the caller; EffectSource stores the source Transform here and reads it
        /// back to follow that source.
        /// </summary>
        public object Data;
        
        #endregion
        #region Event Define

        /// <summary>
        /// 播放结束委托
        /// </summary>
        /// <param name="thePlayer">播放容器</param>
        public delegate void EventHandler(EffectPlayer thePlayer);
        private EventHandler mStopEvent;
        /// <summary>
        /// 播放结束事件
        /// </summary>
        public event EventHandler StopEvent
        {
            // Removing before adding means a handler is subscribed at most once, however often it
            // is added.
            add { this.mStopEvent -= value; this.mStopEvent += value; }
            remove { this.mStopEvent -= value; }
        }

        #endregion
        #region Function Define

        protected override void Awake()
        {
            base.Awake();
            this.mParticleSystems = this.GetComponentsInChildren<ParticleSystem>(true);
        }

        protected virtual void Start()
        {
            if (this.mParticleSystems != null)
            {
                foreach (ParticleSystem theSystem in this.mParticleSystems)
                {
                    // If any system is already playing when the component starts, the player
                    // counts as running, so UpdateState will watch for its end.
                    if (theSystem.isPlaying)
                    {
                        this.mRun = true;
                        break;
                    }
                }
            }
        }
        #endregion

        #region Overrid Function

        protected override void OnExpose()
        {
			base.OnExpose ();

            this.transform.localPosition = Vector3.zero;
            this.transform.localScale = Vector3.one;
            this.transform.localRotation = Quaternion.identity;

            this.mRun = false;
            this.mDelay = 0;
        }

        protected override void OnDispose()
        {
            this.mStopEvent = null;

            this.Data = null;

			base.OnDispose ();
        }

        #endregion
        #region Function Define

        private void Update()
        {
            // The delay is only counted down while not running; for example, PlayDelayed(0.5f)
            // sets mDelay to 0.5, each frame subtracts deltaTime, and Play runs on the first frame
            // the value reaches zero or below.
            if (this.mRun)
            {
                this.UpdateState();
            }
            else if (this.mDelay > 0)
            {
                this.mDelay -= Time.deltaTime;
                if (this.mDelay <= 0)
                {
                    this.Play();
                }
            }
        }

        /// <summary>
        /// 更新播放器状态
        /// </summary>
        public void UpdateState()
        {
            
            {
                // 判断播放是否结束
                if(this.mParticleSystems != null)
                {
                    // Null entries are skipped, so an empty array, or one whose systems are all
                    // destroyed, ends the run at once and raises StopEvent.
                    bool theEnd = true;
                    foreach (ParticleSystem theSystem in this.mParticleSystems)
                    {
                        if(theSystem == null)
                        {
                            continue;
                        }

                        if (theSystem.isPlaying)
                        {
                            theEnd = false;
                            break;
                        }
                    }

                    if (theEnd)
                    {
                        this.mRun = false;
                        if (this.mStopEvent != null)
                        {
                            this.mStopEvent(this);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 延迟一段时间播放
        /// </summary>
        /// <param name="theDelay">延迟时间</param>
        public void PlayDelayed(float theDelay)
        {
            if (theDelay <= 0)
            {
                this.Play();
            }
            else
            {
                this.mDelay = theDelay;
            }
        }

        /// <summary>
        /// 播放
        /// </summary>
        /// <returns>播放成功返回true, 否则返回false</returns>
        public bool Play()
        {
            // Returns false without touching the systems if already running, so repeated calls do
            // not restart the effect.
            if (this.mRun || this.mParticleSystems == null)
            {
                return false;
            }
            this.mRun = true;

            foreach (ParticleSystem theSystem in this.mParticleSystems)
            {
                if (theSystem == null)
                {
                    continue;
                }
                theSystem.Play();
            }
            return true;
        }

        /// <summary>
        /// 停止播放
        /// </summary>
        public void Stop()
        {
            // mRun is left set, so the end is still reported by UpdateState once no system is
            // playing.
            if (!this.mRun)
            {
                return;
            }

            if (this.mParticleSystems != null)
            {
                foreach (ParticleSystem theSystem in this.mParticleSystems)
                {
                    if (theSystem == null)
                    {
                        continue;
                    }
                    theSystem.Stop();
                }
            }
        }
        #endregion
    }
}
