/*
 * Builds and maintains the castle's scene objects from its Castle data: Awake links this component
 * to the castle of the current ground land and Start wires the main button, the adit and one
 * CastleDefense child per tower weapon position. UpdateParts runs a coroutine that rebuilds part
 * objects one per frame, or tears them all down when the citadel has no material and only the adit
 * is shown. Update redraws the doors every half second, choosing the damage sprites and whether
 * the doors can be used. Pressing the main button near an owned castle opens the castle form, and
 * closing it applies the chosen build or repair and starts the player's craft animation.
 * CastleButton plays the looped craft sound while its loading bar runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Engine;
using Engine.Audio;
using Engine.Components.Extenstions;
using Engine.UI;
using Engine.UI.Forms;

using Quavetro.Game;
using Quavetro.Game.Utils;
using Quavetro.Game.Settings;
using Quavetro.Game.Rpgs;
using Quavetro.Game.Players;
using Quavetro.Game.Actors;
using Quavetro.Game.Session;
using Quavetro.Game.Base;
using Quavetro.Game.Entities;
using Quavetro.Game.Gui;
using Quavetro.Game.UI.Forms;
using Quavetro.Game.Fauna;
using Quavetro.Game.Storages;
using Actor = Quavetro.Game.Actors.Actor;
using Variable = Quavetro.Game.Rpgs.Variable;

namespace Quavetro.Game.Buildings {
   
    public class CastleBehaviour : MonoBehaviour 
     {
        public CastleButton              button;
        public Transform                 adit;
        	
        [HideInInspector] public Sprite totem;
        	
        private Castle                              mCastle;
        /// <summary>
        /// Local position of each part object, indexed by (int)CastlePartPlace, so the order must
        /// follow that enum.
        /// </summary>
        private static readonly Vector3[]           sPartPositions = {
            new Vector3(-0.54f,  5.92f, -2.0f),
            new Vector3(-0.54f,  5.925f,  0.0f),
            new Vector3(15.15f,  5.92f,  0.0f),
            new Vector3(-0.54f,  5.925f, -1.0f),
            new Vector3(23.63f,  5.9f, -1f)
             };

        public Sprite[]                           doorSprites;
        public SpriteRenderer                     doorRenderer;

        public Sprite[]                           openDoorSprites;
        public SpriteRenderer                     openDoorRenderer;


        private FormManager                       mFormManager;
        private IGameSession                      mGameSession;


        /// <summary>
        /// Seconds gathered since the last periodic door refresh in Update.
        /// </summary>
        private float doorUpdateTime;
        private const float doorUpdatePeriod = 0.5f;

        private const float closingDistance = 3f;
     
    
         //-------------

        public void UpdateParts()
         {
            // Called from both Awake and Start; each call starts its own coroutine, and
            // UpdatePart's name check means an existing matching object is kept rather than
            // created twice.
            StartCoroutine(AsyncUpdateParts());
         }

        private IEnumerator AsyncUpdateParts() 
         {
            if (mCastle == null)
                yield break;

            // The castle state is refreshed first so that the citadel material and each part's
            // prefab name read below are current.
            mCastle.UpdateState();

            // A citadel with no material means only the adit is shown: every part object is
            // destroyed and the adit doors take over.
            bool isActiveAdit = (mCastle.Citadel.Material == CastlePartMaterial.None);

            if(!isActiveAdit)
             {
                // Walks the enum from Citadel up to but not including Door, and waits for each
                // part to finish so that at most one prefab is created per frame.
                for(CastlePartPlace aKind = CastlePartPlace.Citadel; aKind < CastlePartPlace.Door; ++aKind)
                 {
                    CastlePart aPart = mCastle.GetPart(aKind);

                    yield return StartCoroutine(AsyncUpdatePart(aPart));
                 }
             }
            else
             {
                foreach(CastlePart aPart in mCastle.Parts)
                 {
                    if (aPart == null)
                        continue;

                    if (aPart.GameObject == null)
                        continue;

                    Destroy(aPart.GameObject);
                    // The reference is cleared so that a later UpdatePart creates a fresh object
                    // instead of comparing against a destroyed one.
                    aPart.GameObject = null;
                 }
             }

            UpdateDoor(isActiveAdit);

            yield return null;
         }

   
        private IEnumerator AsyncUpdatePart(CastlePart thePart)  
         {
            // Runs the synchronous update and then waits until the end of the frame, which spreads
            // part creation across frames when chained by AsyncUpdateParts.
            UpdatePart(thePart);

            yield return new WaitForEndOfFrame();
         }

        /// <summary>
        /// Makes sure the part has a live object built from its current prefab: an object whose
        /// name equals the prefab name is kept as it is, while a mismatch is destroyed and
        /// replaced. A failed instantiation leaves the part with its old, now destroyed, object
        /// reference.
        /// </summary>
        public void UpdatePart(CastlePart thePart)
         {
            if (thePart == null)
                return;

            string aPrefabName = thePart.GetPrefabName();
            GameObject aGameObject = thePart.GameObject;

            // Объект текущей части создан
            if (aGameObject != null)
             {
                // имя префаба дейстивтельно
                if (aGameObject.name == aPrefabName)
                    return;

                // The name no longer matches, so the part has changed prefab and the old object
                // must go before the new one is made.
                Destroy(aGameObject);
             }

            // Новая часть
            aGameObject = Utility.CreateInstance(aPrefabName, gameObject);

            if (aGameObject == null)
                return;

            // Задаем имя = префаб. Иначе будет (clone)
            aGameObject.name = aPrefabName;

            // Tag and layer are set by name on the root only; children keep whatever the prefab
            // gave them.
            aGameObject.tag = "Buildings";
            aGameObject.layer = LayerMask.NameToLayer("Buildings");

            // Задаем начальные HP
            HpOwner[] aHealthOwners = aGameObject.GetComponentsInChildren<HpOwner>();
            // Ends up holding the last HpOwner found in the children, or null when there is none,
            // and that value is what the trigger gets.
            HpOwner theHealthOwner = null;

            foreach (HpOwner aHealthOwner in aHealthOwners)
             {
                theHealthOwner = aHealthOwner;
                 theHealthOwner.Initilize(thePart);
             }

            CastleTrigger aActiveObject = aGameObject.AddComponent<CastleTrigger>();
            aActiveObject.Initilize(theHealthOwner);

            // The position is local, so it is relative to this castle object, which is the parent
            // given to CreateInstance.
            aGameObject.transform.localPosition = sPartPositions[(int)thePart.Place];

            UpdateFlags (aGameObject);
            UpdateTotem (aGameObject);   

            // The object is stored only after it is fully set up, so an early return above leaves
            // the part without the new object.
            thePart.GameObject = aGameObject;

            // Обновление размера карты
            if(thePart.Place == CastlePartPlace.Citadel)
             {
                // Only a change of citadel tells the scene to refresh its buildings; walls and
                // towers do not.
                if(Kernel.GameSystem.SceneSettings != null)
                 {
                    SceneBehaviour aSceneBehaviour = Kernel.GameSystem.SceneSettings.GetComponent<SceneBehaviour>();

                    if(aSceneBehaviour)
                        aSceneBehaviour.OnUpdateBuildings();
                 }
             }
         }

        /// <summary>
        /// Recolours flag animations to the banner of the current land's landlord. Names containing
        /// "_sh" are skipped even if they contain "flag". A match needs the exact name "c_flag_0"
        /// up to "c_flag_19"; for example an object named "c_flag_3" gets the skin "flag_3_"
        /// followed by Banner.GetName of the colour. With no landlord nothing is changed.
        /// </summary>
        private void UpdateFlags(GameObject theObject) 
         {
            Actor aLandlord = Kernel.GameSession.Actors.GetLandlord(Kernel.SceneLoader.CurrentLand);
            if (aLandlord == null)
                return;
        	
            // The true argument includes inactive children, so hidden flags are recoloured as
            // well.
            Spine.Unity.SkeletonAnimation[] aSkeletonAnimations = theObject.GetComponentsInChildren<Spine.Unity.SkeletonAnimation>(true);

            for (int aAnimIndex = 0; aAnimIndex < aSkeletonAnimations.Length; aAnimIndex++)
             {
                Spine.Unity.SkeletonAnimation aTarget = aSkeletonAnimations[aAnimIndex];

                if (aTarget.name.IndexOf("flag") < 0)
                {
                    continue;
                }

                if (aSkeletonAnimations[aAnimIndex].name.IndexOf("_sh") >= 0)
                {
                    continue;
                }

                for (int j = 0; j < 20; j++) 
                 {
                    string aFlagSkinName = string.Format("flag_{0}", j);

                    if (aTarget.name == ("c_" + aFlagSkinName))
                     {
                        aTarget.skeleton.SetSkin(aFlagSkinName + "_" + Banner.GetName(aLandlord.BannerColor));
                        break;
                     }
                 }
             }
         }

        private void UpdateTotem(GameObject theObject)
         {
            Transform aTotem = theObject.transform.Find("Totem");
            if (aTotem != null)
             {
                SpriteRenderer aRenderer = aTotem.GetComponent<SpriteRenderer>();
                if (aRenderer != null)
                 {
                    // Uses the sprite captured from TotemBehaviour in Awake; if none was found
                    // this sets null.
                    aRenderer.sprite = totem;
                 }
             }
         }

        public Castle     Castle { 
            get { return mCastle; }
        }

        void Awake() 
         {
            // The castle is found only for ground locations; elsewhere mCastle stays null and the
            // methods that check it do nothing.
            Location aLocation = Kernel.SceneLoader.location;

            mFormManager = DContainer.Resolve<FormManager>();
            mGameSession = DContainer.Resolve<IGameSession>();

            var aGroup = Locations.IsGound(aLocation) 
                ? Kernel.GameSession.Buildings.GetGroup(Locations.GetLand(aLocation))
                : null; 							

            if (aGroup != null)
             {
                mCastle = aGroup.Castle;
                // A back link from the data object to this component, cleared again in OnDestroy
                // so the castle does not keep a destroyed behaviour.
                mCastle.Behaviour = this;
             }

            	
            // Must run before UpdateParts below, because UpdatePart copies this sprite into each
            // new part's Totem child.
            TotemBehaviour aTotem = GetComponent<TotemBehaviour>();
            if (aTotem != null)
             {
                totem = aTotem.GetTotemSprite();
             }

            UpdateParts();
         }

        void Start() 
         {
            // The loading bar callbacks are wired before anything can start the craft animation.
            button.Initialize();

            InitAdit();

            button.buttonMain.PostAction = PressMainButton;
            button.buttonMain.PlayerTurnIsRequired = true;

            UpdateParts();

            // Создание вышек
            for(int i=0;i< Castle.TowerWeaponPosition.Length; i++ )
             {
                GameObject weaponObj = new GameObject();
                weaponObj.transform.position = Castle.TowerWeaponPosition[i];
                weaponObj.transform.parent = gameObject.transform;

                CastleDefense defense = weaponObj.AddComponent<CastleDefense>();

                if (i == 0)
                 {
                    weaponObj.name = "[CastleWeaponLeft]";
                 }
                else
                 {
                    weaponObj.name = "[CastleWeaponRight]";
                 }

                defense.Initilalize(this);
             }
         }
       
        private void OnDestroy() 
         {
            mFormManager = null;
            mGameSession = null;

            if(mCastle != null)
             {
                mCastle.Behaviour = null;
                mCastle = null;
             }
         }

        /// <summary>
        /// Time is gathered and the period subtracted rather than reset, so the leftover carries
        /// over: after 0.52 s the door updates and 0.02 s is kept.
        /// </summary>
        private void Update()
         {
            doorUpdateTime += Time.deltaTime;

            if (doorUpdateTime >= doorUpdatePeriod)
             {
                doorUpdateTime -= doorUpdatePeriod;
                UpdateDoor();
             }
         }

        /// <summary>
        /// The castle door and the adit door are found by their exact object names; only the set
        /// matching isAdit stays active. Sprites follow the castle's health, and usability follows
        /// ownership.
        /// </summary>
        public void UpdateDoor(bool isAdit)
         {
            var doors = gameObject.FindRecursive<Door>("dour_close"); // Двери замка
            var adits = adit.gameObject.FindRecursive<Door>("close_dour");// Двери аита (точное  название)

            doors.gameObject.SetActive(!isAdit);
            adits.gameObject.SetActive(isAdit);

            if(mCastle != null)
             {
                // At least three sprites are needed: 0 normal, 1 when HpRatio is below 0.5, and 2
                // when Hp is zero or less, which wins over 1. For example HpRatio 0.3 with Hp 30
                // gives sprite 1, and Hp 0 gives sprite 2.
                if(doorRenderer != null && doorSprites != null && doorSprites.Length >= 3)
                 {
                    Sprite aSprite = doorSprites[0];

                    if(mCastle.HpRatio < 0.5f)
                     {
                        aSprite = doorSprites[1];
                     }

                    if(mCastle.Hp <= 0)
                     {
                        aSprite = doorSprites[2];
                     }
            				
                    doorRenderer.sprite = aSprite;
            				
                }
            			
                if(openDoorRenderer != null && openDoorSprites != null && openDoorSprites.Length >= 3)
                 {
                    Sprite aSprite = openDoorSprites[0];
            			
                    if(mCastle.HpRatio < 0.5f)
                     {
                        aSprite = openDoorSprites[1];
                     }
            			
                    if(mCastle.Hp <= 0)
                     {
                        aSprite = openDoorSprites[2];
                     }
            				
                    openDoorRenderer.sprite = aSprite;
                 }
             }
            	
            Player aPlayer = mGameSession.Actors.Player;
            // The doors work for the local player who owns the castle's land, and for everyone
            // once the castle is no longer alive.
            bool isActive = aPlayer != null && mCastle != null && aPlayer.OwnsLand(mCastle.Land);

            if(mCastle != null)
             {
                if(!mCastle.Alive)
                 {
                    isActive = true;
                 }
             }

            // Colliders are switched together with the Door component so that a disabled door
            // neither reacts nor blocks.
            if(isActive && doors.GetComponent<Collider2D>() != null)
             {
                doors.GetComponent<Collider2D>().enabled = true;
             }
            else if(!isActive && doors.GetComponent<Collider2D>() != null)
             {
                doors.GetComponent<Collider2D>().enabled = false;
             }
            doors.enabled = isActive;

            if(isActive && adits.GetComponent<Collider2D>() != null)
             {
                adits.GetComponent<Collider2D>().enabled = true;
             }
            else if(!isActive && adits.GetComponent<Collider2D>() != null)
             {
                adits.GetComponent<Collider2D>().enabled = false;
             }
            adits.enabled = isActive;

            adit.gameObject.SetActive(isAdit);
         }

        private void UpdateDoor()
         {
            // The periodic form of UpdateDoor, with adit mode decided from the citadel material.
            UpdateDoor(mCastle != null && mCastle.Citadel.Material < 0);
         }

        /// <summary>
        /// Shows the adit totem and then refreshes the doors; without an adit assigned it only logs
        /// a warning with this object's name.
        /// </summary>
        public void InitAdit()
         {
            if (adit == null)
             {
                Debug.LogWarning("Look at: " + gameObject.name + "!");

                return;
             }

            UpdateAditTotem();
            UpdateDoor(mCastle != null && mCastle.Citadel.Material < 0);
         }

        /// <summary>
        /// Reacts only when the destroyed group is this castle's own, and only refreshes the adit
        /// when that land still has a landlord.
        /// </summary>
        public void OnLandDestroyed(BuildingsManager theManager, BuildingGroup theBuildingGroup) 
         {
            if (mCastle != theBuildingGroup.Castle)
                return;

            if (Kernel.GameSession.Actors.GetLandlord(theBuildingGroup.Land) != null) 
             {
                InitAdit();
             }
         }

        public void UpdateAditTotem()
         {
            if (adit == null)
             {
                Debug.LogWarning("Look at: " + gameObject.name + "!");

                return;
             }

            Transform aTotem = adit.Find("totem");
            if (aTotem != null)
             {
                SpriteRenderer aRenderer = aTotem.GetComponent<SpriteRenderer>();

                if (aRenderer != null)
                 {
                    Actor aLandlord = Kernel.GameSession.Actors.GetLandlord(Kernel.SceneLoader.CurrentLand);
                    // The totem is visible only while the current land has a landlord; otherwise
                    // the sprite is cleared.
                    aRenderer.sprite = (aLandlord != null) ? totem : null;
                 }
             }
         }

        /// <summary>
        /// Enables the adit's HpOwner only when the current land has a landlord and binds it to
        /// this castle; the result is null when the adit has no HpOwner.
        /// </summary>
        public HpOwner UpdateAditActiveObjectTrigger() 
         {
            Actor aLandlord = Kernel.GameSession.Actors.GetLandlord(Kernel.SceneLoader.CurrentLand);

            HpOwner aHpOwner = adit.GetComponent<HpOwner>();
            if (aHpOwner != null) 
             {
                aHpOwner.enabled = (aLandlord != null);
                aHpOwner.Initilize(mCastle);
             }

            return aHpOwner;
         }

        /// <summary>
        /// Opens the castle form only when the castle and its parent exist, the local player owns
        /// the current land and stands within closingDistance on the x axis (under 3 units). It
        /// returns false in every case.
        /// </summary>
        bool PressMainButton() 
         {
            if (mCastle != null && mCastle.Parent != null && Kernel.GameSession.Actors.Player.OwnsLand(Kernel.SceneLoader.CurrentLand))
             {
                if(Mathf.Abs(transform.position.x - Kernel.GameSession.Actors.Player.Transform.transform.position.x) < closingDistance)
                 {
                    if(mFormManager != null)
                     {
                        mFormManager.Activate<Quavetro.Game.UI.Forms.CastleForm>("Castle", theForm => 
                             {
                                Quavetro.Game.UI.Forms.CastleForm castleForm = theForm as Quavetro.Game.UI.Forms.CastleForm;

                                if (castleForm != null) 
                                 {
                                    castleForm.Castle = mCastle;

                                    if (mGameSession != null) 
                                     {
                                        castleForm.Actor = mGameSession.Actors.Player;

                                        // The form is registered to close when the player moves.
                                        mGameSession.DeactivateFormOnPlayerMovement(castleForm.gameObject);
                                     }
                                 }
                             }, theForm => OnDeactivateCastleForm(theForm));
                     }
                 }
             }

            return false;
         }

        /// <summary>
        /// Applies what was chosen in the castle form when it closes. A build or repair first
        /// consumes the recipe items, changes the castle and then runs a 2 second craft that calls
        /// TurnBack when done; any other result only turns the player back. Forms that are not
        /// CastleForm, or whose actor is not a Player, are ignored.
        /// </summary>
        void OnDeactivateCastleForm(Form theForm)
         {
            CastleForm theCastleForm = (theForm as CastleForm);
            if (theCastleForm == null)
                return;

            var player = theCastleForm.Actor as Player;
            if(player == null)
                return;

            switch (theCastleForm.Result) 
             {
                case CastleForm.ActionResult.Build: 
                    theCastleForm.BuildPanel.RemoveItemByRecipe();

                    	
                    // A part type not listed here consumes the items but changes nothing and
                    // starts no craft.
                    switch(theCastleForm.BuildPanel.PartType) 
                     {
                        	
                        case CastlePartType.Citadel:
                            mCastle.UpCitadelLevel(theCastleForm.Actor);
                                player.GetBehaviour<CraftBehaviour>().Craft(2.0f, player.GetBehaviour<TurnBehaviour>().TurnBack);
                            break;
                        	
                        case CastlePartType.Wall:
                            mCastle.UpWallLevel(theCastleForm.Actor);
                                player.GetBehaviour<CraftBehaviour>().Craft(2.0f, player.GetBehaviour<TurnBehaviour>().TurnBack);
                            break;

                        case CastlePartType.Tower:
                            mCastle.UpTowerLevel(theCastleForm.Actor);
                                player.GetBehaviour<CraftBehaviour>().Craft(2.0f, player.GetBehaviour<TurnBehaviour>().TurnBack);
                            break;
                    }
                    break;
                        
                case CastleForm.ActionResult.Reapair:
                    theCastleForm.RepairPanel.RemoveItemByRecipe();
                    mCastle.Repair(theCastleForm.Actor, true);
                        player.GetBehaviour<CraftBehaviour>().Craft(2.0f, player.GetBehaviour<TurnBehaviour>().TurnBack);
                    break;
                        
                default:
                        player.GetBehaviour<TurnBehaviour>()?.TurnBack(null);
                        break;
            }
         }

        public void OnGetHit(IHit theHit)
         {
            if(mCastle == null)
                return;
         }

        public void OnDeath() 
         {
        }

        #region Listener
        /// <summary>Вызывается при изменении переменной.</summary>
        public void OnVariableChanged(VariableMap theVariables, Variable theVariable) 
         {
         }
        #endregion
      }


     //---------------

    [System.Serializable]
    public class CastleButton 
     {
        [HideInInspector]
        public float                             loadingTime;

        public LoadingBar                        timeBar;
        public Gui.BuildingButton                buttonMain;

        private int                              mCreateType;
        private AudioPlayer                      mCreateSoundPlayer;
        private readonly string[]                mCreateSoundNames = new string[] 
         {
            "craft_wood_fortress",
            "craft_clay_fortress",
            "craft_stone_fortress",
          };

        public void Initialize() 
         {
            timeBar.onStart = StartCreate;
            timeBar.onStop = StopCreate;
            timeBar.onEnd = EndCreate;
         }

        /// <summary>
        /// time is given in hundredths of a second: 250 runs the bar for 2.5 seconds. type picks
        /// the craft sound played when the bar starts.
        /// </summary>
        public void ShowCraftAnimation(int time, int type) 
         {
            mCreateType = type;
            timeBar.StartTime(time / 100f);
         }

        void StartCreate() 
         {
            // Any sound still playing from an earlier run is stopped first, so that only one loop
            // plays at a time.
            if (mCreateSoundPlayer != null) 
             {
                mCreateSoundPlayer.Stop();
                mCreateSoundPlayer = null;
             }

            // BaseResourceType.Wood
            // BaseResourceType.Clay
            // BaseResourceType.Stone
            if (mCreateType < mCreateSoundNames.Length && mCreateType >= 0) 
             {
                mCreateSoundPlayer = Kernel.SoundManager.Play(mCreateSoundNames[mCreateType], true, 1f, null, true);
             }
         }

        void StopCreate() 
         {
            if (mCreateSoundPlayer != null)
             {
                mCreateSoundPlayer.Stop();
                mCreateSoundPlayer = null;
             }

            // In multiplayer the castle building button is enabled again through the multiplayer
            // layer, both when the bar is stopped and when it ends.
            if (GM.IsMultiplayer()) 
             {
                Kernel.Multiplayers.BuildingButtonEnable(MP_BuildingButton.Castle);
             }
         }

        void EndCreate() 
         {
            if (mCreateSoundPlayer != null)
             {
                mCreateSoundPlayer.Stop();
                mCreateSoundPlayer = null;
             }

            Kernel.SoundManager.Play("end_build", false, 1f, null, true);

            if (GM.IsMultiplayer())
             {
                Kernel.Multiplayers.BuildingButtonEnable(MP_BuildingButton.Castle);
             }
         }
      }
}
