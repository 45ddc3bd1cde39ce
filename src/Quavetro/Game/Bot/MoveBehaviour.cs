/*
 * Horizontal movement actions for a bot: stepping and running sideways, backing away from or
 * closing in on its target, random walking, and heading toward the player. Initialize registers
 * one handler per enum value with the AI. Each handler picks a destination x from the AI's
 * position and target data and passes it to BotAi.MoveTo along with an animation. The animation
 * start and complete callbacks share mStartAnimationX, which lets the behaviour stop the mover
 * when a step or run cycle ends or when the bot has barely moved.
 */
using Quavetro.Game.Actors;
using UnityEngine;

namespace Quavetro.Game.Bot
{
    public class MoveBehaviour : AiBehaviour
    {
        /// <summary>
        /// The position of each value is its local action id, and Count equals the number of real
        /// actions (9). New actions must go before Count to keep the ids and GetActionCount
        /// consistent.
        /// </summary>
        public enum Action : byte
        {
            StepLeft = 0,
            StepRight,
            RunLeft,
            RunRight,
            StepBack,
            ComeUp,
            Catch
            ,
            Walk,
            MoveToPlayer,
            Count
        }

        public MoveBehaviour()
        {

        }

        public byte ComeUpActionId
        {
            get { return GetGlobalActionId((byte)Action.ComeUp); }
        }

        public byte CatchActionId
        {
            get { return GetGlobalActionId((byte)Action.Catch); }
        }

        public byte StepBackActionId
        {
            get { return GetGlobalActionId((byte)Action.StepBack); }
        }

        public byte WalkActionId
        {
            get { return GetGlobalActionId((byte)Action.Walk); }
        }

        public byte MoveToPlayerActionId
        {
            get { return GetGlobalActionId((byte)Action.MoveToPlayer); }
        }

        /// <summary>
        /// AI x position recorded at the last animation start or completion. OnAnimationComplete
        /// uses it to measure how far the bot moved during one animation cycle.
        /// </summary>
        protected float mStartAnimationX;

        //  Public
        public override byte GetActionCount()
        {
            // Reserves exactly one global id per enum value before Count.
            return (byte)Action.Count;
        }

        public override void Initialize()
        {
            // Without an AI, no handlers are registered, and none of the actions can run.
            BotAi ai = Ai;
            if (ai != null)
            {
                //  StepLeft
                ai.AddAction(GetGlobalActionId((byte)Action.StepLeft), new BotAi.Action(StepLeftAction));

                //  StepRight
                ai.AddAction(GetGlobalActionId((byte)Action.StepRight), new BotAi.Action(StepRightAction));

                //  RunLeft
                ai.AddAction(GetGlobalActionId((byte)Action.RunLeft), new BotAi.Action(RunLeftAction));

                //  RunRight
                ai.AddAction(GetGlobalActionId((byte)Action.RunRight), new BotAi.Action(RunRightAction));

                //  StepBack
                ai.AddAction(GetGlobalActionId((byte)Action.StepBack), new BotAi.Action(StepBackAction));

                //  ComeUp
                ai.AddAction(GetGlobalActionId((byte)Action.ComeUp), new BotAi.Action(ComeUpAction));

                //  Catch
                ai.AddAction(GetGlobalActionId((byte)Action.Catch), new BotAi.Action(CatchAction));

                //  Walk
                ai.AddAction(GetGlobalActionId((byte)Action.Walk), new BotAi.Action(WalkAction));

                //  MoveToPlayer
                ai.AddAction(GetGlobalActionId((byte)Action.MoveToPlayer), new BotAi.Action(MoveToPlayerAction));
            }
        }

        public override void OnAnimationStart(ActorAnimator theAnimator, ActorAnimator.AnimationId theAnimationId)
        {
            BotAi ai = Ai;
            if (ai == null) return;
            // Records where this animation cycle began, so OnAnimationComplete can compare against
            // it.
            mStartAnimationX = ai.Position.x;
        }

        public override void OnAnimationComplete(ActorAnimator theAnimator, ActorAnimator.AnimationId theAnimationId)
        {
            BotAi ai = Ai;
            if (ai == null) return;

            ActorMover mover = ai.Mover;
            // Only acts while the mover is running. Otherwise there is nothing to stop.
            if (mover == null || !mover.IsRun) return;

            byte localActionId;
            // Step and run actions cover a single animation cycle, so the mover stops as soon as
            // that cycle finishes.
            if (GetLocalActionId(ai.ActionId, out localActionId))
            {
                switch ((Action)localActionId)
                {
                    case Action.StepLeft:
                    case Action.StepRight:
                    case Action.RunLeft:
                    case Action.RunRight:
                        mover.Stop();
                        break;
                }
            }

            // This stops any movement action that made almost no progress. For example, starting
            // at x=3.00 and ending the cycle at x=3.05 gives 0.05 < 0.1, so the mover is stopped.
            if (Mathf.Abs(ai.Position.x - mStartAnimationX) < 0.1f)
                mover.Stop();

            // Resets the baseline so the next cycle's progress is measured from here.
            mStartAnimationX = ai.Position.x;
        }

