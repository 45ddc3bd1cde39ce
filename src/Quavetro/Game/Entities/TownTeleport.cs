/*
 * Lets the player travel from town to one of four locations. Awake resolves the coroutine manager,
 * scene loader and game session. Start then binds each of the four configured buttons to one of
 * two handlers, and each handler opens a dialog offering two locations. When that dialog is
 * deactivated with a chosen location, the callback picks the player's start anchor and asks the
 * scene loader to switch scenes, inside an action started through the coroutine manager.
 */
using System;
using UnityEngine;

using Quavetro.Game.Base;

using Engine;
using Engine.Common;
using Engine.UI.Forms;

using Quavetro.Game.Session;
using Quavetro.Game.Players;
using Quavetro.Game.UI.Forms;
using Quavetro.Game.Utils;

namespace Quavetro.Game.Entities
{
    public class TownTeleport : WorldTeleport
    {
        [Serializable]
        public class ButtonsBlock
        {
            public ActiveElement siberia;
            public ActiveElement stone;
            public ActiveElement swamp;
            public ActiveElement forest;
        }
        /// <summary>
        /// Assigned in the inspector. The first two buttons open the Siberia/Stone choice and the
        /// last two open the Swamp/Forest choice.
        /// </summary>
        public ButtonsBlock woodButtons;

        private CoroutineManager mCoroutineManager;
        private SceneLoader mSceneLoader;
        private IGameSession mGameSession;

        /// <summary>
        /// Services are resolved in Awake, which Unity runs before Start, so they exist before any
        /// button is wired to a handler.
        /// </summary>
        protected void Awake()
        {
            mCoroutineManager = DContainer.Resolve<CoroutineManager>();
            mSceneLoader = DContainer.Resolve<SceneLoader>();
            mGameSession = DContainer.Resolve<IGameSession>();
        }

        private void Start()
        {
            InitializeButtons();
        }

        private void InitializeButtons()
        {
            // All four buttons must be set. If any is missing, none are wired, so no button opens
            // a dialog.
            if (woodButtons.siberia == null || woodButtons.stone == null || woodButtons.swamp == null || woodButtons.forest == null)
            {
                if (Quavetro.Game.Utils.DLog.isDebug) Debug.Log(Quavetro.Game.Utils.DLog.system + "Wood Buttons in town not set!");
                return;
            }
            woodButtons.siberia.PostAction = new InteractiveElement.PostActionFunc(PressLeft);
            woodButtons.stone.PostAction = new InteractiveElement.PostActionFunc(PressLeft);
            woodButtons.swamp.PostAction = new InteractiveElement.PostActionFunc(PressRight);
            woodButtons.forest.PostAction = new InteractiveElement.PostActionFunc(PressRight);
        }

        /// <summary>
        /// Returns false when the dialog cannot be shown. On success the dialog is registered with
        /// the session through DeactivateFormOnPlayerMovement.
        /// </summary>
        private bool PressLeft()
        {
            LocationsDialog aDialog = LocationsDialog.Show(Location.Siberia, Location.Stone, OnLocationsDialogDeactivate);
            if (aDialog == null)
            {
                return false;
            }

            if (mGameSession != null) mGameSession.DeactivateFormOnPlayerMovement(aDialog.gameObject);
            return true;
        }

        private bool PressRight()
        {
            LocationsDialog aDialog = LocationsDialog.Show(Location.Swamp, Location.Forest, OnLocationsDialogDeactivate);
            if (aDialog == null)
            {
                return false;
            }

            if (mGameSession != null) mGameSession.DeactivateFormOnPlayerMovement(aDialog.gameObject);
            return true;
        }

        private void OnLocationsDialogDeactivate(Form theForm)
        {
            LocationsDialog aDialog = theForm as LocationsDialog;
            // A form of another type, or a dialog whose Location is still Unknown, causes no
            // travel.
            if (aDialog == null || aDialog.Location == Location.Unknown)
            {
                return;
            }

            Location aLocation = aDialog.Location;
            Player aPlayer = mGameSession.Actors.Player;

            // The anchor choice and the scene switch run as an action started by the coroutine
            // manager, not directly inside the dialog callback.
            mCoroutineManager.StartAction(
                () =>
                {
                    // A player who owns the land for the destination starts at its Center.
                    // Everyone else gets a random side.
                    if (aPlayer.OwnsLand(Locations.GetId(aLocation))) aPlayer.StartAnchor = Player.LocationAnchor.Center;
                    else
                    {
                        // Range with int arguments excludes the upper bound, so aRandom is 0..99.
                        // An even value such as 42 gives Left and an odd one such as 17 gives
                        // Right, a 50/50 split.
                        int aRandom = UnityEngine.Random.Range(0, 100);
                        aPlayer.StartAnchor = (aRandom % 2 == 0) ? Player.LocationAnchor.Left : Player.LocationAnchor.Right;
                    }
                    mSceneLoader.SwitchToScene(aLocation);
                }
            );
        }
    }
}
