/*
 * Spawns, shows, hides and removes the creature GameObjects of the fauna group for the current
 * scene location, taking services from DContainer. StartScene creates the scene's troops; after
 * that, Update starts a coroutine every 5 seconds that walks every troop, instantiating missing
 * creatures one per frame and switching the others on or off. Whether a creature should be shown
 * is decided in one place, GetCreatureActivity, from player visibility, time of day, drought and
 * dungeon rock. Creatures that players can see are not hidden directly; their behaviour is flagged
 * as outgoing instead. Day and night events from the timer re-check every troop that has an
 * activity period. In dungeons, creatures are grouped under one container per floor so that their
 * AI can be started or stopped a floor at a time.
 */
using System.Collections;
using System.Collections.Generic;
using Quavetro.Game.Dungeons;
using Quavetro.Game.Settings;
using Quavetro.Game.Session;
using Quavetro.Game.Utils;
using Engine;
using UnityEngine;

namespace Quavetro.Game.Fauna {
    public class FaunaUpdater : MonoBehaviour {
        /// <summary>
        /// Gates the periodic update; it is true only between StartScene and StopScene.
        /// </summary>
        public bool Run { get; private set; }

        /// <summary>
        /// Root object for spawned creatures, created on the first spawn.
        /// </summary>
        private GameObject mContainer;
        
        /// <summary>
        /// Per-floor containers under mContainer, keyed by the troop's dungeon floor.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<int, GameObject> mDungeonFloors = new System.Collections.Generic.Dictionary<int, GameObject>();
        
        /// <summary>
        /// Time accumulated towards the next periodic pass.
        /// </summary>
        private float mAsyncUpdateTime;
        
        /// <summary>
        /// Loaded prefabs keyed by prefab name, without the "[E]" prefix.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<string, GameObject> mPrefabs = new System.Collections.Generic.Dictionary<string, GameObject>();

        private readonly IGameSession mGameSession;
        
        private readonly GameBalance mGameBalance;

        private readonly SceneLoader mSceneLoader;

        private readonly DayCycleManager mGameTimer;

        private const float sTroopRespawnDelay = 0.3f;

        private const float sAsyncUpdatePeriod = 5.0f;

        public FaunaUpdater() {
            // Each service is optional at construction; a failed resolve leaves the field null.
            // mGameTimer is null-checked wherever it is used, while the other services are used as
            // if present.
            DContainer.TryResolve(out mGameSession);
            DContainer.TryResolve(out mGameBalance);
            DContainer.TryResolve(out mSceneLoader);
            DContainer.TryResolve(out mGameTimer);
        }

        private void Awake() {
            if (mGameTimer != null) {
                // Both day and night starts trigger the same re-check of activity.
                mGameTimer.OnDayStart += PartOfDayUpdate;
                mGameTimer.OnNightStart += PartOfDayUpdate;
            }
        }

        private void Update() {
            Update(Time.deltaTime);
        }

        private void OnDestroy() {
            mPrefabs.Clear();
            mDungeonFloors.Clear();
            mContainer = null;
            
            if (mGameTimer != null) {
                // Unsubscribing here stops the timer from calling into a destroyed component.
                mGameTimer.OnDayStart -= PartOfDayUpdate;
                mGameTimer.OnNightStart -= PartOfDayUpdate;
            }
        }

        public void StartScene() {
            // Prefabs are loaded before the old state is cleared and the troops are spawned, and
            // Run is set last so no periodic pass starts before the initial spawn.
            PreparePrefabs();
            ClearActiveScene();
            InstantiateFauna();
            Run = true;
        }

        public void StopScene() {
            Run = false;
            ClearActiveScene();
        }

        public void ClearActiveScene() {
            mDungeonFloors.Clear();
            // Only the floor lookup is cleared and running update coroutines are stopped; existing
            // creature objects stay where they are.
            StopAllCoroutines();
        }

        public GameObject GetPrefab(string theName) {
            GameObject aPrefab = null;
            if (!mPrefabs.TryGetValue(theName, out aPrefab)) {
                // Prefabs are loaded by name with the "[E]" prefix. A null result is not cached,
                // so a missing prefab is looked up again on every call.
                aPrefab = Utility.LoadPrefab("[E]" + theName);
                if (aPrefab != null) {
                    mPrefabs.Add(theName, aPrefab);
                }
            }
            
            return aPrefab;
        }

        public GameObject GetPrefab(Settings.Creature theCreature) {
            return theCreature != null ? GetPrefab(theCreature.PrefabName) : null;
        }

