/*
 * Keeps an inspector-set array of ContextTip entries and exposes it read-only.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.Quavetro.Game.ContexTip
{
    public class ContextTips : MonoBehaviour
    {
        [SerializeField]
        ContextTip[] mTips;

        public ContextTip[] Tips { get { return mTips; } }
    }
}
