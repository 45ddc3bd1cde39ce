/*
 * Gives the player's actor its sound, message and projectile feedback, layered on ActorBehaviour.
 * Initialize finds the PlayerController on the same object, starts or stops it, and subscribes to
 * animator, item and inventory events; OnDestroy removes the same handlers. Spine animation events
 * on bow and gun attacks spawn projectiles aimed at the controller's target and share each shot in
 * multiplayer. Hits, death and revival drive the controller and schedule later steps by name with
 * Invoke. The controller in turn reports sitting-state changes back through ControllerFixedState
 * and ControllerResetState.
 */
using UnityEngine;
using Spine;

using Engine.Common;
using Engine.Components.Extenstions;


using Quavetro.Game.Inventories;
using Quavetro.Game.Effects;
using Quavetro.Game.Actors;
using Quavetro.Game.Rpgs;
using Quavetro.Game.Settings;
using Quavetro.Game.UI.Forms;
using Quavetro.Game.Utils;
using Quavetro.Game.UI;
using Quavetro.Game.Entities;
using Actor = Quavetro.Game.Actors.Actor;

namespace Quavetro.Game.Players
{
  public class PlayerBehaviour : ActorBehaviour
  {
    /// <summary>
    /// Filled once in InitializeController from a component on the same GameObject; it stays null
    /// if there is none, which the properties and StopController/StartController check for.
    /// </summary>
    private PlayerController mController = null;

    /// <summary>
    /// Delay in seconds between OnDeath and the ReloadScene call it schedules.
    /// </summary>
    private const float sTimeToReloadScene = 1.0f;

    //-----------------------------------------------------------------------------
    public bool ShieldEnabled
    {
      get
      {
        // With no controller attached the shield is never reported as enabled.
        return mController != null && mController.ShieldActivated;
      }
    }

    //-----------------------------------------------------------------------------
    public PlayerController Controller
    {
      get
      {
        return mController;
      }
    }

    //-----------------------------------------------------------------------------
    public Player Player
    {
      get
      {
        return mActor as Player;
      }
    }

    //-----------------------------------------------------------------------------
    public bool IsFactingLeft
    {
      get
      {
        // Reports facing left when there is no mover.
        return mMover == null || mMover.IsFactingLeft;
      }
    }

    //-----------------------------------------------------------------------------
    public override void Initialize(Actor theActor)
    {
      // The base call runs first; InitializeController and the subscriptions below then read
      // mActor and Animator.
      base.Initialize(theActor);

      InitializeController();

      if (Animator != null)
      {
        // Each subscription here has a matching removal in OnDestroy; a new handler needs both so
        // it stops firing after this object is destroyed.
        Animator.SpineEvent += OnAnimatorEvent;
      }

      if (mActor != null)
      {
        mActor.ItemUseEvent += OnActorUseItem;
        mActor.ItemEquipEvent += OnActorEquipItem;
      }

      if (mActor != null && mActor.Inventory != null)
      {
        mActor.Inventory.BagsFullEvent += OnBagsFull;
      }
    }

    //-----------------------------------------------------------------------------
    protected virtual void Update()
    {
    }

    //-----------------------------------------------------------------------------
    protected override void OnDestroy()
    {
      if (Animator != null)
      {
        Animator.SpineEvent -= OnAnimatorEvent;
      }

      if (mActor != null)
      {
        mActor.ItemUseEvent -= OnActorUseItem;
        mActor.ItemEquipEvent -= OnActorEquipItem;
      }

      if (mActor != null && mActor.Inventory != null)
      {
        mActor.Inventory.BagsFullEvent -= OnBagsFull;
      }

      // Handlers are detached before the base teardown runs.
      base.OnDestroy();
    }

