/*
 * Drives a teleport that offers travel to the town or to the neighbouring land on the left or
 * right. Awake picks the neighbour images for the current scene and resolves the coroutine
 * manager, scene loader and game session, and Start binds all four buttons. A press opens a
 * locations dialog. When that dialog closes with a chosen location, the scene switch is started
 * through the coroutine manager.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using Engine;
using Engine.Common;
using Engine.UI.Forms;

using Quavetro.Game.Base;
using Quavetro.Game.Gui;
using Quavetro.Game.Players;
using Quavetro.Game.Session;
using Quavetro.Game.UI.Forms;


namespace Quavetro.Game.Entities
{
	public class BigWorldTeleport : WorldTeleport
	{
		[System.Serializable]
		public class ButtonsBlock
		{
			public ButtonPointer town;
			public ButtonPointer bigWorld;
		}

		public ButtonsBlock leftButtons;
		public ButtonsBlock rightButtons;

		private CoroutineManager mCoroutineManager;
		private SceneLoader mSceneLoader;
		private IGameSession mGameSession;

		protected void Awake()
		{
			Initialize();
			mCoroutineManager = DContainer.Resolve<CoroutineManager>();
			mSceneLoader = DContainer.Resolve<SceneLoader>();
			mGameSession = DContainer.Resolve<IGameSession>();
		}

		private void Initialize()
		{
			// Scenes form a ring Siberia, Stone, Forest, Swamp: the left button shows the previous
			// land and the right the next. Any other scene only logs its name and keeps the
			// default images.
			string aSceneName = SceneManager.GetActiveScene().name;

			if(aSceneName == "Siberia")
			{
				leftButtons.bigWorld.SetImg(leftButtons.bigWorld.imgSwamp);
				rightButtons.bigWorld.SetImg(rightButtons.bigWorld.imgStone);
			}
			else if(aSceneName == "Stone")
			{
				leftButtons.bigWorld.SetImg(leftButtons.bigWorld.imgSiberia);
				rightButtons.bigWorld.SetImg(rightButtons.bigWorld.imgForest);
			}
			else if(aSceneName == "Forest")
			{
				leftButtons.bigWorld.SetImg(leftButtons.bigWorld.imgStone);
				rightButtons.bigWorld.SetImg(rightButtons.bigWorld.imgSwamp);
			}
			else if(aSceneName == "Swamp")
			{
				leftButtons.bigWorld.SetImg(leftButtons.bigWorld.imgForest);
				rightButtons.bigWorld.SetImg(rightButtons.bigWorld.imgSiberia);
			}
			else
			{
				Debug.Log(aSceneName);
			}				
		}

		private void Start()
		{
			InitializeButtons ();
		}

		private void InitializeButtons()
		{
			// Both buttons on a side open the same dialog, which offers the town and that side's
			// neighbouring land.
			leftButtons.town.PostAction = PressLeft;
			leftButtons.bigWorld.PostAction = PressLeft;

			rightButtons.town.PostAction = PressRight;
			rightButtons.bigWorld.PostAction = PressRight;
		}

		/// <summary>
		/// Returns false if the dialog could not be shown. Leaving to the left places the player at
		/// the right anchor of the destination, and the dialog closes once the player moves.
		/// </summary>
		private bool PressLeft()
		{
			Location aLocation = Locations.GetLeftLand(Kernel.SceneLoader.location);
			LocationsDialog aDialog =
				LocationsDialog.Show(Location.Town, aLocation, OnLocationsDialogDeactivate);
			if(aDialog == null)
				return false;

			if(mGameSession != null)
			{
				mGameSession.Actors.Player.StartAnchor = Players.Player.LocationAnchor.Right;
				mGameSession.DeactivateFormOnPlayerMovement(aDialog.gameObject);
			}

			return true;
		}

		private bool PressRight()
		{
			Location aLocation = Locations.GetRightLand(Kernel.SceneLoader.location);
			LocationsDialog aDialog =
				LocationsDialog.Show(Location.Town, aLocation, OnLocationsDialogDeactivate);
			if(aDialog == null)
				return false;

			if(mGameSession != null)
			{
				mGameSession.Actors.Player.StartAnchor = Players.Player.LocationAnchor.Left;
				mGameSession.DeactivateFormOnPlayerMovement(aDialog.gameObject);
			}

			return true;
		}

		/// <summary>
		/// A dialog closed without a choice reports Unknown and nothing happens. The deferred
		/// switch captures the copied location, not the dialog.
		/// </summary>
		private void OnLocationsDialogDeactivate(Form theForm)
		{
			LocationsDialog aDialog = theForm as LocationsDialog;
			if(aDialog == null || aDialog.Location == Location.Unknown)
				return;

			Location aLocation = aDialog.Location;
			mCoroutineManager.StartAction(() =>
			{
				mSceneLoader.SwitchToScene (aLocation);
			});						
		}
	}
}