        /// <summary>
        /// Maps only StepBack and the two run actions to a raw animation, returning false for the
        /// rest. Unlike GetMoveAnimation, it does not pass Run through ProcessMoveAnimation.
        /// </summary>
        public bool GetMoverAnimation(byte theLocalActionId, out ActorAnimator.AnimationId theAnimationId)
        {
            theAnimationId = ActorAnimator.AnimationId.none;

            switch ((Action)theLocalActionId)
            {
                case Action.StepBack:
                    theAnimationId = ActorAnimator.AnimationId.stepBack;
                    return true;

                case Action.RunRight:
                case Action.RunLeft:
					theAnimationId = ActorAnimator.AnimationId.Run;
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Run-type and walk-type actions let the AI adjust the base animation through
        /// ProcessMoveAnimation. StepBack always uses stepBack, and out-of-range values give none.
        /// </summary>
        public ActorAnimator.AnimationId GetMoveAnimation(Action theActionId)
        {
            switch (theActionId)
            {
                case Action.RunLeft:
                case Action.RunRight:
                case Action.Catch:
                case Action.Walk:
                case Action.MoveToPlayer:
                    return Ai.ProcessMoveAnimation(ActorAnimator.AnimationId.Run);
                case Action.StepBack:
                    return ActorAnimator.AnimationId.stepBack;
                case Action.StepLeft:
                case Action.StepRight:
                case Action.ComeUp:
                    return Ai.ProcessMoveAnimation(ActorAnimator.AnimationId.Walk);
                default:
                    return ActorAnimator.AnimationId.none;
            }
        }


        public bool CanRunLeft()
        {
            BotAi ai = Ai;
            if (ai == null) return false;
            
            byte prevLocalActionId;
            if (GetLocalActionId(ai.PrevActionId, out prevLocalActionId))
            {
                // Running left is allowed only when continuing leftward movement. The previous
                // action must have been a left step or run, and the current action must be either
                // none or also leftward. CanRunRight mirrors this for the right side.
                if ((Action)prevLocalActionId == Action.StepLeft || (Action)prevLocalActionId == Action.RunLeft)
                {
                    if (ai.ActionId == AiBehaviour.InvalidActionId)
                        return true;

                    byte localActionId;
                    if (GetLocalActionId(ai.ActionId, out localActionId))
                    {
                        if ((Action)localActionId == Action.StepLeft || (Action)localActionId == Action.RunLeft)
                            return true;
                    }
                }
            }

            return false;
        }

        public bool CanRunRight()
        {
            BotAi ai = Ai;
            if (ai == null) return false;

            byte prevLocalActionId;
            if (GetLocalActionId(ai.PrevActionId, out prevLocalActionId))
            {
                if ((Action)prevLocalActionId == Action.StepRight || (Action)prevLocalActionId == Action.RunRight)
                {
                    if (ai.ActionId == AiBehaviour.InvalidActionId)
                        return true;

                    byte localActionId;
                    if (GetLocalActionId(ai.ActionId, out localActionId))
                    {
                        if ((Action)localActionId == Action.StepRight || (Action)localActionId == Action.RunRight)
                            return true;
                    }
                }
            }

            return false;
        }

		protected bool StepLeftAction()
		{
			BotAi ai = Ai;
			if (ai == null) return false;

			// A step covers 2 units. The run actions below cover 4.
			float moveToX = ai.Position.x - 2f;
			return ai.MoveTo(GetGlobalActionId((byte)Action.StepLeft), moveToX, GetMoveAnimation(Action.StepLeft), true);
		}

		protected bool StepRightAction()
		{
			BotAi ai = Ai;
			if (ai == null) return false;

			float moveToX = ai.Position.x + 2f;
			return ai.MoveTo(GetGlobalActionId((byte)Action.StepRight), moveToX, GetMoveAnimation(Action.StepRight), true);
		}


		protected bool RunLeftAction()
		{
			BotAi ai = Ai;
			if (ai == null) return false;

			float moveToX = ai.Position.x - 4f;
			return ai.MoveTo(GetGlobalActionId((byte)Action.RunLeft), moveToX, GetMoveAnimation(Action.RunLeft), true);
		}

		protected bool RunRightAction()
		{
			BotAi ai = Ai;
			if (ai == null) return false;
			
			float moveToX = ai.Position.x + 4f;
            return ai.MoveTo(GetGlobalActionId((byte)Action.RunRight), moveToX, GetMoveAnimation(Action.RunRight), true);
		}

		private bool StepBackAction()
		{
			BotAi ai = Ai;
			if (ai == null || ai.Target == null) return false;

			float moveToX = ai.Target.transform.position.x;
			// Backs off so the bot ends up TargetContactRange away from the target. Example: self
			// at 4, target at 5, range 3: delta = 3 - 1 = 2. The target is to the right, so the
			// destination is 4 - 2 = 2, which is 3 units from the target.
			float moveToDelta = ai.TargetContactRange - Mathf.Abs(moveToX - ai.Position.x);
			if (moveToX < ai.Position.x)
				moveToX = ai.Position.x+moveToDelta;
			else
				moveToX = ai.Position.x-moveToDelta;
			
			return ai.MoveTo(GetGlobalActionId((byte)Action.StepBack), moveToX, GetMoveAnimation(Action.StepBack), false);
		}
		
		protected bool ComeUpAction()
        {
			BotAi ai = Ai;
			if (ai == null || ai.Target == null) return false;
			
			float moveToX = ai.Target.transform.position.x;
			// Closes in until TargetContactRange away, always moving at least 0.001. Example: self
			// at 0, target at 10, range 2: delta = 10 - 2 = 8, so the destination is 8. When
			// already in range, the clamp still gives a tiny step toward the target.
			float moveToDelta = Mathf.Abs(moveToX - ai.Position.x);
			moveToDelta -= ai.TargetContactRange;
			moveToDelta = Mathf.Max(moveToDelta, 0.001f);
			if (moveToX > ai.Position.x)
				moveToX = ai.Position.x+moveToDelta;
			else
				moveToX = ai.Position.x-moveToDelta;
			
			return ai.MoveTo(GetGlobalActionId((byte)Action.ComeUp), moveToX, GetMoveAnimation(Action.ComeUp), true);
		}

		protected bool CatchAction()
        {
			BotAi ai = Ai;
			if (ai == null || ai.Target == null || ai.Target.transform == null) return false;
			
			float moveToX = ai.Target.transform.position.x;
			float moveToDelta = Mathf.Abs(moveToX - ai.Position.x);
			// Stops halfway between attack distance and contact range. Example: self at 0, target
			// at 10, AttackDistance 4, range 2: delta = 10 - (4 + 2) * 0.5 = 7, so the destination
			// is 7.
			moveToDelta -= (ai.AttackDistance + ai.TargetContactRange) * 0.5f;
			moveToDelta = Mathf.Max(moveToDelta, 0.001f);
            if (moveToX > ai.Position.x)
                moveToX = ai.Position.x + moveToDelta;
            else
                moveToX = ai.Position.x - moveToDelta;

			return ai.MoveTo(GetGlobalActionId((byte)Action.Catch), moveToX, GetMoveAnimation(Action.Catch), true);
		}

		protected bool WalkAction()
        {
			BotAi ai = Ai;
			if (ai == null) return false;
			
			float moveToX = 0f;
			// The integer Range(0, 2) yields 0 or 1 for a coin-flip direction. The distance is a
			// float between 2 and half of VisibleRange.
			if (Random.Range(0, 2) == 0)
				moveToX = ai.Position.x - Random.Range(2f,ai.VisibleRange/2f);
			else
				moveToX = ai.Position.x + Random.Range(2f,ai.VisibleRange/2f);

			return ai.MoveTo(GetGlobalActionId((byte)Action.Walk), moveToX, GetMoveAnimation(Action.Walk), true);
		}
		
		protected bool MoveToPlayerAction()
        {
			BotAi ai = Ai;
			if (ai != null && Kernel.GameSession.Actors.Player != null && Kernel.GameSession.Actors.Player.Behaviour != null)
			{
				Rpgs.HpOwner playerHp = Kernel.GameSession.Actors.Player.Behaviour.GetComponent<Rpgs.HpOwner>();
				if (playerHp != null && playerHp.ValidTarget)
				{
					float moveToX = Kernel.GameSession.Actors.Player.Behaviour.transform.position.x;
					// Moves a fixed half of VisibleRange toward the player, regardless of how far
					// away the player actually is. This happens only when the player's HpOwner
					// reports ValidTarget.
					if (moveToX < ai.Position.x)
						moveToX = ai.Position.x - ai.VisibleRange*0.5f ;
					else
						moveToX = ai.Position.x + ai.VisibleRange*0.5f;

					if (ai.MoveTo(GetGlobalActionId((byte)Action.MoveToPlayer), moveToX, GetMoveAnimation(Action.MoveToPlayer), true))
						return true;
				}
			}

			return false;
		}
    }
}
