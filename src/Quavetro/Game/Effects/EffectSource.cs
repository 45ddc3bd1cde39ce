/*
 * Spawns one EffectPlayer, allocated from the EffectManager, for each configured source transform
 * and places it at that source. Each player is returned to the manager when it reports that it has
 * stopped. Play allocates players by effect name and keeps them in mPlayers; OnEffectPlayerStop
 * unsubscribes, removes and frees them, so IsRun stays true until every started player has ended.
 * When mFollowToSource is set, Update keeps each player on its source's position and scale every
 * frame.
 */
using UnityEngine;
using System.Collections.Generic;
using Engine;
using Engine.Attributes;

namespace Quavetro.Game.Effects
{
    /// <summary>
    /// 特效来源
    /// </summary>

    public class EffectSource : MonoBehaviour
    {
        #region Field Define

        private EffectManager effectManager;

        [SerializeField]
        [FieldName("Effect Name")]
        protected string mEffectName = string.Empty;

        [FieldName("Follow to source")]
        [SerializeField]
        protected bool mFollowToSource = false;

        [SerializeField]
        [FieldName("Source")]
        protected Transform[] mSources = null;

        protected readonly List<EffectPlayer> mPlayers = new List<EffectPlayer>();

        #endregion
        #region Properties

        /// <summary>
        /// 获取是否正在运行
        /// </summary>
        public bool IsRun
        {
            get { return this.mPlayers.Count > 0; }
        }

        #endregion

        #region Overrid Function

		private void Awake ()
		{
            // Resolved once here; Play and OnEffectPlayerStop both rely on it being non-null.
            this.effectManager = DContainer.Resolve<EffectManager>();
        }

        protected void OnDestroy()
        {
            for (int i = 0; i < this.mPlayers.Count; i++ )
            {
                var thePlayer = this.mPlayers[i];
                if (thePlayer == null)
                {
                    continue;
                }

                thePlayer.Stop();
            }
        }
        protected void Update()
        {
            if (this.mFollowToSource)
            {
                for (int i =0; i < this.mPlayers.Count; i ++)
                {
                    var thePlayer = this.mPlayers[i];
                    if(thePlayer == null)
                    {
                        continue;
                    }

                    // The source is read back from Data, which Play set, so a player without a
                    // Transform there is left where it is.
                    var theSource = thePlayer.Data as Transform;
                    if (theSource == null)
                    {
                        continue;
                    }

                    thePlayer.transform.position = theSource.position;
                    thePlayer.transform.localScale = theSource.lossyScale;
                }
            }
        }
        #endregion
        #region Function Define

        /// <summary>
        /// 播放效果
        /// </summary>
        /// <param name="theAngle">效果角度</param>
        public bool Play(float theAngle = 0)
        {
            // Returns false only when no sources are set; otherwise it returns true even if every
            // allocation failed and nothing played.
            if (this.mSources == null || this.mSources.Length == 0)
            {
                return false;
            }
            int theLenght = this.mSources.Length;
            for (int i = 0; i < theLenght; i++)
            {
                Transform theSource = this.mSources[i];
                if (theSource == null)
                {
                    continue;
                }

                EffectPlayer thePlayer = this.effectManager.Allocate(this.mEffectName);
                if (thePlayer == null)
                {
                    continue;
                }

                // Subscribing before play lets the list be cleaned up when the effect ends;
                // EffectPlayer ignores duplicate subscriptions.
                thePlayer.StopEvent += this.OnEffectPlayerStop;

                // World position and lossy scale are written to local values; the rotation is
                // about the z axis in degrees, so theAngle 90 turns the effect a quarter turn.
                thePlayer.transform.localPosition = theSource.position;
                thePlayer.transform.localScale = theSource.lossyScale;
                thePlayer.transform.localRotation = Quaternion.AngleAxis(theAngle, Vector3.forward);
                thePlayer.Play();
                thePlayer.Data = theSource;
                this.mPlayers.Add(thePlayer);
            }
            return true;
        }

        public bool Stop()
        {
            int theLenght = this.mPlayers.Count;
            for (int i = 0; i < theLenght; ++i)
            {
                var thePlayer = this.mPlayers[i];
                if (thePlayer == null)
                {
                    continue;
                }
                // This only halts the players; they leave mPlayers and are freed later, when each
                // raises StopEvent.
                thePlayer.Stop();
            }
            return true;
        }

        /// <summary>
        /// 特效播放结束时
        /// </summary>
        private void OnEffectPlayerStop(EffectPlayer thePlayer)
        {
            if (thePlayer == null)
            {
                return;
            }

            thePlayer.StopEvent -= this.OnEffectPlayerStop;

            // Free is called only if the player was still in this source's list, so a second stop
            // report for the same player frees nothing.
            if (this.mPlayers.Remove(thePlayer))
            {
                this.effectManager.Free(thePlayer);
            }
        }
        #endregion
    }
}
