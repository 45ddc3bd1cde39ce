/*
 * Holds an inspector-set array of ContextAction entries and finds one by its action id.
 */
using System;
using UnityEngine;
using Engine.Attributes;

namespace Assets.Scripts.Quavetro.Game.ContexTip
{
    public class ContextActions : MonoBehaviour
    {
        [SerializeField]
        private ContextAction[] mActions;

        public ContextAction[] Actions
        {
            get { return mActions; }
        }

        /// <summary>
        /// Linear scan that returns the first entry with a matching Action, so with duplicate ids
        /// the earliest one wins; returns null when none matches.
        /// </summary>
        public ContextAction FindAction(int actionId)
        {
            foreach (var item in mActions)
            {
                if (item.Action == actionId)
                    return item;
            }

            return null;
        }
    }
}
