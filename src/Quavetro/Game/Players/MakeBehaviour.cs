/*
 * Maps the make button to an interact command aimed at targets tagged "make", and rejects an
 * object named "Dour" while the current location is a dungeon. While the button is held, each call
 * with an available target refreshes it and yields the global Interact id; releasing the button
 * clears mIgnoreList.
 */
using UnityEngine;
using Engine.Input;
using Quavetro.Game.Base;

namespace Quavetro.Game.Players
{
    public class MakeBehaviour : InteractiveBehaviour
    {
        public MakeBehaviour()
        {
            mTargetTag = "make";
        }

        #region ControllerBehaviour implementations

        public override bool GenerateCommand(out byte theCommandId)
        {
            if(Kernel.InputModule.GetButton((byte)(ActionParam.MakeButton)))
            {
                if (IsAvailableTarget())
                {
                    RefreshTarget();
                    theCommandId = GetGlobalCommandId((byte)(Command.Interact));
                    return true;
                }
            }
            else if (Kernel.InputModule.GetButtonUp((byte)(ActionParam.MakeButton)))
            {
                mIgnoreList.Clear();
            }

            // Callers get byte.MaxValue alongside false when no command is produced.
            theCommandId = byte.MaxValue;
            return false;
        }

        #endregion
        #region InteractiveBehaviour implementations

        public override bool Filter(GameObject theGameObject)
        {
            if (!base.Filter(theGameObject))
                return false;

            if (theGameObject.name == "Dour" && Locations.IsDungeon(Kernel.SceneLoader.location))
                return false;

            return true;
        }

        #endregion
    }
}
