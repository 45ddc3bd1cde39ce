/*
 * Caches Spine skeleton data assets by player name and loads each one from Resources the first
 * time it is asked for. Example: "Knight" loads "Animation/Players/Knight/knight_SD". A failed
 * load is not cached, so later calls try to load it again. Dispose empties the cache.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using Engine.Common;

namespace Quavetro.Game.Actors
{
    public class ActorSkeletonAssets : IResettable, IDisposable
    {
        public static readonly ActorSkeletonAssets Singleton = new ActorSkeletonAssets();
        readonly Dictionary<string, SkeletonDataAsset> mAssets = new Dictionary<string, SkeletonDataAsset>();

        protected ActorSkeletonAssets()
        {
        }

        public void Expose()
        {
        }

        public void Dispose()
        {
            mAssets.Clear();
        }

        public SkeletonDataAsset Get(string theName)
        {
            SkeletonDataAsset skeletonDataAsset = null;
            if (mAssets.TryGetValue(theName, out skeletonDataAsset))
                return skeletonDataAsset;
            string path = string.Format("Animation/Players/{0}/{1}_SD", theName, theName.ToLower());
            skeletonDataAsset = Resources.Load<SkeletonDataAsset>(path);
            if (skeletonDataAsset == null)
                return null;
            mAssets.Add(theName, skeletonDataAsset);
            return skeletonDataAsset;
        }
    }
}
