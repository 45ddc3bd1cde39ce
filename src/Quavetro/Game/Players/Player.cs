/*
 * Player is the Actor subclass whose constructor sets ActorType.Player. It adds a pause flag, a
 * start anchor, armor wear that favours the shield, satiety and weapon wear after hits, kill
 * statistics, and a reward flag. Each tick OnQuant calls UpdateReward, which asks CheckReward
 * about the team journal and raises RewardChangeEvent only when the flag flips. Die starts a
 * death-penalty effect, Resuscitate starts an invulnerability effect, and GetHit rejects hits
 * while that effect is running. Expose resets per-use fields for reuse from the queue, while
 * Dispose also drops the Soul object and the reward subscribers.
 */
using UnityEngine;
using Quavetro.Game.Actors;
using Quavetro.Game.Settings;
using Quavetro.Game.Effects;
using Quavetro.Game.Rpgs;
using Quavetro.Game.Statistics;
using Quavetro.Game.Inventories;
using Actor = Quavetro.Game.Actors.Actor;
using Entity = Quavetro.Game.Rpgs.Entity;

namespace Quavetro.Game.Players
{
    /// <summary>
    /// GameObject wrapper for actor's instance.
    /// </summary>
    public class Player : Actor
    {
        /// <summary>
        /// Provides animation of ghost of the player when official died.
        /// </summary>
        public GameObject Soul;
        
        /// <summary>
        /// Indicates that player should not controls.
        /// </summary>
        public bool IsPause;

        /// <summary>
        /// Anchor used for placement; it starts at None and Expose puts it back to None.
        /// </summary>
        private LocationAnchor mStartAnchor = LocationAnchor.None;
        
        public enum LocationAnchor
        {
            None     = 0,
            Save     = 1,
            Portal   = 2,
            Left     = 3,
            Right    = 4,
            Center   = 5,
        }
		
        public LocationAnchor StartAnchor {
            get {
                return mStartAnchor;
            }
            set {
                mStartAnchor = value;
            }
        }

		/// <summary>
		/// Null when mBehaviour is missing or is not a PlayerBehaviour, because the as cast yields
		/// null instead of throwing; Controller and GetBehaviour pass that null on.
		/// </summary>
		public PlayerBehaviour Behaviour {
			get {
				return mBehaviour as PlayerBehaviour;
			}
		}

        public PlayerController Controller {
            get {
                return (Behaviour != null) ? Behaviour.Controller : null;
            }
        }

        /// <summary>
        /// Null when the player has no Team; CheckReward treats that as no reward.
        /// </summary>
        public Game.Journals.Journal TeamJournal {
            get
            {
                return Team != null ? Team.Journal : null;
            }
        }

        private bool mIsRewardAvailable;
        /// <summary>
        /// Indicates that Player has task to complete choosing check-point.
        /// </summary>
        public bool IsRewardAvailable
        {
            get { return mIsRewardAvailable; }
        }

        /// <summary>
        /// Private backing delegate for RewardChangeEvent, so the add accessor controls
        /// subscription; only Dispose clears it, so handlers stay subscribed through Expose.
        /// </summary>
        private Game.Actors.Actor.EventHandler mRewardChangeEvent;

        /// <summary>
        /// The of the reward change available.
        /// </summary>
        public event Game.Actors.Actor.EventHandler RewardChangeEvent
        {
            add
            {
                // Removing before adding makes subscription idempotent: a handler added twice is
                // still called once per change, and a single remove fully unsubscribes it.
                mRewardChangeEvent -= value;
                mRewardChangeEvent += value;
            }
            remove
            {
                mRewardChangeEvent -= value;
            }
        }

        /// <summary>
        /// Maximum move distance for arrival state of playerController.
        /// </summary>
        public const float ActivationRange = 15f;

	    public Player()
	    {
	        mActorType = Game.Actors.ActorType.Player;
	    }

