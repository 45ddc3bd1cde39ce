/*
 * Slides the local position between startPos_, captured in Awake, and endPos, using a shared
 * progress value tOffset from 0 to 1. Go(true) runs a coroutine that raises tOffset each frame
 * until it reaches 1. Go(false) runs one that lowers it until it drops below 0. Each ends by
 * flipping forward. SetToEnd jumps to endPos without touching tOffset.
 */
using System.Collections;
using UnityEngine;

namespace Quavetro.Game.Effects
{
    public partial class ButtonMove : MonoBehaviour
    {
        private bool forward;
        public float kTime = 2f;
        private float tOffset;

        private void Awake()
        {
            startPos_ = transform.localPosition;
        }

        public void SetTime(float time)
        {
            this.kTime = time;
        }

        public void Go(bool flag)
        {
            this.forward = flag;
            if (forward)
            {
                StartCoroutine("GoForward");
            }
            else
            {
                StartCoroutine("GoBack");
            }
        }

        private IEnumerator GoForward()
        {
            while (this.forward)
            {
                if (tOffset < 1f)
                {
                    // With kTime 2 at 60 fps each frame adds about 0.0083, so a full slide takes
                    // two seconds. Vector3.Lerp clamps tOffset to 0..1.
                    tOffset += Time.deltaTime / kTime;
                    transform.localPosition = Vector3.Lerp(startPos_, endPos, tOffset);
                }
                else
                {
                    forward = false;
                }
                yield return new WaitForEndOfFrame();
            }
            yield return null;
        }

        private IEnumerator GoBack()
        {
            while (!forward)
            {
                if (tOffset >= 0f)
                {
                    tOffset -= Time.deltaTime / kTime;
                    transform.localPosition = Vector3.Lerp(startPos_, endPos, tOffset);
                }
                else
                {
                    forward = true;
                }
                yield return new WaitForEndOfFrame();
            }
            yield return null;
        }

        public void SetToEnd()
        {
            transform.localPosition = endPos;
        }
    }
}