    //-----------------------------------------------------------------------------
    private void OnActorUseItem(Actor theActorData, Item theItem, bool theResult)
    {
      // theResult says whether the use succeeded: successes play a type-specific sound, failures
      // play "error_1" and for some types show a message; Pet, Trap and any unlisted type give no
      // feedback.
      switch (theItem.Type)
      {
        case ItemType.Door:
          // Only the door with this exact id gets feedback; other doors do nothing here.
          if (theItem.Id == "ID_525")
          {
            if (theResult)
            {
              Kernel.SoundManager.Play("aperture");
            }
            else
            {
              Kernel.SoundManager.PlaySingle("error_1");
              FlyMsgTextId(Kernel.Config.GameLog.PlayerMustChangePlaceToUse.MessageId);
            }
          }
          break;
        case ItemType.Armor:
          if (theResult)
          {
            Kernel.SoundManager.Play("wear");
          }
          break;
        case ItemType.Pet:
          break;
        case ItemType.Potion:
          if (theResult)
          {
            Kernel.SoundManager.Play("potion");
          }
          break;
        case ItemType.Eat:
        case ItemType.Food:
          if (theResult)
          {
            Kernel.SoundManager.Play("eat_1");
          }
          break;
        case ItemType.Sigil:
          // Sigils react only on failure: if the actor already has a skill with the item's id the
          // log says SIGILS_USED, otherwise NO_SKILLS.
          if (!theResult)
          {
            if (mActor.Skills.Contains(theItem.Id))
            {
              GameForm.LogMessageId("SIGILS_USED");
            }
            else
            {
              GameForm.LogMessageId("NO_SKILLS");
            }
            Kernel.SoundManager.PlaySingle("error_1");
          }
          break;
        case ItemType.Trap:
          break;
        case ItemType.Scroll:
          if (!theResult)
          {
            FlyMsgTextId(Kernel.Config.GameLog.PlayerMustChangePlaceToUse.MessageId);
            Kernel.SoundManager.PlaySingle("error_1");
          }
          break;
        case ItemType.Lamp:
          if (!theResult)
          {
            FlyMsgTextId(Kernel.Config.GameLog.PlayerMustChangePlaceToUse.MessageId);
            Kernel.SoundManager.PlaySingle("error_1");
          }
          break;
      }
    }

    //-----------------------------------------------------------------------------
    private void OnActorEquipItem(Actor theActorData, Item theItem, bool theResult)
    {
      // A successful equip plays the same "wear" sound as using armor.
      if (theResult)
      {
        Kernel.SoundManager.Play("wear");
      }
    }

    //-----------------------------------------------------------------------------
    private void OnBagsFull(Inventory theInventory)
    {
      // A full bag gives three cues from one config entry: error sound, floating text and a game
      // log line.
      Kernel.SoundManager.PlaySingle("error_1");
      FlyMsgTextId(Kernel.Config.GameLog.ChestIsFull.MessageId);
      GameForm.LogMessageId(Kernel.Config.GameLog.ChestIsFull);
    }

