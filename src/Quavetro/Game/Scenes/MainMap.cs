/*
 * On start, checks whether the player lost a single-player game and, if so, hides the MainMap
 * form, plays a sound and shows the lose message, stopping the profile once that dialog closes.
 */
using Quavetro.Game.Base;
using Quavetro.Game.UI.Forms;
using Engine;
using Engine.UI;
using Engine.UI.Forms;

namespace Quavetro.Game.Scenes
{
	public class MainMap : SceneBehaviour
	{
		private FormManager mFormMananger;

		public MainMap()
		{
			mFormMananger = DContainer.Resolve<FormManager>();
		}
		protected override void Awake()
		{
			base.Awake();
		}
		protected override void Start()
		{
			TryShowWindow();
			base.Start();
		}
		void TryShowWindow()
		{
			// With no session or player there is nothing to check, so the scene starts as usual.
			if (mGameSession == null || mGameSession.Actors.Player == null)
				return;
			
			if (mGameSession.Actors.Player.Loser && !mGameSession.IsMultiplayer)
			{
				mFormMananger.Deactivate("MainMap");
				Kernel.SoundManager.Play("win_player", false, 1.0f, null, true);

				MessageDialog aDialog = MessageDialog.ShowTextId("YOU_LOSE");
				if (aDialog != null)
				{
					aDialog.AfterDeactivate += theForm =>
					{
						mGameSession.Profiles.StopProfile();
					};
				}

			}
		}
	}
}
