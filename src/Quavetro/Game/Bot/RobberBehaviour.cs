/*
 * Makes a bot walk to the castle door at x = 0 on land where IsLandlord holds, rob the castle
 * there, and then silently remove itself. GeneratePassiveAction chooses between the two actions:
 * Rob when the bot stands at the door, and MoveToCastleDoor otherwise. When the Rob action
 * completes, OnActionComplete robs the land's castle and kills the bot.
 */
using Quavetro.Game.Buildings;

namespace Quavetro.Game.Bot
{

    public class RobberBehaviour : AiBehaviour
    {
        public enum Action : byte
        {
            Begin = 0,
            MoveToCastleDoor = Begin,
            Rob,
            End,
        }

        public RobberBehaviour()
        {

        }

        //  Public
        public override byte GetActionCount()
        {
            return (byte)Action.End;
        }

        public override void Initialize()
        {
            BotAi ai = Ai;
            if (ai != null)
            {
                //  MoveToCastleDoor
                ai.AddAction(GetGlobalActionId((byte)Action.MoveToCastleDoor), new BotAi.Action(MoveToCastleDoor));

                //  Rob
                ai.AddAction(GetGlobalActionId((byte)Action.Rob), new BotAi.Action(Rob));
            }
        }

        public override bool GenerateAction(out byte theActionId)
        {
            BotAi ai = Ai;
			// With an AI attached, this behaviour never proposes an active action. It defers to
			// the base only when there is no AI.
			if (ai == null)
			    return base.GenerateAction(out theActionId);

            theActionId = AiBehaviour.InvalidActionId;
			return false;
        }

		public override bool GeneratePassiveAction(out byte theActionId)
        {
			BotAi ai = Ai;
            if (ai != null)
            {
                Quavetro.Game.Bot.SimpleAi.BotAi simpleAi = Ai.SimpleAi;
                // A target held by the simple AI takes priority over robbing.
                if (simpleAi != null && simpleAi.Target != null)
                    return base.GeneratePassiveAction(out theActionId);

                if (ai.GameSession != null && ai.GameSession.Actors.IsLandlord(ai.Land))
                {
                    // Within 0.1 of x = 0 counts as being at the castle door, so robbing starts.
                    if (System.Math.Abs(ai.Position.x) < 0.1f)
                    {
                        theActionId = GetGlobalActionId((byte)Action.Rob);
                        return true;
                    }
                }

                // Not at the door yet, so the bot keeps heading toward x = 0.
                if (ai.GameSession != null && ai.GameSession.Actors.IsLandlord(ai.Land))
                {
                    theActionId = GetGlobalActionId((byte)Action.MoveToCastleDoor);
                    return true;
                }
            }

            return base.GeneratePassiveAction(out theActionId);
        }
		
		public override void OnActionComplete(byte theLocalActionId)
        {
			Action localActionId = (Action)theLocalActionId;
			if (localActionId != Action.Rob)
				return;

			BotAi ai = Ai;
			if (ai != null)
			{
				if (ai.GameSession != null)
				{
					// Robbing needs the land's building group. If there is none, the bot still
					// dies without robbing anything.
					BuildingGroup bg = ai.GameSession.Buildings.Get(ai.Land);
					if (bg != null)
						bg.Castle.RobCastle(1f);
				}
				
				ai.Bot.SilentDie();
			}
		}

        protected bool MoveToCastleDoor()
        {
			BotAi ai = Ai;
			if (ai == null) return false;
			
			float moveToX = 0f;
			// Approaches the door in legs of half of VisibleRange and only targets x = 0 once it
			// is within VisibleRange. Example: at x = 30 with VisibleRange 10, the distance of 30
			// is greater than 10, so the destination is 25.
			float castleMoveAmount = System.Math.Abs(moveToX - ai.Position.x);
			if (castleMoveAmount > ai.VisibleRange)
			{
				if (moveToX < ai.Position.x)
					moveToX = ai.Position.x - ai.VisibleRange/2f;
				else
					moveToX = ai.Position.x + ai.VisibleRange/2f;
			}
            else
                moveToX = 0f;
            
			return ai.MoveTo(GetGlobalActionId((byte)Action.MoveToCastleDoor), moveToX, ai.ProcessMoveAnimation(Actors.ActorAnimator.AnimationId.Walk), true);
		}
		
        bool Rob()
        {
			BotAi ai = Ai;
			if (ai == null) return false;
			
			// Plays the enter animation under the Rob id. The robbery itself happens in
			// OnActionComplete once this action finishes.
			return ai.StartAction(GetGlobalActionId((byte)Action.Rob), Actors.ActorAnimator.AnimationId.enter);
		}
    }

}
