/*
 * Drives the world-map screen: it resolves game services when exposed, shows each land's owner
 * flag and siege marker, and turns map selections and button presses into scene switches, teleport
 * payments and land purchases. OnSelectLand records the selected map button and whether it can be
 * entered, and UpdateInput, run from Unity's per-frame Update, acts on later Ok, Menu and Back
 * presses. Costs and player values reach localized dialog text through the EvalTag methods, and
 * confirmation callbacks take money before switching scene or granting land. Flags and attack
 * markers are refreshed on activation, after a purchase and when the buildings manager raises a
 * siege event.
 */
using System;
using Engine;
using UnityEngine;
using UnityEngine.UI;
using Engine.Components;
using Engine.Common;
using Engine.Localization;
using Engine.UI;
using Engine.UI.Forms;
using Quavetro.Game.Actors;
using Quavetro.Game.Base;
using Quavetro.Game.Buildings;
using Quavetro.Game.Input;
using Quavetro.Game.Players;
using Quavetro.Game.Utils;
using Form = Engine.UI.Forms.Form;
using Object = UnityEngine.Object;

namespace Quavetro.Game.UI.Forms
{
    public class MainMapForm : Form
    {
        #region Private fields
        /// <summary>
        /// Key-object container on the form's own game object; its values are scanned as map
        /// buttons, and it also holds flag sprites keyed "Flag&lt;Color&gt;" plus named UI objects
        /// such as "CastleLevelName" and "TipEnterInLand".
        /// </summary>
        private KeyObjectContainer mObjects;

        private BuildingsManager mBuildings;
        private IActorManager mActor;
        private GameBalance mGameBalance;
        private ILocalization mLocalization;

        /// <summary>
        /// Set by OnSelectLand; tells UpdateInput whether an Ok press goes to PressTown or to
        /// PressLand.
        /// </summary>
        private bool isTownSelect;

        /// <summary>
        /// The last selected map button when it can be entered, otherwise null; UpdateInput ignores
        /// Ok while this is null.
        /// </summary>
        private GameObject availableEnterLocation;
        #endregion

        #region Constructors and destructors
        public MainMapForm()
        {
        }
        #endregion

        #region Properties

        #endregion

        #region Public methods
        private void Update()
        {
            UpdateInput();
        }
        #endregion

        #region Event handlers
        #endregion

        #region Private methods
        /// <summary>
        /// Refreshes both ownership flags and siege markers, since a destroyed land can change its
        /// landlord as well as its siege state.
        /// </summary>
        private void OnLandDestroyed(BuildingsManager theManager, BuildingGroup theGroup)
        {
            UpdateFlags();
            UpdateAttackMarkers();
        }

        /// <summary>
        /// Siege handler subscribed in OnExpose; only markers need refreshing because ownership is
        /// unchanged.
        /// </summary>
        private void OnLandSieged(BuildingsManager theManager, BuildingGroup theGroup)
        {
            UpdateAttackMarkers();
        }
        #endregion

        #region Protected members
        protected override void OnExpose()
        {
            base.OnExpose();

            mObjects = GetComponent<KeyObjectContainer>();
            mActor = DContainer.Resolve<IActorManager>();
            mBuildings = DContainer.Resolve<BuildingsManager>();
            mGameBalance = DContainer.Resolve<GameBalance>();
            mLocalization = DContainer.Resolve<ILocalization>();
            mInput = DContainer.Resolve<InputManager>();
            if (mBuildings != null)
            {
                // The handler is removed again in OnDispose, so the manager does not keep calling
                // into a disposed form.
                mBuildings.LandSiegeEvent += OnLandSieged;
            }
        }
        protected override void OnDispose()
        {
            // The flag is read before the base call, so the release block below runs only if the
            // form was not already marked disposed on entry and the handler is not detached twice.
            bool prevDisposed = mDisposed;

            base.OnDispose();
            if (prevDisposed == false)
            {
                mActor = null;
                if (mBuildings != null)
                {
                    mBuildings.LandSiegeEvent -= OnLandSieged;
                    mBuildings = null;
                }
                mGameBalance = null;
                mLocalization = null;
                mInput = null;
            }
        }
        protected override void OnActivate()
        {
            base.OnActivate();
            UpdateFlags();
            UpdateAttackMarkers();
        }
        #endregion

