/*
 * Shows human players and bots in four fixed sets of row slots, one set per home ground, and lets
 * the user ban or remove the actor in a row after confirming. Awake registers two input actions on
 * every row, and all of them go to OnInput, which resolves the row from the selected object. Start
 * fills the rows at once, and Update refills them about once per second. Each refill clears all
 * rows and then puts each actor into the first empty row of the set for its ground.
 */
using Engine.UI.Components;
using Engine.UI.Forms;
using Quavetro.Game.Actors;
using Quavetro.Game.UI.Forms;
using UnityEngine;
using Quavetro.Game.UI.MainMenu;

namespace Quavetro.Game.UI.Hero
{
    public class DiplomacyPanel : Panel
    {
        /// <summary>
        /// Seconds between refills in Update.
        /// </summary>
        private const float updatePeriod = 1f;

        // input actions
        private const int actionBan = 45;
        /// <summary>
        /// Both action ids are registered on every row in Awake and checked in OnInput; any other
        /// action reaching OnInput is ignored.
        /// </summary>
        private const int actionRemove = 44;

        // game objects
        [SerializeField] private PlayerLine[] playersSiberia;
        /// <summary>
        /// Row slots per home ground, set in the editor; any of these arrays may be null, and every
        /// loop checks for that.
        /// </summary>
        [SerializeField] private PlayerLine[] playersStone;
        [SerializeField] private PlayerLine[] playersForest;
        [SerializeField] private PlayerLine[] playersSwamp;

        // update timer
        private float updateTimer;

        /// <summary>
        /// Every row in each non-null set gets the same handler for both actions, so OnInput has to
        /// find out which row was used from the selected object.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            if (this.playersSiberia != null)
            {
                foreach (PlayerLine line in this.playersSiberia)
                {
                    FormInputAction.AddAction(line.gameObject, DiplomacyPanel.actionBan, this.OnInput, true, false, 0.3f);
                    FormInputAction.AddAction(line.gameObject, DiplomacyPanel.actionRemove, this.OnInput, true, false, 0.3f);
                }
            }
            if (this.playersStone != null)
            {
                foreach (PlayerLine line in this.playersStone)
                {
                    FormInputAction.AddAction(line.gameObject, DiplomacyPanel.actionBan, this.OnInput, true, false, 0.3f);
                    FormInputAction.AddAction(line.gameObject, DiplomacyPanel.actionRemove, this.OnInput, true, false, 0.3f);
                }
            }
            if (this.playersForest != null)
            {
                foreach (PlayerLine line in this.playersForest)
                {
                    FormInputAction.AddAction(line.gameObject, DiplomacyPanel.actionBan, this.OnInput, true, false, 0.3f);
                    FormInputAction.AddAction(line.gameObject, DiplomacyPanel.actionRemove, this.OnInput, true, false, 0.3f);
                }
            }
            if (this.playersSwamp != null)
            {
                foreach (PlayerLine line in this.playersSwamp)
                {
                    FormInputAction.AddAction(line.gameObject, DiplomacyPanel.actionBan, this.OnInput, true, false, 0.3f);
                    FormInputAction.AddAction(line.gameObject, DiplomacyPanel.actionRemove, this.OnInput, true, false, 0.3f);
                }
            }
        }

        /// <summary>
        /// updateTimer starts at zero, so the first Update refills the rows again, and after that
        /// it refills once per updatePeriod.
        /// </summary>
        private void Start()
        {
            this.UpdatePlayers();
        }

        private void Update()
        {
            // The timer is reset to the full period instead of carrying the overshoot, so refills
            // come slightly more than one second apart.
            this.updateTimer -= Time.deltaTime;
            if (this.updateTimer < 0f)
            {
                this.updateTimer = DiplomacyPanel.updatePeriod;
                this.UpdatePlayers();
            }
        }

        /// <summary>
        /// Input is ignored unless the selected object carries a PlayerLine component.
        /// </summary>
        private void OnInput(int action, GameObject selectedObject)
        {
            if (selectedObject == null)
            {
                return;
            }

            PlayerLine line = selectedObject.GetComponent<PlayerLine>();
            if (line == null)
            {
                return;
            }

            if (action == DiplomacyPanel.actionBan)
            { // ban player
                this.BanPlayer(line);
            }
            else if (action == DiplomacyPanel.actionRemove)
            { // remove player
                this.DeletePlayer(line);
            }
        }

