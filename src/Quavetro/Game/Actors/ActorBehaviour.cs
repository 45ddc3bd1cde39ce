/*
 * Connects an Actor model to its Unity scene object. Awake pulls shared services from the
 * container, and Initialize must then be called to bind the actor, find child components
 * (skeleton, view, animator, mover, hp owner) and subscribe to the actor's events. Status events
 * keep four looping visual effects in step with the actor's flags. Satiety and durability events
 * raise floating messages. The drop and add methods turn item ids and packs into inventory
 * entries, loot, traps or creatures in the session. OnDestroy removes the same subscriptions that
 * Initialize added, using the same null checks.
 */
using DG.Tweening;
using Engine;
using Attributes = Engine.Attributes;
using TagHandler = Engine.Common.TagProccessor.TagHandler;
using Engine.Localization;
using Quavetro.Game.Audio;
using Quavetro.Game.Base;
using Quavetro.Game.Bot;
using Quavetro.Game.Configs;
using Quavetro.Game.Effects;
using Quavetro.Game.FlyingTexts;
using Quavetro.Game.Inventories;
using Quavetro.Game.Items;
using Quavetro.Game.Packs;
using Quavetro.Game.Rpgs;
using Quavetro.Game.Session;
using Quavetro.Game.Settings;
using Quavetro.Game.UI.Forms;
using Quavetro.Game.Utils;
using Spine;
using Spine.Unity;
using System;
using UnityEngine;
using UnityEngine.Serialization;
using Entity = Quavetro.Game.Rpgs.Entity;
using Variable = Quavetro.Game.Rpgs.Variable;

namespace Quavetro.Game.Actors {
  public class ActorBehaviour : MonoBehaviour {

    /// <summary>
    /// Played once per hit in OnGetHit, with an angle range that depends on which side the attacker
    /// stands.
    /// </summary>
    [SerializeField]
    [Attributes.FieldName("Hit Effect")]
    protected EffectSource mHitEffect;

    /// <summary>
    /// This and the three effect sources below loop while the matching actor flag is set;
    /// UpdateEffectsState starts and stops them.
    /// </summary>
    [SerializeField]
    [Attributes.FieldName("Stun Effect")]
    protected EffectSource mStunEffect;

    [SerializeField]
    [Attributes.FieldName("Bleed Effect")]
    protected EffectSource mBleedEffect;

    [SerializeField]
    [Attributes.FieldName("Poison Effect")]
    protected EffectSource mPoisonEffect;

    [SerializeField]
    [Attributes.FieldName("Burning Effect")]
    protected EffectSource mBurningEffect;

    /// <summary>
    /// FormerlySerializedAs keeps values saved under the old field name mFlyingText when existing
    /// scenes and prefabs load.
    /// </summary>
    [SerializeField]
    [FormerlySerializedAs("mFlyingText")]
    [Attributes.FieldName("Msg Flying Text")]
    protected FlyingTextSource mMsgFlyingText;  // for message
    
    [SerializeField]
    [Attributes.FieldName("Hit Flying Text")]
    protected FlyingTextSource mHitFlyingText;  // for hit

    [SerializeField]
    [Attributes.FieldName("Effect Flying Text")]
    protected FlyingTextSource mEffectFlyingText;  // for effect state

    /// <summary>
    /// Satiety ratio seen at the previous Satiety change; OnVariableChanged compares against it so
    /// each threshold message shows only when the ratio crosses it downwards.
    /// </summary>
    protected float mPrevSatietyRatio;

    protected SkeletonAnimation mSkeletonAnimation;
    protected HpOwner mHpOwner;
    protected Actor mActor;
    protected ActorView mActorView;
    protected ActorAnimator mAnimator;
    protected ActorMover mMover;

