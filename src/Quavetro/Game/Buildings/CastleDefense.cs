/*
 * Runs one castle tower weapon: each frame, on the scene owner in multiplayer, it waits out the
 * reload, checks that the castle has enough health to defend, looks for a target and fires at it.
 * All castle data is reached through the CastleBehaviour given in Initilalize, so the properties
 * return null until that call. Targets are searched in a fixed order of players, bots and then
 * aggressive creatures, and the first one within the weapon's range on the x axis is chosen. A
 * shot launches a bullet, uses up one unit of ammunition when the castle's hit succeeds and
 * restarts the reload timer.
 */
using UnityEngine;

using Engine;

using Quavetro.Game.Rpgs;
using Quavetro.Game.Session;
using Quavetro.Game.Actors;
using Quavetro.Game.Players;
using Quavetro.Game.Settings;
using Quavetro.Game.Utils;
using Quavetro.Game.Base;
using Quavetro.Game.Entities;
using Quavetro.Game.Bot;
using Quavetro.Game.Storages;
using Quavetro.Game.Fauna;

namespace Quavetro.Game.Buildings {
    public class CastleDefense : MonoBehaviour {
        private CastleBehaviour mBehaviour;
        public CastleBehaviour Behaviour { get {
                return mBehaviour;
            } 
        }

        public Castle Castle {
            get 
             {
                if(Behaviour != null)
                    return Behaviour.Castle;

                return null;
             }
        }

        public GameBalance GameBalance {
            get { 
                Castle aCastle = Castle;

                if(aCastle != null)
                    return aCastle.GameBalance;

                return null;
            }
        }

        public CastleWeapon Weapon { 
            get {
                if(Castle != null)
                    return Castle.Weapon;

                return null;
            }
        }

        IGameSession     gameSession;
        /// <summary>
        /// Seconds left before the next shot; counted down in Update and set from Weapon.ReloadTime
        /// after each fire attempt that gets past the ammunition check.
        /// </summary>
        float                    reloadTimer = 0.0f;

        public void Initilalize(CastleBehaviour theBehaviour) {
            mBehaviour = theBehaviour;
        }

        void Awake() {
            gameSession = DContainer.Resolve<IGameSession>();
        }

        void OnDestroy() {
            gameSession = null;
            mBehaviour = null;
        }

        void Update() {
            if (gameSession == null) {
                return;
            }

            // In multiplayer only the scene owner runs the defense, so a shot is not fired once
            // per client.
            if (gameSession.IsMultiplayer) {
                if (!gameSession.Multiplayer.IsSceneOwner()) {
                    return;
                }
            }
            
            if(reloadTimer > 0f) {
                reloadTimer -= Time.deltaTime;
                return;
            } 

            // The castle stops defending when its HpRatio falls below
            // Data.DefenceThresholdHpRatio; for example with a threshold of 0.25 a castle at 0.2
            // does not fire.
            if (Castle != null && Castle.HpRatio >= Castle.Data.DefenceThresholdHpRatio) {
                HpOwner aHpOwner;
                Vector2 aTargetOffset;

                if (FindTarget(out aHpOwner, out aTargetOffset))
                 {
                    if (aHpOwner.ValidTarget && aHpOwner.Hp > 0) {
                        Fire(aHpOwner, aTargetOffset);
                    }
                }
            }
        }

        /// <summary>
        /// Fires only when the castle's active ammunition has the same type as the weapon's
        /// AmmoType. The bullet aims at the target position plus the anchor offset found by
        /// FindTarget.
        /// </summary>
        void Fire(HpOwner target, Vector2 targetPositionOffset) {
            if (target == null) {
                return;
            }

            Castle castle = mBehaviour != null ? mBehaviour.Castle : null;
            if (castle == null) {
                return;
            }

            if (Weapon == null) {
                return;
            }

            Ammunition currentAmm = castle.GetActiveAmmunition();

            if (currentAmm == null || Weapon.AmmoType != currentAmm.Type) {
                return;
            }

            Vector3 aFrom = gameObject.transform.position;
            Vector2 aFromPos = new Vector2(aFrom.x, aFrom.y);

            BulletBehaviour bullet = Kernel.Bullets.RunBullet(currentAmm.Id, aFromPos, target.Position + targetPositionOffset, 0.7f);
            // One unit is removed from the active ammunition cell only when the castle's Hit call
            // returns true for the target entity.
            if(bullet != null) {
                // Удаление боеприпаса
                if(mBehaviour.Castle.Hit(target.Entity))
                 {
                    Cell aCell = castle.GetActiveAmmuntionCell();
                    if (aCell != null) {
                        aCell.RemoveItem(1);
                    }
                }

                if (Kernel.Profiles.IsMultiplayerMode)
                 {
                    // Other clients are told about the shot so they can show the same bullet.
                    Kernel.Multiplayers.CastleWeaponShot(currentAmm.Id, aFromPos, target.Position + targetPositionOffset);
                }
            }

            // Reload starts even if no bullet was created, so a failed launch still waits a full
            // reload.
            reloadTimer = Weapon.ReloadTime;
        }

