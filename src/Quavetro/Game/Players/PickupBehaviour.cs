/*
 * Sets the "pickup" target tag but never issues a command: GenerateCommand returns false with
 * byte.MaxValue on every call.
 */
using Quavetro.Game.Base;
using UnityEngine;

namespace Quavetro.Game.Players
{
    public class PickupBehaviour : InteractiveBehaviour
    {
        public PickupBehaviour()
        {
            mTargetTag = "pickup";
        }

        #region ControllerBehaviour implementations

        public override bool GenerateCommand(out byte theCommandId)
        {
            theCommandId = byte.MaxValue;
            return false;
        }

        #endregion
    }
}
