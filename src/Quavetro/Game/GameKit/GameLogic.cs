/*
 * Drives session-wide reactions of the local player and scene to game events: scene fades, land
 * droughts, dungeon earthquakes, day and night changes, and cancelled carrying. Carrier
 * cancellation is hooked up in Expose and unhooked in Dispose, while every other handler is
 * attached in OnStartSession and detached in OnStopSession, so those handlers only fire during a
 * session. Drought effects are stopped when a scene starts fading out and restarted on fade-in if
 * the new ground location is in drought. On the night cycle, a horde warning is raised one day
 * before each period boundary, and the horde is launched on the boundary itself.
 */
using UnityEngine;
using DG.Tweening;
using Autofac;

using Quavetro.Game.Base;
using Quavetro.Game.Utils;
using Quavetro.Game.Settings;
using Quavetro.Game.Players;
using Quavetro.Game.Lands;
using Quavetro.Game.Buildings;
using Quavetro.Game.Packs;
using Quavetro.Game.UI;
using Quavetro.Game.UI.Forms;
using Quavetro.Game.Audio;
using Quavetro.Game.Session;
using Quavetro.Game.Dungeons;

namespace Quavetro.Game.GameKit
{
	public class GameLogic: SessionChild
	{
		#region Attributes
		
		private readonly GameBalance mGameBalance;
		private readonly SceneLoader mSceneLoader;
		private readonly SoundManager mSoundManager;
		/// <summary>
		/// The day cycle manager is resolved from the container in the constructor rather than
		/// passed in; it supplies both the day and night events and the hour figures used for the
		/// horde countdown.
		/// </summary>
		private readonly DayCycleManager mGameTimer;
		private readonly Engine.Carrier.Manager mCarrierManager;
		
		private Camera mSceneCamera = null;
		
		/// <summary>
		/// Read through the session on each access, so it follows whatever player the current
		/// session holds and may be null.
		/// </summary>
		public Player Player
		{
			get
			{
				return mGameSession.Actors.Player;
			}
		}
		
		public LandManager Lands
		{
			get
			{
				return mGameSession.Lands;
			}
		}
		#endregion

		public GameLogic(GameBalance theGameBalance, SceneLoader theSceneLoader, SoundManager theSoundManager
		                 , Engine.Carrier.Manager theCarrierManager)
		{
			mGameBalance = theGameBalance;
			mSceneLoader = theSceneLoader;
			mSoundManager = theSoundManager;
			mCarrierManager = theCarrierManager;
			
			// The camera is optional; if no camera is registered under this name the field stays
			// null and ShakeGameCamera does nothing.
			Engine.DContainer.TryResolveNamed("SceneCamera", out mSceneCamera);
			
			Engine.DContainer.TryResolve(out mGameTimer);
		}

		#region SessionChild

		public override void Expose()
		{
			base.Expose();
			
			mCarrierManager.CancelEvent += OnCarrierCancelEvent;
		}
		public override void Dispose()
		{
			base.Dispose();
			
			mCarrierManager.CancelEvent -= OnCarrierCancelEvent;
		}

		public override void OnStartSession(Session.IGameSession theGameSession)
		{
			// Each subscription here has a matching unsubscription in OnStopSession, so the two
			// lists must be kept in step.
			mSceneLoader.FadeInEnd += OnSceneFadeInEnd;
			mSceneLoader.FadeOutBegin += OnSceneFadeOutBegin;
			mSceneLoader.FadeOutEnd += OnSceneFadeOutEnd;
			
			mGameSession.Lands.LandDroughtStartEvent += OnLandsDroughtStart;
			mGameSession.Lands.LandDroughtStopEvent += OnLandsDroughtStop;
			
			mGameSession.Dungeons.EarthQuakeWarningEvent += OnEarthQuakeWarning;
			mGameSession.Dungeons.EarthQuakeEvent += OnEarthQuake;
			
			mGameTimer.OnNightStart += OnNightStart;
			mGameTimer.OnDayStart += OnDayStart;
		}

		public override void OnStopSession(Session.IGameSession theGameSession)
		{
			mSceneLoader.FadeInEnd -= OnSceneFadeInEnd;
			mSceneLoader.FadeOutBegin -= OnSceneFadeOutBegin;
			mSceneLoader.FadeOutEnd -= OnSceneFadeOutEnd;
			
			mGameSession.Lands.LandDroughtStartEvent -= OnLandsDroughtStart;
			mGameSession.Lands.LandDroughtStopEvent -= OnLandsDroughtStop;
			
			mGameSession.Dungeons.EarthQuakeWarningEvent -= OnEarthQuakeWarning;
			mGameSession.Dungeons.EarthQuakeEvent -= OnEarthQuake;
			
			mGameTimer.OnNightStart -= OnNightStart;
			mGameTimer.OnDayStart -= OnDayStart;
		}
		
