/*
 * Cave component that shows or hides its chest object and does nothing when no chest is assigned.
 */
using Quavetro.Game.Base;
using UnityEngine;

namespace Quavetro.Game.Dungeons
{
    public class CaveBehaviour : MonoBehaviour
    {
        public CaveChest chest;

        public void ShowChest(bool isShow)
        {
            if (chest != null)
                chest.gameObject.SetActive(isShow);
        }
    }
}
