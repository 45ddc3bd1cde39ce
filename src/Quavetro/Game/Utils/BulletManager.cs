/*
 * Hands out bullets from a pool and puts them back when they stop. RunBullet allocates a bullet,
 * starts it, and subscribes OnBulletStopEvent to its StopEvent, so a stopped bullet is freed back
 * to the pool. CreateObject loads a prefab from Resources, instantiates it, keeps it across scene
 * loads and returns its BulletManager component.
 */
using UnityEngine;

using Quavetro.Game.Base;
using Engine.Collections;
using Quavetro.Game.Entities;

namespace Quavetro.Game.Utils 
{
    public class BulletManager : GameObjectPool<BulletBehaviour>
    {
        public BulletBehaviour RunBullet(string theId, Vector2 theBegin, Vector2 theEnd, float theSpeed = 0.0f)
        {
            BulletBehaviour aBullet = Allocate();
            // Null means the pool gave no bullet.
            if (aBullet == null) return null;

            // When Run returns false, the caller gets null and no StopEvent handler is added.
            if (!aBullet.Run(theId, theBegin, theEnd, theSpeed)) return null;
            aBullet.StopEvent += OnBulletStopEvent;
            return aBullet;
        }

        private void OnBulletStopEvent(BulletBehaviour theBullet)
        {
            Free(theBullet);
        }

        public static BulletManager CreateObject(string thePrefabPath)
        {
            GameObject aPrefab = Resources.Load<GameObject>(thePrefabPath);
            if (aPrefab == null)
            {
                Debug.Log("Invalid Prefab");
                return null;
            }

            GameObject aPrefabInstance = GameObject.Instantiate(aPrefab) as GameObject;
            if (aPrefabInstance == null)
            {
                Debug.Log("Can't instantiate Prefab");
                return null;
            }
            
            aPrefabInstance.name = "Bullets";
            GameObject.DontDestroyOnLoad(aPrefabInstance);
            // GetComponent gives null if the prefab has no BulletManager.
            return aPrefabInstance.GetComponent<BulletManager>();
        }
    }
}