    public ActorView ActorView { get { return mActorView; } }
    public Actor Actor { get { return mActor; } }
    public Equipment Equipment { get { return mActor != null ? mActor.Equipment : null; } }
    public SkeletonAnimation SkeletonAnimation { get { return mSkeletonAnimation; } }
    public HpOwner HealthOwner { get { return mHpOwner; } }
    public ActorAnimator Animator { get { return mAnimator; } }
    public ActorMover Mover { get { return mMover; } }
    /// <summary>
    /// Reads and writes go through the actor. With no actor the getter returns zero and the setter
    /// does nothing.
    /// </summary>
    public Vector2 Position { get { return mActor != null ? mActor.Position : Vector2.zero; } set { if (mActor != null) mActor.Position = value; } }
    public int Hp { get { return mActor != null ? mActor.Hp : 0; } }
    public bool Dead { get { return mActor != null && mActor.Dead; } }
    public bool Dying { get { return mActor != null && mActor.Dying; } }
    public float AttackDistance { get { return mActor != null ? mActor.AttackDistance : 1f; } }
    /// <summary>
    /// An AnimSpeed of 0 is treated as unset: 0 gives 1, while 1.5 stays 1.5. Reads mActor.Data
    /// directly, so it needs an actor bound by Initialize.
    /// </summary>
    public float AnimationTimeScale { get { var anim = mActor.Data.AnimSpeed; return anim.Equals(0) ? 1 : anim; } }

    public IGameSession GameSession { get; private set; }
    public GameBalance GameBalance { get; private set; }
    protected ILocalization Localization { get; private set; }
    protected RawActionStatistic RawStatistic { get; private set; }
    protected SoundManager SoundManager { get; private set; }
    protected Config Config { get; private set; }

    /// <summary>
    /// Services resolved here are used later by Initialize, the hit and drop methods and the
    /// message handlers.
    /// </summary>
    protected virtual void Awake() {
      GameSession = DContainer.Resolve<IGameSession>();
      GameBalance = DContainer.Resolve<GameBalance>();
      Localization = DContainer.Resolve<ILocalization>();
      RawStatistic = DContainer.Resolve<RawActionStatistic>();
      SoundManager = DContainer.Resolve<SoundManager>();
      Config = DContainer.Resolve<Config>();
    }

    /// <summary>
    /// Clears references and detaches from the actor so it stops invoking handlers on this
    /// destroyed component; SetBehaviour(null) undoes the link made in Initialize.
    /// </summary>
    protected virtual void OnDestroy() {

      GameBalance = null;
      GameSession = null;
      Localization = null;

      mSkeletonAnimation = null;
      mMover = null;
      mHpOwner = null;
      mAnimator = null;

      if (mActor != null) {

        mActor.SetBehaviour(null);

        mActor.StunningStartEvent -= OnStunningStartEvent;
        mActor.StunningStopEvent -= OnStunningStopEvent;

        mActor.BleedStartEvent -= OnBleedStartEvent;
        mActor.BleedStopEvent -= OnBleedStopEvent;

        mActor.PoisonStartEvent -= OnPoisonStartEvent;
        mActor.PoisonStopEvent -= OnPoisonStopEvent;

        mActor.BurningStartEvent -= OnBurningStartEvent;
        mActor.BurningStopEvent -= OnBurningStopEvent;

        mActor.VariableChangeEvent -= OnVariableChanged;

        if (mActor.Inventory?.Equipment != null)
          mActor.Inventory.Equipment.DurabilityChangeEvent -= OnEquipmentDurabilityChanged;

        if (mActor.Inventory?.Armors != null)
          mActor.Inventory.Armors.DurabilityChangeEvent -= OnArmorsDurabilityChanged;

        mActor = null;
      }

      // The view is disposed here, and its reference cleared whether or not it existed.
      if (mActorView != null) mActorView.Dispose();
      mActorView = null;
    }

    /// <summary>
    /// Enabling resyncs the effects so the ones the actor's current state calls for start again;
    /// disabling stops any that are running.
    /// </summary>
    protected void OnEnable() {
      UpdateEffectsState();
    }

    protected void OnDisable() {
      UpdateEffectsState();
    }

