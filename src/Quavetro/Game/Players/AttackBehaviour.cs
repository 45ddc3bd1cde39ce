/*
 * Drives a player's attack: a held action button with a valid target issues this behaviour's
 * command, then each action step walks or turns toward the target until it is in range and starts
 * the attack. The attack animation's "hit" event deals damage, after ranged weapons have been
 * supplied with ammunition. Target checks filter by reachability, a vertical view band, line of
 * sight against ground and clamp layers, and entity type, so that buildings, creatures and hostile
 * actors are allowed and own resources are not.
 */
using Engine.Components.Extenstions;
using Quavetro.Game.Actors;
using Quavetro.Game.Base;
using Quavetro.Game.Rpgs;
using Quavetro.Game.Settings;
using System.Linq;
using UnityEngine;
using Entity = Quavetro.Game.Rpgs.Entity;

namespace Quavetro.Game.Players
{
	/// <summary>
	/// Поведение атаки.
	/// </summary>
	public class AttackBehaviour : InteractBehaviour
	{
		public AttackBehaviour()
		{
			// Target tags used by the base behaviour when picking targets.
			mTargetTags = new[] { "Pawn", "attack", "Buildings" };
		}

		public override void Initialize()
		{
			base.Initialize();
		}

		public override bool GenerateCommand(out byte theCommandId)
		{
			if (Kernel.InputModule.GetButton(ButtonType.Action) && RefreshTarget())
			{
				Controller.Player.SelectAttackWeapon();
				// Local command 0 is this behaviour's only command; it is mapped to its global id.
				theCommandId = GetGlobalCommandId(0);
				return true;
			}

			// byte.MaxValue stands for "no command" and is returned with false.
			theCommandId = byte.MaxValue;
			return false;
		}

		public override bool GenerateAction(out byte theActionId)
		{
			var controller = Controller;
			if (controller == null)
			{
				theActionId = byte.MaxValue;
				return false;
			}

			byte commandId;
			// Only this behaviour's command 0 leads to an attack action.
			if (!GetLocalCommandId(controller.CommandId, out commandId) || commandId != 0)
			{
				theActionId = byte.MaxValue;
				return false;
			}

			if (!CheckTarget(controller.Target))
			{
				theActionId = byte.MaxValue;
				return false;
			}

			// в полуциклических действиях этот блок отвечает за выход из цикла атаки
			if (controller.IsFixedStateWithRemoveAction && controller.Turned == false)
			{
				theActionId = controller.ResetFixedStateActionId;
				return true;
			}

			// Once in range the base contact logic picks the action; otherwise the player keeps
			// approaching.
			if (CanAttackTarget(controller.Target))
				return GenerateActionOnContact(out theActionId);

			// данный блок управляет подходом к объекту
			if (controller.Turned)
			{
				var turnBehaviour = mParent.GetBehaviour<TurnBehaviour>();
				theActionId = turnBehaviour.TurnBackActionId;
			}
			else
			{
				var moveBehaviour = mParent.GetBehaviour<MoveBehaviour>();
				theActionId = moveBehaviour.CatchActionId;
			}
			return true;
		}

		public override bool GeneratePassiveAction(out byte theActionId)
		{
			var controller = Controller;
			if (controller == null)
				return base.GeneratePassiveAction(out theActionId);

			// Right after this behaviour's attack action, the player idles in a fighting stance.
			if (controller.PrevActionId == GetGlobalActionId(0))
			{
				var baseBehaviour = controller.GetBehaviour<BaseBehaviour>();
				theActionId = baseBehaviour.FightingIdleActionId;
				return true;
			}

			return base.GeneratePassiveAction(out theActionId);
		}

		public override bool CanStopAction(byte theLocalActionId)
		{
			return true;
		}

		public override void OnAnimationEvent(ActorAnimator theAnimator, string theEvent)
		{
			var controller = Controller;
			if (controller == null)
				return;

			if (theEvent == "hit") // from animator
			{
				// наносим урон
				if (controller.Target != null && controller.Player != null)
				{
					var target = controller.Target.GetComponentInHeirarchy<HpOwner>();
					if (target && target.ValidTarget)
					{
						// Damage and ammunition use happen only when ammunition could be provided
						// at the moment of the hit.
						if (ProvideAmmunition())
						{
							controller.Player.Hit(target.Entity);
							controller.Player.Equipment.UseAmmunition();

							if (mCrucialAction != null)
								mCrucialAction(controller.Target);
						}
					}
				}
			}
		}

