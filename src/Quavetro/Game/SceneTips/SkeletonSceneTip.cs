/*
 * Shows the tip near a skeleton room according to inspector flags: the letter must be visible, or
 * invisible, or the mechanism must be idle. Each test applies only when its flag is set.
 */
using Autofac;
using Engine.Attributes;
using Quavetro.Game.Chests;
using Quavetro.Game.Entities;
using Quavetro.Game.Fauna;
using Quavetro.Game.Players;
using Quavetro.Game.Session;
using UnityEngine;

namespace Quavetro.Game.SceneTips
{
	public class SkeletonSceneTip : SceneTip
	{
		[SerializeField]
		[FieldName("Skeleton View")]
		private SkeletonRoom mSkeletonView;

		[SerializeField]
		[FieldName("Letter Visible Condition")]
		private bool mLetterVisibileCondition;

		[SerializeField]
		[FieldName("Letter Invisible Condition")]
		private bool mLetterInvisibileCondition;

		[SerializeField]
		[FieldName("Mechanism Not Running Condition")]
		private bool mMechanismNotRunningCondition;

		protected override bool CheckConditions()
		{
			if (!base.CheckConditions())
				return false;

			// With no flags set, any assigned room passes.
			if (this.mSkeletonView == null)
				return false;
			
			if (this.mLetterVisibileCondition && !this.mSkeletonView.LetterVisible)
				return false;
			
			// If both letter flags are set, no state can pass, since the letter is either visible
			// or not.
			if (this.mLetterInvisibileCondition && this.mSkeletonView.LetterVisible)
				return false;

			if (this.mMechanismNotRunningCondition && this.mSkeletonView.MechanismRunning)
				return false;
			
			return true;
		}
	}
}