        public void PreparePrefabs() {
            foreach (Settings.Creature aCreature in mGameBalance.Creatures) {
                // Names already cached are skipped, so a prefab shared by several creatures is
                // handled once.
                if (mPrefabs.ContainsKey(aCreature.PrefabName)) {
                    continue;
                }
                
                GameObject aPrefab = this.GetPrefab(aCreature);
                if (aPrefab == null) {
                    Debug.LogWarningFormat("The prefab for creature '{0}' not found!", aCreature.NameId);
                    continue;
                }
                
                // One inactive copy is instantiated and destroyed right away, so each prefab has
                // been loaded and instantiated once before creatures spawn. The copy itself is
                // thrown away.
                GameObject aGameObject = GameObject.Instantiate(aPrefab);
                aGameObject.SetActive(false);
                GameObject.Destroy(aGameObject);
            }
        }

        public void InvalidateState() {
            // Filling the timer to the full period makes the next Update with Run set start a pass
            // immediately.
            mAsyncUpdateTime = sAsyncUpdatePeriod;
        }

        public bool IsPlayersSeeCreature(Fauna.Creature theCreature) {
            return mGameSession.Actors.IsPlayersSeeCreature(theCreature);
        }

        private bool InstantiateFauna() {
            Fauna.Group aGroup = mGameSession.Fauna.GetGroup(mSceneLoader.location);
            
            if (aGroup == null) {
                return false;
            }
            
            // Each troop is spawned once here, and creatures that fail are picked up again by the
            // periodic pass.
            foreach (Fauna.Troop aTroop in aGroup) {
                InstantiateTroop(aTroop);
            }

            return true;
        }

        public bool InstantiateTroop(Fauna.Troop theTroop) {
            // Troops that are not yet born are skipped and reported as false. Born troops return
            // true even when some creatures fail.
            if (!theTroop.Borned) {
                return false;
            }

            foreach (Fauna.Creature aCreature in theTroop) {
                if (TryInstantiateCreature(aCreature, true)) {
                    // In multiplayer the spawn is delegated, so the GameObject may not exist yet;
                    // activation waits until it does.
                    if (aCreature.GameObject != null) {
                        aCreature.GameObject.SetActive(GetCreatureActivity(aCreature, true));
                    }
                }
            }
            return true;
        }

        public bool TryInstantiateCreature(Fauna.Creature theCreature, bool ignorePlayers = false) {
            if (theCreature == null) {
                return false;
            }
        
            if(theCreature.Instatiated) {
                return false;
            }
            
            // In multiplayer the spawn is handed to the multiplayer layer and counted as done,
            // whatever that layer ends up doing.
            if(mGameSession.IsMultiplayer) {
                mGameSession.Multiplayer.InstantiateCreature(theCreature, ignorePlayers);
                return true;
            }
            
            return InstantiateCreature(theCreature);
        }        

        public bool InstantiateCreature(Fauna.Creature creature) {
            if (creature == null) {
                return false;
            }
            if (creature.Instatiated) {
                return false;
            }
            if (creature.Parent == null) {
                return false;
            }
            
            if (creature.Dying || creature.Dead) {
                return false;
            }

            GameObject aPrefab = GetPrefab(creature.Data);
            if (aPrefab == null) {
                Debug.Log($"Fauna prefab '{creature.PrefabName}' not found! EnemyID={creature.DataId}");
                return false;
            }
            
            GameObject aGameObject = Instantiate(aPrefab);
            if (aGameObject == null) {
                Debug.Log($"Fauna game object '{creature.PrefabName}' can't be instantiated!");
                return false;
            }
            
            aGameObject.name = creature.PrefabName;
            
            System.Type aAIComponentType;
            // The AI component type is looked up by the creature's AI name; when there is no
            // match, the object keeps only the components from its prefab.
            if (mGameBalance.Creatures.TryGetAiType(creature.AiName, out aAIComponentType)) {
                aGameObject.AddComponent(aAIComponentType);
            }
            
            if (mContainer == null) {
                mContainer = new GameObject("FaunaContainer");
            }

            if (Base.Locations.IsDungeon(mSceneLoader.location)) {
                // In dungeon locations the floor at the creature's position is appended to the
                // object name, for example "Wolf [2]".
                aGameObject.name += string.Format(" [{0}]", mGameSession.Dungeons.Behaviour.scene.Dungeon.GetFloor(creature.Position));
            }
            
            GameObject aContainer = mContainer;
            // A troop floor of 0 or more puts the creature under that floor's container, creating
            // the container under the root on first use. A negative floor uses the root directly.
            if (creature.Parent != null && creature.Parent.DungeonFloor >= 0) {
                GameObject aContainerFloor = null;
                if (!mDungeonFloors.TryGetValue(creature.Parent.DungeonFloor, out aContainerFloor)) {
                    aContainerFloor = new GameObject(string.Format("Floor {0}", creature.Parent.DungeonFloor));
                    aContainerFloor.transform.parent = mContainer.transform;
                    mDungeonFloors.Add(creature.Parent.DungeonFloor, aContainerFloor);
                }

                aContainer = aContainerFloor;
            }
            
            aGameObject.transform.parent = aContainer.transform;

            if (creature.Boss) {
                aGameObject.AddComponent<BossBehaviour>();
            }

            CreatureBehaviour aBehaviour = aGameObject.GetComponent<CreatureBehaviour>();
            if (aBehaviour != null) {
                // Hands the creature data to its behaviour on the prefab; prefabs without a
                // CreatureBehaviour get no such link.
                aBehaviour.Initialize(creature);
            }

            return true;
        }

