/*
 * Builds and drives a diplomacy panel that lists teams and their players, with a stats panel for
 * the selected player. Awake adds three copies of the Team1 template and collects every team view.
 * After each enable, the first Update fills the views from the session's teams and selects the
 * local player. From then on, every three seconds it re-sorts the views and reorders them on
 * screen to match. Picking a player sends its actor to the stats panel and decides whether the ban
 * and delete buttons show. Both buttons ask for confirmation and then rebuild the teams.
 */
using System;
using Engine.UI.Components;
using Engine.UI.Forms;
using Quavetro.Game.Base;
using Quavetro.Game.Teams;
using Quavetro.Game.UI.Forms;
using UnityEngine;

namespace Quavetro.Game.UI.Hero
{
    public class DiplomacyPanelNew : Panel
    {
        /// <summary>
        /// Seconds between re-sorts of the team views in Update.
        /// </summary>
        private const float updatePeriod = 3f;

        /// <summary>
        /// Counts down by frame time and starts at zero, so the first Update after creation
        /// re-sorts at once as well.
        /// </summary>
        private float updateTimer;

        // teams
        private DiplomacyTeam[] teams;

        // stats panel
        private DiplomacyPlayerStats statsPanel;

        // button ban
        private Transform buttonBan;

        private Transform buttonDelete;

        /// <summary>
        /// Cleared in OnEnable, so the first Update after every enable rebuilds the teams and
        /// reselects the local player.
        /// </summary>
        private bool mInitialized;

        #region General

        protected override void Awake()
        {
            base.Awake();

            Transform t = this.transform.Find("WindowTeams/Team1");
            this.statsPanel = GetComponentInChildren<DiplomacyPlayerStats>(true);

            if (t != null)
            {
                // Team1 serves as a template, and three copies named Team2, Team3 and Team4 are
                // added beside it. Awake runs once per object in Unity, so re-enabling the panel
                // adds no more copies.
                const int teamsCount = 4;
                for (int i = 0; i < teamsCount - 1; ++i)
                {
                    GameObject cloneTeam = Instantiate(t.gameObject, t.parent);
                    if (cloneTeam != null)
                    {
                        cloneTeam.name = "Team" + (i + 2);
                    }
                }
            }

            // Collected after cloning, inactive views included. UpdateTeams indexes this array by
            // home land, so every (int)HomeLand in use must be below teams.Length.
            this.teams = GetComponentsInChildren<DiplomacyTeam>(true);

            this.buttonBan = this.transform.Find("ButtonBan");
            this.buttonDelete = this.transform.Find("ButtonDelete");
        }

        private void Start()
        {
            // Both buttons start hidden and only OnPlayerSelect shows them.
            if (this.buttonBan != null)
            {
                this.buttonBan.gameObject.SetActive(false);
            }

            if (this.buttonDelete != null)
            {
                this.buttonDelete.gameObject.SetActive(false);
            }
        }

        private void OnEnable()
        {
            mInitialized = false;
        }

        // ===========================================================

        private void Update()
        {
            if (mInitialized == false)
            {
                mInitialized = true;
                this.UpdateTeams();
                this.SelectPlayer();
            }

            this.updateTimer -= Time.deltaTime;
            if (this.updateTimer < 0f)
            {
                this.updateTimer = DiplomacyPanelNew.updatePeriod;
                this.SortTeams();
            }
        }

        private void UpdateTeams()
        {
            for (int i = 0; i < this.teams.Length; ++i)
            {
                // Every view is cleared first and slot i gets the land with value i. Lands that no
                // team holds therefore stay as empty views.
                this.teams[i].Set(null, (Land)i);
            }

            foreach (Team team in Kernel.GameSession.Teams)
            {
                Land location = team.HomeLand;
                if (location != Land.Unknown)
                {
                    // A team takes the slot whose index equals its home land, and teams with
                    // Land.Unknown get no view. If two teams share a home land, the later one
                    // wins.
                    this.teams[(int)location].Set(team, location);
                }
            }

            this.SortTeams();
        }

