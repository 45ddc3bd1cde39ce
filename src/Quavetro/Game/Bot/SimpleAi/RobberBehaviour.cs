/*
 * Drives a bot that, when away from home on land whose landlord check succeeds, walks toward x = 0
 * and then robs the castle there. Initialize registers the two action handlers under global ids.
 * GeneratePassiveAction picks which action to run next, and the AI invokes the matching handler.
 * OnActionComplete applies the robbery and sends the bot home.
 */
using System;

using UnityEngine;

using Engine.Common;

using Quavetro.Game.Base;

using BuildingGroup = Quavetro.Game.Buildings.BuildingGroup;

namespace Quavetro.Game.Bot.SimpleAi
{
		public class RobberBehaviour : AiBehaviour
		{
				/// <summary>
				/// Begin and Rob share value 0, and End marks the count of local actions.
				/// </summary>
				public enum Action:byte
				{
						Begin = 0,
						Rob = 0,
						MoveToCastleDoor = 1,
						End = 2
				}
            
				public RobberBehaviour ()
				{
				}

				public override byte GetActionCount ()
				{
						return (byte)Action.End;
				}
            
				public override void Initialize ()
				{
						if (Ai != null) {
								Ai.AddAction (GetGlobalActionId ((byte)Action.Rob), Rob);
								Ai.AddAction (GetGlobalActionId ((byte)Action.MoveToCastleDoor), MoveToBuilding);
						}
				}
				
				public override void BeforeActionStart (byte theLocalActionId)
				{
						BotAi ai = Ai;
						if (ai != null) {
								switch ((Action)(theLocalActionId)) {
								case Action.MoveToCastleDoor:
										{
												ai.Mover.Speed = ai.Bot.Data.WalkSpeed;
												break;
										}
								}
						}
				}

				public override bool GeneratePassiveAction (out byte theActionId)
				{
						BotAi ai = Ai;
						// The bot acts only when it is not in its home location.
						if (ai != null && ai.Location != ai.Bot.HomeLocation) {

								if (ai.GameSession != null && ai.GameSession.Actors.IsLandlord (ai.Land)) {

										// Within 0.1 of x = 0 the bot is treated as arrived and
										// robs; otherwise it keeps moving toward the castle door.
										if (System.Math.Abs (ai.Position.x - 0) < 0.1f) {
												theActionId = GetGlobalActionId ((byte)Action.Rob);
												return true;
										}
								}

								if (ai.GameSession != null && ai.GameSession.Actors.IsLandlord (ai.Land)) {
										theActionId = GetGlobalActionId ((byte)Action.MoveToCastleDoor);
										return true;
								}
						}

						theActionId = (byte)AiBehaviour.Action.Undefined;
						return false;
				}

				public override void OnActionComplete (byte theLocalActionId)
				{
						switch ((Action)(theLocalActionId)) {
						case Action.Rob:
								{
										BotAi ai = Ai;
										if (ai != null) {
												if (ai.GameSession != null) {
														BuildingGroup group = ai.GameSession.Buildings.Get (ai.Land);
														if (group != null) {
																// Robbing finishes by calling RobCastle(1) on the
																// land's castle, then placing the bot back in its
																// home location.
																group.Castle.RobCastle (1);
														}
												}
                        
												ai.Bot.Location = ai.Bot.HomeLocation;
										}
										break;
								}
						}
				}

				protected bool Rob ()
				{
						BotAi ai = Ai;
						if (ai == null) {
								return false;
						}

						return ai.StartAction (0.3f, GetGlobalActionId ((byte)Action.Rob));
				}

				protected bool MoveToBuilding ()
				{

						BotAi ai = Ai;
						if (ai == null) {
								return false;
						}

						float posX = 0;

						// The move target is capped by sight range. For example, at x = 50 with
						// VisibleRange 20, the distance 50 exceeds 20, so the bot steps to 40 and
						// later passive actions repeat the move until it is near 0.
						float targetDist = System.Math.Abs (posX - ai.Position.x);
						if (targetDist > ai.VisibleRange) {
								if (posX < ai.Position.x) {
										posX = ai.Position.x - ai.VisibleRange / 2;
								} else {
										posX = ai.Position.x + ai.VisibleRange / 2;
								}
						} else {
								posX = 0;
						}
            
						return ai.MoveTo (posX, GetGlobalActionId ((byte)Action.MoveToCastleDoor));
				}
		}
}