    /// <summary>
    /// With a null actor the child components are still looked up, but no actor is bound or
    /// subscribed, and the accessor properties fall back to their defaults.
    /// </summary>
    public virtual void Initialize(Actor theActor) {

      if (theActor != null) {

        mActor = theActor;

        // Seeds the previous ratio from the actor so the first Satiety change compares against the
        // real starting value rather than 0.
        mPrevSatietyRatio = mActor.SatietyRatio;

        // Grounding comes before CommitPosition, so the position committed is already the grounded
        // one.
        PlaceOnGround();

        mActor.SetBehaviour(this);
        mActor.CommitPosition();

        mActor.StunningStartEvent += OnStunningStartEvent;
        mActor.StunningStopEvent += OnStunningStopEvent;

        mActor.BleedStartEvent += OnBleedStartEvent;
        mActor.BleedStopEvent += OnBleedStopEvent;

        mActor.PoisonStartEvent += OnPoisonStartEvent;
        mActor.PoisonStopEvent += OnPoisonStopEvent;

        mActor.BurningStartEvent += OnBurningStartEvent;
        mActor.BurningStopEvent += OnBurningStopEvent;

        mActor.VariableChangeEvent += OnVariableChanged;

        if (mActor.Inventory?.Equipment != null)
          mActor.Inventory.Equipment.DurabilityChangeEvent += OnEquipmentDurabilityChanged;

        if (mActor.Inventory?.Armors != null)
          mActor.Inventory.Armors.DurabilityChangeEvent += OnArmorsDurabilityChanged;
      }

      mSkeletonAnimation = GetComponentInChildren<SkeletonAnimation>();

      mActorView = GetComponentInChildren<ActorView>();
      if (mActorView != null)
        mActorView.Actor = mActor;

      mAnimator = GetComponent<ActorAnimator>();
      if (mAnimator != null)
        mAnimator.Initialize(this);

      mMover = GetComponent<ActorMover>();
      if (mMover != null) {
        // Casts straight down from the transform against the Ground layer with unlimited distance
        // and sets the mover 0.1 above the hit point; if nothing is hit, the mover keeps its
        // position.
        var hit = Physics2D.Raycast(new Vector2(transform.position.x, transform.position.y), -Vector2.up, float.MaxValue, LayerMask.GetMask(new string[1] { "Ground" }));
        if (hit.collider != null)
          mMover.SetPosition(new Vector2(hit.point.x, hit.point.y + 0.1f));
      }

      mHpOwner = GetComponent<HpOwner>();
      if ((mHpOwner != null) && (mActor != null))
        mHpOwner.Initilize(mActor);

      // OnEnable also calls this, but the effects only respond once mActor is set, so it runs
      // again here after binding.
      UpdateEffectsState();

      // Hp reads 0 when there is no actor too, so an actor-less initialization with an animator
      // also shows the final death pose.
      if (Hp <= 0 && Animator != null) {
        Animator.SetAnimation(ActorAnimator.AnimationId.deathEnd, false, 1);
        Animator.SkeletonAnimation.GetComponent<Renderer>().sortingLayerName = "Dynamic_3"; // draw over other bodies
      }
    }

    /// <summary>
    /// Shows the damage number (yellow when critical, white otherwise), plays the hit effect and
    /// names any newly added status effect. The base version always returns true.
    /// </summary>
    public virtual bool OnGetHit(IHit hit) {

      if (hit.Damage > 0 && mHitFlyingText != null)
        mHitFlyingText.FlyText(hit.Damage.ToString(), hit.IsCritical ? Color.yellow : Color.white);

      if (mHitEffect != null && hit.Entity != null && mActor != null) {
        // When the attacker's x is greater than the actor's, the angle is drawn from 135 to 225;
        // otherwise it is drawn from -45 to 45.
        mHitEffect.Play(hit.Entity.Position.x > mActor.Position.x ? UnityEngine.Random.Range(135f, 225f) : UnityEngine.Random.Range(-45f, 45f));
      }

      if (hit.IsEffectAdded && hit.EffectType != EffectType.None && mEffectFlyingText != null) {
        // An effect type not listed in the switch leaves the text empty, and that empty text is
        // still passed to FlyTextId.
        var txt = string.Empty;
        switch (hit.EffectType) {
          case EffectType.Bleed: txt = Config.Localization.BleedEffect; break;
          case EffectType.Burning: txt = Config.Localization.BurningEffect; break;
          case EffectType.Poison: txt = Config.Localization.PoisonEffect; break;
          case EffectType.Stunning: txt = Config.Localization.StunnedEffect; break;
        }
        mEffectFlyingText.FlyTextId(txt, Color.white);
      }

      return true;
    }