		#endregion

		public void Update(float theDelta)
		{
		}

		
		/// <summary>
		/// Clears the drought, throne, ODIN and SMOG effects before the scene leaves, so none of
		/// them carries over into the next scene; only drought is started again, by
		/// OnSceneFadeInEnd.
		/// </summary>
		private void OnSceneFadeOutBegin(SceneLoader theLoader)
		{
			Player aPlayer = Player;
			if (aPlayer != null)
			{
				string aEffect = mGameBalance.Different.DroughtEffectName;
				
				aPlayer.Effects.StopEffects(aEffect);
				aEffect = mGameBalance.Different.ThroneEffectName;
                aPlayer.Effects.StopEffects(aEffect);

                aPlayer.Effects.StopEffects("ODIN");
                aPlayer.Effects.StopEffects("SMOG");
            }
			
		}

		private void OnSceneFadeOutEnd(SceneLoader theLoader)
		{
		}

		private void OnSceneFadeInEnd(SceneLoader theLoader)
		{
			LandGroup aGroup = this.Lands.Get(theLoader.CurrentLand);
			
			// Drought is applied only when the land the loader arrived at is in drought and the
			// location is its ground, not a dungeon or other sub-location.
			if (aGroup != null && aGroup.Drought && Locations.IsGound(theLoader.location))
			{
				Player aPlayer = Player;
				if (aPlayer != null)
				{
					string aEffect = mGameBalance.Different.DroughtEffectName;
					
					aPlayer.Effects.StartEffect(aEffect, null);
				}
			}
		}

		private void OnLandsDroughtStart(LandManager theManager, LandGroup theLand)
		{
			Player aPlayer = Player;
			string aEffect = mGameBalance.Different.DroughtEffectName;
			
			// Only a player standing on the ground of the changed land is affected now; anyone
			// arriving later gets the effect from OnSceneFadeInEnd.
			if (aPlayer != null && aPlayer.Location == theLand.Land.GetGround())
			{
				aPlayer.Effects.StartEffect(aEffect, null);
			}
		}

		private void OnLandsDroughtStop(LandManager theManager, LandGroup theLand)
		{
			Player aPlayer = Player;
			string aEffect = mGameBalance.Different.DroughtEffectName;
			
			if (aPlayer != null && aPlayer.Location == theLand.Land.GetGround())
			{
				aPlayer.Effects.StopEffects(aEffect);
			}
		}

		private void OnEarthQuakeWarning(DungeonManager theManager)
		{
			mSoundManager.Play("EarthQuakeWarning", false, 1f, null, true);
			ShakeGameCamera();
		}

		private void OnEarthQuake(DungeonManager theManager)
		{
			mSoundManager.Play("EarthQuake", false, 1f, null, true);
			ShakeGameCamera();
			
			// Rocks fall and chests are refreshed before the player is evicted, so the dungeon is
			// already rebuilt by the time anyone returns.
			theManager.RockFall();
			theManager.RefreshAllChest();
			
			// Если игрок находится в шахте, через 3 секунды отправляем его в его деревню
			Player aPlayer = Player;
			if (aPlayer != null && aPlayer.Location.IsDungeon())
			{
				// A DOTween sequence serves as a 3-second timer; the lambda captures aPlayer and
				// switches the scene to that player's HomeLocation.
				Sequence aTimer = DOTween.Sequence();
				
				aTimer.AppendInterval(3).AppendCallback(() =>
				               {
				               	mSceneLoader.SwitchToScene(aPlayer.HomeLocation);
				               });
			}
		}
		
        /// <summary>
        /// Запускаем новый день
        /// </summary>
        /// <param name="manager"></param>
		private void OnDayStart(DayCycleManager manager)
		{
			// Daily achievement progress is counted only in single player; each new day adds 1 to
			// each of the three counters.
			if (mGameSession.IsMultiplayer)
				return;
			
			mGameSession.Statistics.AddAchievment(mGameSession.Actors.Player, AchievmentType.ID_6031, 1);
			mGameSession.Statistics.AddAchievment(mGameSession.Actors.Player, AchievmentType.ID_6032, 1);
			mGameSession.Statistics.AddAchievment(mGameSession.Actors.Player, AchievmentType.ID_6033, 1);
		}
		
