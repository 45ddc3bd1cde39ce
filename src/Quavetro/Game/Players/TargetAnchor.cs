/*
 * Marks an anchor point offset from the object, 0.8 units up by default, and draws it in the
 * editor as a small yellow square.
 */
using UnityEngine;

namespace Quavetro.Game.Players
{
    public partial class TargetAnchor : MonoBehaviour
    {
        public TargetAnchor()
        {
            offset = new Vector2(0f, 0.8f);
        }

        void OnDrawGizmos()
        {
            Gizmos.color = Color.yellow;
            Gizmos.DrawCube(transform.position + new Vector3(offset.x, offset.y, 0f), new Vector3(0.15f, 0.15f, 0f));
        }
    }
}
