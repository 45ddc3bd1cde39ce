/*
 * Tooltip that shows a pack's item details for whichever owner last called Show. On expose it
 * resolves the game session and localization from Engine.DContainer and subscribes to language
 * changes. Show fades in at once and rebuilds every label; Hide only starts a timer, and Update
 * fades out once the delay has elapsed, so a Show during the delay keeps the tooltip up. Label
 * text is assembled in pooled StringBuilders, with player-aware formatting when the session has a
 * player.
 */
using UnityEngine;
using UnityEngine.Serialization;
using Engine.Attributes;
using Engine.UI;
using Engine.Components;
using Engine.Localization;
using Engine.Common;
using Quavetro.Game.UI.Components;
using Quavetro.Game.Packs;
using Quavetro.Game.Actors;
using Quavetro.Game.Session;
using Quavetro.Game.Players;
using Quavetro.Game.Settings;

namespace Quavetro.Game.UI
{
    [RequireComponent(typeof(CanvasGroupFader))]
    public class PackTooltip : StateComponent
    {
        [FieldName("Delay Duration")]
        [SerializeField]
        private float mDalayDuration = 1.0f;

        [SerializeField]
        [FieldName("Name Label")]
        [FormerlySerializedAs("leibName")]
        private TextLabel mNameLabel;

        [SerializeField]
        [FieldName("Rarity Label")]
        [FormerlySerializedAs("leibRarity")]
        private TextLabel mRarityLabel;

        [SerializeField]
        [FieldName("General Desc Label")]
        [FormerlySerializedAs("mNoteLabel")]
        private TextLabel mGeneralDescLabel;

        [SerializeField]
        [FieldName("Characteristics Label")]
        [FormerlySerializedAs("leibCharacteristics")]
        private TextLabel mCharacteristicsLabel;

        [SerializeField]
        [FieldName("Description Label")]
        [FormerlySerializedAs("leibDescriptionMisc")]
        private TextLabel mDescriptionLabel;

        /// <summary>
        /// True while a hide is pending; mDelayTime counts the seconds since Hide.
        /// </summary>
        private bool mDalayRun;
        private float mDelayTime;
        private CanvasGroupFader mFader;
        private PackTooltipOwner mOwner;
        private IGameSession mGameSession;
        private ILocalization mLocalization;

        public Pack Pack
        {
            get { return mOwner != null ? mOwner.Pack : null; }
        }

        public PackTooltipOwner Owner
        {
            get { return mOwner; }
        }

        protected override void OnExpose()
        {
            Engine.DContainer.TryResolve<IGameSession>(out mGameSession);
            Engine.DContainer.TryResolve<ILocalization>(out mLocalization);

            mFader = GetComponent<CanvasGroupFader>();
            mDalayRun = false;
            mDelayTime = 0.0f;

            // Unsubscribed in OnDispose, which also drops the resolved services.
            mLocalization.LanguageChanged += OnLocalizationChanged;
        }

        protected override void OnDispose()
        {
            mLocalization.LanguageChanged -= OnLocalizationChanged;

            mGameSession = null;
            mLocalization = null;
            mFader = null;
        }

        protected override void Update()
        {
            base.Update();
            if (mDalayRun)
            {
                // Example: with the default 1.0 s and frames of 0.4, 0.4 and 0.3 s, the fade-out
                // starts on the third frame at 1.1 s, and the timer stops.
                mDelayTime += Time.deltaTime;
                if (mDelayTime >= mDalayDuration)
                {
                    mDalayRun = false;
                    if (mFader != null)
                    {
                        mFader.ContinueFadeOut();
                    }
                }
            }
        }

        protected override void OnUpdateState()
        {
            UpdateRarity();
            UpdateName();
            UpdateCharacteristics();
            UpdateDescription();
            UpdateCommonDesc();
        }

        public void Show(PackTooltipOwner theOwner)
        {
            // A null owner is stored, so Pack becomes null, but the method returns before fading
            // in or refreshing the labels.
            mOwner = theOwner;
            if (mOwner == null)
            {
                return;
            }

            if (mFader != null)
            {
                mFader.ContinueFadeIn();
            }
            // Cancels any pending Hide so the tooltip stays visible.
            mDalayRun = false;

            InvalidateState();
            UpdateState();
        }