    //-----------------------------------------------------------------------------
    protected virtual void OnAnimatorEvent(ActorAnimator theAnimator, TrackEntry theTrack, string theEvent)
    {
      // Events are ignored without a controller target, because every shot below is aimed at it.
      var aController = Controller;
      if (aController == null || aController.Target == null)
      {
        return;
      }

      // A null track or animation gives an empty name to GetAnimationId.
      string anAnimationName = theTrack != null && theTrack.Animation != null ? theTrack.Animation.Name : string.Empty;
      var anAnimationId = theAnimator.GetAnimationId(anAnimationName);

      // Only bow and gun attack animations can show or launch a projectile.
      if (anAnimationId == ActorAnimator.AnimationId.bowAttack || anAnimationId == ActorAnimator.AnimationId.gunAttack)
      {
        var anEquipment = Equipment;
        if (anEquipment != null)
        {
          Vector2 aBodyPosition = this.transform.position;
          Vector2 aTargetPosition;

          // The aim point is the TargetAnchor found in the target's hierarchy plus its offset;
          // without one it is the target's position raised by 0.8 on Y.
          TargetAnchor aTargetAnchor = aController.Target.GetComponentInHeirarchy<TargetAnchor>();
          if (aTargetAnchor != null)
          {
            aTargetPosition = (Vector2)aTargetAnchor.transform.position + aTargetAnchor.offset;
          }
          else
          {
            aTargetPosition = (Vector2)aController.Target.transform.position + new Vector2(0.0f, 0.8f);
          }

          // The ammunition slot's item id picks what RunBullet launches and is sent with the
          // multiplayer shot.
          string anItemId = anEquipment.GetSlotItemId(EquipmentSlot.Ammunition);
          bool isBullet = false;

          // These events only reveal the projectile on the view; no shot is fired.
          if (theEvent == "show_arrow" ||
              theEvent == "show_core")
          {
            if (mActorView != null)
            {
              mActorView.ShowArrow(true);
            }
          }

          // The launch origin is the body position plus the bone's world offset, with X mirrored
          // when the target is to the left. Body (5,0), ArrowBone (0.6,1.2): target at x=2 gives
          // (4.4,1.2), at x=8 gives (5.6,1.2). Without a view or bone no shot is fired.
          if (theEvent == "arrow_fly" &&
              mActorView != null &&
              mActorView.ArrowBone != null)
          {
            mActorView.ShowArrow(false);

            isBullet = true;
            if (aTargetPosition.x < aBodyPosition.x)
            {
              aBodyPosition += new Vector2(-mActorView.ArrowBone.worldX, mActorView.ArrowBone.worldY);
            }
            else
            {
              aBodyPosition += new Vector2(mActorView.ArrowBone.worldX, mActorView.ArrowBone.worldY);
            }
          }
          else if (theEvent == "core_fly" &&
                   mActorView != null &&
                   mActorView.CoreBone != null)
          {
            mActorView.ShowArrow(false);

            isBullet = true;
            if (aTargetPosition.x < aBodyPosition.x)
            {
              aBodyPosition += new Vector2(-mActorView.CoreBone.worldX, mActorView.CoreBone.worldY);
            }
            else
            {
              aBodyPosition += new Vector2(mActorView.CoreBone.worldX, mActorView.CoreBone.worldY);
            }
          }

          if (isBullet)
          {
            // In multiplayer only the behaviour whose actor is the session's own Player spawns the
            // bullet; other players' behaviours skip this block.
            if (!GM.IsMultiplayer() || mActor == Kernel.GameSession.Actors.Player)
            {
              var aBullet = Kernel.Bullets.RunBullet(anItemId, aBodyPosition, aTargetPosition, 0.0f);
              if (theEvent == "core_fly")
              {
                // A core shot plays "CoreFire" where the bullet stops; the delegate captures
                // aBullet to read that position.
                aBullet.StopEvent += delegate(BulletBehaviour behaviour)
                {
                  EffectPlayer aEffect = Kernel.Effects.CreateEffect("CoreFire");
                  if (aEffect != null)
                  {
                    aEffect.transform.position = aBullet.transform.position;
                    aEffect.Play();
                  }
                };
              }

              // The "GunFire" muzzle effect sits at the FireTorchBone offset, mirrored and turned
              // 180 degrees about Z when the target is left; the comparison uses aBodyPosition
              // already shifted by the CoreBone offset.
              if (theEvent == "core_fly")
              {
                EffectPlayer anEffect = Kernel.Effects.CreateEffect("GunFire");
                if (anEffect != null && mActorView != null)
                {
                  if (aTargetPosition.x < aBodyPosition.x)
                  {
                    anEffect.transform.position = (transform.position + new Vector3(-mActorView.FireTorchBone.worldX, mActorView.FireTorchBone.worldY, 0));
                    anEffect.transform.localRotation = Quaternion.AngleAxis(180, Vector3.forward);
                  }
                  else
                  {
                    anEffect.transform.position = (transform.position + new Vector3(mActorView.FireTorchBone.worldX, mActorView.FireTorchBone.worldY, 0));
                  }
                  anEffect.Play();
                }
              }

              // The same item id, origin and target are broadcast after the local bullet is
              // spawned.
              if (GM.IsMultiplayer())
              {
                Kernel.Multiplayers.RangedWeaponShot(anItemId, aBodyPosition, aTargetPosition);
              }
            }
          }
        }
      }
    }

    //-----------------------------------------------------------------------------
    public override bool OnGetHit(IHit theHit)
    {
      Hit aHit = theHit as Hit;
      // Returns false without calling the base when the player is busy or the hit is not a Hit.
      if (Kernel.GameSession.Actors.PlayerBusy || aHit == null)
      {
        return false;
      }

      base.OnGetHit(theHit);

      var aPlayer = Player;
      if (theHit.Entity != null)
      {
        // Turns the mover toward the attacker's X position.
        Mover.IsLookOnTarget(theHit.Entity.Position.x);
      }

      if (mController != null)
      {
        mController.OnGetHit(aHit);
      }

      // Kill reward: at zero HP in multiplayer, while still flagged Alive, from another player
      // with a valid id, the attacker gets Money * DeathCost / 100.
      if (aPlayer.Hp <= 0 &&
          GM.IsMultiplayer() && aPlayer.Alive && theHit.EntityType == EntityType.Player && theHit.EntityId != -1)
      {
        // Float math then a cast truncates toward zero: Money 257, DeathCost 15 gives 38.55, sent
        // as 38.
        int aMoneyWinf = (int)((aPlayer.Money * aPlayer.DeathCost) / 100.0f);
        Kernel.Multiplayers.SendEvent(MultiplayerEvent.PLAYER_ADD_MONEY, theHit.EntityId, aMoneyWinf);
      }

      return true;
    }

