/*
 * Runs a workshop building in the scene. It binds the workshop model that GetWorkshop returns,
 * points the upgrade and action buttons at the upgrade and craft forms, and shows the workshop
 * level through numbered child objects and looping level sounds. OnExpose resolves the services,
 * subscribes to the level change event and the room trigger events, and calls Refresh. OnDispose
 * stops the sounds and unsubscribes from the level change event. EndUpgrade raises the level
 * through Upgrade, and the level change event runs Refresh again. In multiplayer, level changes
 * and craft timers are also sent as events.
 */
using Quavetro.Game.Actors;
using Quavetro.Game.Base;
using Quavetro.Game.Entities;
using Quavetro.Game.Players;
using Quavetro.Game.Session;
using Quavetro.Game.Settings;
using Quavetro.Game.UI.Forms;
using Quavetro.Game.Utils;
using Engine;
using Engine.Attributes;
using Engine.Components.Extenstions;
using Engine.UI;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using Engine.Audio;
using Quavetro.Game;
using Engine.UI.Forms;
using Actor = Quavetro.Game.Actors.Actor;

namespace Quavetro.Game.Buildings
{
	public class WorkshopBehaviour : WorkshopBaseBehaviour
	{
		[SerializeField, FormerlySerializedAs("actionButton")]
		[FieldName("Action Button")]
		protected InteractiveElement mActionButton;

		public RoomTrigger[] roomTrigger;

		[FieldName("Workshop Title Id"), FormerlySerializedAs("keyNameRoom"), SerializeField]
		protected string mTitleId;

		public AudioClip[] levelSounds;

		[SerializeField, FieldName("Craft Place")]
		private CraftPlace mCraftPlace;

		protected Workshop mWorkshop;

		/// <summary>
		/// Nine slots, filled in OnExpose from the children named "1" to "9". Part i is active when
		/// i &lt; Level, so level 3 shows "1", "2" and "3". Slots with no matching child stay null
		/// and are skipped.
		/// </summary>
		protected GameObject[] mParts = new GameObject[9];

		/// <summary>
		/// Counts the room triggers that are currently visible. Level sounds only start while this
		/// is above zero.
		/// </summary>
		private int mVisibleTriggerCount;

		/// <summary>
		/// Indexed the same way as levelSounds. A null entry means the sound for that level has not
		/// been started.
		/// </summary>
		private readonly List<AudioPlayer> mLevelSoundPlayers = new List<AudioPlayer>();

		private AudioPlayer mUpgradeSoundPlayer;

		protected FormManager mFormManager;

		protected IGameSession mGameSession;

		protected GameBalance mGameBalance;

		public int Level
		{
			get
			{
				// With no workshop bound, Level is 0, so Refresh hides every part and no level
				// sound plays.
				return (this.mWorkshop != null) ? this.mWorkshop.Level : 0;
			}
		}

		public IList<Recipe> RecipeList
		{
			get
			{
				return (this.mWorkshop != null) ? this.mWorkshop.Data : null;
			}
		}

		public bool IsTopLevel
		{
			get
			{
				return this.mWorkshop != null && this.mWorkshop.IsTopLevel;
			}
		}

		public Workshop Workshop
		{
			get
			{
				return this.mWorkshop;
			}
		}

		protected override void OnExpose()
		{
			base.OnExpose();
			// Any of these lookups may leave its field null. ShowUpgradeForm and
			// AddBuildExperience check the fields for null before using them.
			DContainer.TryResolve<FormManager>(out mFormManager);
			DContainer.TryResolve<IGameSession>(out mGameSession);
			DContainer.TryResolve<GameBalance>(out mGameBalance);
			// The base GetWorkshop returns null, so only a subclass that overrides it binds a
			// model.
			mWorkshop = GetWorkshop();
			if (mWorkshop != null)
			{
				mWorkshop.LevelChangeEvent += OnWorkshopLevelChanged;
			}
			if (mUpgradeButton != null)
			{
				// A top-level workshop has nothing to upgrade to, so its button gets no action.
				mUpgradeButton.PostAction = (IsTopLevel ? null : new InteractiveElement.PostActionFunc(ShowUpgradeForm));
				mUpgradeButton.PlayerTurnIsRequired = true;
			}
			if (mActionButton != null)
			{
				mActionButton.PostAction = new InteractiveElement.PostActionFunc(ShowCraftForm);
				mActionButton.PlayerTurnIsRequired = true;
			}
			for (int i = 0; i < this.mParts.Length; i++)
			{
				this.mParts[i] = base.gameObject.FindChild((i + 1).ToString(), false);
			}
			// Runs after mParts is filled so the parts match the current level. The trigger count
			// is still 0 at this point, so no level sound starts yet.
			Refresh();
			if (roomTrigger != null)
			{
				foreach (RoomTrigger rt in roomTrigger)
				{
					rt.BecameVisibleEvent += OnTriggerBecameVisible;
					rt.BecameInvisibleEvent += OnTriggerBecameInvisible;
				}
			}
		}

