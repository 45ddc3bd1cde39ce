/*
 * A MonoBehaviour whose two protected methods have empty bodies, so it does nothing.
 */
using Quavetro.Game.Gui;

namespace Quavetro.Game
{
	using UnityEngine;

	public class WorldTeleport : MonoBehaviour
    {
       protected void InitializeWindows()
        {
        }

        protected void ShowTeleportWindow()
        {
        }
    }
}
