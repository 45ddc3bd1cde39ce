/*
 * Asset of localization key strings for game events and player status messages. Each field's
 * initializer is only the default key; the value saved in the asset is what is read.
 */
using UnityEngine;

namespace Quavetro.Game.Configs
{
    [CreateAssetMenu(fileName = "LocalizationConfig", menuName = "Configs/LocalizationConfig")]
    public class LocalizationConfig : ScriptableObject
    {
        public string UltimatumFailed = "UltimatumFailed";
        public string ShopUpdated = "ShopUpdated";
        public string NewDay = "NewDay";
        public string EarthQuakeWarning = "EarthQuakeWarning";
        public string EarthQuake = "EarthQuake";
        public string CastleIsRobbed = "CastleIsRobbed";
        /// <summary>
        /// Keys marked Player hold player-status texts such as satiety, item durability and
        /// effects.
        /// </summary>
        public string SatietyLess50Percent = "HUNGRY_50"; //Player
        public string SatietyLess25Percent = "HUNGRY_25"; //Player
        public string ItemDurabilityLess20Percent = "BROKE_SOON"; //Player
        public string ItemBroken = "BROKE_NOW"; //Player
        public string StunnedEffect = "StunnedText"; //Player
        public string BleedEffect = "BleedText"; //Player
        public string PoisonEffect = "PoisonText"; //Player
        public string BurningEffect = "BurningText"; //Player
        /// <summary>
        /// The three castle-attack levels are separate fields, so each key can be set on its own in
        /// the asset.
        /// </summary>
        public string CastleHpLess100PercentAttacked = "CASTLE_ATTACKED";
        public string CastleHpLess70PercentAttacked = "CASTLE_ATTACKED_70";
        public string CastleHpLess35PercentAttacked = "CASTLE_ATTACKED_35";
    }
}