	    public string InvulEffect
	    {
	        get
	        {
                // With no GameBalance loaded the effect name is an empty string; GetHit counts and
                // Resuscitate starts whatever name this returns.
                return GameBalance != null ? GameBalance.Different.InvulAfterDeathEffect : string.Empty;
	        }
        }

        /// <summary>
        /// Clears the internal data before returning to the queue.
        /// </summary>
        public override void Expose()
        {
            // Base clean-up runs first, then the Player-only fields are reset so a reused instance
            // starts unpaused, with no anchor and no pending reward; reward subscribers are not
            // touched here.
            base.Expose();
            mStartAnchor = LocationAnchor.None;
            IsPause      = false;
            mIsRewardAvailable = false;
        }

        public override void Dispose()
        {
            // Releases the Soul reference and every reward subscriber before the base teardown.
            Soul = null;
            mRewardChangeEvent = null;
            base.Dispose();
        }

        /// <summary>
        /// Updates actor in the current location.
        /// </summary>
        /// <param name="theDelta">Seconds passed since last on quant.</param>
        protected override void OnQuant(float theDelta)
        {
            // The reward is evaluated on every tick after the base update; UpdateReward only
            // notifies listeners when the result changes.
            base.OnQuant(theDelta);            
            UpdateReward();
        }
        
        /// <summary>
        /// Force character's death state.
        /// </summary>
	    /// <returns><c>true</c>, if action was make, <c>false</c> otherwise.</returns>
        public override bool Die()
        {
            // When the base refuses the death, no penalty effect starts and false is returned.
            if (!base.Die()) {
                return false;
            }

            // The penalty effect name comes from GameBalance; without one, an empty name is passed
            // to StartEffect.
            var penalty = GameBalance != null ? GameBalance.Different.DeathPenaltyEffectName : string.Empty;
            mEffects.StartEffect(penalty);

            return true;
        }

        public override Hit PrepareHit(Hit theHit, Entity theTarget)
        {
            var hit = base.PrepareHit(theHit, theTarget);

            // player in multiplayer should get id special way
            if (GameSession.Actors.Player == this) {
                // Only the session's own player rewrites EntityId; other Player instances keep the
                // id the base PrepareHit produced. Multiplayer takes the id from the multiplayer
                // module, while single player uses 0.
                if (GameSession.IsMultiplayer) {
                    hit.EntityId = Kernel.Multiplayers.GetNetworkID();
                }
                else {
                    hit.EntityId = 0;
                }
            }

            return hit;
        }

        public override bool GetHit(IHit theHit)
        {
            // While any invulnerability effect started by Resuscitate is running, the hit is
            // rejected before the base applies it, so there is no damage and no armor wear.
            if (mEffects.GetEffectCount(InvulEffect) > 0) {
                return false;
            }
            
			// Armor wear below applies only to hits the base accepted.
			if (!base.GetHit(theHit)) {
			    return false;
			}

			if(Inventory != null && Inventory.Armors != null) {
				
				// A successful Frugality roll spares all armor from wear on this hit.
				if(!mCharacteristics.IsChance(CharacteristicType.Frugality)) {

                    // The shield pack takes the wear when a shield is available and the
                    // PlayerBehaviour has it enabled; otherwise a random armor slot is searched.
                    Packs.Pack pack = null;

                    // shield for player is a special way

					if(IsShieldAvailable() && Behaviour != null && Behaviour.ShieldEnabled) {
                        pack = Inventory.Armors.GetPack(ArmorSlot.Shield);
					}
					else {
                        // Starts at a random slot in 0..6 (the int form of Random.Range excludes
                        // the upper bound) and walks forward with wraparound until it finds a
                        // Breakable pack. Example: from slot 5 with nothing breakable it probes 6,
                        // 0, 1, 2, 3, 4 and then 5 again, seven extra probes at most; if none is
                        // breakable, the check below fails and nothing wears.
                        const int slotCount = 7;
						var slot = Random.Range(0, slotCount);
	                    pack = Inventory.Armors.GetPack(slot);
                        var count = 0;
	                    while ((pack == null || pack.DurabilityType != DurabilityType.Breakable) && count++ < slotCount) {
		                    pack = Inventory.Armors.GetPack((slot + count) % slotCount);
	                    }
					}
                
					// Only Breakable packs lose durability, one point per accepted hit.
					if (pack != null && pack.DurabilityType == DurabilityType.Breakable) {
						pack.Durability--;
					}
				}
			}

			return true;
		}

