/*
 * Mirrors an Entity's effect list as EffectView siblings placed after a template object. Setting
 * Entity moves the StartEffectEvent subscription, and both the setter and the event mark the panel
 * invalid. Update then rebuilds the views, at most once per frame. A rebuild disposes every
 * current view and recreates one view per DataId, and effects that share an id stack on that view.
 */
using Quavetro.Game.Rpgs;
using Engine.Attributes;
using Engine.Components;
using UnityEngine;
using System.Collections.Generic;

namespace Quavetro.Game.UI.Game
{
    public class EffectPanel : ResettableComponent
    {
        [FieldName("Effect Object")]
        [SerializeField]
        GameObject mEffectObject;

        Entity mEntity;
        bool mInvalidState;
        /// <summary>
        /// Keyed by effect DataId, so there is one view per id, filled during each rebuild.
        /// </summary>
        Dictionary<string, EffectView> mEffectViews = new Dictionary<string, EffectView>();

        public Entity Entity
        {
            get { return mEntity; }
            set
            {
                if (mEntity != value)
                {
                    mInvalidState = true;
                    if (mEntity != null)
                    {
                        mEntity.Effects.StartEffectEvent -= OnStartEntityEffect;
                    }
                    mEntity = value;
                    if (mEntity != null)
                    {
                        mEntity.Effects.StartEffectEvent += OnStartEntityEffect;
                    }
                }
            }
        }

        void Update()
        {
            UpdateState();
        }

        protected override void OnExpose()
        {
            mInvalidState = false;
        }

        protected override void OnDispose()
        {
            // Assigning null unsubscribes from the old entity's effect event before the views are
            // torn down.
            Entity = null;
            RemoveAllEffectViews();
        }

        public void UpdateState()
        {
            if (mInvalidState)
            {
                mInvalidState = false;
                OnUpdateState();
            }
        }

        void OnUpdateState()
        {
            UpdateEffects();
        }

        public void UpdateEffects()
        {
            if (mEntity == null || mEffectObject == null)
            {
                return;
            }
            // The dictionary is empty from here on, so every id found in this pass gets a fresh or
            // reused view.
            RemoveAllEffectViews();

            var lEffect = mEntity.Effects;
            var lParent = mEffectObject.transform.parent;
            int lBaseIndex = mEffectObject.transform.GetSiblingIndex();

            for (int i = 0; i < lEffect.Count; i++)
            {
                Effect lEaten = lEffect[i];
                if (lEaten == null)
                {
                    continue;
                }
                EffectView lView;
                if (mEffectViews.TryGetValue(lEaten.DataId, out lView)) // 叠加场景
                {
                    lView.AddEffect(lEaten);
                }
                else // 场景初现
                {
                    // The slot follows the effect's position in the list: with the template at
                    // sibling 3, effect 2 maps to child 6.
                    int lNewIndex = i + lBaseIndex + 1;
                    var lTransform = (lNewIndex < lParent.childCount) ? lParent.GetChild(lNewIndex) : null;

                    if (lTransform != null) // 场景桂花树
                    {
                        // A sibling already at that index is reused and re-exposed instead of
                        // instantiating the template again.
                        lView = lTransform.GetComponent<EffectView>();
                        lView.Expose();
                    }
                    else  // 场景“无中生有”
                    {
                        var lView0 = Instantiate(mEffectObject, lParent);
                        lView = lView0 != null ? lView0.GetComponent<EffectView>() : null;
                    }

                    if (lView == null)
                    {
                        continue;
                    }

                    lView.gameObject.SetActive(true);
                    lView.Index = lNewIndex;
                    lView.AddEffect(lEaten);
                    lView.InvalidateState();
                    lView.UpdateState();

                    // A stopped view is hidden and disposed but stays in mEffectViews until the
                    // next rebuild clears it.
                    lView.StopEvent += OnStopEffectView;

                    mEffectViews.Add(lEaten.DataId, lView);
                }
            }
        }


        void RemoveAllEffectViews()
        {
            foreach (var lView in mEffectViews.Values)
            {
                lView.gameObject.SetActive(false);
                lView.Dispose();
            }
            mEffectViews.Clear();
        }

        void OnStopEffectView(EffectView theEffectView)
        {
            theEffectView.gameObject.SetActive(false);
            theEffectView.Dispose();
        }

        void OnStartEntityEffect(EffectList theEffects, Effect theEffect)
        {
            // Only marks the panel invalid; the rebuild runs on the next Update.
            mInvalidState = true;
        }

    }
}
