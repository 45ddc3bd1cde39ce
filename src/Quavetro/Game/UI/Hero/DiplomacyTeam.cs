/*
 * Drives one team card in a diplomacy view. The card shows a team's totem, header colour,
 * description, level and portal fragment count, and it places each member into a player slot
 * chosen by actor class. Set binds a team, or no team, together with a home land and redraws
 * everything; after that, only the fragment count is refreshed, when the card is enabled and every
 * three seconds. CompareTo orders cards so that cards with a team come before empty ones, then
 * teams with a finished portal come first, then teams with more fragments, with ties broken by
 * land. A static field shared by all cards tracks the highlighted card, and two reusable, paused
 * tween sequences animate highlight and fade.
 */
using System;
using DG.Tweening;
using Engine.Attributes;
using Engine.UI;
using Quavetro.Game.Base;
using Quavetro.Game.Teams;
using UnityEngine;
using UnityEngine.UI;

namespace Quavetro.Game.UI.Hero
{
    public class DiplomacyTeam : MonoBehaviour, IComparable
    {
        /// <summary>
        /// The sprite and colour arrays are indexed by the land cast to int, so they need an entry
        /// for every land passed to DecorateBar.
        /// </summary>
        [SerializeField] private StyleDiplomacyTeam styleDiplomacyTeam;

        /// <summary>
        /// Shared by every card, so at most one card is recorded as highlighted at a time.
        /// </summary>
        private static DiplomacyTeam currentTeam;

        private Image mImagePanelSelector;

        private Image mImageHeaderBar;

        private Image mImageTotem;

        private Image mImageTotemHighlight;

        private Image mImagePanelSelectorPlayer;

        private RectTransform mImagePanelSelectorPlayerRect;

        /// <summary>
        /// Collected from the children in Awake; the array index is the slot number that Set
        /// matches against ActorClass.
        /// </summary>
        private DiplomacyPlayer[] mPlayers;

        private TextLabel mTeamDescription;

        private TextLabel mTeamLevel;

        private TextLabel mTeamFragmentCount;

        /// <summary>
        /// Stays Unknown until Set is called; Set with Unknown skips the bar decoration.
        /// </summary>
        private Land mLocation = Land.Unknown;

        private Tween mAnimationPanelHighlight;

        private Tween mAnimationPanelFade;

        private Team mTeam;

        /// <summary>
        /// Starts at the full period, so the first timed refresh comes three seconds after the
        /// first Update; OnEnable covers the refresh on showing.
        /// </summary>
        private float mUpdateTime = UpdatePeriod;

        // property
        public Team Team
        {
            get { return this.mTeam; }
        }

        public Land Location
        {
            get { return this.mLocation; }
        }

        // update period
        private const float UpdatePeriod = 3f;

        #region General

        /// <summary>
        /// A null argument or one that is not a DiplomacyTeam returns -1, placing this card first;
        /// for example, if this team has 3 fragments, the other has 5 and neither portal is
        /// finished, the result is 1, so this card sorts after the other.
        /// </summary>
        public int CompareTo(object obj)
        {
            DiplomacyTeam dt = obj as DiplomacyTeam;
            if (dt == null)
            {
                return -1;
            }

            // An empty card sorts after any card with a team; two empty cards are ordered by land.
            if (this.mTeam == null)
            { // this team does not exist
                if (dt.Team == null)
                { // compare by banners
                    if (this.mLocation < dt.mLocation)
                    {
                        return -1;
                    }
                    return this.mLocation == dt.mLocation ? 0 : 1;
                }
                return 1;
            }

            if (dt.Team == null || (this.mTeam.IsPortalFinished && !dt.Team.IsPortalFinished))
            { // another team does not exist or the team opened a portal
                return -1;
            }

            if (dt.Team.IsPortalFinished && !this.mTeam.IsPortalFinished)
            { // the team opened a portal
                return 1;
            }

            // Reached when both portals are finished or neither is; equal fragment counts, or both
            // finished, fall back to land order.
            if (dt.Team.IsPortalFinished || dt.Team.PortalFragmentCount == this.mTeam.PortalFragmentCount)
            { // compare by banners
                if (this.mLocation < dt.mLocation)
                {
                    return -1;
                }
                return this.mLocation == dt.mLocation ? 0 : 1;
            }

            if (dt.Team.PortalFragmentCount > this.mTeam.PortalFragmentCount)
            {
                return 1;
            }
            return -1;
        }

