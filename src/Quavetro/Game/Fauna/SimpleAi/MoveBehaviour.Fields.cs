using UnityEngine;

namespace Quavetro.Game.Fauna.SimpleAi
{
    public partial class MoveBehaviour
    {
        private Vector2 mTargetPosition;
    }
}