        /// <summary>
        /// Запускается при наступлении новой ночи
        /// </summary>
        /// <param name="manager">DayCycleManager</param>
		private void OnNightStart(DayCycleManager manager)
		{
            //проверяем наступление ордды
            if ((manager.CurrentDay + 1) % mGameBalance.Different.HordePeriod == 0)
            {
                // With HordePeriod 5, night of CurrentDay 4 gives (4+1)%5 == 0, a warning, and i =
                // 4/5 = 0, so the HordeWarningForm is shown; on day 9 i is 1 and only the event
                // log message appears.
                Debug.Log("Horde warning start " + manager.Time);
                int i = manager.CurrentDay / mGameBalance.Different.HordePeriod;
                //if it's start of a game
                if (i == 0)
                {
                    HordeWarningForm.Show();
                }

                //опрашиваем форму заново
                GameForm aGameForm = Kernel.FormManager.Get<GameForm>();

                if (aGameForm == null || aGameForm.EventLogPanel == null)
                {
                    return;
                }

                //рассчитываем количество секунд до прихода Орды
                int aHordeStartSecondCount = mGameTimer.HourCount * mGameTimer.HourLength;
                aGameForm.EventLogPanel.ShowHordeMessage(aHordeStartSecondCount);
            }
            //проверяем отправление орды в направлении деревни и запускаем её при необходимости
            else if (manager.CurrentDay % mGameBalance.Different.HordePeriod == 0)
            {
                // With HordePeriod 5, CurrentDay 5 gives wave (5-1)/5 = 0 and CurrentDay 10 gives
                // wave 1, so waves count from zero one day after each warning.
                int aWave = (manager.CurrentDay - 1) / mGameBalance.Different.HordePeriod;
                HordeStart(aWave);

                //пишем сообщение о том, что орда выдвинулась в сторону игроков, ДАЖЕ если матч еще не начался.
                GameForm aGameForm = Kernel.FormManager.Get<GameForm>();
                if (aGameForm == null || aGameForm.EventLogPanel == null)
                {
                    return;
                }

                aGameForm.EventLogPanel.ShowInfoMessageById("ORDA_STARTED", null, false);
            }
        }

        /// <summary>
        /// The start position is saved and restored on completion so the one-second, 0.5-strength
        /// shake leaves no lasting offset on the camera.
        /// </summary>
        public void ShakeGameCamera()
		{
			if (mSceneCamera != null)
			{
				Vector3 aPosition = mSceneCamera.transform.position;
				
				mSceneCamera.DOShakePosition(1, 0.5f)
					.OnComplete(() => { mSceneCamera.transform.position = aPosition; });
			}
		}
		
		/// <summary>
		/// If a cancelled carry held a Pack, it goes back to the local player through
		/// AddOrDropPack; other item types are ignored.
		/// </summary>
		void OnCarrierCancelEvent(Engine.Carrier.Manager theManager)
		{
			if (mGameSession != null &&
			    mGameSession.Actors.Player != null && 
			    theManager.Item != null)
			{
				Pack aPack = theManager.Item as Pack;
				if (aPack != null)
				{
					mGameSession.Actors.Player.AddOrDropPack(aPack);
				}
			}
		}

        /// <summary>
        /// Запускаем орду для всех игроков в направлении деревни. waveNumber - номер волны орды, аналог уровня
        /// </summary>
        /// <param name="waveNumber">wave</param>
        private void HordeStart(int waveNumber)
		{
			// Hordes are started only in single player or on the multiplayer server, so clients
			// never spawn their own.
			if (mGameSession == null ||
			    mGameSession.IsMultiplayer && !mGameSession.Multiplayer.IsServer())
			{
				return;
			}
			
			//проверяем деревни для ВСЕХ игроков.
            for (int i = 0; i < 4; ++i)
            {
                // Land values 0 to 3 are scanned; a horde starts at a land's ground only if some
                // actor of type Player has it as HomeLand.
                Land aLand = (Land) i;
                //опрашиваем всех игроков
                foreach (Player aPlayer in mGameSession.Actors.Players)
                {
                    //если у игрока есть деревня и эта деревня та, о которой идет речь
                    if (aPlayer.ActorType == Actors.ActorType.Player && aPlayer.HomeLand == aLand)
                    {
                        //запускаем орду для этой деревни
                        mGameSession.Fauna.StartHorde(aLand.GetGround(), waveNumber);
                        // Break stops after the first matching player, so a land shared by several
                        // players gets only one horde.
                        break;
                    }
                }
            }
		}

	}
}
