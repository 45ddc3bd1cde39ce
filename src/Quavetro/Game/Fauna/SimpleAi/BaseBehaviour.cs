/*
 * Default wandering behaviour with four local actions: idle, move left, move right and return
 * toward home. Initialize registers each action's handler with the CreatureAi under its global id
 * and also adds all four to the parent's random pool. GeneratePassiveAction forces Return when the
 * creature is far from home and otherwise picks randomly from that pool.
 */
using UnityEngine;

namespace Quavetro.Game.Fauna.SimpleAi
{
	public class BaseBehaviour : AiBehaviour
	{
		public enum Action : byte
		{
			Begin		= 0,

			Idle		= Begin + 0,
			MoveLeft	= Begin + 1,
			MoveRight	= Begin + 2,
			Return		= Begin + 3,

			End			= 4,
		}

		public BaseBehaviour() : base()
		{
		}

		public override byte GetActionCount()
		{
			// End - Begin gives 4, which matches the four local ids 0 to 3.
			return (byte)(Action.End - Action.Begin);
		}

		public override void Initialize()
		{
			// Ai comes through mParent, so Parent must be set before Initialize for any of these
			// registrations to happen.
			CreatureAi ai = Ai;
			if (ai != null)
			{
				ai.AddAction(GetGlobalActionId((byte)Action.Idle), IdleAction);
				ai.AddAction(GetGlobalActionId((byte)Action.MoveLeft), MoveLeftAction);
				ai.AddAction(GetGlobalActionId((byte)Action.MoveRight), MoveRightAction);
				ai.AddAction(GetGlobalActionId((byte)Action.Return), ReturnAction);
			}

			if (mParent != null)
			{
				mParent.AddRandomAction(GetGlobalActionId((byte)Action.Idle));
				mParent.AddRandomAction(GetGlobalActionId((byte)Action.MoveLeft));
				mParent.AddRandomAction(GetGlobalActionId((byte)Action.MoveRight));
				mParent.AddRandomAction(GetGlobalActionId((byte)Action.Return));
			}
		}

		public override void BeforeActionStart(byte theLocalActionId)
		{
			CreatureAi ai = Ai;
			if (ai != null)
			{
				switch ((Action)theLocalActionId)
				{
				case Action.MoveLeft:
				case Action.MoveRight:
				case Action.Return:
					// Idle is left out, so it keeps whatever speed the mover already had.
					ai.Mover.Speed	= ai.WalkSpeed;
					break;
				}
			}
		}

		public override bool GeneratePassiveAction(out byte theActionId)
		{
			CreatureAi ai	= Ai;
			if ((ai != null) && (ai.Creature != null))
			{
				float distanceFromHome	= Mathf.Abs(ai.Creature.HomePositionX - ai.Position.x);
				// For example, with VisibleRange 10, a creature 21 units from HomePositionX gets
				// Return, while one 20 units away falls through to the random pick.
				if (distanceFromHome > (2.0f * ai.VisibleRange))
				{
					theActionId	= GetGlobalActionId((byte)Action.Return);
					return true;
				}
			}

			if (mParent != null)
			{
				return mParent.GenerateRandomAction(out theActionId);
			}

			theActionId	= (byte)AiBehaviour.Action.Undefined;
			return false;
		}

		protected bool IdleAction()
		{
			CreatureAi ai	= Ai;
			if (ai == null)
			{
				return false;
			}

			return ai.StartAction(3.0f, GetGlobalActionId((byte)Action.Idle));
		}

		protected bool MoveLeftAction()
		{
			CreatureAi ai	= Ai;
			if ((ai == null) || (ai.Mover == null) || (ai.Creature == null))
			{
				return false;
			}

			// The step is random, from 2 up to half the visible range, and the clamp keeps the
			// target x from going below -190.
			float position	= ai.Creature.Position.x - Random.Range(2.0f, 0.5f * ai.VisibleRange);
			position		= Mathf.Max(position, -190);

			return ai.MoveTo(position, GetGlobalActionId((byte)Action.MoveLeft));
		}

		protected bool MoveRightAction()
		{
			CreatureAi ai	= Ai;
			if ((ai == null) || (ai.Mover == null) || (ai.Creature == null))
			{
				return false;
			}

			float position	= ai.Creature.Position.x + Random.Range(2.0f, 0.5f * ai.VisibleRange);
			// Mirrors MoveLeftAction, with the clamp keeping the target x at or below 190.
			position		= Mathf.Min(position, 190);

			return ai.MoveTo(position, GetGlobalActionId((byte)Action.MoveRight));
		}

		protected bool ReturnAction()
		{
			CreatureAi ai	= Ai;
			if ((ai == null) || (ai.Mover == null) || (ai.Creature == null))
			{
				return false;
			}

			// Home only chooses the direction: the target is half the visible range from the
			// current x on that side. A distant creature can therefore need several Return actions
			// to get back.
			float position	= ai.Creature.HomePositionX;
			if (position < ai.Creature.Position.x)
			{
				position	= ai.Creature.Position.x - (0.5f * ai.VisibleRange);
			}
			else
			{
				position	= ai.Creature.Position.x + (0.5f * ai.VisibleRange);
			}

			return ai.MoveTo(position, GetGlobalActionId((byte)Action.Return)) ;
		}
	}
}