        /// <summary>
        /// Checks run in order and the first that fails returns false. Expects theCreature.Parent
        /// to be non-null.
        /// </summary>
        public bool GetCreatureActivity(Fauna.Creature theCreature, bool theIgnorePlayers = false) {

            // Creatures of non-temporary troops stay hidden while players see them, unless the
            // caller asks to ignore players.
            if (!theCreature.Parent.Temporary 
                    && !theIgnorePlayers 
                    && IsPlayersSeeCreature(theCreature)) {
                return false;    
            }

            // A creature with a set period is inactive outside it. For example, a night creature
            // is hidden during the day. Without a timer this check is skipped.
            if (mGameTimer != null
                    && theCreature.ActivityPeriod != PartOfDay.None 
                    && theCreature.ActivityPeriod != mGameTimer.PartOfDay) {
                return false;
            }

            // Drought hides creatures of non-temporary troops unless they are drought resistant.
            if (!theCreature.Parent.Temporary 
                    && theCreature.Parent.Drought 
                    && !theCreature.DroughtResistant) {
                return false;
            }    

            Quavetro.Game.Dungeons.Dungeon aDungeon = theCreature.Group != null ? theCreature.Group.Dungeon : null;
            // In dig dungeons, a creature whose tile is still covered by rock stays hidden.
            if (aDungeon != null && aDungeon.DungeonType == Quavetro.Game.Dungeons.Dungeon.Type.Dig) {
                Engine.Geom2d.Vector2i aTilePos = aDungeon.GetTilePos4X(theCreature.Position);
                if (aDungeon.GetRock(aTilePos.x, aTilePos.y) != null) {
                    return false;                    
                }                
            }

            return true;
        }
        
        private void Update(float theDelta) {
            if (!Run) {
                return;
            }

            // Subtracting the period keeps any overshoot. The frame that starts a pass does not
            // add its delta, so passes start roughly every 5 seconds of frame time.
            if (mAsyncUpdateTime >= sAsyncUpdatePeriod) {
                mAsyncUpdateTime -= sAsyncUpdatePeriod;
                StartCoroutine(AsyncUpdateFauna());
            }
            else {
                mAsyncUpdateTime += theDelta;
            }
        }

        private IEnumerator AsyncUpdateFauna() {
            Fauna.Group aGroup = mGameSession.Fauna.GetGroup(mSceneLoader.location);
            if (aGroup == null) {
                yield break;
            }

            // Troops are walked from last to first, and each troop's pass finishes before the next
            // troop starts.
            for (int anIndex = aGroup.Count - 1; anIndex >= 0; --anIndex) {
                Fauna.Troop aTroop = aGroup.GetTroop(anIndex);
                yield return AsyncUpdateTroop(aTroop);
            }
        }