		protected override void OnDispose()
		{
			this.StopLevelSounds();
			if (this.mUpgradeSoundPlayer != null)
			{
				this.mUpgradeSoundPlayer.Stop();
				mUpgradeSoundPlayer = null;
			}
			if (mWorkshop != null)
			{
				mWorkshop.LevelChangeEvent -= OnWorkshopLevelChanged;
			}
			mFormManager = null;
			mGameSession = null;
			mGameBalance = null;
			base.OnDispose();
		}

		protected virtual Workshop GetWorkshop()
		{
			return null;
		}

		/// <summary>
		/// Raises the level by one. In multiplayer it then sends the new level with the workshop
		/// type and land. Finally it grants experience for the recipe of the level just reached.
		/// </summary>
		protected virtual void Upgrade()
		{
			if (mWorkshop != null)
			{
				mWorkshop.SetLevel(Level + 1);
				if (GM.IsMultiplayer())
				{
					// Level is read after SetLevel, so the event carries the new level.
					Kernel.Multiplayers.SendEvent(MultiplayerEvent.WORKSHOP_SET_LEVEL, (int)Level, (int)mWorkshop.Type, (int)mWorkshop.Land, string.Empty);
				}
				AddBuildExperience();
			}
		}

		public override void StartUpgrade()
		{
			base.StartUpgrade();
			if (mUpgradeButton != null)
			{
				mUpgradeButton.PostAction = null;
			}
			if (mUpgradeSoundPlayer != null)
			{
				mUpgradeSoundPlayer.Stop();
				mUpgradeSoundPlayer = null;
			}
			// Any earlier upgrade loop was stopped above, so mUpgradeSoundPlayer only ever holds
			// one playing loop.
			mUpgradeSoundPlayer = Kernel.SoundManager.Play("craft_workshop", true, 1f, null, true);
		}

		public override void StopUpgrade()
		{
			base.StopUpgrade();
			if (mUpgradeButton != null)
			{
				mUpgradeButton.PostAction = (IsTopLevel ? null : new InteractiveElement.PostActionFunc(ShowUpgradeForm));
				mUpgradeButton.GetComponent<Collider2D>().enabled = !IsTopLevel;
				mUpgradeButton.enabled = !IsTopLevel;
			}
			if (mUpgradeSoundPlayer != null)
			{
				mUpgradeSoundPlayer.Stop();
				mUpgradeSoundPlayer = null;
			}
			this.EnableButton(this.IsPlayerOwner());
			if (mUpgradeButton != null) { mUpgradeButton.PostAction = new InteractiveElement.PostActionFunc(this.ShowUpgradeForm); }
			if (GM.IsMultiplayer()) { Kernel.Multiplayers.BuildingButtonEnable(this.GetButtonID()); }
		}

		/// <summary>
		/// The button state set here uses the level from before Upgrade, which runs last.
		/// </summary>
		public override void EndUpgrade()
		{
			base.EndUpgrade();
			if (mUpgradeSoundPlayer != null)
			{
				mUpgradeSoundPlayer.Stop();
				mUpgradeSoundPlayer = null;
			}
			if (mUpgradeButton != null)
			{
				mUpgradeButton.PostAction = (IsTopLevel ? null : new InteractiveElement.PostActionFunc(ShowUpgradeForm));
				mUpgradeButton.GetComponent<Collider2D>().enabled = !IsTopLevel;
				mUpgradeButton.enabled = !IsTopLevel;
			}
			if (GM.IsMultiplayer()) { Kernel.Multiplayers.BuildingButtonEnable(this.GetButtonID()); }
			Upgrade();
		}

