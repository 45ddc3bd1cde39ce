/*
 * Spins the object by decreasing its z angle at one turn per speed seconds, pausing off screen
 * unless it has no renderer.
 */
using Quavetro.Game.Utils;
using UnityEngine;

namespace Quavetro.Game.Effects
{
    public class RotateAnimation : MonoBehaviour
    {
        bool isAlwaysWork = false;

        public float speed = 1f;

        bool isRun = true;

        void Awake()
        {
            if (GetComponent<Renderer>() == null)
            {
                isAlwaysWork = true;
            }

            // Converts the inspector value once into degrees per second: speed 4 becomes 90.
            speed = 360 / speed;
        }

        void Update()
        {
            if (isRun)
            {
                transform.eulerAngles -= new Vector3(0, 0, Time.deltaTime * speed);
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
