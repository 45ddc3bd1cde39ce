/*
 * Drives the scene object for one small building slot on the current land, picked by the button's
 * side. Awake finds the land's building group, takes the building for that side and links it back
 * to this component. Start then builds the visible view from the building's prefab name. Pressing
 * the main button near the owning player opens the minibuilding form, and closing the form builds,
 * upgrades, repairs or removes the building and turns the player back. Hits are applied locally,
 * or in multiplayer sent to the server as land, side and damage.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Quavetro.Game.Rpgs;
using Quavetro.Game.Gui;
using Quavetro.Game.Utils;
using Quavetro.Game.Base;
using Quavetro.Game.UI.Forms;
using Quavetro.Game.Lands;
using Quavetro.Game.Settings;
using Quavetro.Game.Items;
using Engine;
using Engine.UI;
using Engine.UI.Forms;
using Quavetro.Game.Buildings;
using Quavetro.Game.Session;
using Quavetro.Game.Players;

namespace Quavetro.Game.Buildings
{
    public class BuildingBehaviour : MonoBehaviour
    {
        public BuildingButton button;

        private Building           mBuilding = null;
        private HpOwner         mHpOwner  = null;
        private GameObject mBuildingObject   = null;

        /// <summary>
        /// Placeholder shown only while the slot holds no building (type None); see UpdateStones.
        /// </summary>
        public Transform stone;

        private FormManager     mFormManager = null;
        private IGameSession    mGameSession = null;

        /// <summary>
        /// Largest horizontal gap, along x only, between this object and the player at which the
        /// main button still opens the form.
        /// </summary>
        private const float closingDistance = 3.0f;


        public Building Building { get { return mBuilding; } }
        public GameObject BuildingObject { get { return mBuildingObject; } }
        public HpOwner HpOwner { get { return mHpOwner; } }

        #region Unity messages

        /// <summary>
        /// Must run before Start, because UpdateViewState returns with a warning when no building
        /// was found here. Setting the building's Behaviour to this is what lets UpdateViewState
        /// read the current view through mBuilding.Behaviour.
        /// </summary>
        void Awake()
        {
            mFormManager = DContainer.Resolve<FormManager>();
            mGameSession = DContainer.Resolve<IGameSession>();

            button.Initialize();
            button.buttonMain.PostAction = PressMainButton;
            button.buttonMain.PlayerTurnIsRequired = true;

            // With no group for the current land, mBuilding stays null, so no view is built and
            // hits change nothing.
            var group = mGameSession.Buildings.GetGroup(mGameSession.SceneLoader.CurrentLand);
            if (group != null)
            {
                mBuilding = group.GetMiniBuilding(button.side);
                if (mBuilding != null)
                    mBuilding.Behaviour = this;

                group.SiegeEvent += OnLandSiege;
            }
        }

        void Start()
        {
            UpdateViewState();
        }

        /// <summary>
        /// Undoes the links made in Awake: the siege handler is removed from the building's parent
        /// group, and the building's back-reference is cleared.
        /// </summary>
        void OnDestroy()
        {
            mFormManager = null;
            mGameSession = null;

            if (mBuilding != null)
            {
                if (mBuilding.Parent != null)
                    mBuilding.Parent.SiegeEvent -= OnLandSiege;

                mBuilding.Behaviour = null;
                mBuilding = null;
            }
        }

        void Update()
        {
        }

        #endregion  // Unity messages

        # region Interactive

        /// <summary>
        /// Opens the form only when the player owns the current land, the form manager is resolved
        /// and the player is within closingDistance on x. With the building at x=10, a player at
        /// x=12.5 passes (gap 2.5), while one at x=13 fails because 3 is not below 3. Returns false
        /// on every path, including after the form opens.
        /// </summary>
        private bool PressMainButton()
        {
            Debug.Log("PressMainButton");

            if (!Kernel.GameSession.Actors.Player.OwnsLand(Kernel.SceneLoader.CurrentLand))
                return false;

            if (mFormManager == null)
                return false;

            if (Mathf.Abs(transform.position.x - Kernel.GameSession.Actors.Player.GameObject.transform.position.x) >= closingDistance)
                return false;

            // The first callback fills the form when it activates. OnDeactivateMinibuildingForm
            // runs when the form closes and applies the chosen action.
            mFormManager.Activate<MinibuildingForm>("Minibuilding", theForm =>
            {
                var minibuildingForm = theForm as MinibuildingForm;
                if (minibuildingForm == null)
                    return;

                minibuildingForm.Building = mBuilding;

                if (mGameSession == null)
                    return;

                minibuildingForm.Actor = mGameSession.Actors.Player;
                mGameSession.DeactivateFormOnPlayerMovement(minibuildingForm.gameObject);
            }, OnDeactivateMinibuildingForm);

            return false;
        }

        /// <summary>
        /// Applies the player's choice once the form closes. Build and Repair first take the recipe
        /// items through their panel, then play a 2-second craft whose completion turns the player
        /// back. Remove and no choice turn the player back at once.
        /// </summary>
        private void OnDeactivateMinibuildingForm(Form form)
        {
            var minibuildingForm = form as MinibuildingForm;
            if (minibuildingForm == null)
                return;

            var player = minibuildingForm.Actor as Player;
            if (player == null)
                return;

            switch (minibuildingForm.Result)
            {
                case MinibuildingForm.ActionResult.Build:
                    minibuildingForm.BuildPanel.RemoveItemByRecipe();
                    // An empty slot gets the type picked in the build panel, and an existing
                    // building is upgraded instead.
                    if (mBuilding.Type == BuildingType.None)
                    {
                        mBuilding.CreateBuilding(minibuildingForm.BuildPanel.BuildingType);
                    }
                    else
                    {
                        mBuilding.Upgrade();
                    }
                    player.GetBehaviour<CraftBehaviour>().Craft(2.0f, () => player.GetBehaviour<TurnBehaviour>().TurnBack());
                    break;

                case MinibuildingForm.ActionResult.Repair:
                    minibuildingForm.RepairPanel.RemoveItemByRecipe();
                    mBuilding.Repair();
                    player.GetBehaviour<CraftBehaviour>().Craft(2.0f, () => player.GetBehaviour<TurnBehaviour>().TurnBack());
                    break;

                case MinibuildingForm.ActionResult.Remove:
                    mBuilding.Remove();
                    player.GetBehaviour<TurnBehaviour>().TurnBack();
                    break;

                case MinibuildingForm.ActionResult.None:
                default:
                    var turnBehaviour = player.GetBehaviour<TurnBehaviour>();
                    if (turnBehaviour != null)
                        turnBehaviour.TurnBack();
                    break;
            }
        }

        #endregion  // Interactive
        #region Buildings manipulation

        /// <summary>
        /// Rebuilds the view only when the prefab name has changed. Each view is named after its
        /// prefab, so a matching name means it is current. Otherwise the old view is destroyed and
        /// the stone is toggled, and for any type but None a new instance is created and wired up
        /// through Initialize.
        /// </summary>
        public void UpdateViewState()
        {
            if (mBuilding == null)
            {
                Debug.LogWarning("'MiniBuilding':building data is null");
                return;
            }

            var prefabName = mBuilding.GetPrefabName();
            // After Awake, mBuilding.Behaviour is this component, so this reads the current
            // mBuildingObject.
            var buildingView = mBuilding.Behaviour.BuildingObject;

            if (buildingView != null)
            {
                if (buildingView.name == prefabName)
                    return;

                Destroy(buildingView);
            }

            UpdateStones();
            if (mBuilding.Type == BuildingType.None)
                return;

            buildingView = Utility.CreateInstance(prefabName);
            if (buildingView == null)
                return;

            // The name comparison above depends on this name.
            buildingView.name = prefabName;
            buildingView.tag = "Buildings";
            buildingView.layer = 16;

            Initialize(buildingView);
        }

        /// <summary>
        /// Local offsets under this transform, indexed by the building side's integer value. The
        /// side must cast to 0 or 1; a side with value 1 takes the second entry.
        /// </summary>
        static readonly Vector3[] sBuildingPositions = new[]{
            new Vector3(-0.135f, 0.56f, -0.1f),
            new Vector3(-0.18f, 0.108f, -0.1f)
        };
        
        /// <summary>
        /// HpOwner is added before the trigger because BuildingTrigger.Initilize copies the
        /// behaviour's HpOwner. The object is parented before its position is set, so the offset is
        /// applied in this object's local space.
        /// </summary>
        public void Initialize(GameObject theBuildingObject)
        {
            if (mBuilding == null)
            {
                Debug.LogWarning("'MiniBuilding':building data is null");
                return;
            }

            if (theBuildingObject == null)
            {
                Debug.LogWarning("'MiniBuilding':building game object is null");
                return;
            }

            mBuildingObject = theBuildingObject;

            mHpOwner = mBuildingObject.AddComponent<HpOwner>();
            mHpOwner.Initilize(mBuilding);

            var trigger = mBuildingObject.AddComponent<BuildingTrigger>();
            trigger.Initilize(this);

            mBuildingObject.transform.parent = transform;
            mBuildingObject.transform.localPosition = sBuildingPositions[(int)mBuilding.Side];
        }

        /// <summary>
        /// The stone is active exactly when the building type is None, on either side.
        /// </summary>
        public void UpdateStones()
        {
            if (mBuilding == null)
            {
                Debug.LogWarning("'FoodBuilding':building data is null");
                return;
            }
            
            if (mBuilding.Side == BuildingSide.Left)
                stone.gameObject.SetActive(mBuilding.Type == BuildingType.None);
            else
                stone.gameObject.SetActive(mBuilding.Type == BuildingType.None);
        }

        #endregion  // Buildings manipulation
        #region Hp owner implementation

        /// <summary>
        /// Returns false only when this component is inactive or disabled. Otherwise it reports the
        /// hit as taken even if nothing is applied, for example with no building or Hp below 0. In
        /// multiplayer the damage goes to the server instead of being applied here.
        /// </summary>
        public bool GetHit(IHit theHit)
        {
            Debug.Log("FoodBuilding GetHit()");

            if (!isActiveAndEnabled)
                return false;

            if (mBuilding != null && mBuilding.Hp >= 0)
            {
                if (GM.IsMultiplayer())
                {
                    Kernel.Multiplayers.SendServerEvent(MultiplayerEvent.BUILDING_HIT, (int)Kernel.SceneLoader.CurrentLand, (int)button.side, theHit.Damage);
                }
                else
                {
                    OnHit(theHit);
                }
            }
            
            return true;
        }

        public void OnHit(IHit theHit)
        {
            if (mBuilding == null)
                return;

            mBuilding.GetHit(theHit);
        }

        /// <summary>
        /// Enables this side's multiplayer button while the group is under siege. Outside
        /// multiplayer, or once the siege ends, it does nothing.
        /// </summary>
        private void OnLandSiege(BuildingGroup theBuildingGroup)
        {
            if (theBuildingGroup.UnderSiege && GM.IsMultiplayer())
            {
                if (button.side == BuildingSide.Left)
                    Kernel.Multiplayers.BuildingButtonEnable(MP_BuildingButton.MiniBuildingLeft);
                else
                    Kernel.Multiplayers.BuildingButtonEnable(MP_BuildingButton.MiniBuildingRight);
            }
        }

        #endregion	// Hp owner implementation
        #region Events

        /// <summary>
        /// Both change handlers ignore other buildings and refresh the view for this one.
        /// </summary>
        void OnBuildingStateChanged(Building theBuilding)
        {
            if (theBuilding != mBuilding)
                return;

            UpdateViewState();
        }


        void OnBuildingLevelChanged(Building theBuilding)
        {
            if (theBuilding != mBuilding)
                return;

            UpdateViewState();
        }

        #endregion	// Events
    }
}