    /// <summary>
    /// The base versions of these hooks do nothing and report no active shield.
    /// </summary>
    public virtual void OnDeath() { }

    public virtual void OnResuscitate() { }

    public virtual bool IsShieldActivated() { return false; }

    public bool IsLookOn(Entity thEntity) {
      if (thEntity == null) return false;
      // Uses the mover found in Initialize.
      return mMover.IsLookOnTarget(thEntity.Position.x);
    }

    public void PlaceOnGround() {

      if (mActor == null)
        return;

      // The ray starts one unit above the actor, so ground level with or slightly above its feet
      // is still hit. The result is then lifted 0.1.
      var hit = Physics2D.Raycast(mActor.Position + Vector2.up, -Vector2.up, float.MaxValue, LayerMask.GetMask(new string[1] { "Ground" }));
      if (hit.collider != null)
        mActor.Position = hit.point + new Vector2(0, 0.1f);
    }

    /// <summary>
    /// Repeats item_count times: takes an armor type from the list with GetOne, empties that slot
    /// and drops its pack as loot near the actor. An empty slot drops nothing on that pass, so
    /// fewer than item_count pieces may fall.
    /// </summary>
    protected void DropArmor(int item_count = 1) {

      // The switch below maps each type to a fixed storage slot: Hemlet to 0 through Leggings to
      // 6. Shield maps to 7 but is not in this list.
      ArmorType[] all_armor = new ArmorType[] { 
        ArmorType.Hemlet,
        ArmorType.Scapular,
        ArmorType.Breasplate,
        ArmorType.Belt,
        ArmorType.Bracers,
        ArmorType.Cuisse,
        ArmorType.Leggings
      };

      var actor = Actor;

      for (var i = 0; i < item_count; ++i) {

        var type = all_armor.GetOne();

        Storages.Cell e = null;
        switch (type) {
          case ArmorType.Hemlet: e = actor.Armors.Storage[0]; break;
          case ArmorType.Scapular: e = actor.Armors.Storage[1]; break;
          case ArmorType.Breasplate: e = actor.Armors.Storage[2]; break;
          case ArmorType.Belt: e = actor.Armors.Storage[3]; break;
          case ArmorType.Bracers: e = actor.Armors.Storage[4]; break;
          case ArmorType.Cuisse: e = actor.Armors.Storage[5]; break;
          case ArmorType.Leggings: e = actor.Armors.Storage[6]; break;
          case ArmorType.Shield: e = actor.Armors.Storage[7]; break;
        }

        if (e?.Pack != null) {

          var pack = e.Pack;
          // AddRef before RemovePack and ReleaseRef after the drop bracket the period in which the
          // pack sits in no cell.
          pack.AddRef();

          e.RemovePack();

          // In multiplayer the removal is broadcast with the armor type as an int. A bot is sent
          // with its index in the session bot list, and skipped if that index is not found; any
          // other behaviour sends SET_AMMUNITION.
          if (GM.IsMultiplayer()) {

            var botbeh = this as BotBehaviour;
            if (botbeh != null) {

              var bot_index = GameSession.Actors.Bots.IndexOf(botbeh.Bot);
              if (bot_index != -1)
                Kernel.Multiplayers.SendEvent(MultiplayerEvent.SET_BOT_AMMUNITION, (int)type, bot_index);

            } else
              Kernel.Multiplayers.SendEvent(MultiplayerEvent.SET_AMMUNITION, (int)type);
          }

          // The armor lands within 0.3 of the actor's x, unlike the 1 to 3 unit offset used by
          // DropLoot.
          var position = transform.position;
          position.x += UnityEngine.Random.Range(-0.3f, 0.3f);

          GameSession.Loots.Drop(actor.Location, pack, position);
          pack.ReleaseRef();
        }
      }
    }

