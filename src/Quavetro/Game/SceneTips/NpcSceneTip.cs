/*
 * Shows the tip when the NPC trigger reports a message, and keeps the tip unmirrored when its
 * parent flips horizontally.
 */
using Engine.Attributes;
using Quavetro.Game.Chests;
using Quavetro.Game.Entities;
using Quavetro.Game.Fauna;
using Quavetro.Game.Players;
using Quavetro.Game.Session;
using UnityEngine;

namespace Quavetro.Game.SceneTips
{
	public class NpcSceneTip : SceneTip
	{
		[SerializeField]
		[FieldName("Npc Trigger")]
		private NpcTrigger mNpcTrigger;

		protected override bool CheckConditions()
		{
			if (!base.CheckConditions())
				return false;

			return mNpcTrigger.IsMessage();
		}

		protected override void Update()
		{
			base.Update();
			
			// When the signs differ, the scale is reset to ±1 to match the parent, so the combined
			// scale stays positive; for example, a parent at -2 gives a local scale of -1.
			if (transform.parent.localScale.x > 0 != transform.localScale.x > 0)
			{
				transform.localScale = new Vector3(transform.parent.localScale.x > 0 ? 1 : -1, 1, 1);
			}
		}
	}
}