        private void SortTeams()
        {
            // Array.Sort without a comparer uses DiplomacyTeam's own comparison, so the ordering
            // rules live in that type. Sibling indices 0, 1, 2 and so on are then applied, so the
            // on-screen order follows the sorted array.
            Array.Sort(this.teams);

            int index = 0;
            foreach (DiplomacyTeam team in this.teams)
            {
                team.transform.SetSiblingIndex(index);
                ++index;
            }
        }

        #endregion

        public void SelectPanel(int index)
        {

        }

        public void OnPlayerSelect(DiplomacyPlayer player)
        {
            // With no stats panel nothing happens, and a null player leaves the stats panel and
            // buttons as they were.
            if (this.statsPanel == null)
            {
                return;
            }

            if (player != null)
            {
                var actor = player.Actor;
                this.statsPanel.Actor = actor;
                // Ban and delete show only when all of these hold: the session is multiplayer,
                // this machine is the server, the scene is not Asgard, and the actor is a human
                // player other than the local one. In every other case both are hidden.
                if (Kernel.GameSession.IsMultiplayer && Kernel.Multiplayers.IsServer() &&
                    Kernel.SceneLoader.location != Location.Asgard &&
                    actor != null && actor.ActorType == Quavetro.Game.Actors.ActorType.Player &&
                    actor != Kernel.GameSession.Actors.Player)
                {
                    if (this.buttonBan != null)
                    {
                        this.buttonBan.gameObject.SetActive(true);
                    }

                    if (this.buttonDelete != null)
                    {
                        this.buttonDelete.gameObject.SetActive(true);
                    }
                }
                else
                {
                    if (this.buttonBan != null)
                    {
                        this.buttonBan.gameObject.SetActive(false);
                    }

                    if (this.buttonDelete != null)
                    {
                        this.buttonDelete.gameObject.SetActive(false);
                    }
                }
            }
        }

        public void BanPlayer()
        {
            // Does nothing outside multiplayer mode or when no actor is shown.
            if (!Kernel.Profiles.IsMultiplayerMode || this.statsPanel.Actor == null)
            {
                return;
            }

            // The actor is read inside the callback, so the target is whoever the stats panel
            // shows when the user confirms.
            YesNoDialog.ShowTextId("ARE_YOU_SURE", (theForm) =>
            {
                YesNoDialog dialog = theForm as YesNoDialog;
                if (dialog != null)
                {
                    if (dialog.Result)
                    {
                        Kernel.Multiplayers.BanPlayer(this.statsPanel.Actor.SteamID);
                        // Rebuilds every team view from the session so the change appears in the
                        // list.
                        this.UpdateTeams();
                    }
                }
            });
        }

        public void DeletePlayer()
        {
            if (!Kernel.Profiles.IsMultiplayerMode || this.statsPanel.Actor == null)
            {
                return;
            }

            YesNoDialog.ShowTextId("ARE_YOU_SURE", (theForm) =>
            {
                YesNoDialog dialog = theForm as YesNoDialog;
                if (dialog != null)
                {
                    if (dialog.Result)
                    {
                        Kernel.Multiplayers.RemovePlayer(this.statsPanel.Actor.SteamID, false);
                        this.UpdateTeams();
                    }
                }
            });
        }

        private void SelectPlayer()
        {
            // Finds the local player's team view, then selects that player's cell as a click
            // would, decorates and highlights it, and gives it UI focus. The loop stops at the
            // first matching team view even if the cell is not found there.
            var player = Kernel.GameSession.Actors.Player;
            if (player == null)
            {
                return;
            }

            var team = player.Team;
            foreach (DiplomacyTeam dt in this.teams)
            {
                if (dt.Team == team)
                {
                    var cell = dt.FindPlayer(player);
                    if (cell != null)
                    {
                        this.OnPlayerSelect(cell);
                        dt.DecoratePlayerSelection(cell.GetComponent<RectTransform>());
                        dt.HighlightPanel(dt);
                        Kernel.FormManager.FocusObject = cell.gameObject;
                    }
                    break;
                }
            }
        }
    }
}
