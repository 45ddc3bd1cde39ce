/*
 * Shows one saved profile and handles hold-to-delete for it. UpdateProfile switches between a
 * filled layout with profile details and an empty layout with the new-game panel. In the filled
 * layout, mDeleteProfileMode decides whether the info panel or the delete panel with its progress
 * bar is shown. Update measures how long the delete input has been held, either from the slot's
 * context action or from the player's button while the delete button is hovered. While delete mode
 * is on, it refreshes the slot every frame so the bar follows the hold.
 */
using Assets.Scripts.Quavetro.Game.ContexTip;
using Quavetro.Game.Actors;
using Quavetro.Game.Base;
using Quavetro.Game.Profiles;
using Engine;
using Engine.EventSystems;
using Engine.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Quavetro.Game.UI
{
	public class ProfileSlot : MonoBehaviour
	{
		/// <summary>
		/// Queried on the context-tip player only while the delete button is hovered.
		/// </summary>
		private const int					DeleteProfileButtonAction	= 23;

		[SerializeField]
		protected	Transform				mGameInfoPanel;
		[SerializeField]
		protected	Transform				mDeleteButton;
		[SerializeField]
		protected	Transform				mDeleteGamePanel;
		[SerializeField]
		protected	Image					mDeleteGameProgressBar;
		[SerializeField]
		protected	Transform				mNewGamePanel;
		[SerializeField]
		private		TextLabel				mPlayerName;
		[SerializeField]
		private		TextLabel				mClanName;
		[SerializeField]
		private		TextLabel				mTimestamp;
		[SerializeField]
		private		TextLabel				mPlayTime;
		[SerializeField]
		private		TextLabel				mFragmentCount;
		[SerializeField]
		private		Image					mWorldImage;
		[SerializeField]
		private		Sprite[]				mWorldSprites;

		/// <summary>
		/// Update replaces this each frame with the context action's InvokeDelay, so 5 lasts only
		/// until that action is found.
		/// </summary>
		private 	float					mDeleteProfileDelay		= 5;
		private		float					mDeleteProfileTime;
		/// <summary>
		/// Stays -1 until ProfilesPanel assigns the slot's position.
		/// </summary>
		private		int						mProfileIndex			= -1;
		private		bool					mDeleteProfileMode;
		private		Profile					mProfile;

		public								ProfileSlot()
		{
		}

		public Profile Profile
		{
			get { return mProfile; }
			set
			{
				mProfile = value;
				UpdateProfile();
			}
		}
		public int ProfileIndex
		{
			get { return mProfileIndex; }
			set { mProfileIndex = value; }
		}

		private void						OnActivate()
		{
			mDeleteProfileTime = 0;
		}

		private void						Update()
		{
			var contextActions = GetComponent<ContextActions>();
			if (contextActions != null)
			{
				var contextAction = contextActions.FindAction((int)GameContextActions.GameOverviewStart);
				if (contextAction != null)
				{
					mDeleteProfileDelay = contextAction.InvokeDelay;
					// A hold longer than 0.01 seconds on the context action turns on delete mode
					// and records the hold time; the action is not invoked from this branch.
					if (contextAction.ButtonDownTime > 0.01f)
					{
						mDeleteProfileTime = contextAction.ButtonDownTime;
						if (!mDeleteProfileMode)
						{
							mDeleteProfileMode = true;
						}
					}
					else
					{
						var onButton = false;
						if (mDeleteButton != null)
						{
							var eventSystem = Kernel.FormManager.EventSystem.currentInputModule as EngineInputModule;
							if (eventSystem != null)
							{
								var hoverList = eventSystem.HoveredGameObjects;
								// The player's button counts only while the delete button is among
								// the hovered objects.
								if (hoverList.IndexOf(mDeleteButton.gameObject) >= 0)
								{
									var player = Kernel.ContextTips.Player;
									if (player != null)
									{
										if (player.GetButton(DeleteProfileButtonAction))
										{
											onButton = true;
											if (!mDeleteProfileMode)
											{
												mDeleteProfileMode = true;
											}
											mDeleteProfileTime = player.GetButtonTimePressed(DeleteProfileButtonAction);
											// With a delay of 5, the action is invoked on every
											// frame once the button has been held for 5 seconds or
											// more.
											if (mDeleteProfileTime >= mDeleteProfileDelay)
											{
												contextAction.Invoke();
											}
										}
									}
								}
							}
						}
						if (!onButton)
						{
							// Delete mode is left only when its panel is showing, so idle frames
							// do not refresh the slot.
							if (mDeleteGamePanel != null && mDeleteGamePanel.gameObject.activeSelf)
							{
								mDeleteProfileMode = false;
								UpdateProfile();
							}
						}
					}
				}
			}
			if (mDeleteProfileMode == true)
			{
				UpdateProfile();
			}
		}

		public void							UpdateProfile		()
		{
			// A slot counts as filled only when both the profile and its world exist; otherwise
			// the empty layout is shown and delete mode is cleared.
			if (mProfile != null && mProfile.IsCreated && mProfile.WorldCreated)
			{
				if (mNewGamePanel != null)
				{
					mNewGamePanel.gameObject.SetActive(false);
				}

				if (mGameInfoPanel != null)
				{
					mGameInfoPanel.gameObject.SetActive(!mDeleteProfileMode);
				}

				if (mDeleteGamePanel != null)
				{
					mDeleteGamePanel.gameObject.SetActive(mDeleteProfileMode);
				}
				if (mDeleteProfileMode && mDeleteGameProgressBar != null)
				{
					// With a hold of 2.5 seconds and a delay of 5, the bar is half full.
					mDeleteGameProgressBar.fillAmount = mDeleteProfileTime / mDeleteProfileDelay;
				}


				if (mDeleteButton != null)
				{
					mDeleteButton.gameObject.SetActive(true);	
				}

				if (mClanName != null)
				{
					if (mProfile.Land != Land.Unknown)
					{
						mClanName.TextId = GetClanName(mProfile.Land);
					}
					else
					{
						mClanName.Text = string.Empty;
					}
				}
				if (mPlayerName != null)
				{
					if (!string.IsNullOrEmpty(mProfile.PlayerName))
					{
						// A name with a defined class and level 3 becomes the name, then the class
						// name in braces, then ", {Level} 3". An undefined class or a level of 0
						// drops that part.
						mPlayerName.Text = mProfile.PlayerName + (mProfile.ActorClass == ActorClass.Undefined ? string.Empty : " {" + mProfile.ActorClass.ToString() + "}") + (mProfile.PlayerLevel == 0 ? string.Empty : ", {Level} " + mProfile.PlayerLevel);
					}
					else
					{
						mPlayerName.Text = string.Empty;
					}
				}
				if (mPlayTime != null)
				{
					if (mProfile.PlayTime > 0)
					{
                        mPlayTime.Text = "{DaysPlayed}: " + mProfile.PlayTime + " {DAY_DATA}";
					}
					else
					{
						mPlayTime.Text = string.Empty;
					}
				}
				if (mTimestamp != null)
				{
					// Day.month.year, then a <br> break, then hours and minutes.
					mTimestamp.Text = mProfile.DateTime.ToString("dd.MM.yyyy<br> HH:mm");
				}
				if (mFragmentCount != null)
				{
					mFragmentCount.Text = "{Fragments}: " + mProfile.FragmentCount + "/" + 22;
				}
				// At least five sprites are required because index 4 is the fallback for Unknown,
				// while the other lands index by their enum value.
				if (mWorldImage != null && mWorldSprites != null && mWorldSprites.Length >= 5)
				{
					if (mProfile.Land != Land.Unknown)
					{
						mWorldImage.sprite = mWorldSprites[(int)mProfile.Land];
					}
					else
					{
						mWorldImage.sprite = mWorldSprites[4];
					}
				}
			}
			else
			{
				mDeleteProfileMode = false;
				if (mNewGamePanel != null)
				{
					mNewGamePanel.gameObject.SetActive(true);
				}
				if (mDeleteGamePanel != null)
				{
					mDeleteGamePanel.gameObject.SetActive(false);
				}

				if (mGameInfoPanel != null)
				{
					mGameInfoPanel.gameObject.SetActive(false);
				}

				if (mDeleteButton != null)
				{
					mDeleteButton.gameObject.SetActive(false);
				}

				if (mWorldImage != null && mWorldSprites != null && mWorldSprites.Length >= 5)
				{
					mWorldImage.sprite = mWorldSprites[4];
				}
			}
		}

		private string						GetClanName		(Land land)
		{
			string[] names = { "TEAMSIBERIA", "TEAMSTONE", "TEAMSWAMP", "TEAMFOREST"};
			// Indexes by the enum value; it is only reached when the land is not Unknown.
			return names[(int)land];
		}

	}
}
