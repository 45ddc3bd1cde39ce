/*
 * Pulses a SpriteRenderer's alpha between 0 and 1 every 0.04 seconds while visible; off screen the
 * coroutine yields every frame without touching the alpha.
 */
using UnityEngine;
using System.Collections;

namespace Quavetro.Game.Effects
{
    public class GlowEffect : MonoBehaviour
    {
        float a = 0.1f;//初始化alpha通道上的this._A值 
        float i = 0.5f;//alpha值变化的差值

        bool isVisible=true;

        public float speed = 1f;

        void Start()
        {
            // Started by name, so the coroutine method must keep the name GlowShift.
            StartCoroutine("GlowShift");
        }

        IEnumerator GlowShift()
        {
            // One WaitForSeconds instance is reused across iterations.
            WaitForSeconds wait = new WaitForSeconds(0.04f);
            while (true)
            {
                if (isVisible)
                {
                    yield return wait;
                    a += i * 0.3f * speed;//0.04s走的总的alpha通道的差值
                    if (a <= 0f)
                    {
                        i = 0.02f + Random.Range(0.01f, 0.1f); //以0.02s的时间走0.3的增量
                    }
                    if (a >= 1)
                    {
                        i = -0.02f - Random.Range(0.01f, 0.1f);//以0.02s的时间走-0.3的增量
                    }

                    // The renderer is looked up on every tick, and a may overshoot 0 or 1 by up to
                    // one step before the direction flips.
                    GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, a);
                }
                else
                {
                    yield return null;
                }
            }
        }

        void OnBecameInvisible()
        {
            isVisible = false;
        }

        void OnBecameVisible()
        {
            isVisible = true;
        }
    }
}
