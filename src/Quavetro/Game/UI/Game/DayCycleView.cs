/*
 * Shows the day-night cycle of the DayCycleManager resolved from DContainer. A TimeQuant fed by
 * Update calls InvalidateState every mUpdatePeriod seconds. OnUpdateState turns the current hour
 * into a fraction of the day. It uses that fraction to rotate the dial, crossfade the day and
 * night backgrounds and rewrite the day label.
 */
using Quavetro.Game.Utils;
using Engine;
using Engine.Attributes;
using Engine.Common;
using Engine.Components;
using Engine.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Quavetro.Game.UI.Game
{
	public class DayCycleView : StateComponent
	{
		[FieldName("Day Label")]
		[SerializeField]
		TextLabel mDayLabel;
		[SerializeField]
		[FieldName("Rotator")]
		RectTransform mRotator;
		[SerializeField]
		[FieldName("Day Back Image")]
		Image mDayBackImage;
		[SerializeField]
		[FieldName("Night Back Image")]
		Image mNightBackImage;
		/// <summary>
		/// Like the morning and evening values, this is a fraction of the day compared against the
		/// day ratio, not a time in seconds.
		/// </summary>
		[SerializeField]
		[FieldName("Change Phase Duration")]
		float mChangePhaseDuration = 0.1f;
		[FieldName("Morning Begin")]
		[SerializeField]
		float mMorningBegin;
		[FieldName("Evening Begin")]
		[SerializeField]
		float mEveningBegin = 0.5f;

		[SerializeField]
		[FieldName("Update Period")]
		float mUpdatePeriod = 0.5f;
		DayCycleManager mGameTimer;
		readonly TimeQuant mQuant = new TimeQuant();

		protected override void OnExpose()
		{
			base.OnExpose();
			DContainer.TryResolve(out mGameTimer);
			mQuant.Expose();
			mQuant.Period = mUpdatePeriod;
			mQuant.QuantEvent += OnQuant;
			mQuant.Start();
		}

		protected override void OnDispose()
		{
			base.OnDispose();
			mQuant.Dispose();
		}

		protected override void Update()
		{
			base.Update();
			mQuant.Update(Time.deltaTime);
		}

		protected override void OnUpdateState()
		{
			// lRatio is the elapsed fraction of the day, which every phase boundary below is
			// compared against.
			var lRatio = mGameTimer.DayHour / mGameTimer.HourCount;
			if (mRotator != null)
			{
				var lAngle = mRotator.localEulerAngles;
				// Subtracting from 360 makes z fall as the day advances, so the dial turns
				// clockwise; a ratio of 0.25 gives 270 degrees.
				lAngle.z = 360f - (lRatio * 360f);
				mRotator.localEulerAngles = lAngle;
			}
			if (mDayBackImage != null)
			{
				var lColor = mDayBackImage.color;
				// The day image ramps up after morning, holds, ramps down after evening, then
				// stays hidden. With the defaults (0, 0.1, 0.5): ratio 0.05 gives 0.5, 0.3 gives
				// 1, 0.55 gives 0.5, and 0.7 gives 0.
				if (lRatio >= mMorningBegin && lRatio < mMorningBegin + mChangePhaseDuration)
				{
					lColor.a = (lRatio - mMorningBegin) / mChangePhaseDuration;
				}
				else if (lRatio >= mMorningBegin + mChangePhaseDuration && lRatio < mEveningBegin)
				{
					lColor.a = 1f;
				}
				else if (lRatio >= mEveningBegin && lRatio < mEveningBegin + mChangePhaseDuration)
				{
					lColor.a = 1f - ((lRatio - mEveningBegin) / mChangePhaseDuration);
				}
				else
				{
					lColor.a = 0f;
				}
				mDayBackImage.color = lColor;
			}
			if (mNightBackImage != null)
			{
				var lColor = mNightBackImage.color;
				// Night alpha is one minus the day alpha in every band, so the two images
				// crossfade.
				if (lRatio >= mMorningBegin && lRatio < mMorningBegin + mChangePhaseDuration)
				{
					lColor.a = 1f - ((lRatio - mMorningBegin) / mChangePhaseDuration);
				}
				else if (lRatio >= mMorningBegin + mChangePhaseDuration && lRatio < mEveningBegin)
				{
					lColor.a = 0f;
				}
				else if (lRatio >= mEveningBegin && lRatio < mEveningBegin + mChangePhaseDuration)
				{
					lColor.a = (lRatio - mEveningBegin) / mChangePhaseDuration;
				}
				else
				{
					lColor.a = 1f;
				}
				mNightBackImage.color = lColor;
			}
			if (mDayLabel != null)
			{
				mDayLabel.Text = "{DAY_DATA} " + mGameTimer.CurrentDay;
			}
		}

		void Start()
		{
			// Refreshes once immediately, so the view is not stale until the first quant tick.
			InvalidateState();
		}

		void OnQuant(float theDelta)
		{
			InvalidateState();
		}

	}
}
