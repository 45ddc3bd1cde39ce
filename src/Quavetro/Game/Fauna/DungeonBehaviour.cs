/*
 * Accepts a target for capture only when it lies within VisibleRange horizontally and less than
 * TargetCaptureHeight vertically from the creature.
 */
using UnityEngine;

namespace Quavetro.Game.Fauna
{
    public class DungeonBehaviour : AiBehaviour
    {
        public const float TargetCaptureHeight = 1.0f;
        public const string LayerName = "Dungeon";

        public override bool CaptureTarget(GameObject theTarget, out bool theResult)
        {
            CreatureAI nowAi = Ai;
            if (nowAi != null)
            {
                // With VisibleRange 5, a target 3 across and 0.5 up is accepted, while one 0.5
                // across and 1.2 up is rejected.
                theResult = Mathf.Abs(theTarget.transform.position.x - nowAi.Position.x) < nowAi.VisibleRange && Mathf.Abs(theTarget.transform.position.y - nowAi.Position.y) < TargetCaptureHeight;
                return true;
            }
            theResult = false;
            return false;
        }
    }
}
