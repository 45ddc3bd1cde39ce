/*
 * Runs the top-land scene. A short delay after Awake, it shows or hides the castle buildings,
 * gives each scene door its destination location and access checks, and hides the owner-only doors
 * from players who do not own the land. StartWind and StopWind switch between the normal and
 * strong snow particle systems and set the shared strong-wind flag. OnUpdateBuildings picks the
 * castle door's sprites to match the citadel material. DoorOpen finds the Door field for a door ID
 * and opens or closes it.
 */
using Quavetro.Game.Base;
using Quavetro.Game.Buildings;
using Quavetro.Game.Effects;
using Quavetro.Game.Entities;
using Quavetro.Game.Gui;
using BuildingButton = Quavetro.Game.Gui.BuildingButton;
using Quavetro.Game.Players;
using Quavetro.Game.Utils;
using System.Collections;
using UnityEngine;

namespace Quavetro.Game.Scenes
{
    public class TopLandScene : SceneBehaviour
    {
        public ActiveElement Altar;
        public ActiveElement Kitchen;

        /// <summary>
        /// Scene doors. InitDoors gives each door its target location and ID, and DoorOpen drives
        /// them by ID.
        /// </summary>
        public Door shtolnjaDour;
        public Door castleDour;
        public Door rightDungeon;
        public Door leftDungeon;
        public Door witchcave;
        public Door grave;
        public Door oldPortal;

        public Transform caveClosed;
        public Transform portalClosed;
        public Transform graveClosed;

        /// <summary>
        /// Parent of the castle building buttons. Initialize hides it in an empty world and turns
        /// off its button colliders for players who do not own the land.
        /// </summary>
        public Transform castleBuildings;

        /// <summary>
        /// Only one of the two sets plays at a time. StartWind plays strongSnow and stops snow, and
        /// StopWind does the reverse.
        /// </summary>
        public ParticleSystem[] snow;
        public ParticleSystem[] strongSnow;

        //03.03.2023 Добавил одверку дверей
        public SpriteRenderer woodDour;
        /// <summary>
        /// Open-door renderers, one for each citadel material. OnUpdateBuildings assigns one of
        /// them to castleDour.openDour.
        /// </summary>
        public SpriteRenderer clayDour;
        public SpriteRenderer stoneDour;

        /// <summary>
        /// Closed-door sprites that go with the renderers above. Each is set on
        /// castleDour.closeDour when its material is active.
        /// </summary>
        public Sprite closeWoodDour;
        public Sprite closeClayDour;
        public Sprite closeStoneDour;
        // 03.03.2023 -- спрайты дверей

