/*
 * Makes a tumbleweed drift in random gusts while its shadow follows it. Awake records the shadow's
 * vertical offset from the body and starts an endless coroutine that pushes the body's Rigidbody2D
 * sideways. FixedUpdate keeps placing the shadow at the body's x with that same offset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Quavetro.Game.Entities
{
    public class Tumbleweed : MonoBehaviour
    {

        public Transform obj;
        public Transform shadow;
        /// <summary>
        /// Fixed at Awake, so the shadow stays the same vertical distance from the body even when
        /// the body bounces.
        /// </summary>
        private float dy;

        public float maxImpulse = 0.5f;
        public float minTimeStep = 20f;
        public float maxTimeStep = 40f;

        void Awake()
        {
            dy = shadow.localPosition.y - obj.localPosition.y;
            StartCoroutine(WindListner());
        }

        void FixedUpdate()
        {
            // Only x and y follow the body. The shadow keeps its own z.
            shadow.localPosition = new Vector3(obj.localPosition.x, obj.localPosition.y + dy, shadow.localPosition.z);
        }

        IEnumerator WindListner()
        {
            while (true)
            {
                // The first gust fires immediately. Each later gust comes after a random pause, 20
                // to 40 seconds with the defaults.
                float aTimeStep = UnityEngine.Random.Range(minTimeStep, maxTimeStep);

                // Horizontal only. The sign picks left or right, and the size is at most
                // maxImpulse.
                float aImpulse = UnityEngine.Random.Range(-maxImpulse, maxImpulse);

                obj.GetComponent<Rigidbody2D>().AddForce(
                    new Vector2(aImpulse, 0f),
                    ForceMode2D.Impulse
                );

                yield return new WaitForSeconds(aTimeStep);
            }
        }
    }
}