    /// <summary>
    /// Returns false when there is no session or when the pack cannot be created; otherwise returns
    /// the result of Drop, with the pack referenced for the duration.
    /// </summary>
    public bool DropItem(string theItemId, int theItemCount = 1) {

      if (GameSession == null)
        return false;

      var pack = GameSession.Packs.Create(theItemId, theItemCount);
      if (pack == null)
        return false;

      pack.AddRef();
      var success = Drop(pack);
      pack.ReleaseRef();

      return success;
    }

    /// <summary>
    /// A null or empty pack returns false. Otherwise the pack is routed by item type: traps are
    /// placed, creatures are released, and everything else becomes loot.
    /// </summary>
    public bool Drop(Pack thePack) {

      if (thePack == null || thePack.ItemCount <= 0)
        return false;

      switch (thePack.Type) {
        case ItemType.Trap: return PlaceTrap(thePack);
        case ItemType.Creature: return ReleaseCreature(thePack);
        default: return DropLoot(thePack);
      }
    }

    public bool DropLoot(Pack thePack) {
      
      var actor = Actor;
      if (actor == null)
        return false;

      SoundManager.Play("item_drop");

      // The offset side follows the sign of localScale.x: a negative scale adds 1 to 3 to x, and
      // any other scale subtracts it. At x = 10 with scale -1, the loot lands between 11 and 13.
      var position = transform.position;
      if (transform.localScale.x < 0) position.x += UnityEngine.Random.Range(1f, 3f);
      else position.x -= UnityEngine.Random.Range(1f, 3f);

      GameSession.Loots.Drop(actor.Location, thePack, position);
      return true;
    }

    /// <summary>
    /// Uses the same offset rule as DropLoot, and the actor decides whether the trap is placed.
    /// </summary>
    public bool PlaceTrap(Pack thePack) {
      
      SoundManager.Play("item_drop");

      var position = transform.position;
      if (transform.localScale.x < 0) position.x += UnityEngine.Random.Range(1f, 3f);
      else position.x -= UnityEngine.Random.Range(1f, 3f);

      return mActor.PlaceTrap(thePack, position);
    }

    public bool ReleaseCreature(Pack thePack) {
      
      var position = transform.position;
      if (transform.localScale.x < 0) position.x += UnityEngine.Random.Range(1f, 3f);
      else position.x -= UnityEngine.Random.Range(1f, 3f);

      return mActor.ReleaseCreature(thePack, position);
    }

    /// <summary>
    /// Each pair is added or dropped on its own; the individual results are ignored and the method
    /// always returns true.
    /// </summary>
    public bool AddOrDrop(ItemSet theItemSet) {

      foreach (var pair in theItemSet)
        AddItemOrDrop(pair.ItemId, pair.ItemCount);

      return true;
    }

    /// <summary>
    /// add to inventory or drop to location
    /// </summary>
    public bool AddItemOrDrop(string theItemId, int theItemCount = 1) {

      var actor = Actor;
      if (actor == null) return false;

      var pack = GameSession.Packs.Create(theItemId, theItemCount);
      if (pack == null) return false;

      pack.AddRef();
      // Only a positive count from AddOrDropPack updates achievements and logs the item. The
      // method returns true even when that count is 0.
      var added = actor.AddOrDropPack(pack);
      if (added > 0) {

        CheckAchievments(theItemId, added);
        GameForm.LogItemAdded(theItemId, added, true);
      }
      pack.ReleaseRef();

      return true;
    }