        private void UpdateInput()
        {
            // Menu and Back take priority: when either is pressed this frame, an Ok press in the
            // same frame is not handled.
            if (mInput.GetButtonDown(GameButtons.MenuButton) || mInput.GetButtonDown(GameButtons.Back))
            {
                var topForm = mManager.TopNormalForm.GetComponent<Form>();
                if (topForm != null)
                {
                    // Menu opens the game menu only over a basic form, and Back closes only a
                    // dialog; any other pairing of form type and button does nothing.
                    if (topForm.Type == FormType.Basic && mInput.GetButtonDown(GameButtons.MenuButton))
                    {
                        GameMenuForm.Show();
                    }
                    else if (topForm.Type == FormType.Dialog && mInput.GetButtonDown(GameButtons.Back))
                    {
                        topForm.DeactivateSelf();
                    }
                }
            }
            else if (availableEnterLocation != null && mInput.GetButtonDown(GameButtons.Ok))
            {
                if (isTownSelect)
                {
                    PressTown(availableEnterLocation);
                }
                else
                {
                    PressLand(availableEnterLocation);
                }
            }
        }

        /// <summary>
        /// Tag resolver for TagProccessor: fills theText for the cost tags and for "Color", which
        /// here compares the teleport cost with the player's money; any other tag is passed on to
        /// the player's own EvalTag.
        /// </summary>
        public bool EvalTag(string theTag, out string theText)
        {
            theText = string.Empty;
            switch (theTag)
            {
                case "TeleportCost": theText = GetTeleportCost().ToString(); return true;
                case "LandCost": theText = GetLandCost().ToString(); return true;
                case "Color": theText = GetTeleportCost() <= mActor.Player.Money ? "green" : "red"; return true;
            }
            return mActor.Player.EvalTag(theTag, out theText);
        }
        /// <summary>
        /// Handles "Color" itself, giving the same result as EvalTag, then defers everything else
        /// to EvalTag.
        /// </summary>
        public bool EvalTeleportTag(string theTag, out string theText)
        {
            theText = string.Empty;
            switch (theTag)
            {
                case "Color": theText = GetTeleportCost() <= mActor.Player.Money ? "green" : "red"; return true;
            }
            return EvalTag(theTag, out theText);
        }
        /// <summary>
        /// Overrides "Color" so it compares the land cost, not the teleport cost, with the player's
        /// money, e.g. a cost of 500 against 300 money gives "red"; other tags go to EvalTag.
        /// </summary>
        public bool EvalBuyLandTag(string theTag, out string theText)
        {
            theText = string.Empty;
            switch (theTag)
            {
                case "Color": theText = GetLandCost() <= mActor.Player.Money ? "green" : "red"; return true;
            }
            return EvalTag(theTag, out theText);
        }

        /// <summary>
        /// Applies a percentage surcharge with integer division; with extraPercent at 0 the result
        /// equals the balance cost, e.g. 200 + (200 * 0) / 100 = 200.
        /// </summary>
        public int GetTeleportCost()
        {
            int extraPercent = 0;
            int cost = Kernel.GameBalance.Different.Teleport2TownCost;
            return cost + (cost * extraPercent) / 100;
        }

        public int GetLandCost()
        {
            return mGameBalance.Different.WorldCost;
        }