        //--------

        /// <summary>Поиск цели атаки</summary>
        bool FindTarget(out HpOwner target, out Vector2 targetPositionOffset) {
            CastleWeapon aWeapon = Weapon;
            target = null;
            targetPositionOffset = Vector2.zero;

            if(aWeapon == null)
                return false;

            // Range is in hundredths of a scene unit: a Range of 500 gives a window 5 units to
            // each side of this tower. Only x is compared, so height is ignored.
            float aMinX = gameObject.transform.position.x - aWeapon.Range / 100f;
            float aMaxX = gameObject.transform.position.x + aWeapon.Range / 100f;

			// The local player's location is used as the scene, and actors in another location are
			// skipped. Actors who own the land of that location are never targeted.
			Location aLocation = gameSession.Actors.Player.Location;
			Land aLand = Locations.GetLand(aLocation);
            int aPlayersCount = gameSession.Actors.Players.Count;

            //---------- Проверка игроков

            for(ushort aPlayerIndex = 0; aPlayerIndex < aPlayersCount; ++aPlayerIndex)
             {
                Player aPlayer = gameSession.Actors.Players[aPlayerIndex];
                // Players are checked in list order and the first valid one in range is taken, not
                // the nearest.
                if(aPlayer.Location != aLocation || aPlayer.OwnsLand(aLand))
                    continue;

                ActorBehaviour aActorBehaviour = aPlayer.ActorBehaviour;

                if(aActorBehaviour == null || aActorBehaviour.Position.x < aMinX || aActorBehaviour.Position.x > aMaxX)
                    continue;

                if(aActorBehaviour.HealthOwner != null && aActorBehaviour.HealthOwner.ValidTarget)
                 {
                    target = aActorBehaviour.HealthOwner;

                    TargetAnchor aTargetAnchor = aActorBehaviour.GetComponent<TargetAnchor>();
                    if(aTargetAnchor != null)
                     {
                        // A TargetAnchor shifts the aim point; without one the offset stays zero
                        // and the shot aims at the position itself.
                        targetPositionOffset = aTargetAnchor.offset;
                     }

                    return true;
                 }
             }

            //---------- Проверка ботов

            aPlayersCount = gameSession.Actors.Bots.Count;

            for(ushort aPlayerIndex = 0; aPlayerIndex < aPlayersCount; ++aPlayerIndex)
             {
                BotPlayer aBot = gameSession.Actors.Bots[aPlayerIndex];
                if(aBot.Location != aLocation || aBot.OwnsLand(aLand))
                    continue;

                ActorBehaviour aActorBehaviour = aBot.ActorBehaviour;

                if(aActorBehaviour == null || aActorBehaviour.Position.x < aMinX || aActorBehaviour.Position.x > aMaxX)
                    continue;

                if(aActorBehaviour.HealthOwner != null && aActorBehaviour.HealthOwner.ValidTarget)
                 {
                    target = aActorBehaviour.HealthOwner;

                    TargetAnchor aTargetAnchor = aActorBehaviour.GetComponent<TargetAnchor>();
                    if(aTargetAnchor != null)
                     {
                        targetPositionOffset = aTargetAnchor.offset;
                     }

                    return true;
                 }
             }

            //---------- Проверка животных

            Group aGroup = gameSession.Fauna.GetGroup(aLocation);
            if(aGroup == null)
                return false;

            aPlayersCount = aGroup.Count;

            for(int aTroopIndex = 0; aTroopIndex < aPlayersCount; ++aTroopIndex)
             {
                Fauna.Troop aTroop = aGroup.GetByIndex(aTroopIndex);

                // Troops that are not yet born are skipped, and only aggressive creatures can
                // become targets.
                if( ! aTroop.Borned)
                    continue;

                int aCreaturesCount = aTroop.Count;

                for(int aCreatureIndex = 0; aCreatureIndex < aCreaturesCount; ++aCreatureIndex)
                 {
                    Fauna.Creature aCreature = aTroop.GetByIndex(aCreatureIndex);
                    if(aCreature.TypeAgressive != CreatureBehaviours.AGRESSIVE)
                        continue;

                    CreatureBehaviour aCreatureBehaviour = aCreature.Behaviour;

                    if(aCreatureBehaviour == null || aCreatureBehaviour.Position.x < aMinX || aCreatureBehaviour.Position.x > aMaxX)
                        continue;

                    if(aCreatureBehaviour.HpOwner != null && aCreatureBehaviour.HpOwner.ValidTarget)
                     {
                        target = aCreatureBehaviour.HpOwner;

                        TargetAnchor aTargetAnchor = aCreatureBehaviour.GetComponent<TargetAnchor>();
                        if(aTargetAnchor != null)
                         {
                            targetPositionOffset = aTargetAnchor.offset;
                         }

                        return true;
                     }
                 }
             }

            return false;
        }
    }
}