    /// <summary>
    /// A Pet item adds 1 to ID_6008 whatever the count. Item "ID_36" adds the count to ID_6029 and
    /// to GoldCollected. Resource items add the count to ResourcesCollected. In multiplayer, each
    /// stat change is mirrored to the session's multiplayer stats.
    /// </summary>
    private void CheckAchievments(string theItemId, int theItemCount) {

      var item = GameBalance.Items.Get(theItemId);
      if (item == null) return;

      if (item.Type == ItemType.Pet)
        GameSession.Statistics.AddAchievment(mActor, AchievmentType.ID_6008, 1);

      if (item.Id == "ID_36") {
        GameSession.Statistics.AddAchievment(mActor, AchievmentType.ID_6029, theItemCount);

        var stat = mActor.Statistic;
        if (stat != null) {

          stat.AddStat(Statistics.ActorStatistic.StatId.GoldCollected, theItemCount);

          if (GameSession.IsMultiplayer)
            GameSession.Multiplayer.AddPlayerStat(stat, Statistics.ActorStatistic.StatId.GoldCollected, theItemCount);
        }
      }

      if (item.Type == ItemType.Resource) {
        var stat = mActor.Statistic;
        if (stat != null) {

          stat.AddStat(Statistics.ActorStatistic.StatId.ResourcesCollected, theItemCount);

          if (GameSession.IsMultiplayer)
            GameSession.Multiplayer.AddPlayerStat(stat, Statistics.ActorStatistic.StatId.ResourcesCollected, theItemCount);
        }
      }
    }

    /// <summary>
    /// For each effect, while active and enabled, it plays when the actor's flag is on and the
    /// effect is idle, and stops when the flag is off and the effect is running; while inactive,
    /// any running effect stops. A missing source or actor skips that effect.
    /// </summary>
    public void UpdateEffectsState() {

      if (mStunEffect != null && mActor != null) {

        // The stun block uses two separate ifs rather than else-if, which gives the same result
        // because the two conditions exclude each other.
        if (isActiveAndEnabled && mStunEffect.IsRun != mActor.IsStunned) {

          if (mActor.IsStunned && !mStunEffect.IsRun) {
            mStunEffect.Play();

          } else if (!mActor.IsStunned && mStunEffect.IsRun) {
            mStunEffect.Stop();
          }
        }

        if (!isActiveAndEnabled && mStunEffect.IsRun) {
          mStunEffect.Stop();
        }
      }

      if (mBleedEffect != null && mActor != null) {

        if (isActiveAndEnabled && mBleedEffect.IsRun != mActor.IsBleeding) {

          if (mActor.IsBleeding && !mBleedEffect.IsRun && isActiveAndEnabled) {
            mBleedEffect.Play();

          } else if (!mActor.IsBleeding && mBleedEffect.IsRun) {
            mBleedEffect.Stop();
          }
        } else if (!isActiveAndEnabled && mBleedEffect.IsRun) {
          mBleedEffect.Stop();
        }
      }

      if (mPoisonEffect != null && mActor != null) {

        if (isActiveAndEnabled && mPoisonEffect.IsRun != mActor.IsPoisoned) {

          if (mActor.IsPoisoned && !mPoisonEffect.IsRun && isActiveAndEnabled) {
            mPoisonEffect.Play();

          } else if (!mActor.IsPoisoned && mPoisonEffect.IsRun) {
            mPoisonEffect.Stop();
          }
          
        } else if (!isActiveAndEnabled && mPoisonEffect.IsRun) {
          mPoisonEffect.Stop();
        }
      }

      if (mBurningEffect != null && mActor != null) {

        if (isActiveAndEnabled && mBurningEffect.IsRun != mActor.IsBurning) {

          if (mActor.IsBurning && !mBurningEffect.IsRun && isActiveAndEnabled) {
            mBurningEffect.Play();

          } else if (!mActor.IsBurning && mBurningEffect.IsRun) {
            mBurningEffect.Stop();
          }
          
        } else if (!isActiveAndEnabled && mBurningEffect.IsRun) {
          mBurningEffect.Stop();
        }
      }
    }