        public override void AfterHitAction(IHit theHit, Entity theEntity)
        {
            // The active weapon is read once here and used for satiety, weapon wear and the ranged
            // achievement below.
            var weapon = GetActiveWeapon();
                        
            // before hit by owner
            if (GameSession.Actors.Player == this) {
            
                // handle satiety
                if (weapon != null) {
                    // Satiety is spent only when Data exists and the current location allows
                    // spending. Cleaver and Pick swings cost DigSatietyRate unless a Laborer roll
                    // succeeds; every other weapon costs AttackSatietyRate with no roll.
                    if (Data != null && CanSatietySpendOnCurrentLocation()) {
                        if (weapon.Type == WeaponType.Cleaver || weapon.Type == WeaponType.Pick) {
                            if (!Characteristics.IsChance(CharacteristicType.Laborer))
                            {
                                SatietyFloat -= mData.DigSatietyRate;
                            }
                        }
                        else {
	                        SatietyFloat -= mData.AttackSatietyRate;
                        }
                    }
                
                    // destroy weapon
		            if (!mCharacteristics.IsChance(CharacteristicType.Frugality)) {
			            // Unless a Frugality roll succeeds, the active weapon's pack loses one
			            // durability point if it is Breakable; this happens only when a weapon is
			            // active and this is the session's own player.
			            var pack = GetActiveWeaponPack();
			            if(pack != null && pack.DurabilityType == DurabilityType.Breakable) {
				            pack.Durability--;
			            }
		            }
                }
                
                // we finished killing player
                if (theEntity != null && theEntity.Hp <= 0) {
                    
                    // Kills count only when the target's Hp is at or below zero after the hit; in
                    // multiplayer sessions each local stat is mirrored to the multiplayer module.
                    var stats = Statistic;
                    if (stats != null) {

                        if (theEntity.EntityType == EntityType.Actor) {
                            stats.AddStat(Game.Statistics.ActorStatistic.StatId.PlayersKilled, 1);
                            if (GameSession.IsMultiplayer) {
                                Kernel.Multiplayers.AddPlayerStat(stats, Statistics.ActorStatistic.StatId.PlayersKilled, 1);
                            }
                        }
                        else if (theEntity.EntityType == EntityType.Creature) {
                            stats.AddStat(Game.Statistics.ActorStatistic.StatId.CreaturesKilled, 1);
                            if (GameSession.IsMultiplayer) {
                                Kernel.Multiplayers.AddPlayerStat(stats, Statistics.ActorStatistic.StatId.CreaturesKilled, 1);
                            }

                            // A boss counts both as a creature kill and as a boss kill.
                            var creature = theEntity as Game.Fauna.Creature;
                            if (creature != null && creature.Boss) {
                                stats.AddStat(Game.Statistics.ActorStatistic.StatId.BossesKilled, 1);
                                if (GameSession.IsMultiplayer) {
                                    Kernel.Multiplayers.AddPlayerStat(stats, Statistics.ActorStatistic.StatId.BossesKilled, 1);
                                }
                            }
                        }
                        else if (theEntity.EntityType == EntityType.Building) {

                            // Only Castle buildings count as raids; other buildings add nothing.
                            var castle = theEntity as Game.Buildings.Castle;
                            if (castle != null) {
                                stats.AddStat(Game.Statistics.ActorStatistic.StatId.RaidCount, 1);

                                if (GameSession.IsMultiplayer) {
                                    Kernel.Multiplayers.AddPlayerStat(stats, Statistics.ActorStatistic.StatId.RaidCount, 1);

                                    // попробуем увеличить метрику напарникам
                                    var team = Team;
                                    // Teammates qualify only in the same Location and when their x
                                    // differs from this player's x by less than 70, with y
                                    // ignored: x 100 and 165 qualify, 100 and 170 do not. Each
                                    // qualifying teammate gets the raid both locally and in the
                                    // multiplayer module.
                                    if (team != null) {
                                        foreach (var teamMember in team) {
                                            if (teamMember != null) {
                                                var teamMemberActor = teamMember.Actor;
                                                if (teamMemberActor != null && teamMemberActor != this) {
                                                    if(teamMemberActor.Location == Location) {
                                                         if(Mathf.Abs(teamMemberActor.Position.x - this.Position.x) < 70f) {
                                                             teamMemberActor.Statistic.AddStat(Game.Statistics.ActorStatistic.StatId.RaidCount, 1);
                                                             Kernel.Multiplayers.AddPlayerStat(teamMemberActor.Statistic, Statistics.ActorStatistic.StatId.RaidCount, 1);
                                                         }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (theEntity.EntityType == EntityType.Rock) {
                            // Destroying a Rock counts as a dug tunnel.
                            stats.AddStat(Game.Statistics.ActorStatistic.StatId.TunnelsDigged, 1);
                            if (GameSession.IsMultiplayer) {
                                Kernel.Multiplayers.AddPlayerStat(stats, Statistics.ActorStatistic.StatId.TunnelsDigged, 1);
                            }
                        }
                    }
                }
            }
            
            // achievements
            if (weapon != null && weapon.AttackType == AttackType.Ranged) {
                // Unlike the blocks above, this runs for any Player instance, not only the
                // session's own player, and adds the hit's damage on every ranged-weapon hit.
                Kernel.GameSession.Statistics.AddAchievment(this, AchievmentType.ID_6026, theHit.Damage);            
            }
        }
        
        /// <summary>
        /// Get behaviour of the character.
        /// </summary>
		public TBehaviour GetBehaviour<TBehaviour>()
			where TBehaviour: ControllerBehaviour
		{
			// Null when there is no controller.
			var controller = Controller;
			return (controller != null) ? controller.GetBehaviour<TBehaviour>() : null; 
		}
        
        /// <summary>
        /// Check if is target in activation range.
        /// </summary>
        public bool InActivationRange(Vector2 thePosition)
        {
            // Only horizontal distance is compared, and it must be strictly below ActivationRange:
            // x 10 against 24 is in range (14), while 10 against 25 is not (15).
            return Mathf.Abs(Position.x - thePosition.x) < ActivationRange;
        }

        #region Story Profile & Dialog Manager
        
        /// <summary>
        /// Raises RewardChangeEvent with this player only when the flag changes, so listeners are
        /// not called every tick.
        /// </summary>
        private void UpdateReward()
        {
            bool rewardAvailable = CheckReward();
            if (rewardAvailable != mIsRewardAvailable)
            {
                mIsRewardAvailable = rewardAvailable;
                if (mRewardChangeEvent != null)
                {
                    mRewardChangeEvent(this);
                }
            }
        }

        /// <summary>
        /// Scans the team journal in index order and returns true at the first Active record whose
        /// message CheckToCompleteRequest accepts; null records, records with no message and
        /// non-Active records are skipped, and no journal means false.
        /// </summary>
        private bool CheckReward()
        {
            var journal = TeamJournal;
            if(journal == null) {
                return false;
            }
            
            for (int k = 0, count = journal.Count; k < count; k++) {
                var record = journal.GetByIndex(k);
                if(record == null || record.Message == null || record.State != Game.Journals.RequestState.Active) {
                    continue;
                }
            
                if(CheckToCompleteRequest(record.Message)) {
                    return true;
                }
            }

            return false;
        }

        #endregion

        public override bool Resuscitate()
        {
            // The invulnerability effect starts before the base revival runs; while it lasts,
            // GetHit rejects every hit.
            mEffects.StartEffect(InvulEffect);
            return base.Resuscitate();
        }        
    }
}
