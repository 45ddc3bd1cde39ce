/*
 * Makes a bot head for the player whenever the player has a valid HpOwner and the bot's simple AI
 * has no target of its own; in every other case the inherited passive choice is used. It owns one
 * local action id and registers no actions, relying on the move behaviour's move-to-player action
 * instead.
 */
using System;
using UnityEngine;


using Quavetro.Game.Base;
using Quavetro.Game.Actors;
using Quavetro.Game.Session;
using Quavetro.Game.Rpgs;

namespace Quavetro.Game.Bot
{
    public class KillerBehaviour : AiBehaviour
    {
        #region Declaration
        public enum Action : byte
        {
            Begin = 0,

            /// <summary>
            /// Local id 0, so End is 1 as GetActionCount reports; Initialize registers no action
            /// under it.
            /// </summary>
            Reserved = 0,

            End,
        }
        #endregion Declaration

        #region Initialization
        public KillerBehaviour() : base() { }
        #endregion Initialization

        #region Behaviour
        public override byte GetActionCount()
        {
            return 1;
        }

        public override void Initialize()
        {
            var aAi = Ai;
            if (aAi != null)
            {
            }
        }

        public override bool GeneratePassiveAction(out byte theActionId)
        {
            var aAi = Ai;
            if (aAi != null)
            {
                if (aAi.SimpleAi?.Target != null)
                {
                    return base.GeneratePassiveAction(out theActionId);
                }
                
                // The player is chased only while its HpOwner reports a valid target.
                if (gameSession.Actors.Player != null && gameSession.Actors.Player.Behaviour != null)
                {
                    var aPlayerHpOwner = gameSession.Actors.Player.Behaviour.GetComponent<HpOwner>();
                    if (aPlayerHpOwner != null &&
                        aPlayerHpOwner.ValidTarget)
                    {
                        theActionId = aAi.GetBehaviour<MoveBehaviour>().MoveToPlayerActionId;
                        return true;
                    }
                }
            }
            
            return base.GeneratePassiveAction(out theActionId);
        }
        #endregion Behaviour
    }
}
