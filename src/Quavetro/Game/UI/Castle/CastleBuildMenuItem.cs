/*
 * Shows one castle build-menu entry that ties an actor, a recipe and the castle part picked by
 * Type. Assigning a different Actor or Recipe marks the state invalid. OnUpdateState then colors
 * the title by whether the actor can craft the recipe, swaps in a not-available message and writes
 * the part's level. GetCastlePartLevel and GetCastlePart map Type to the citadel, left wall or
 * left tower of the inherited castle. The description methods use them to pick a level-specific
 * text id and the next level's tag handler. The localization service is resolved on expose and
 * dropped on dispose.
 */
using System;
using Quavetro.Game.Actors;
using Quavetro.Game.Buildings;
using Quavetro.Game.Settings;
using Quavetro.Game.UI.Forms;
using Engine;
using Engine.Attributes;
using TagHandler = Engine.Common.TagProccessor.TagHandler;
using Engine.Localization;
using Engine.UI;
using UnityEngine;
using UnityEngine.UI;
using Actor = Quavetro.Game.Actors.Actor;

namespace Quavetro.Game.UI.Castle
{
    public class CastleBuildMenuItem : CastleMenuItem
    {
        /// <summary>
        /// Title color used when the actor can craft the recipe; TitleInactiveColor is used
        /// otherwise, including when the actor or recipe is unset.
        /// </summary>
        public Color TitleActiveColor = new Color32(99, 177, 80, 255);
        public Color TitleInactiveColor = new Color32(219, 55, 23, 255);

        [SerializeField] [FieldName("Level Label")] private TextLabel mLevelLabel;
        /// <summary>
        /// Description text ids indexed by castle part level; levels past the end of the array
        /// reuse the last entry.
        /// </summary>
        [SerializeField] private string[] mDescriptionIds;
        [FieldName("Craft Not Available Message")] [SerializeField] private string mCraftNotAvailableTextId = "NOT_ABLE_CRAFT";
        private Actor mActor;
        private Recipe mRecipe;
        private ILocalization mLocalization;

        public Actor Actor
        {
            get { return mActor; }
            set
            {
                // Assigning the same actor returns early, so the state is not marked invalid
                // again.
                if (mActor == value)
                {
                    return; 
                }
                mActor = value;
                mInvalidState = true;
            }
        }

        public Recipe Recipe
        {
            get { return mRecipe; }
            set
            {
                if (mRecipe == value)
                {
                    return;
                }
                mRecipe = value;
                mInvalidState = true;
            }
        }

        protected override void OnExpose()
        {
            base.OnExpose();
            // TryResolve may leave mLocalization null, and GetDescriptionText then falls back to
            // the text id in braces.
            DContainer.TryResolve(out mLocalization);
        }

        protected override void OnDispose()
        {
            mLocalization = null;
            base.OnDispose();
        }

        public override string GetDescriptionText()
        {
            var aPartLevel = GetCastlePartLevel();
            // With no ids configured, the inherited description is returned, which is an empty
            // string.
            if (mDescriptionIds == null || mDescriptionIds.Length == 0)
            {
                return base.GetDescriptionText();
            }
            // Clamps the level into the array range: with three ids, level 5 picks index 2 and a
            // negative level picks index 0.
            aPartLevel = Math.Max(0, aPartLevel);
            aPartLevel = Math.Min(mDescriptionIds.Length - 1, aPartLevel);
            var aTextId = mDescriptionIds[aPartLevel];
            return mLocalization != null ? mLocalization.Get(aTextId) : "{" + aTextId + "}";
        }

        public override TagHandler GetDescriptionTagResolver()
        {
            var aPart = GetCastlePart();
            // Tags are resolved against the data for Level + 1, the level an upgrade would reach;
            // the result is null when Type maps to no part or GetLevel returns null.
            var aLevelData = aPart != null ? aPart.Data.GetLevel(aPart.Level + 1) : null;
            return aLevelData != null ? aLevelData.EvalTag : (TagHandler)null;
        }
        
        protected override void OnUpdateState()
        {
            var aAbleCraft = mActor != null && mRecipe != null && mActor.CanCraftRecipe(mRecipe);
            if (mTitleLabel != null)
            {
                mTitleLabel.TextMesh.color = aAbleCraft ? TitleActiveColor : TitleInactiveColor;
            }
            if (mDescriptionLabel != null)
            {
                // An empty id clears the description while crafting is possible.
                mDescriptionLabel.TextId = aAbleCraft ? string.Empty : mCraftNotAvailableTextId;
            }
            if (mLevelLabel != null)
            {
                var aCastlePartLevel = GetCastlePartLevel();
                // Level 0 leaves the label empty; level 3 gives the text "{SKILL_LEVEL}. 3", with
                // the token left for the label to handle.
                mLevelLabel.Text = aCastlePartLevel > 0 ? "{SKILL_LEVEL}. " + aCastlePartLevel : string.Empty;
            }
        }

        public int GetCastlePartLevel()
        {
            var aLevel = 0;
            // Wall and Tower read only the left wall and left tower; any other Type, or a missing
            // castle, gives 0.
            switch (Type)
            {
                case CastleForm.MenuItems.Citadel: 
                    aLevel = mCastle != null ? mCastle.Citadel.Level : 0;
                    break;
                case CastleForm.MenuItems.Wall:
                    aLevel = mCastle != null ? mCastle.LeftWall.Level : 0;
                    break;
                case CastleForm.MenuItems.Tower:
                    aLevel = mCastle != null ? mCastle.LeftTower.Level : 0;
                    break;
            }
            return aLevel;
        }

        public Quavetro.Game.Buildings.CastlePart GetCastlePart()
        {
            switch (Type)
            {
                case CastleForm.MenuItems.Citadel:
                    return mCastle != null ? mCastle.Citadel : null;
                case CastleForm.MenuItems.Wall:
                    return mCastle != null ? mCastle.LeftWall : null;
                case CastleForm.MenuItems.Tower:
                    return mCastle != null ? mCastle.LeftTower : null;
            }
            // Reached for Type values with no matching part, such as None.
            return null;
        }

    }
}