        public void Hide()
        {
            mDalayRun = true;
            mDelayTime = 0.0f;
        }

        public void UpdateRarity()
        {
            var aPack = Pack;
            var sb = StringBuilderPool.Singleton.Allocate();
            string text = aPack != null ? aPack.Item.FormatRarity(sb).ToString() : string.Empty;
            // The text is taken before the builder goes back to the pool.
            StringBuilderPool.Singleton.Free(sb);
            if (mRarityLabel != null)
            {
                mRarityLabel.Text = text;
            }
        }

        public void UpdateName()
        {
            var aPack = Pack;
            if (mNameLabel != null)
            {
                mNameLabel.Text = aPack != null ? aPack.GetItemName() : null;
            }
        }

        public void UpdateCharacteristics()
        {
            var aPack = Pack;
            var sb = StringBuilderPool.Singleton.Allocate();
            var aPlayer = mGameSession != null ? mGameSession.Actors.Player : null;
            // The text is built in this order: characteristics, then the item's effect description
            // if it has one, then the armor-set section.
            if (aPack != null && aPack.Item != null)
            {
                if (aPlayer != null)
                    aPlayer.FormatCharacteristics(sb, aPack.Item);
                else
                    aPack.Item.FormatCharacteristics(sb);

                var aEffect = aPack.Item.GetEffect();
                if (aEffect != null)
                {
                    aEffect.FormatDescription(sb);
                }

                if (aPlayer != null)
                {
                    // When the item has no Armor part, the player formatter receives a null armor
                    // set.
                    var aArmor = aPack.Item.Get<Quavetro.Game.Settings.Armor>();
                    var aArmorSet = aArmor != null ? aArmor.ArmorSet : null;
                    aPlayer.FormatArmorSet(sb, aArmorSet);
                }
                else
                {
                    aPack.Item.FormatArmorSet(sb);
                }
            }

            if (mCharacteristicsLabel != null)
            {
                mCharacteristicsLabel.Text = sb.ToString();
            }
            StringBuilderPool.Singleton.Free(sb);
        }

        public void UpdateDescription()
        {
            var aPack = Pack;
            var sb = StringBuilderPool.Singleton.Allocate();
            int aCost = 0;
            var aPlayer = mGameSession != null ? mGameSession.Actors.Player : null;
            if(mOwner != null && aPack != null && aPlayer != null)
            {
                // ShowBuyCost picks the player's buy price, otherwise the sell price; without an
                // owner, a pack or a player, the cost shown is 0.
                aCost = mOwner.ShowBuyCost ? aPlayer.GetBuyItemCost(aPack.Item) :
                                                    aPlayer.GetSellItemCost(aPack.Item);
            }
            if(aPack != null && aPack.DurabilityType != DurabilityType.None)
            {
                // Only for packs that have durability: the pack's current value over the item's
                // Durability, e.g. 7 / 10, on its own line above the cost.
                sb.Append("{DURABILITY}: ").Append(aPack.Durability).Append(" / ").Append(aPack.Item.Durability).Append("\n");
            }
            // The cost line is always appended, even when the cost is 0.
            sb.Append("{COST_COUNT_1}: <#FECA42>").Append(aCost).Append("</color> <sprite name=\"coins\">");

            if (mDescriptionLabel != null)
            {
                mDescriptionLabel.Text = sb.ToString();
            }
            StringBuilderPool.Singleton.Free(sb);
        }

        public void UpdateCommonDesc()
        {
            mGeneralDescLabel.Text = Pack != null && Pack.Item != null ? Pack.Item.GetGeneralDescription() : string.Empty;
        }

        private void OnLocalizationChanged(ILocalization theLocalization)
        {
            // Only these two labels are rebuilt on a language change; the name, rarity and cost
            // text stay as they are until the next state update.
            UpdateCommonDesc();
            UpdateCharacteristics();
        }
    }
}