    //-----------------------------------------------------------------------------
    public override void OnDeath()
    {
      // mController and Animator are used without null checks here, so both must exist when
      // OnDeath runs.
      mController.StopEx();

      Animator.SetAnimation(ActorAnimator.AnimationId.deathEnd);

      DropArmor();

      Player aPlayer = Player;
      if (aPlayer != null)
      {
        aPlayer.SetDeathPenalty();
      }

      // Moves the body to sorting layer "Dynamic_3"; OnResuscitate sets it back to "Dynamic_1".
      Animator.SkeletonAnimation.GetComponent<Renderer>().sortingLayerName = "Dynamic_3";

      // Invoke finds the method by its name string, so renaming ReloadScene breaks this call
      // without a compile error.
      Invoke("ReloadScene", sTimeToReloadScene);
    }

    //-----------------------------------------------------------------------------
    public override void OnResuscitate()
    {
      if (Animator != null)
      {
        Animator.SetAnimation(ActorAnimator.AnimationId.recoveryBack);
        Animator.SkeletonAnimation.GetComponent<Renderer>().sortingLayerName = "Dynamic_1";
      }

      // RecoveryPlayer runs two seconds later, by name like ReloadScene, once the recovery
      // animation has started.
      Invoke("RecoveryPlayer", 2.0f);
    }

    //-----------------------------------------------------------------------------
    public override bool IsShieldActivated()
    {
      return Controller != null && Controller.ShieldActivated;
    }

    //-----------------------------------------------------------------------------
    private void InitializeController()
    {
      // The component lookup happens only while mController is null; later calls reuse the cached
      // controller but call Initialize on it again.
      if (mController == null)
      {
        mController = GetComponent<PlayerController>();
      }

      if (mController != null)
      {
        mController.Initialize(this);
        // mActor must be set here when a controller exists; a dead actor leaves the controller
        // stopped.
        if (mActor.Alive)
        {
          mController.StarEx();
        }
        else
        {
          mController.StopEx();
        }
      }
    }

    //-----------------------------------------------------------------------------
    public void StopController()
    {
      if (mController != null)
      {
        mController.StopEx();
      }
    }

    //-----------------------------------------------------------------------------
    public void StartController()
    {
      if (mController != null)
      {
        mController.StarEx();
      }
    }

    //-----------------------------------------------------------------------------
    private void ReloadScene()
    {
      Kernel.GameSession.Actors.ReloadPlayerScene();
    }

    //-----------------------------------------------------------------------------
    private void RecoveryPlayer()
    {
      // Sets the body non-kinematic, enables the collider and refreshes the view before input
      // starts again.
      if (GetComponent<Rigidbody2D>() != null)
      {
        GetComponent<Rigidbody2D>().isKinematic = false;
      }

      if (GetComponent<Collider2D>() != null)
      {
        GetComponent<Collider2D>().enabled = true;
      }

      if (mActorView != null)
      {
        mActorView.InvalidateState();
      }

      StartController();
    }

    //-----------------------------------------------------------------------------
    public bool ProvideAmmunition()
    {
      // Equipment is asked first; if it cannot supply ammunition, a hint for the active weapon
      // (core for Gun, arrow for Bow) is shown and false is returned, as it is with no actor.
      if (mActor != null)
      {
        if (mActor.Equipment.ProvideAmmunition())
        {
          return true;
        }

        Weapon aWeapon = mActor.GetActiveWeapon();
        if (aWeapon != null)
        {
          if (aWeapon.Type == WeaponType.Gun)
          {
            FlyMsgTextId(Kernel.Config.GameLog.PlayerMustUseCore.MessageId);
          }
          else if (aWeapon.Type == WeaponType.Bow)
          {
            FlyMsgTextId(Kernel.Config.GameLog.PlayerMustUseArrow.MessageId);
          }
        }
      }

      return false;
    }

    //-----------------------------------------------------------------------------
    public bool ProvideShield()
    {
      // False when there is no actor.
      return mActor != null && mActor.Armors.ProvideShield();
    }

    //-----------------------------------------------------------------------------
    public void ControllerFixedState(PlayerController.State theState)
    {
      // Entering Sitting starts the effect named by GameBalance; ControllerResetState stops the
      // same name when Sitting ends.
      if (mActor != null && theState == PlayerController.State.Sitting && GameBalance != null)
      {
        mActor.Effects.StartEffect(GameBalance.Different.ThroneEffectName, null);
      }
    }

    //-----------------------------------------------------------------------------
    public void ControllerResetState(PlayerController.State theState)
    {
      if (mActor != null && theState == PlayerController.State.Sitting && GameBalance != null)
      {
        mActor.Effects.StopEffects(GameBalance.Different.ThroneEffectName);
      }
    }
  }
}