    /// <summary>
    /// Each of the eight start and stop handlers resyncs all four effects, not only the one whose
    /// state changed.
    /// </summary>
    private void OnStunningStartEvent(Entity theEntity) {
      UpdateEffectsState();
    }

    private void OnStunningStopEvent(Entity theEntity) {
      UpdateEffectsState();
    }

    private void OnBleedStartEvent(Entity theEntity) {
      UpdateEffectsState();
    }

    private void OnBleedStopEvent(Entity theentity) {
      UpdateEffectsState();
    }

    private void OnPoisonStartEvent(Entity theEntity) {
      UpdateEffectsState();
    }

    private void OnPoisonStopEvent(Entity theEntity) {
      UpdateEffectsState();
    }

    private void OnBurningStartEvent(Entity theEntity) {
      UpdateEffectsState();
    }

    private void OnBurningStopEvent(Entity theEntity) {
      UpdateEffectsState();
    }

    /// <summary>
    /// Only Satiety changes are handled; other variable types fall through the switch.
    /// </summary>
    private void OnVariableChanged(Entity theEntity, Variable theVariable) {

      switch (theVariable.Type) {

        case VariableType.Satiety: {

          // The 25% threshold is checked first, so a drop from 0.6 to 0.2 shows only the 25%
          // message. Because the stored ratio is updated on every change, each message fires once
          // per downward crossing.
          if (mActor.SatietyRatio <= 0.25f && mPrevSatietyRatio > 0.25f) {
            FlyMsgTextId(Config.Localization.SatietyLess25Percent);

          } else if (mActor.SatietyRatio <= 0.5f && mPrevSatietyRatio > 0.5f) {
            FlyMsgTextId(Config.Localization.SatietyLess50Percent);
          }

          mPrevSatietyRatio = mActor.SatietyRatio;

        }
        break;
      }
    }

    private void OnEquipmentDurabilityChanged(Equipment theEquipment, Storages.Cell theCell, int thePrevDurability) {

      // Example: a previous durability of 25 with a maximum of 100 gives 0.25, so a new ratio of
      // 0.2 or less shows the warning. A drop from 30 to 0 fires both the warning and the broken
      // message.
      var prev_dur = (float)thePrevDurability / theCell.PackDurabilityMax;
      if (prev_dur > 0.2f && theCell.PackDurabilityRatio <= 0.2f) {
        FlyMsgTextId(Config.Localization.ItemDurabilityLess20Percent, theCell.Item.TagHandler);
      }

      if (thePrevDurability > 0 && theCell.PackDurability <= 0) {
        FlyMsgTextId(Config.Localization.ItemBroken, theCell.Item.TagHandler);
      }
    }

    private void OnArmorsDurabilityChanged(Armors theArmors, Storages.Cell theCell, int thePrevDurability) {

      // Uses the same 20% warning and broken checks as the equipment handler, applied to armor
      // slots.
      var prev_dur = (float)thePrevDurability / theCell.PackDurabilityMax;
      if (prev_dur > 0.2f && theCell.PackDurabilityRatio <= 0.2f) {
        FlyMsgTextId(Config.Localization.ItemDurabilityLess20Percent, theCell.Item.TagHandler);
      }

      if (thePrevDurability > 0 && theCell.PackDurability <= 0) {
        FlyMsgTextId(Config.Localization.ItemBroken, theCell.Item.TagHandler);
      }
    }

    /// <summary>
    /// Defaults the message color to white.
    /// </summary>
    public void FlyMsgTextId(string theTextId, TagHandler theTagHandler = null) {
      FlyMsgTextId(theTextId, Color.white, theTagHandler);
    }

    /// <summary>
    /// Does nothing when no message flying text source is assigned.
    /// </summary>
    public void FlyMsgTextId(string theTextId, Color theColor, TagHandler theTagHandler = null) {
      if (mMsgFlyingText != null)
        mMsgFlyingText.FlyTextId(theTextId, theColor, theTagHandler);
    }
  }
}
