/*
 * Drives a bot toward a castle and attacks it. Passive time picks the nearest intact castle part
 * on the bot's current land and walks toward it. Once a target is set, GenerateAction closes in
 * until within AttackDistance and then attacks. Its three actions are registered with the BotAi
 * but never added to the random pool, so they are only chosen through this behaviour's Generate
 * methods.
 */
using System;

using UnityEngine;

using Engine.Storage;

using Quavetro.Game.Buildings;
using Quavetro.Game.Base;
using Quavetro.Game.Rpgs;

namespace Quavetro.Game.Bot.SimpleAi
{
		public class DestroyerBehaviour : AiBehaviour
		{
				public enum Action:byte
				{
						Begin  = 0,
						ComeUp = 0,
						Attack = 1,
						MoveToBuilding = 2,
						End = 3
				}
                
				/// <summary>
				/// Building found by FindTarget during passive generation, kept until it stops
				/// being a valid target.
				/// </summary>
				protected IHpOwner mBuilding;
            
				public DestroyerBehaviour ()
				{
				}

				public override byte GetActionCount ()
				{
						return (byte)Action.End;
				}

				public override void Initialize ()
				{
						if (Ai != null) {
								Ai.AddAction (GetGlobalActionId ((byte)Action.ComeUp), ComeUpAction);
								Ai.AddAction (GetGlobalActionId ((byte)Action.Attack), AttackAction);
								Ai.AddAction (GetGlobalActionId ((byte)Action.MoveToBuilding), MoveToBuilding);
						}
				}
				
				public override void BeforeActionStart (byte theLocalActionId)
				{
						BotAi ai = Ai;
						if (ai != null) {
								switch ((Action)(theLocalActionId)) {
								case Action.ComeUp:
								case Action.MoveToBuilding:
										{
												ai.Mover.Speed = ai.Bot.Data.WalkSpeed;
												break;
										}
								}
						}
				}

				public override bool GenerateAction (out byte theActionId)
				{
						theActionId = (byte)AiBehaviour.Action.Undefined;
						BotAi ai = Ai;
						if (ai != null && ai.Bot != null && ai.Target != null) {

								// Only horizontal distance counts. Example: with an AttackDistance
								// of 3, a target 5 units away gives ComeUp and one 2 units away
								// gives Attack.
								if (Math.Abs (ai.Target.Position.x - ai.Bot.Position.x) > ai.AttackDistance) {
										theActionId = GetGlobalActionId ((byte)Action.ComeUp);
										return true;
								} else {
										theActionId = GetGlobalActionId ((byte)Action.Attack);
										return true;
								}
						} else {
								return false;
						}
				}   

				public override bool GeneratePassiveAction (out byte theActionId)
				{
						BotAi ai = Ai;
						if (ai != null) {
								if (mBuilding == null || !mBuilding.ValidTarget) {
										// FindTarget's return value is not checked, so the found
										// building is kept whenever it is valid, even if the
										// capture check failed.
										FindTarget (out mBuilding);
								}

								if (mBuilding != null && mBuilding.ValidTarget) {
										theActionId = GetGlobalActionId ((byte)Action.MoveToBuilding);
										return true;
								}
						}

						theActionId = (byte)AiBehaviour.Action.Undefined;
						return false;
				}

				public override void OnActionComplete (byte theLocalActionId)
				{
						BotAi ai = Ai;
						if (ai == null) {
								return;
						}

						switch ((Action)(theLocalActionId)) {
						case Action.Attack:
								{
										if (ai.Target != null) {
												Castle castle = ai.Target.Entity as Castle;
												// Hits the target unless it is a Castle and the
												// bot's Location differs from the ground that
												// Lands.GetGround gives for that castle's Land. In
												// that case the target is dropped.
												if (!(castle != null) || !(ai.Bot != null) || !(ai.Bot.Location != Base.Lands.GetGround (castle.Land))) {
													ai.Bot.Hit (ai.Target.Entity);
												} else {
														ai.Target = null;
												}
										}
										break;
								}
						}
						
						base.OnActionComplete (theLocalActionId);
				}

