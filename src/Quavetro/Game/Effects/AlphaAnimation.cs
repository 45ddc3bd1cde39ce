/*
 * Pulses the alpha of each listed sprite renderer between 70 and about 250, each at its own speed.
 * Awake starts every item at alpha 245 and begins playback when auto is set. Play and Stop switch
 * the per-frame stepping on and off.
 */
using System;
using UnityEngine;

namespace Quavetro.Game.Effects
{
    public class AlphaAnimation : MonoBehaviour
    {
        public AlphaAnim[] anim;
        public bool auto = true;

        [HideInInspector]
        public Color32 col_ = new Color32(255,255,255,255);

        private bool isPlay;

        private void Awake()
        {
            foreach (AlphaAnim item in anim)
            {
                item.alpha = 245.0f;
                item.img.color = new Color(col_.r, col_.g, col_.b, item.alpha);
            }

            if (auto) Play();
        }

        public void Play()
        {
            isPlay = true;
        }

        public void Stop()
        {
            isPlay = false;
        }

        private void Update()
        {
            if (isPlay)
                foreach (AlphaAnim item in anim)
                {
                    AlphaIteration(item);
                }
        }

        private void AlphaIteration(AlphaAnim _item)
        {
            // The step is 255 * deltaTime / time, so a 255 sweep takes time seconds. With time 2
            // at 50 fps that is 2.55 per frame.
            float iter = 255.0f / (_item.time / Time.deltaTime);

            _item.alpha += iter * _item.direction;

            if (_item.alpha < 70.0f)
            {
                _item.alpha = 70.0f;
                _item.direction = 1;
            }

            // The upper bound is one step below 250, and reaching it turns the fade downward.
            if (_item.alpha >= 250.0f - iter)
            {
                _item.alpha = 250.0f - iter;
                _item.direction = -1;
            }

            _item.img.color = new Color32(col_.r, col_.g, col_.b, (byte)_item.alpha);
        }
    }

    [Serializable]
    public class AlphaAnim
    {
        public SpriteRenderer img;
        public float time;

        [HideInInspector]
        public float alpha = 245.0f;
        [HideInInspector]
        public int direction = 1;
    }
}