        /// <summary>
        /// Each child path looked up here must exist, or the chained GetComponent call throws.
        /// </summary>
        private void Awake()
        {
            this.mImageTotem = transform.Find("Totems/View").GetComponent<Image>();

            this.mImageHeaderBar = transform.Find("panel_top").GetComponent<Image>();

            this.mImagePanelSelector = transform.Find("panel_select").GetComponent<Image>();

            this.mImageTotemHighlight = transform.Find("Totems/Highlight").GetComponent<Image>();

            this.mImagePanelSelectorPlayer = this.transform.Find("panel_selectPlayer").GetComponent<Image>();
            // The player selector starts fully transparent; the highlight sequence fades it in.
            this.mImagePanelSelectorPlayer.color = new Color(1f, 1f, 1f, 0f);
            this.mImagePanelSelectorPlayerRect = this.mImagePanelSelectorPlayer.rectTransform;

            this.SetupAnimations();

            // Inactive children are included, and their order gives each slot the index passed to
            // Init.
            this.mPlayers = GetComponentsInChildren<DiplomacyPlayer>(true);
            for (int i = 0; i < this.mPlayers.Length; ++i)
            {
                this.mPlayers[i].Init(i);
            }

            this.mTeamDescription = transform.Find("TeamDescription").GetComponent<TextLabel>();
            this.mTeamLevel = transform.Find("TeamLevel").GetComponent<TextLabel>();
            this.mTeamFragmentCount = transform.Find("TeamPortalFragments").GetComponent<TextLabel>();
        }

        /// <summary>
        /// Both sequences are built once and paused; SetAutoKill(false) keeps them alive so Restart
        /// can replay them, and SetUpdate(true) makes them ignore the time scale.
        /// </summary>
        private void SetupAnimations()
        {
            this.mAnimationPanelHighlight = DOTween.Sequence()
                .Append(this.mImagePanelSelector.DOFade(1f, 0.25f))
                .Join(((RectTransform)this.mImagePanelSelector.transform).DOScaleX(1f, 0.35f))
                .Join(this.mImageTotemHighlight.DOFade(1f, 0.15f))
                .Join(this.mImagePanelSelectorPlayer.DOFade(1f, 0.15f))
                .SetUpdate(true)
                .SetAutoKill(false)
                .OnKill(() =>
                {
                    this.mAnimationPanelHighlight = null;
                })
                .Pause();

            this.mAnimationPanelFade = DOTween.Sequence()
                .Append(this.mImagePanelSelector.DOFade(0f, 0.25f))
                .Join(((RectTransform)this.mImagePanelSelector.transform).DOScaleX(0f, 0.35f))
                .Join(this.mImageTotemHighlight.DOFade(0f, 0.15f))
                .Join(this.mImagePanelSelectorPlayer.DOFade(0f, 0.15f))
                .SetUpdate(true)
                .SetAutoKill(false)
                .OnKill(() =>
                {
                    this.mAnimationPanelFade = null;
                })
                .Pause();
        }

        /// <summary>
        /// Killing the sequences fires their OnKill callbacks, which clear the fields.
        /// </summary>
        private void OnDestroy()
        {
            this.mAnimationPanelFade.Kill();
            this.mAnimationPanelHighlight.Kill();
            this.mPlayers = null;
        }

        /// <summary>
        /// Without a team, the card uses the inactive banner sprite and a fixed dark grey header
        /// instead of the team colour.
        /// </summary>
        private void DecorateBar(Land land, bool hasTeam)
        {
            this.mImageTotem.sprite = hasTeam ? this.styleDiplomacyTeam.spritesLandBanners[(int)land] : this.styleDiplomacyTeam.spritesLandBannersInactive[(int)land];
            this.mImageHeaderBar.color = hasTeam ?
                this.styleDiplomacyTeam.colorTeam[(int)land] : new Color(40f / 255f, 40f / 255f, 40f / 255f, 255f / 255f);
        }