        // =====================================================

        private void UpdatePlayers()
        {
            // Clearing first is required because UpdatePlayer fills the first empty row; without
            // it, stale actors would keep their rows and the sets would fill up.
            this.ClearPlayers();
            // Humans are placed before bots, so in each ground's set they take the earlier rows;
            // the banner colour, cast to int, picks the ground.
            foreach (Players.Player actor in Kernel.GameSession.Actors.Players)
            {
                Base.Location land = Base.Lands.GetGround((int)actor.BannerColor);
                this.UpdatePlayer(actor, land);
            }
            foreach (Bot.BotPlayer bot in Kernel.GameSession.Actors.Bots)
            {
                Base.Location land = Base.Lands.GetGround((int)bot.BannerColor);
                this.UpdatePlayer(bot, land);
            }
        }

        private void ClearPlayers()
        {
            if (this.playersSiberia != null)
            {
                foreach (PlayerLine line in this.playersSiberia)
                {
                    line.Actor = null;
                }
            }
            if (this.playersStone != null)
            {
                foreach (PlayerLine line in this.playersStone)
                {
                    line.Actor = null;
                }
            }
            if (this.playersForest != null)
            {
                foreach (PlayerLine line in this.playersForest)
                {
                    line.Actor = null;
                }
            }
            if (this.playersSwamp != null)
            {
                foreach (PlayerLine line in this.playersSwamp)
                {
                    line.Actor = null;
                }
            }
        }

        /// <summary>
        /// Picks the row set for homeLand and assigns the actor to its first row with no actor.
        /// </summary>
        private void UpdatePlayer(Actor actorData, Base.Location homeLand)
        {
            PlayerLine[] lines = null;
            if (homeLand == Base.Location.Siberia)
            {
                lines = this.playersSiberia;
            }
            else if (homeLand == Base.Location.Stone)
            {
                lines = this.playersStone;
            }
            else if (homeLand == Base.Location.Swamp)
            {
                lines = this.playersSwamp;
            }
            else if (homeLand == Base.Location.Forest)
            {
                lines = this.playersForest;
            }
            // A ground outside the four handled ones, or a set left unassigned, leaves the actor
            // without a row.
            if (lines == null)
            {
                return;
            }
            // If every row in the set is taken, the actor is not shown.
            foreach (PlayerLine line in lines)
            {
                if (line.Actor == null)
                {
                    line.Actor = actorData;
                    break;
                }
            }
        }
        
        // =====================================================

        public void BanPlayer(PlayerLine line)
        {
            // Acts only in multiplayer mode and only on a row that currently shows an actor.
            if (!Kernel.Profiles.IsMultiplayerMode || line.Actor == null)
            {
                return;
            }

            // The actor is captured now because the periodic refill can clear the row or reassign
            // it while the dialog is open.
            Actor actor = line.Actor;
            YesNoDialog.ShowTextId("ARE_YOU_SURE", (theForm) =>
            {
                YesNoDialog dialog = theForm as YesNoDialog;
                if (dialog != null)
                {
                    if (dialog.Result)
                    {
                        // The actor is banned by SteamID only if the user confirms, and the rows
                        // are refilled at once instead of at the next timer tick.
                        Kernel.Multiplayers.BanPlayer(actor.SteamID);
                        this.UpdatePlayers();
                    }
                }
            });
        }

        /// <summary>
        /// Works the same way as BanPlayer, but calls RemovePlayer instead of banning.
        /// </summary>
        public void DeletePlayer(PlayerLine line)
        {
            if (!Kernel.Profiles.IsMultiplayerMode || line.Actor == null)
            {
                return;
            }

            Actor actor = line.Actor;
            YesNoDialog.ShowTextId("ARE_YOU_SURE", (theForm) =>
            {
                YesNoDialog dialog = theForm as YesNoDialog;
                if (dialog != null)
                {
                    if (dialog.Result)
                    {
                        Kernel.Multiplayers.RemovePlayer(actor.SteamID, false);
                        this.UpdatePlayers();
                    }
                }
            });
        }
    }
}
