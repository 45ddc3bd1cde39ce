/*
 * Gives a bot three wandering actions: idle, step left and step right. It registers them as
 * handlers with the BotAi and also places them in the parent stack's random pool. When nothing
 * else is chosen, GeneratePassiveAction picks from that pool. CaptureTarget decides whether a
 * target is close enough to see.
 */
using System;

using UnityEngine;

using Engine.Storage;

using Quavetro.Game.Rpgs;

namespace Quavetro.Game.Bot.SimpleAi
{
		public class BaseBehaviour : AiBehaviour
		{
				public enum Action:byte
				{
						/// <summary>
						/// Begin and Idle share 0, and End is the action count (3), not an action
						/// of its own.
						/// </summary>
						Begin  = 0,
						Idle = 0,
						MoveLeft = 1,
						MoveRight = 2,
						End = 3
				}

				public BaseBehaviour ()
				{
				}

				public override byte GetActionCount ()
				{
						return (byte)Action.End;
				}

				public override void Initialize ()
				{
						if (Ai != null) {
								Ai.AddAction (GetGlobalActionId ((byte)Action.Idle), IdleAction);
								Ai.AddAction (GetGlobalActionId ((byte)Action.MoveLeft), MoveLeftAction);
								Ai.AddAction (GetGlobalActionId ((byte)Action.MoveRight), MoveRightAction);
						}

						if (mParent != null) {
								// The random pool belongs to the stack, so other behaviours' ids
								// may also be drawn by this behaviour's passive choice.
								mParent.AddRandomAction (GetGlobalActionId ((byte)Action.Idle));
								mParent.AddRandomAction (GetGlobalActionId ((byte)Action.MoveLeft));
								mParent.AddRandomAction (GetGlobalActionId ((byte)Action.MoveRight));
						}
				}
            

        
				public override void BeforeActionStart (byte theLocalActionId)
				{
						BotAi ai = Ai;
						if (ai != null) {
								switch ((Action)(theLocalActionId)) {
								case Action.MoveLeft:
								case Action.MoveRight:
										{
												// Only the two move actions set the mover to walking
												// speed. Idle leaves the speed unchanged.
												ai.Mover.Speed = ai.Bot.Data.WalkSpeed;
												break;
										}
								}
						}
				}

				public override bool GeneratePassiveAction (out byte theActionId)
				{
						if (mParent != null)
								return mParent.GenerateRandomAction (out theActionId);
						else {
								theActionId = (byte)AiBehaviour.Action.Undefined;
								return false;
						}
				}
            
				public override bool CaptureTarget (IHpOwner theTarget, out bool theResult)
				{
						BotAi ai = Ai;
						if (ai != null && theTarget != null) {
								// Returns true to mark the question as decided, and the result
								// depends only on horizontal distance. Example: with a
								// VisibleRange of 10, a target 8 units away is captured and one 12
								// units away is not.
								theResult = Mathf.Abs (theTarget.Position.x - ai.Bot.Position.x) < ai.VisibleRange;
								return true;
						} else {
								theResult = false;
								return false;
						}
				}

        
				protected bool IdleAction ()
				{
						BotAi ai = Ai;
						if (ai == null) {
								return false;
						}

						return ai.StartAction (3, GetGlobalActionId ((byte)Action.Idle));
				}

				protected bool MoveLeftAction ()
				{
						BotAi ai = Ai;
						if (ai == null || ai.Mover == null) {
								return false;
						}

						// The step is a random float between 2 and half the visible range, and the
						// result is clamped to -190. Example: starting at x = -185 with a step of
						// 10 gives -195, which becomes -190.
						float x = ai.Bot.Position.x - UnityEngine.Random.Range (2f, ai.VisibleRange / 2f);
						x = Mathf.Max (x, -190f);

						return ai.MoveTo (x, GetGlobalActionId ((byte)Action.MoveLeft));
				}

				protected bool MoveRightAction ()
				{
						BotAi ai = Ai;
						if (ai == null || ai.Mover == null) {
								return false;
						}

						float x = ai.Bot.Position.x + UnityEngine.Random.Range (2f, ai.VisibleRange / 2f);
						// Mirrors MoveLeftAction, clamped to 190 on the right.
						x = Mathf.Min (x, 190f);

						return ai.MoveTo (x, GetGlobalActionId ((byte)Action.MoveRight));
				}
		}
}