		/// <summary>
		/// Shows the parts for the current level and sets the upgrade button by IsTopLevel. It also
		/// enables the action button only for the land owner and starts any level sounds still
		/// missing.
		/// </summary>
		public virtual void Refresh()
		{
			for (int i = 0; i < this.mParts.Length; i++)
			{
				GameObject gameObject = this.mParts[i];
				if (gameObject != null)
				{
					gameObject.SetActive(i < this.Level);
				}
			}
			if (mUpgradeButton != null)
			{
				mUpgradeButton.PostAction = (IsTopLevel ? null : new InteractiveElement.PostActionFunc(ShowUpgradeForm));
				mUpgradeButton.GetComponent<Collider2D>().enabled = !IsTopLevel;
				mUpgradeButton.enabled = !IsTopLevel;
			}
			EnableButton(IsPlayerOwner());
			UpdateLevelSounds();
		}

		/// <summary>
		/// Maps the workshop type to its multiplayer button id. It returns MP_BuildingButton.Count
		/// when no workshop is bound or the type is not listed.
		/// </summary>
		private MP_BuildingButton GetButtonID()
		{
			if (mWorkshop != null)
			{
				switch (mWorkshop.Type)
				{
					case WorkshopType.Alchemy:
						return MP_BuildingButton.Alchemy;
					case WorkshopType.Joinery:
						return MP_BuildingButton.Joinery;
					case WorkshopType.Kitchen:
						return MP_BuildingButton.Kitchen;
					case WorkshopType.Smithy:
						return MP_BuildingButton.Smithy;
				}
			}
			return MP_BuildingButton.Count;
		}

		public void EnableButton(bool isEnable)
		{
			mActionButton.gameObject.GetComponent<Collider2D>().enabled = isEnable;
		}

		private void OnTriggerBecameVisible()
		{
			mVisibleTriggerCount++;
			UpdateLevelSounds();
		}

		/// <summary>
		/// When the last visible trigger hides, all level sounds stop. They start again on the next
		/// visible event.
		/// </summary>
		private void OnTriggerBecameInvisible()
		{
			mVisibleTriggerCount--;
			if (mVisibleTriggerCount <= 0)
			{
				StopLevelSounds();
			}
		}

		private void OnWorkshopLevelChanged(Workshop theWorkshop)
		{
			Refresh();
		}

		/// <summary>
		/// Does nothing unless a recipe exists for the next level. It starts a one-second time bar
		/// and disables the action and upgrade buttons. In multiplayer the time is sent in
		/// hundredths, so 1.0f becomes 100.
		/// </summary>
		private void RunTimer()
		{
			if (RecipeList != null && Level < RecipeList.Count)
			{
				Debug.Log("Run timer");
				EnableButton(false);
				float time = 1.0f;
				mTimeBar.StartTime(time);
				if (mUpgradeButton != null)
				{
					mUpgradeButton.PostAction = null;
				}
				if (mGameSession.IsMultiplayer)
				{
					Kernel.Multiplayers.SendEvent(MultiplayerEvent.CRAFT_SHOW, (int) GetButtonID(), 0, (int)(time * 100), string.Empty);
				}
			}
		}

		/// <summary>
		/// The time arrives in hundredths, so 100 gives a one-second bar.
		/// </summary>
		public void ShowCraftAnimation(int time, int type)
		{
			mTimeBar.StartTime((float) time / 100);
			EnableButton(false);
		}

		/// <summary>
		/// Reports whether the local player owns the land that is currently loaded.
		/// </summary>
		public bool IsPlayerOwner()
		{
			return mGameSession.Actors.Player.OwnsLand(Kernel.SceneLoader.CurrentLand);
		}

		/// <summary>
		/// Uses Data[Level - 1] as the recipe of the level just reached; for example, level 2 uses
		/// Data[1]. The Count &gt;= Level check keeps that index in range. Experience goes to the
		/// landlord's Alchemist skill. The achievement is added when the parent reports that all of
		/// its workshops are at top level.
		/// </summary>
		private void AddBuildExperience()
		{
			if (mGameSession == null)
			{
				return;
			}
			if (mWorkshop != null && mWorkshop.Data != null && mWorkshop.Data.Count >= Level)
			{
				Recipe recipe = mWorkshop.Data[Level - 1];
				Actor landlord = mGameSession.Actors.GetLandlord(mWorkshop.Land);
				if (landlord != null)
				{
					if (recipe != null)
					{
						landlord.Experience.AddSkillExperience(SkillType.Alchemist, recipe.Experience.GetValue(), true);
					}
					bool flag = mWorkshop.Parent != null && mWorkshop.Parent.IsAllWorkshopTopLevel();
					if (flag && mGameSession.Statistics != null)
					{
						mGameSession.Statistics.AddAchievment(landlord, AchievmentType.ID_6030, 1);
					}
				}
			}
		}

