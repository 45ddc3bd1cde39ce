/*
 * Pulses the alpha of the renderer's material colour between about 0.2 and 1 on a 0.04 second
 * coroutine tick, holding the value while the renderer is off screen.
 */
using UnityEngine;
using System.Collections;

namespace Quavetro.Game.Effects
{
    public class DungeonGlowEffect : MonoBehaviour
    {
        float a = 0.1f;
        float i = 0.5f;
        public float speed = 1f;

        bool isVisible=true;

        Material mat;

        void Start()
        {
            mat = GetComponent<Renderer>().material;

            // The coroutine is started by name, so renaming GlowShift stops it from running.
            StartCoroutine("GlowShift");
        }

        IEnumerator GlowShift()
        {
            while (true)
            {
                if (isVisible)
                {
                    yield return new WaitForSeconds(0.04f);

                    // With speed 1 the initial i of 0.5 moves a by 0.15 per tick; later redraws
                    // give i a magnitude of 0.03 to 0.12, a step of 0.009 to 0.036, rising after a
                    // falls to 0.2 or below and falling after it reaches 1.
                    a += i * 0.3f * speed;

                    if (a <= 0.2f)
                    {
                        i = 0.02f + Random.Range(0.01f, 0.1f);
                    }
                    if (a >= 1)
                    {
                        i = -0.02f - Random.Range(0.01f, 0.1f);
                    }

                    if (mat != null)
                    {
                        mat.SetColor("_Color", new Color(1, 1, 1, a));
                    }
                }
                else
                {
                    yield return new WaitForSeconds(0.04f);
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
