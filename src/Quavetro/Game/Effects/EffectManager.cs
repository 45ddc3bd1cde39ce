/*
 * Pools effect instances by name: Allocate reuses a deactivated instance from that name's stack or
 * instantiates the cached prefab under a persistent Effects container, and Free pushes it back and
 * deactivates it. CreateEffect also tracks the player and subscribes to its stop event, so a
 * stopped effect returns itself to the pool. The GameObject's name is the pool key, set at
 * instantiation and read back in Free. Dispose and Reset discard the pools and caches and destroy
 * the container together with its child instances.
 */
using Quavetro.Game.Utils;
using System.Collections.Generic;
using UnityEngine;

namespace Quavetro.Game.Effects
{
    /// <summary>
    /// 特效管理器
    /// </summary>
    public class EffectManager
    {
        #region Field Define

        /// <summary>
        /// 特效容器
        /// </summary>
        private GameObject mContainer = null;
        /// <summary>
        /// 特效预设
        /// </summary>
        private Dictionary<string, GameObject> mPrefabs = new Dictionary<string, GameObject>();
        /// <summary>
        /// 特效播放器
        /// </summary>
        private LinkedList<EffectPlayer> mPlayers = new LinkedList<EffectPlayer>();
        /// <summary>
        /// 对象池
        /// </summary>
        private Dictionary<string, Stack<GameObject>> mPoolObjects = new Dictionary<string, Stack<GameObject>>();

        #endregion
        #region Function Define

        /// <summary>
        /// 构造函数
        /// </summary>
        public EffectManager()
        {
            // The container must exist before Allocate, since instances are parented to it; with
            // no container they are created at the scene root.
            this.Expose();
        }

        public void Expose()
        {
            this.mContainer = new GameObject("Effects");
            // Kept across scene loads so pooled effects survive loading.
            GameObject.DontDestroyOnLoad(this.mContainer);
        }

        /// <summary>
        ///  释放资源
        /// </summary>
        public void Dispose()
        {
            this.mPrefabs.Clear();
            this.mPlayers.Clear();
            this.mPoolObjects.Clear();

            // The dictionaries are cleared first, so no reference to an instance under the
            // destroyed container can be popped later.
            GameObject.Destroy(this.mContainer);
        }
        /// <summary>
        /// 重置
        /// </summary>
        public void Reset()
        {
            this.Dispose();
            this.Expose();
        }

        /// <summary>
        /// 申请一个特效播放器
        /// </summary>
        /// <param name="theName">特效程序名称</param>
        public EffectPlayer Allocate(string theName)
        {
            // 从缓存池获取
            Stack<GameObject> theStack = null;
            GameObject theObject = null;
            // A missing key, a null stack or an empty stack all fall through to creating a new
            // instance.
            if (this.mPoolObjects.TryGetValue(theName, out theStack) &&
                theStack != null && theStack.Count > 0)
            {
                theObject = theStack.Pop();
            }
            // 创建见实例
            if (theObject == null)
            {
                GameObject theProfab = this.GetPrefab(theName);
                if (theProfab != null)
                {
                    theObject = GameObject.Instantiate(theProfab, this.mContainer != null ? this.mContainer.transform : null);
                    // Replaces the name Instantiate gives the clone, so Free can use the requested
                    // name as the pool key.
                    theObject.name = theName;
                }
            }

            if (theObject == null)
            {
                return null;
            }

            EffectPlayer thePlayer = theObject.GetComponent<EffectPlayer>();
            if (thePlayer == null)
            {
                thePlayer = theObject.AddComponent<EffectPlayer>();
            }
            // The player is exposed on every allocation, pooled or new, before the object is
            // activated.
            thePlayer.Expose();
            theObject.SetActive(true);
            return thePlayer;
        }

        /// <summary>
        /// 释放一个
        /// </summary>
        public bool Free(EffectPlayer thePlayer)
        {
            if (thePlayer == null)
            {
                return false;
            }

            GameObject theObject = thePlayer.gameObject;
            if (theObject == null)
            {
                return false;
            }

            // An instance renamed after allocation would be pushed onto a different pool.
            string theName = theObject.name;
            if (string.IsNullOrEmpty(theName))
            {
                return false;
            }

            Stack<GameObject> theStack = null;
            // Creates the stack on the first free of a name or replaces a null entry, so the push
            // always has a target.
            if (this.mPoolObjects.TryGetValue(theName, out theStack))
            {
                if (theStack == null)
                {
                    theStack = new Stack<GameObject>();
                    this.mPoolObjects[theName] = theStack;
                }
            }
            else
            {
                theStack = new Stack<GameObject>();
                this.mPoolObjects.Add(theName, theStack);
            }

            if (theStack != null)
            {
                theStack.Push(theObject);
            }

            thePlayer.Dispose();
            theObject.SetActive(false);

            return true;
        }

        /// <summary>
        /// 获取预设
        /// </summary>
        private GameObject GetPrefab(string theName)
        {
            GameObject theResult = null;
            if (!this.mPrefabs.TryGetValue(theName, out theResult))
            {
                // A failed load is not cached, so each Allocate of that name retries loading.
                theResult = Utility.LoadPrefab(theName);
                if (theResult != null)
                {
                    this.mPrefabs.Add(theName, theResult);
                }
            }

            return theResult;
        }
        #endregion

        #region Function Define

        /// <summary>
        /// 创建一个特效效果
        /// </summary>
        /// <param name="theName">特效程序名称</param>
        public EffectPlayer CreateEffect(string theName)
        {
            EffectPlayer thePlayer = this.Allocate(theName);
            if (thePlayer != null)
            {
                // Subscribed per allocation and removed in OnEffectStoped, so a pooled player
                // reused later does not carry a duplicate handler.
                thePlayer.StopEvent += this.OnEffectStoped;
                this.mPlayers.AddLast(thePlayer);
            }
            return thePlayer;
        }

        /// <summary>
        /// 特效置空了
        /// </summary>
        /// <param name="thePlayer">特效容器</param>
        private void OnEffectStoped(EffectPlayer thePlayer)
        {
            if (thePlayer == null)
            {
                return;
            }

            thePlayer.StopEvent -= this.OnEffectStoped;

            // Freeing only when the player was still in the list keeps the same instance from
            // being pushed onto its stack twice.
            if (this.mPlayers.Remove(thePlayer))
            {
                this.Free(thePlayer);
            }
        }
        #endregion
    }
}