        protected override void Awake()
        {
            // The base Awake has to run before the coroutine starts and before the camera is read,
            // since mSceneCamera is checked for null right after.
            base.Awake();

            // The setup runs as a coroutine so it can wait before touching doors and buildings.
            // Doors get no locations, handlers or IDs until that wait ends.
            StartCoroutine(Initialize());

            if (mSceneCamera != null)
            {
                mSceneCamera.SetOffsetY(-0.3f);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        /// <summary>
        /// Returning true lets ScenesManager.SetWind call StartWind or StopWind on this scene when
        /// the wind state changes.
        /// </summary>
        public override bool HasWind()
        {
            return true;
        }

        public override void StartWind()
        {
            base.StartWind();

            // Sets the shared flag before the particles swap, so other code reading SceneSettings
            // sees the strong wind at the same moment the visuals change.
            Kernel.GameSystem.SceneSettings.isStrongWind = true;

            for (int i = 0; i < snow.Length; i++)
            {
                snow[i].Stop();
            }
            for (int i = 0; i < strongSnow.Length; i++)
            {
                strongSnow[i].Play();
            }
        }

        public override void StopWind()
        {
            base.StopWind();

            // Clears the shared strong-wind flag to match the switch back to normal snow.
            Kernel.GameSystem.SceneSettings.isStrongWind = false;

            foreach (ParticleSystem ps in snow)
            {
                ps.Play();
            }
            foreach (ParticleSystem ps in strongSnow)
            {
                ps.Stop();
            }
        }

        public override void OnUpdateBuildings()
        {

            // If the current land has no building group there is no citadel material to read, so
            // the method does nothing.
            BuildingGroup group = Kernel.GameSession.Buildings.GetGroup(Kernel.SceneLoader.CurrentLand);
            if (group == null)
                return;

            // 03.03.2023 Добавление матриала дверей по мтериалу крепости.
            CastlePartMaterial cm = group.Castle.Citadel.Material;
            if (castleDour != null)
            {
                // A citadel with material None gets the wooden door. If the renderer for the
                // chosen material is not assigned, the case falls through to the final else.
                if(cm == CastlePartMaterial.None && woodDour != null)
                {
                    castleDour.openDour = woodDour;
                    castleDour.closeDour.sprite = closeWoodDour;
                }
                else if (cm == CastlePartMaterial.Clay && clayDour != null)
                {
                    castleDour.openDour = clayDour;
                    castleDour.closeDour.sprite = closeClayDour;
                }
                else if (cm == CastlePartMaterial.Stone && stoneDour != null)
                {
                    castleDour.openDour = stoneDour;
                    castleDour.closeDour.sprite = closeStoneDour;
                }
                else
                {
                    // An unmatched material, or a missing renderer for it, leaves the castle door
                    // with no open renderer and no closed sprite.
                    castleDour.openDour = null;
                    castleDour.closeDour.sprite = null;
                }
            // Closes the castle door again after its sprites change, passing false where DoorOpen
            // passes true.
            castleDour.Close(false);

            }
            // 03.03.2023 Добавление матриала дверей



            if (shtolnjaDour != null)
            {
                // The mine door is closed the same way whenever buildings update.
                shtolnjaDour.Close(false);
            }

        }

        /// <summary>
        /// Each known ID opens or closes its own door with the argument true. An ID without a case
        /// is ignored.
        /// </summary>
        public override void DoorOpen(GameDoorID doorId, bool open)
        {
            switch (doorId)
            {
                case GameDoorID.Shtolnya:
                    {
                        if (open)
                        {
                            shtolnjaDour.Open(true);
                        }
                        else
                        {
                            shtolnjaDour.Close(true);
                        }
                    }
                    break;

                case GameDoorID.Castle:
                    {
                        if (open)
                        {
                            castleDour.Open(true);
                        }
                        else
                        {
                            castleDour.Close(true);
                        }
                    }
                    break;

                case GameDoorID.DungeonRight:
                    {
                        if (open)
                        {
                            rightDungeon.Open(true);
                        }
                        else
                        {
                            rightDungeon.Close(true);
                        }
                    }
                    break;

                case GameDoorID.DungeonLeft:
                    {
                        if (open)
                        {
                            leftDungeon.Open(true);
                        }
                        else
                        {
                            leftDungeon.Close(true);
                        }
                    }
                    break;

                case GameDoorID.WitchCave:
                    {
                        if (open)
                        {
                            witchcave.Open(true);
                        }
                        else
                        {
                            witchcave.Close(true);
                        }
                    }
                    break;

                case GameDoorID.Grave:
                    {
                        if (open)
                        {
                            grave.Open(true);
                        }
                        else
                        {
                            grave.Close(true);
                        }
                    }
                    break;

                case GameDoorID.OldPortal:
                    {
                        if (open)
                        {
                            oldPortal.Open(true);
                        }
                        else
                        {
                            oldPortal.Close(true);
                        }
                    }
                    break;
            }
        }

        protected void PrayPlayer()
        {
            // Prayer starts only when the player has a behaviour and is still alive, so a dead or
            // uninitialised player is skipped.
            if (Kernel.GameSession.Actors.Player.Behaviour != null && Kernel.GameSession.Actors.Player.Hp > 0)
            {
                Kernel.GameSession.Actors.Player.GetBehaviour<PrayedBehaviour>().Pray(null);
            }
        }

        protected IEnumerator Initialize()
        {
            // Waits 0.1 seconds of game time before any setup, so doors and buildings are not
            // configured on the first frames.
            yield return new WaitForSeconds(0.1f);

            if (castleBuildings != null)
            {
                // The buildings show only when the world mode for this location is not Empty.
                castleBuildings.gameObject.SetActive(!IsWorldEmpty());

                if (!IsPlayerOwner())
                {
                    // For players who do not own the land, the Collider2D on each building button
                    // is turned off so the buttons cannot be hit through it. Buttons without a
                    // collider are left as they are.
                    BuildingButton[] buttons = castleBuildings.gameObject.GetComponentsInChildren<BuildingButton>();
                    foreach (BuildingButton b in buttons)
                    {
                        Collider2D c = b.GetComponent<Collider2D>();
                        if (c != null)
                        {
                            c.enabled = false;
                        }
                    }
                }
            }

            InitDoors();
        }

        protected void InitDoors()
        {
            Location location = Kernel.SceneLoader.location;

            // The mine and castle doors both lead up to the workshop of the current location, and
            // both use the castle-HP access check.
            shtolnjaDour.UpLocation = Locations.GetWorkshop(location);
            shtolnjaDour.BeforeEvent += OnBeforeDoorShtolnja;

            castleDour.UpLocation = Locations.GetWorkshop(location);
            castleDour.BeforeEvent += OnBeforeDoorShtolnja;

            if (IsPlayerOwner())
            {
                // Only shelter owner can open portals and do missions

                // Grave
                grave.UpLocation = Locations.GetGrave(location);
                InitializeMovedDoor(grave);

                // Witchcave
                witchcave.UpLocation = Locations.GetWitchcave(location);
                InitializeMovedDoor(witchcave);

                // OldPortal
                if (!Kernel.GameSession.Teams.IsPortalFinished)
                {
                    oldPortal.UpLocation = Locations.GetOldportal(location);
                    oldPortal.BeforeEvent += OnBeforeDoorOldportal;
                    InitializeMovedDoor(oldPortal);
                }
                else
                {
                    HideDoor(oldPortal, portalClosed);
                }
            }
            else
            {
                HideDoor(grave, graveClosed);
                HideDoor(witchcave, caveClosed);
                HideDoor(oldPortal, portalClosed);
            }

            // LeftDungeon
            leftDungeon.UpLocation = Locations.GetLeftDungeon(location);
            InitializeMovedDoor(leftDungeon);

            // RightDungeon
            rightDungeon.UpLocation = Locations.GetRightDungeon(location);
            InitializeMovedDoor(rightDungeon);

            // Set ids
            shtolnjaDour.DoorID = GameDoorID.Shtolnya;
            castleDour.DoorID = GameDoorID.Castle;
            rightDungeon.DoorID = GameDoorID.DungeonRight;
            leftDungeon.DoorID = GameDoorID.DungeonLeft;
            witchcave.DoorID = GameDoorID.WitchCave;
            grave.DoorID = GameDoorID.Grave;
            oldPortal.DoorID = GameDoorID.OldPortal;
        }

        protected void HideDoor(Door door, Transform doorClosed = null)
        {
            BoxCollider2D bc = door.GetComponent<BoxCollider2D>();
            if (bc != null)
            {
                bc.enabled = false;
            }
            door.enabled = false;

            door.gameObject.SetActive(false);

            if (doorClosed != null)
            {
                doorClosed.gameObject.SetActive(true);
            }
        }

        protected void InitializeMovedDoor(Door theDoor)
        {
            // After this, every open or close of the door moves its ButtonMove children and plays
            // the stone door sound.
            theDoor.OpenEvent += OpenMovedDoor;
            theDoor.CloseEvent += CloseMovedDoor;
        }

        protected void OpenMovedDoor(BaseDoor theDoor)
        {
            // Calls Go(true) on each ButtonMove under the door. CloseMovedDoor calls Go(false) to
            // reverse it.
            ButtonMove[] buttons = theDoor.GetComponentsInChildren<ButtonMove>();
            foreach (ButtonMove b in buttons)
            {
                b.Go(true);
            }
            // The sound is played at the door's transform rather than globally.
            Kernel.SoundManager.Play("stone_door", false, 1f, theDoor.transform);
        }

        protected void CloseMovedDoor(BaseDoor theDoor)
        {
            ButtonMove[] buttons = theDoor.GetComponentsInChildren<ButtonMove>();
            foreach (ButtonMove b in buttons)
            {
                b.Go(false);
            }
            Kernel.SoundManager.Play("stone_door", false, 1f, theDoor.transform);
        }

        protected bool CheckCastleHP()
        {
            // Returns true when the castle has HP left. A land with no building group also counts
            // as intact.
            BuildingGroup group = Kernel.GameSession.Buildings.GetGroup(Kernel.SceneLoader.CurrentLand);
            if (group != null)
            {
                return group.Castle.Hp > 0;
            }
            return true;
        }

        protected void OnBeforeDoorShtolnja(BaseDoor theDoor)
        {
            // If castle hp == 0 you can open door and close. Player owner or not
            theDoor.Enabled = IsPlayerOwner() || !CheckCastleHP();
        }

        protected void OnBeforeDoorOldportal(BaseDoor theDoor)
        {
            // Checked again each time the door is used, so finishing the portal after InitDoors
            // locks the door even though it was wired earlier.
            theDoor.Enabled = IsPlayerOwner() && !Kernel.GameSession.Teams.IsPortalFinished;
        }

        protected bool IsWorldEmpty()
        {
            // Reads worldMode at the location's numeric value minus 8, so the location value must
            // be at least 8 and in range. For example, location value 10 reads index 2.
            return (Kernel.Multiplayers.gameSettings.worldMode[(int)Kernel.SceneLoader.location - 8] == MultiplayerWorldMode.Empty);
        }

        protected bool IsPlayerOwner()
        {
            // Ownership is checked against SceneLoader.CurrentLand, while the world mode and door
            // locations use SceneLoader.location.
            return Kernel.GameSession.Actors.Player.OwnsLand(Kernel.SceneLoader.CurrentLand);
        }

    }
}
