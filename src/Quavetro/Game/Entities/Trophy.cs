/*
 * Shows a trophy sprite and supplies the numbers for its tooltip. Dependencies are looked up in
 * the constructor, and Awake hands TagEval to the tooltip owner as its tag handler. TagEval turns
 * tags made of a creature type name followed by KillCount or TrophyMax into text. Kill counts come
 * from session statistics and maximums come from game balance.
 */
using UnityEngine;
using Engine;
using Engine.Attributes;

using Quavetro.Game;
using Quavetro.Game.Base;
using Quavetro.Game.Session;
using Quavetro.Game.Settings;
using Quavetro.Game.Utils;


namespace Quavetro.Game.Entities
{
    public class Trophy : MonoBehaviour
    {
        [SerializeField, FieldName("Sprite Object")]
        protected GameObject mSpriteObject;
        [SerializeField, FieldName("Tooltip Owner")]
        protected Engine.Components.GameTooltipOwner mTooltipOwner;

        //Interface
        public bool Visibility
        {
            // Reads false and ignores writes when no sprite object is assigned. It reflects the
            // object's own active flag, not whether its parents are active.
            get { return mSpriteObject != null && mSpriteObject.activeSelf; }
            set { if (mSpriteObject != null) mSpriteObject.SetActive(value); }
        }

        protected readonly GameBalance mGameBalance;
        protected readonly IGameSession mGameSession;
        protected readonly SceneLoader mSceneLoader;

        public Trophy()
        {
            DContainer.TryResolve(out mGameBalance);
            DContainer.TryResolve(out mGameSession);
            DContainer.TryResolve(out mSceneLoader);
        }

        private void Awake()
        {
            if (mTooltipOwner != null)
            {
                mTooltipOwner.TagHandler = TagEval;
            }
        }

        /// <summary>
        /// Returns true and fills theText on a match. An unknown tag returns false with theText
        /// empty.
        /// </summary>
        public bool TagEval(string theTag, out string theText)
        {
            theText = string.Empty;
            // Steps through each underlying value from None up to QueenSlug, so types after
            // QueenSlug never match. For eType QueenSlug, the candidate tags are
            // QueenSlugKillCount and QueenSlugTrophyMax.
            for (CreatureType eType = CreatureType.None; eType <= CreatureType.QueenSlug; ++eType)
            {
                string aTag = string.Format("{0}KillCount", eType);
                if (aTag == theTag)
                {
                    // Kill counts are per land: the current scene's location is mapped to its land
                    // before the lookup.
                    theText = mGameSession.Statistics.KillCount(Locations.GetLand(mSceneLoader.location), eType).ToString();
                    return true;
                }
                aTag = string.Format("{0}TrophyMax", eType);
                if (aTag == theTag)
                {
                    theText = mGameBalance.Trophies.GetCreatureCount(eType).ToString();
                    return true;
                }
            }
            return false;
        }
    }
}
