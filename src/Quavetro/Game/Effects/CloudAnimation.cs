/*
 * Scrolls a set of cloud transforms sideways forever, wrapping each one back to a start point once
 * it passes an end point. Awake first computes each cloud's start and end x from skyLength and the
 * cloud's own x scale. It then starts a coroutine that, about fps times a second and only while
 * GameSystem.IsSystemPause is false, moves every cloud by its speed and jumps any cloud at or
 * beyond its end back to the start.
 */
using UnityEngine;
using System.Collections;
using static Quavetro.Game.Kernel;

namespace Quavetro.Game.Effects
{
    /// <summary>
    /// 背景移动机制
    /// </summary>
    public class CloudAnimation : MonoBehaviour
    {
        /// <summary>
        /// 云数组
        /// </summary>
        public DCloud[] anim;
        /// <summary>
        /// 动画帧率
        /// </summary>
        public int fps = 60;
        /// <summary>
        /// 天空长度
        /// </summary>
        public int skyLength = 30;

        /// <summary>
        /// 初始化
        /// </summary>
        private void Awake()
        {
            InitAnim();

            StartCoroutine(AnimRun());
        }

        /// <summary>
        /// 动画执行
        /// </summary>
        IEnumerator AnimRun()
        {
            // One wait object is reused for every tick; with fps 60 each tick waits about 1/60 s,
            // so a speed of 0.05 moves a cloud about 3 units per second.
            WaitForSeconds wait = new WaitForSeconds(1f / fps);
            do
            {
                if (!GameSystem.IsSystemPause)
                {
                    foreach (DCloud dc in anim)
                    {
                        if (dc.obj.localPosition.x >= dc.x2)
                        {
                            // The cloud is deactivated around the jump and activated again; x
                            // becomes x1 while y and z are kept.
                            dc.obj.gameObject.SetActive(false);

                            Vector3 v = dc.obj.localPosition;
                            dc.obj.localPosition = new Vector3(dc.x1, v.y, v.z);

                            dc.obj.gameObject.SetActive(true);
                        }

                        dc.obj.position = dc.obj.position + new Vector3(dc.speed, 0, 0);
                    }
                }

                yield return wait;
            } while (true);
        }

        /// <summary>
        /// 初始化云
        /// </summary>
        private void InitAnim()
        {
            foreach (DCloud dc in anim)
            {
                dc.x1 = GetStart(dc.obj);
                dc.x2 = GetEnd(dc.obj);
            }
        }
        /// <summary>
        /// 获取天空长
        /// </summary>
        private float GetEnd(Transform obj)
        {
            float x = 0;

            // skyLength / 2 is integer division; with skyLength 30 and an x scale of 2 the end is
            // 17, and GetStart gives -17.
            x = skyLength / 2 + obj.localScale.x;

            return x;
        }
        /// <summary>
        /// 获取大宽
        /// </summary>
        private float GetStart(Transform obj)
        {
            return -1 * GetEnd(obj);
        }
    }

    [System.Serializable]
    public class DCloud
    {
        public Transform obj;//云的变换
        public float speed;
        [HideInInspector]
        public float x1;
        [HideInInspector]
        public float x2;
    }
}