        public IEnumerator AsyncUpdateTroop(Fauna.Troop theTroop) {
            if (!theTroop.Borned) {
                yield break;
            }
            
            for (int anIndex = theTroop.Count - 1; anIndex >= 0; anIndex--) {
                Fauna.Creature aCreature = theTroop.GetCreature(anIndex);
                // Activity here ignores players, so it tells only whether time of day, drought and
                // rock allow the creature. Visibility is checked on its own just after.
                bool anActivity = GetCreatureActivity(aCreature, true);
                bool anIsPlayersSeeCreatures = IsPlayersSeeCreature(aCreature);

                if (!aCreature.Instatiated) {
                    // A creature is spawned with the full check including players, and the pass
                    // yields one frame after each spawn, so a large group is spread over several
                    // frames.
                    if (TryInstantiateCreature(aCreature) && aCreature.Instatiated) {
                        aCreature.GameObject.SetActive(GetCreatureActivity(aCreature));
                        yield return null;
                    }
                }
                else {
                    // A hidden creature that is out of date is removed for good: other peers are
                    // told in multiplayer, the creature dies silently and its object is destroyed.
                    if (!aCreature.GameObject.activeSelf && aCreature.OutDated) {
                        if (mGameSession.IsMultiplayer) {
                            mGameSession.Multiplayer.KillCreature(aCreature.Id);
                        }

                        aCreature.SilentDie();
                        Destroy(aCreature.GameObject);
                    }
                    else {
                        if (aCreature.GameObject.activeSelf) {
                            // A visible creature that should go away is hidden at once only when
                            // no player sees it; otherwise its behaviour is marked outgoing and
                            // the object is left active.
                            if (aCreature.OutDated || !anActivity) {
                                    if (anIsPlayersSeeCreatures) {
                                        aCreature.Behaviour.Outgoing = true;
                                    }
                                    else {
                                        aCreature.Behaviour.Outgoing = false;
                                        aCreature.GameObject.SetActive(false);
                                        if(mGameSession.IsMultiplayer) {
                                            mGameSession.Multiplayer.HideCreature(aCreature.Id);
                                        }
                                    }

                                continue;
                            }
                        }

                        // A hidden creature comes back only when it is current, allowed by the
                        // activity checks and unseen by players.
                        if (!aCreature.GameObject.activeSelf && !aCreature.OutDated &&  anActivity && !anIsPlayersSeeCreatures) {
                            aCreature.GameObject.SetActive(true);
                        }
                    }
                }
            }
        }

        private void PartOfDayUpdate(DayCycleManager theGameTimer) {
            Fauna.Group aGroup = mGameSession.Fauna.GetGroup(mSceneLoader.location);
            if (aGroup == null) {
                return;
            }
            
            foreach (Fauna.Troop aTroop in aGroup) {
                // Each troop is re-checked against the part of day that just started.
                PartOfDayUpdateTroop(aTroop, theGameTimer.PartOfDay);
            }
        }

        private void PartOfDayUpdateTroop(Fauna.Troop theTroop, PartOfDay thePartOfDay) {
            if (theTroop.ActivityPeriod == PartOfDay.None) {
                return;//Периодичность активности стаи не определена.
            }
            
            foreach (Fauna.Creature aCreature in theTroop) {
                PartOfDayUpdateCreature(aCreature, thePartOfDay);
            }
        }
        
        private void PartOfDayUpdateCreature(Fauna.Creature theCreature, PartOfDay thePartOfDay) {
            if (theCreature.GameObject == null) {
                return;//Экземпляр Creature не создан.
            }

            GameObject aGameObject = theCreature.GameObject;
            if (IsPlayersSeeCreature(theCreature)) {
                // A creature seen by players is not switched off directly. When it is active
                // outside its period it is marked outgoing instead.
                if (aGameObject.activeSelf && thePartOfDay != theCreature.ActivityPeriod) {
                    theCreature.Behaviour.Outgoing = true;
                }
            }
            else {
                // Unseen creatures are simply set to the result of the full activity check.
                aGameObject.SetActive(GetCreatureActivity(theCreature));
            }
        }

        public bool TryGetDungeonFloor(int theFloor, out GameObject theGameObject) {
            return mDungeonFloors.TryGetValue(theFloor, out theGameObject);
        }

        public void UpdateDungeonCreatureAi(int theTopFloor, int theBottomFloor) {
            // Starts AI and physics on every floor from theTopFloor to theBottomFloor inclusive,
            // and stops them on the one floor just above and the one just below. For example,
            // floors 2 to 3 start, while floors 1 and 4 stop; floors further away are left as they
            // are.
            for (int aFloor = theTopFloor; aFloor <= theBottomFloor; aFloor++) {
                UpdateDungeonFloorCreatureAi(aFloor, true);
            }

            UpdateDungeonFloorCreatureAi(theTopFloor - 1, false);
            UpdateDungeonFloorCreatureAi(theBottomFloor + 1, false);
        }

        protected void UpdateDungeonFloorCreatureAi(int theFloor, bool theStartAi) {
            GameObject aGameObjectFloor = null;
            // Floors with no container are skipped.
            if (!TryGetDungeonFloor(theFloor, out aGameObjectFloor)) {
                return;
            }

            // Only direct children of the floor container are visited, which are the creature
            // objects placed there by InstantiateCreature. Children without a CreatureAI are
            // ignored.
            for (int i = 0, k = aGameObjectFloor.transform.childCount; i < k; i++) {
                CreatureAI anAi = aGameObjectFloor.transform.GetChild(i).GetComponent<CreatureAI>();
                if (anAi != null) {
                    if (theStartAi) {
                        anAi.StartAi();
                        anAi.TogglePhysics(true);
                    }
                    else {
                        anAi.StopAi();
                        anAi.TogglePhysics(false);
                    }
                }
            }
        }
    }
}