		/// <summary>
		/// Returns true only when the craft form was opened, which requires a craft place and land
		/// ownership.
		/// </summary>
		public bool ShowCraftForm()
		{
			if (mCraftPlace == null || !IsPlayerOwner())
				return false;

			mCraftPlace.SetLevel(Level);
			mCraftPlace.ShowCraftForm();
			return true;
		}

		/// <summary>
		/// Opens the upgrade form for RecipeList[Level], the next level's recipe. With mTitleId "X"
		/// at level 1, the description id is "UPGRADE_X_2". Every path returns false.
		/// </summary>
		private bool ShowUpgradeForm()
		{
			Debug.Log("Activate WorkshopForm");
			if (mFormManager == null || RecipeList == null || Level >= RecipeList.Count || !IsPlayerOwner() || mGameSession == null)
			{
				return false;
			}
			mFormManager.Activate<WorkshopForm>("Workshop", delegate (Form theForm)
			{
				WorkshopForm workshopForm = theForm as WorkshopForm;
				if (workshopForm != null)
				{
					workshopForm.TitleId = this.mTitleId + "_ROOM";
					workshopForm.DescriptionId = "UPGRADE_" + this.mTitleId + "_" + (this.Level + 1).ToString();
					workshopForm.Recipe = this.RecipeList[this.Level];
					workshopForm.Actor = this.mGameSession.Actors.Player;
				}
			}, new Form.EventHandler(this.OnDeactivateWorkshopForm));
			return false;
		}

		/// <summary>
		/// On a positive result, it removes the recipe items from the actor and runs the timer. In
		/// multiplayer the timer runs through the OnBuildingButtonPress callback. It then starts a
		/// two-second craft on the player. On a negative result, the player's turn is turned back.
		/// </summary>
		private void OnDeactivateWorkshopForm(Form theForm)
		{
			Debug.Log("Deactivate WorkshopForm");
			WorkshopForm workshopForm = theForm as WorkshopForm;
			if (workshopForm == null)
			{
				return;
			}
			Player player = workshopForm.Actor as Player;
			if (player == null)
			{
				return;
			}
			if (workshopForm.Result)
			{
				workshopForm.RemoveActorItemByRecipe();
				if (GM.IsMultiplayer()) {
					Kernel.Multiplayers.OnBuildingButtonPress(GetButtonID(), this.RunTimer);
				} else {
					RunTimer();
				}
				player.GetBehaviour<CraftBehaviour>().Craft(2.0f, null, null);
			}
			else
			{
				player.GetBehaviour<TurnBehaviour>().TurnBack(null);
			}
		}

		/// <summary>
		/// Starts one sound per level reached, capped by the length of levelSounds; level 3 with
		/// two clips plays indices 0 and 1. The list is padded with nulls up to each index. Sounds
		/// already playing are not restarted.
		/// </summary>
		private void UpdateLevelSounds()
		{
			if (this.levelSounds == null || this.mVisibleTriggerCount <= 0)
			{
				return;
			}
			for (int i = 0; i < Math.Min(this.Level, this.levelSounds.Length); i++)
			{
				while (this.mLevelSoundPlayers.Count <= i)
				{
					this.mLevelSoundPlayers.Add(null);
				}
				if (this.mLevelSoundPlayers[i] == null)
				{
					this.mLevelSoundPlayers[i] = Kernel.SoundManager.Play(this.levelSounds[i], false, 1f, base.transform, false);
				}
			}
		}

		/// <summary>
		/// Clearing the list lets the next UpdateLevelSounds start every sound fresh.
		/// </summary>
		private void StopLevelSounds()
		{
			foreach (AudioPlayer current in this.mLevelSoundPlayers)
			{
				if (current != null)
				{
					current.Stop();
				}
			}
			this.mLevelSoundPlayers.Clear();
		}
	}
}
