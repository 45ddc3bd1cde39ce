/*
 * Moves the object back and forth along world y between its starting position and a point length
 * units below it, with speed as seconds per one-way pass, pausing while its renderer is off
 * screen.
 */
using UnityEngine;

namespace Quavetro.Game.Effects
{
    public class LinearMoveAnimation : MonoBehaviour
    {
        bool isAlwaysWork = false;

        public float speed = 1f;
        public float length = 1;

        bool isRun = true;
        bool forward = true;
        float t;

        Vector3 startPos;
        Vector3 endPos;

        void Awake()
        {
            // Without a renderer the visibility callbacks never arrive, so the motion must not
            // depend on them.
            if(GetComponent<Renderer>()==null)
            {
                isAlwaysWork = true;
            }

            startPos = this.transform.position;
            // Both endpoints are fixed here, so changing length after Awake has no effect.
            endPos = new Vector3(startPos.x, startPos.y - length, startPos.z);
        }

        void Update()
        {
            if (isRun)
            {
                if (forward)
                {

                    t += Time.deltaTime * (1f / speed);

                    // The direction flips one step early: with speed 2 at 60 fps each step is
                    // about 0.0083, so t turns back once it passes about 0.992, keeping it near
                    // the 0 to 1 range.
                    if (t >= 1 - Time.deltaTime * (1f / speed))
                    {
                        forward = false;
                    }
                }

                else
                {

                    t -= Time.deltaTime * (1f / speed);

                    if (t <= Time.deltaTime * (1f / speed))
                    {
                        forward = true;
                    }
                }

                this.transform.position = Vector3.Lerp(startPos, endPos, t);
            }
        }

        void OnBecameVisible()
        {
            isRun = true;
        }

        void OnBecameInvisible()
        {
            if (!isAlwaysWork)
            {
                isRun = false;
            }
        }
    }
}