		public override bool FindFilter(GameObject theTarget)
		{
			var controller = Controller;
			if (controller == null)
				return false;

			// Targets outside the controller's attack range are filtered out before the base
			// filter runs.
			if (!controller.CheckTragetReachable(theTarget, controller.AttackRange))
				return false;

			return base.FindFilter(theTarget);
		}

		public override bool CheckTarget(GameObject theTarget)
		{
			if (theTarget == null || theTarget.activeSelf == false)
				return false;

			var controller = Controller;
			if (controller == null)
				return false;

			if (controller.gameObject == theTarget)
				return false;

			if (Controller.IsTargetInViewBand(theTarget.transform.position.y, 1f, 5f) == false)
				return false;
			
			return base.CheckTarget(theTarget);
		}

		public override bool CheckTarget(Entity theTarget)
		{
			var controller = Controller;
			if (controller == null || controller.Player == null)
				return false;

			// цель не должна быть за препятствием
			var direction = theTarget.Position - controller.Position;
			// The ray starts one unit above the controller and reaches as far as the longest
			// attack range.
			var hit = Physics2D.Raycast(controller.Position + Vector2.up, direction, controller.AttackRange.Max, LayerMask.GetMask(PhysicLayer.Ground, PhysicLayer.Clamp));
			if (hit.collider != null)
			{
				// Distances are measured from the controller's own position: a target 4 units away
				// with a hit at 2.5 gives 16 > 6.25, so the target is blocked.
				var sqrDistLeft = direction.sqrMagnitude;
				var sqrDistRight = (hit.point - controller.Position).sqrMagnitude;
				if (sqrDistLeft > sqrDistRight)
					return false;
			}

			switch (theTarget.EntityType)
			{			
			case EntityType.Actor:
				// проверка тех объектов, по которым можно наносить урон при помощи атаки
				break;

			case EntityType.Building:
				switch (Kernel.SceneLoader.location)
				{
				case Location.WorkshopSiberia:
				case Location.WorkshopStone:
				case Location.WorkshopSwamp:
				case Location.WorkshopForest:
				case Location.Town:
				case Location.Asgard:
					return false;
				}

				// Outside the listed locations, buildings are attackable only on land that the
				// player owns.
				return controller.Player != null && controller.Player.OwnsLand(Kernel.SceneLoader.CurrentLand);

			// существа - всегда враги
			case EntityType.Creature:
				return true;

			// атаковать свои ресурсы запрещено
			case EntityType.Plant:
			case EntityType.Rock:
			case EntityType.Stone:
			case EntityType.Undefined:
				return false;
			}

			// Actors and any type not listed above end here and are attackable only when they are
			// not allies of the player.
			return controller.Player != null && (theTarget as Actors.Actor).IsAlly(controller.Player) == false;
		}

		protected override bool StartInteractAction()
		{
			// запускаем действие
			var controller = Controller;
			controller.LookAtTarget();
			// The weapon is selected before ProvideAmmunition, because that check looks at the
			// active weapon.
			controller.Player.SelectAttackWeapon();

			if (!ProvideAmmunition())
				return false;

			var animationId = controller.Animator.GetAttackAnimation();
			return controller.StartAction(GetGlobalActionId(0), animationId);
		}

		/// <summary>
		/// Обеспечить наличие расходного материала (в случае ранка).
		/// </summary>
		/// <returns><c>false</c>, если расходный материал отсутствует и обеспечить его не удалось.</returns>
		public bool ProvideAmmunition()
		{
			var controller = Controller;
			if (controller == null)
				return false;

			var player = controller.Player;
			if (player == null)
				return false;

			// проверка наличия патронов
			var weapon = player.GetActiveWeapon();
			// Only ranged weapons need ammunition; a melee weapon or no weapon at all passes.
			if (weapon != null && weapon.AttackType == AttackType.Ranged)
				return controller.Behaviour.ProvideAmmunition();
			
			return true;
		}

		private bool CanAttackTarget(GameObject theTarget)
		{
			if (!CheckTarget(theTarget))
				return false;

			// CheckTarget runs first, then the controller's own check for attacking that target.
			return Controller.CanAttackTarget(theTarget);
		}
	}
}