				public override void OnTargetChanged (IHpOwner theTarget)
				{
				}

				public override bool FindTarget (out IHpOwner theTarget)
				{
						BotAi ai = Ai;
						if (ai != null) {

								global::Quavetro.Game.Base.Land land = Locations.GetLand(ai.Bot.Location);

								global::Quavetro.Game.Buildings.BuildingGroup building_group = Kernel.GameSession.Buildings.GetGroup(land);

								// No target when the land has no building group, its castle has no
								// hp left, or the bot owns that land.
								if (building_group == null || building_group.Castle.Hp <= 0 || ai.Bot.OwnsLand(land))
								{
										theTarget = null;
										return false;
								}

								// The citadel is the starting candidate and is not filtered. Parts
								// from index 1 onward are skipped when null, without material or
								// with State 0, and the nearest remaining part horizontally
								// replaces the candidate.
								CastlePart building = building_group.Castle.GetPart (CastlePartPlace.Citadel);

								float dist = Mathf.Abs (building.Position.x - ai.Position.x);
								int c = building_group.Castle.PartCount;
								for (int i = 1; i < c; i++) {
										CastlePart b = building_group.Castle.GetPart (i);
										if (b == null || b.Material == CastlePartMaterial.None || b.State == 0) {
												continue;
										}

										float d = Mathf.Abs (b.Position.x - ai.Position.x);
										if (d < dist) {
												dist = d;
												building = b;
										}
								}

								theTarget = building;
								// The nearest part is stored even when the capture check fails.
								// The check goes through the stack, so for example BaseBehaviour's
								// visible-range test applies.
								return ai.CanCaptureTarget (theTarget);
						} else {
								theTarget = null;
								return false;
						}
				}

				protected bool AttackAction ()
				{
						BotAi ai = Ai;
						if (ai == null || ai.Target == null || !ai.Target.ValidTarget) {
								return false;
						}

						return ai.StartAction (1, GetGlobalActionId ((byte)Action.Attack));
				}

				protected bool ComeUpAction ()
				{
						BotAi ai = Ai;
						if (ai == null || ai.Target == null || ai.Target == null) {
								return false;
						}

						float targetPosX = ai.Target.Position.x;
						float targetDist = Mathf.Abs (targetPosX - ai.Bot.Position.x);
						// The bot aims to stop half an attack distance short of the target, moves
						// at most VisibleRange per action and always at least 0.01. Example: bot
						// at 0, target at 20, AttackDistance 4 and VisibleRange 10 give 18, which
						// is capped to 10, so the bot moves to x = 10.
						targetDist -= ai.AttackDistance * 0.5f;
						if (targetDist > ai.VisibleRange) {
								targetDist = ai.VisibleRange;
						}

						targetDist = Mathf.Max (targetDist, 0.01f);
						if (targetPosX > ai.Bot.Position.x) {
								targetPosX = ai.Bot.Position.x + targetDist;
						} else {
								targetPosX = ai.Bot.Position.x - targetDist;
						}
            
						return ai.MoveTo (targetPosX, GetGlobalActionId ((byte)Action.ComeUp));
				}

				protected bool MoveToBuilding ()
				{
						BotAi ai = Ai;
						if (ai == null || mBuilding == null || !mBuilding.ValidTarget) {
								return false;
						}

						float posX = mBuilding.Position.x;
						if (posX < ai.Bot.Position.x) {
								// Each move steps half the visible range toward the building, even
								// if that passes its position. Example: with a VisibleRange of 10,
								// the bot moves 5 units.
								posX = ai.Bot.Position.x - ai.VisibleRange / 2;
						} else {
								posX = ai.Bot.Position.x + ai.VisibleRange / 2;
						}

						return ai.MoveTo (posX, GetGlobalActionId ((byte)Action.MoveToBuilding));
				}
		}
}
