/*
 * Edits miscellaneous game balance values held in Kernel.GameBalance.Different: costs, periods,
 * wind timing, resource robbery bounds, minimal damage, and several effect names. On every draw,
 * each field's returned value is assigned straight back into the shared settings object. Effect
 * names are picked through GEEffect.FieldEffect rather than typed as plain text. Load and Save
 * delegate to the settings object and do not call the base class.
 */
using UnityEngine;
using Quavetro.Game.GameEditor;

namespace Quavetro.Game.Utils
{
    public class GEDifferent : GEEditor
    {
        public const string Name = "Different";
        /// <summary>
        /// A reference to the shared balance settings, so edits made here land directly in
        /// Kernel.GameBalance.Different.
        /// </summary>
        private Settings.DifferentSettings mDifferent;

        public GEDifferent() : base(Name)
        {
            mDifferent = Kernel.GameBalance.Different;
        }

        public override void DrawUI()
        {
            base.DrawUI();
            // The units in the labels are hints only. Values are stored exactly as entered, with
            // no range checks.
            mDifferent.WorldCost = Field("world cost", mDifferent.WorldCost);
            mDifferent.Teleport2CastleCost = Field("Teleport to castle cost", mDifferent.Teleport2CastleCost);
            mDifferent.Teleport2TownCost = Field("Teleport to town cost", mDifferent.Teleport2TownCost);
            mDifferent.AutoPausePeriod = Field("Game auto pause period (sec)", mDifferent.AutoPausePeriod);
            mDifferent.ShopUpdatePeriod = Field("Shop update period (game hours)", mDifferent.ShopUpdatePeriod);
            mDifferent.HordePeriod = Field("Horde wave period (game days)", mDifferent.HordePeriod);
            mDifferent.CastleRepairCoef = Field("Castle Repair Coefficient", mDifferent.CastleRepairCoef);
            // The min and max pairs for wind pause and wind activity are edited independently, and
            // nothing enforces min at or below max.
            mDifferent.WindPauseMin = Field("Wind pause min (sec)", mDifferent.WindPauseMin);
            mDifferent.WindPauseMax = Field("Wind pause max (sec)", mDifferent.WindPauseMax);
            mDifferent.WindActiveMin = Field("Wind active min (sec)", mDifferent.WindActiveMin);
            mDifferent.WindActiveMax = Field("Wind active max (sec)", mDifferent.WindActiveMax);
            // Places the robbery bounds side by side on one row. BeginHorizontal must be matched
            // by the EndHorizontal below it.
            GUILayout.BeginHorizontal();
            mDifferent.ResourceRobbery.Min = Field("Resource robbery min %", mDifferent.ResourceRobbery.Min);
            mDifferent.ResourceRobbery.Max = Field("Resource robbery max %", mDifferent.ResourceRobbery.Max);
            GUILayout.EndHorizontal();
            mDifferent.MinDamagePercent = Field("Minimal Damage Percent", mDifferent.MinDamagePercent);
            // Each effect name goes through the shared effect field helper, and its return value
            // replaces the stored name.
            mDifferent.WeakOnHungerEffectName = GameEditor.GEEffect.FieldEffect(this, "Weak on Hunger Effect Name",
                mDifferent.WeakOnHungerEffectName);
            mDifferent.DroughtEffectName = GameEditor.GEEffect.FieldEffect(this, "Drought Effect Name",
                mDifferent.DroughtEffectName);
            mDifferent.DeathPenaltyEffectName = GameEditor.GEEffect.FieldEffect(this, "Death Penalty Effect Name",
                mDifferent.DeathPenaltyEffectName);
            mDifferent.ThroneEffectName = GameEditor.GEEffect.FieldEffect(this, "Throne Effect Name",
                mDifferent.ThroneEffectName);
            mDifferent.InvulAfterDeathEffect =
                GameEditor.GEEffect.FieldEffect(this, "Invul after death Effect Name", mDifferent.InvulAfterDeathEffect);
        }

        /// <summary>
        /// Reloads only this settings object.
        /// </summary>
        public override void Load()
        {
            mDifferent.Load();
        }

        public override void Save()
        {
            mDifferent.Save();
        }
    }
}
