/*
 * Counts idle seconds and opens the game menu once the player has been inactive for longer than
 * the balance's auto-pause period. Any button press or mouse movement resets the count. The count
 * only advances while actors exist, are not paused and the session is not multiplayer.
 */
using UnityEngine;
using DG.Tweening;
using Spine.Unity;
using UniRx;

using Engine.Audio;
using Engine.UI;
using Engine.UI.Forms;
using Engine.Input;
using Engine.Attributes;
using Engine.Carrier;
using Engine.Components;
using Engine.Geom2d;

using Quavetro.Game.Entities;
using Quavetro.Game.Session;
using Quavetro.Game.Actors;
using Quavetro.Game.Base;
using Quavetro.Game.UI.Forms;

namespace Quavetro.Game.Utils
{
	public class InputDetector : SessionChild
	{
		private float mAutoPauseDelta;
		private int mAutoPauseTime;

		private Vector2i mMousePosition = Vector2i.Zero;

		private readonly IInputModule mInput;
		private readonly GameBalance mGameBalance;

		public InputDetector(IInputModule theInput, GameBalance theGameBalance)
		{
			mInput = theInput;
			mGameBalance = theGameBalance;
		}

		public IActorManager Actors { get { return mGameSession != null ? mGameSession.Actors : null; } }
		public int AutoPausePeriod { get { return mGameBalance.Different.AutoPausePeriod; } }
		
		public void Update(float theDelta)
		{
			Vector2i mousePosition = (Vector2i)UnityEngine.Input.mousePosition;
			// Input resets the counter even while paused, so resuming starts a fresh idle period.
			if (mInput.GetAnyButtonDown() || mousePosition != mMousePosition)
			{//player doing something, reset autopause
				mAutoPauseTime = 0;
				mMousePosition = mousePosition;
			}

			if (Actors != null && !Actors.Pause && !mGameSession.IsMultiplayer) // If defrost and not multiplay - check autopause. Else dont
			{
				mAutoPauseDelta += theDelta;
				
				// Frame time collects in a fractional accumulator that is turned into whole
				// seconds. For example, with a period of 60 the menu opens on the 61st idle
				// second, and the count restarts from 0.
				while (mAutoPauseDelta > 1)
				{
					mAutoPauseDelta--; //delta is float, secs
					mAutoPauseTime++;//autopause inc is int, secs
					if (mAutoPauseTime > AutoPausePeriod)
					{
						mAutoPauseTime = 0;
						GameMenuForm.Show();
					}
				}
			}
		}
	}
}