        public void PressTown(GameObject theTown)
        {
            // A landlord who has not yet visited their homeland is refused the town and only sees
            // a message.
            if(!mActor.Player.HomeLandVisited && mActor.Player.IsLandlord())
            {
                MessageDialog.ShowTextId("CITY_NOT_AVAILABLE");
                return;
            }
            
            // Landlords pay for the teleport after confirming in a dialog; everyone else goes to
            // the town directly at no cost.
            if (Kernel.GameSession.Actors.Player.IsLandlord())
            {
                string text = mLocalization != null ? mLocalization.Get("TELEPORT_Town") : string.Empty;
                text = TagProccessor.ProccessText(text, EvalTeleportTag);

                var dlg = YesNoDialog.ShowText(text, (theForms) =>
                {
                    var yesNoDlg = theForms as YesNoDialog;
                    if (yesNoDlg != null)
                    {
                        if (yesNoDlg.Result)
                        {
                            // Money is taken only inside the Yes callback, so closing the dialog
                            // with No costs nothing.
                            mActor.Player.Money -= GetTeleportCost();
                            Kernel.SceneLoader.SwitchToScene(Location.Town);
                        }
                    }
                });

                if (dlg != null)
                {
                    // The Yes button is disabled when the player cannot afford the cost, which
                    // keeps the callback from deducting more money than the player has.
                    dlg.YesButtonEnable = GetTeleportCost() <= mActor.Player.Money;
                }
            }
            else
            {
                Kernel.SceneLoader.SwitchToScene(Location.Town);
            }
        }
        public void PressLand(GameObject theLand)
        {
            // Map buttons carry their land as a string under the "Land" key; a button without that
            // container is ignored.
            var container = theLand.GetComponent<KeyStringContainer>();
            if (container == null)
            {
                return;
            }
            
            Land land = Base.Lands.Parse(container["Land"]);
            // Until the homeland has been visited every land press goes through VisitHomeland;
            // afterwards only owned lands can be entered, and a press on any other land does
            // nothing.
            if (mActor.Player.HomeLandVisited == false)
            {
                VisitHomeland(land);                
            }
            else if (mActor.Player.OwnsLand(land))
            {
                // Sets the arrival anchor before the scene switch so the ground scene places the
                // player at its center.
                mActor.Player.StartAnchor = Player.LocationAnchor.Center;
                Kernel.SceneLoader.SwitchToScene(Base.Lands.GetGround(land));
            }

        }

        /// <summary>
        /// Asks for confirmation with the land cost in the text; on Yes it deducts the cost, grants
        /// the land to the player and to every player in mActor.Players that IsAlly reports as
        /// allied, then redraws the flags.
        /// </summary>
        public void BuyLand(Land theLand)
        {
            string text = mLocalization != null ? mLocalization.Get("BUY_PART_WORLD") : string.Empty;
            text = TagProccessor.ProccessText(text, EvalBuyLandTag);

            var dlg = YesNoDialog.ShowText(text, (theForms) =>
            {
                var yesNoDlg = theForms as YesNoDialog;
                if (yesNoDlg != null)
                {
                    if (yesNoDlg.Result)
                    {
                        mActor.Player.Money -= GetLandCost();
                        Kernel.GameSession.Actors.Player.AddLand(theLand, true);

                        foreach (Player player in mActor.Players)
                        {
                            if (player.IsAlly(Kernel.GameSession.Actors.Player))
                            {
                                player.AddLand(theLand, true);
                            }
                        }

                        UpdateFlags();
                    }
                }
            });

            if (dlg != null)
            {
                // Same affordability guard as in PressTown, here using the land cost.
                dlg.YesButtonEnable = GetLandCost() <= mActor.Player.Money;
            }
        }

        public void VisitHomeland(Land theLand)
        {
            // Entering the homeland is allowed only when the player already owns it; otherwise a
            // message explains the requirement.
            if (Kernel.GameSession.Actors.Player.OwnsLand(theLand))
            {
                Kernel.SceneLoader.SwitchToScene(Base.Lands.GetGround(theLand));
            }
            else
            {
                MessageDialog.ShowTextId("REQ_ALIEN_WORLD_2");
            }
        }
        
        public void UpdateFlags()
        {
            if (mObjects == null)
            {
                return;
            }

            // Each value must be a game object with a "Land" string and a child "Flag" object;
            // values failing any check are skipped without error.
            foreach (var value in mObjects.Values)
            {
                var button = value as GameObject;
                if (button == null)
                {
                    continue;
                }

                var container = button.GetComponent<KeyStringContainer>();
                if (container == null)
                {
                    continue;
                }

                var childContainer = button.GetComponent<KeyObjectContainer>();
                if (childContainer == null)
                {
                    continue;
                }

                var flag = childContainer["Flag"] as GameObject;
                if (flag == null)
                {
                    continue;
                }

                Land land = Base.Lands.Parse(container["Land"]);
                Actor landlord = mActor.GetLandlord(land);
                // Lands with no landlord get the Undefined colour, which SetFlag resolves through
                // the "FlagUndefined" sprite key.
                if (landlord == null)
                {
                    SetFlag(flag, Banner.Color.Undefined);
                    continue;
                }

                SetFlag(flag, landlord.BannerColor);
            }
        }

