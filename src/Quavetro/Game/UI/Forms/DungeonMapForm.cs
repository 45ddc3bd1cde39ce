/*
 * Dungeon map form that shows the current location's dungeon and offers a paid teleport back to
 * the castle. The session, scene loader and localization services are resolved when the form is
 * exposed and cleared when it is disposed. Start gives the dungeon to the MapMesh on the scroll
 * view content. The castle button opens a yes/no dialog whose text is filled through EvalTag.
 * Confirming it deducts GetTeleportCost from the player's money and switches scenes.
 */
using UnityEngine;
using UnityEngine.UI;
using Engine.Attributes;
using Engine.UI;
using Engine.UI.Forms;
using Quavetro.Game.Base;
using Quavetro.Game.Dungeons;
using Quavetro.Game.Session;
using Quavetro.Game.Settings;
using Quavetro.Game.UI.DungeonMap;
using Quavetro.Game.UI.Forms;
using Engine.Localization;

namespace Quavetro.Game.UI.Forms
{
	public class DungeonMapForm : Form
	{
		[SerializeField]
		[FieldName("Scroll View")]
		private ScrollRect mScrollView;

        private IGameSession mGameSession;
        private SceneLoader mSceneLoader;
        private ILocalization mLocalization;

		#region Public Methods
		public void OnCastleButton()
		{
			// Without a localization service the title is empty; tags in the localized text are
			// replaced through EvalTag.
			var title = mLocalization != null ? mLocalization.Get("TELEPORT_TO_CASTLE") : string.Empty;
			title = Engine.Common.TagProccessor.ProccessText(title, EvalTag);

			var won = YesNoDialog.ShowText(title, ( Form theForms ) =>
			{
				var f = theForms as YesNoDialog;
				if( f != null && f.Result )
				{
					// Pay first, then load the ground scene for the current location and close
					// this map.
					mGameSession.Actors.Player.Money -= GetTeleportCost();
					
					mSceneLoader.SwitchToScene(Locations.GetGround(mSceneLoader.location));

					DeactivateSelf();
				}
			} );

			if( won != null )
			{
				// Yes is disabled while the player's money is below the teleport cost.
				won.YesButtonEnable = GetTeleportCost() <= mGameSession.Actors.Player.Money;
			}
		}

		public void OnCloseButton()
		{
			DeactivateSelf();
		}
		#endregion

		#region Private Methods
		private void Start()
		{
			UpdateDungeon();
		}

		private void UpdateDungeon()
		{
			// A missing scroll content, MapMesh, service or dungeon leaves the map unchanged
			// instead of failing.
			if( mScrollView == null || mScrollView.content == null )
			{
				return;
			}

			var map = mScrollView.content.GetComponent<MapMesh>();
			if( map == null || mGameSession == null || mSceneLoader == null)
			{
				return;
			}			

			var d = Kernel.GameSession.Dungeons.GetDungeon( mSceneLoader.location );
			if( d == null )
			{
				return;
			}

			map.SetDungeon( mSceneLoader.location, d );
		}

		private void Update()
		{
		}
		#endregion

		public bool EvalTag( string theTag, out string theText )
		{
			// Only TeleportCost and Color are handled here, and any other tag goes to the player's
			// EvalTag; Color is green when affordable and red otherwise.
			switch( theTag )
			{
				case "TeleportCost":
				theText = GetTeleportCost().ToString();
				return true;

				case "Color":
				theText = GetTeleportCost() <= mGameSession.Actors.Player.Money ? "green" : "red";
				return true;
			}

			return mGameSession.Actors.Player.EvalTag( theTag, out theText );
		}

		public int GetTeleportCost()
		{
			var hoursOffset = 0;
			var cost = Kernel.GameBalance.Different.Teleport2CastleCost;
			// Base cost plus hoursOffset percent with integer division, so a cost of 100 with
			// offset 0 gives 100 + 0 = 100.
			return cost + (cost * hoursOffset / 100);
		}

		public void ScrollLeft()
		{
            Debug.Log("Scroll left");
        }

		public void ScrollRight()
		{
            Debug.Log("Scroll right");
        }

		public void ScrollUp()
		{
            Debug.Log("Scroll up");
        }

		public void ScrollDown()
		{
            Debug.Log("Scroll down");
        }

		protected override void OnExpose()
		{
			base.OnExpose();

			// These services may stay unresolved, and UpdateDungeon returns early if the session
			// or loader is missing.
			Engine.DContainer.TryResolve(out mGameSession);
            Engine.DContainer.TryResolve(out mSceneLoader);
            Engine.DContainer.TryResolve(out mLocalization);
        }

        protected override void OnDispose()
        {
            base.OnDispose();

            mGameSession = null;
            mSceneLoader = null;
            mLocalization = null;
        }

		#region Public Fields
		public const string PrefabName = "DungeonMap";
		#endregion
	}
}
