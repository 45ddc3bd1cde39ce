/*
 * UseBehaviour is an interactive behaviour whose inherited target tag is set to "use". It issues
 * the Use command each frame the use button is held after a press it has seen, and clears the
 * inherited ignore list when the button is released.
 */
using UnityEngine;
using Quavetro.Game.Entities;

namespace Quavetro.Game.Players
{
	/// <summary>
	/// Represent data for using tool, shield and etc.
	/// </summary>
	public class UseBehaviour : InteractiveBehaviour
	{
		/// <summary>
		/// Set on the press frame and cleared on release, so holding the button issues Use only
		/// after this behaviour has seen the press.
		/// </summary>
		private bool mUseButtonPressed;

		public UseBehaviour()
		{
            mTargetTag = "use";
        }
		
		public override bool GenerateCommand(out byte theCommandId)
		{
            theCommandId = (byte)Player.CommandId.None;

            if (Kernel.InputModule.GetButtonDown(ButtonSlot.Use))
            {
                mUseButtonPressed = true;
            }

            if (Kernel.InputModule.GetButton(ButtonSlot.Use) && mUseButtonPressed)
            {
                if (IsAvailableTarget()) {

                    // The target is refreshed on every frame the command is issued.
                    RefreshTarget();
                    theCommandId = GetGlobalCommandId((byte)Command.Use);
                    return true;
                }
            }
            else if (Kernel.InputModule.GetButtonUp(ButtonSlot.Use))
            {
                // Releasing the button clears ignored targets, so they can be chosen again on the
                // next press.
                mIgnoreList.Clear();
                mUseButtonPressed = false;
            }

            return false;
        }
	}
}