        private void UpdateAttackMarkers()
        {
            if (mObjects == null)
            {
                return;
            }

            // A marker is shown only when the player owns the land, the land has a building group
            // and that group is under siege; in every other case it is hidden.
            foreach (var value in mObjects.Values)
            {
                var button = value as GameObject;
                if (button == null)
                {
                    continue;
                }

                var container = button.GetComponent<KeyStringContainer>();
                if (container == null)
                {
                    continue;
                }

                var childContainer = button.GetComponent<KeyObjectContainer>();
                if (childContainer == null)
                {
                    continue;
                }

                var attackMarker = childContainer["AttackMarker"] as GameObject;
                if (attackMarker == null)
                {
                    continue;
                }

                Land land = Base.Lands.Parse(container["Land"]);
                if (mActor.Player.OwnsLand(land) == false)
                {
                    attackMarker.SetActive(false);
                    continue;
                }

                BuildingGroup group = mBuildings.GetGroup(land);
                if (group == null)
                {
                    attackMarker.SetActive(false);
                    continue;
                }

                attackMarker.SetActive(group.UnderSiege);
            }
        }
        public void SetFlag(GameObject theFlag, Banner.Color theColor)
        {
            if (mObjects == null)
            {
                return;
            }

            var image = theFlag.GetComponent<Image>();
            if (image == null)
            {
                return;
            }

            // Builds the sprite key from the enum name, e.g. a red banner looks up "FlagRed"; when
            // no sprite is stored under that key the flag is hidden rather than left showing an
            // old colour.
            string key = string.Format("Flag{0}", theColor.ToString());
            var flagTexture = mObjects[key] as Sprite;
            if (flagTexture == null)
            {
                theFlag.SetActive(false);
                return;
            }

            theFlag.SetActive(true);
            image.sprite = flagTexture;
        }

        /// <summary>
        /// Shows the castle's building name only for lands that have both a building group and a
        /// landlord; otherwise the label object is hidden.
        /// </summary>
        private void FillDataAboutCastleUpgradeLevel(Land selectLand)
        {
            GameObject castleLevel = mObjects["CastleLevelName"] as GameObject;
            if (castleLevel == null)
            {
                return;
            }

            TextLabel label = castleLevel.GetComponent<TextLabel>();
            if (label == null)
            {
                return;
            }

            BuildingGroup bGroup = mBuildings.GetGroup(selectLand);
            Actor actor = mActor.GetLandlord(selectLand);
            if (bGroup != null && actor != null)
            {
                castleLevel.SetActive(true);
                string levelName = bGroup.Castle.GetBuildingName();
                label.Format(levelName);
            }
            else
            {
                castleLevel.SetActive(false);
            }
        }

        private void ActivateTipEnterInLocation(Land selectLand, bool canEnter)
        {
            // Shows the enter tip only when the selection can be entered.
            GameObject tipEnterInLocation = mObjects["TipEnterInLand"] as GameObject;
            if(tipEnterInLocation == null)
            {
                return;
            }

            tipEnterInLocation.SetActive(canEnter);
        }

        public void OnSelectLand(GameObject buttonSelect)
        {
            // Cleared first so a failed or unknown selection never leaves the previous button
            // enterable.
            availableEnterLocation = null;
            
            // The land comes from a "Land" string when present, otherwise from an int "Location"
            // cast to Land; with neither container it stays Land.Unknown.
            Land selectLand = Land.Unknown;
            var stringContainer = buttonSelect.GetComponent<KeyStringContainer>();
            if (stringContainer != null)
            {
                selectLand = Base.Lands.Parse(stringContainer["Land"]);
            }
            else
            {
                var intContainer = buttonSelect.GetComponent<KeyIntContainer>();
                if (intContainer != null)
                {
                    selectLand = (Land)intContainer["Location"];
                }
            }
            isTownSelect = selectLand == Land.Town;
            // The town can always be entered; any other land only when the player owns it.
            bool canEnter = mActor.Player.OwnsLand(selectLand) || isTownSelect;
            availableEnterLocation = canEnter ? buttonSelect : null;

            FillDataAboutCastleUpgradeLevel(selectLand);
            ActivateTipEnterInLocation(selectLand, canEnter); 
        }
        
        #region Static members
        /// <summary>
        /// Name of the prefab for this form.
        /// </summary>
        public const string PrefabName = "MainMap";
        #endregion
    }
}