        /// <summary>
        /// Moves the player selector horizontally to the given rect and keeps its own vertical
        /// position.
        /// </summary>
        public void DecoratePlayerSelection(RectTransform rt)
        {
            mImagePanelSelectorPlayerRect.position = new Vector2(rt.position.x, this.mImagePanelSelectorPlayerRect.position.y);
        }

        /// <summary>
        /// Passing the card that is already recorded does nothing; otherwise the previous card
        /// fades out, dt is recorded, and this card plays its highlight.
        /// </summary>
        public void HighlightPanel(DiplomacyTeam dt)
        {
            DiplomacyTeam self = dt;
            if (self == currentTeam)
            {
                return;
            }
            if (currentTeam != null)
            {
                currentTeam.UnselectPanel();
            }
            currentTeam = self;
            // The fade is paused before the highlight restarts, so the two sequences do not drive
            // the same images at once.
            this.mAnimationPanelFade.Pause();
            this.mAnimationPanelHighlight.Restart();
        }

        public void UnselectPanel()
        {
            this.mAnimationPanelHighlight.Pause();
            this.mAnimationPanelFade.Restart();
        }

        /// <summary>
        /// Refreshes the fragment count once per UpdatePeriod and resets the timer without carrying
        /// the overshoot.
        /// </summary>
        private void Update()
        {
            this.mUpdateTime -= Time.deltaTime;
            if (this.mUpdateTime < 0f)
            {
                this.mUpdateTime = UpdatePeriod;
                this.UpdateData();
            }
        }

        private void OnEnable()
        {
            this.UpdateData();
        }

        /// <summary>
        /// Update team data.
        /// </summary>
        private void UpdateData()
        {
            // Only the fragment count is refreshed here; the description and level change only
            // through Set, and nothing changes before a team is set.
            if (this.mTeam != null)
            {
                this.mTeamFragmentCount.Text = "{Fragments}: " + this.mTeam.PortalFragmentCount;
            }
        }

        #endregion

        /// <summary>
        /// Set team to placeholder.
        /// </summary>
        /// <param name="t">The team</param>
        public void Set(Team t, Land homeLocation = Land.Siberia)
        {
            this.mTeam = t;
            this.mLocation = homeLocation;

            // With Unknown, the sprite and header colour from the previous Set stay as they were.
            if (homeLocation != Land.Unknown)
            {
                this.DecorateBar(homeLocation, this.mTeam != null);
            }

            // Clears every slot first so that members of a previously bound team do not remain.
            foreach (DiplomacyPlayer player in mPlayers)
            {
                player.Set(null);
            }

            if (this.mTeam != null)
            {
                Debug.Log("Set team " + homeLocation);
                this.mTeamDescription.Text = "{Team" + homeLocation.ToString() + "}";
                // The level line is shown only when the level is positive.
                this.mTeamLevel.Text = this.mTeam.Level > 0 ? "{Level}: " + this.mTeam.Level : string.Empty;
                this.mTeamFragmentCount.Text = "{Fragments}: " + this.mTeam.PortalFragmentCount;
                foreach (TeamMember teamMember in this.mTeam)
                {
                    if (teamMember != null && teamMember.Actor != null)
                    {
                        // The slot is chosen by ActorClass cast to int; two members of the same
                        // class leave the later one in the slot, and a class value at or beyond
                        // the slot count throws.
                        this.mPlayers[(int)teamMember.Actor.ActorClass].Set(teamMember);
                    }
                }
            }
            else
            {
                Debug.Log("Set team null " + homeLocation);
                this.mTeamDescription.Text = string.Empty;
                this.mTeamLevel.Text = String.Empty;
                this.mTeamFragmentCount.Text = string.Empty;
            }
        }

        /// <summary>
        /// Returns the first slot whose actor equals the given one under ==, or null if there is
        /// none.
        /// </summary>
        public DiplomacyPlayer FindPlayer(Actors.Actor actor)
        {
            foreach (DiplomacyPlayer player in this.mPlayers)
            {
                if (player.Actor == actor)
                {
                    return player;
                }
            }

            return null;
        }
    }
}
