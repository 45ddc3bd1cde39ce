/*
 * Edits the single TeamSettings object from Kernel.GameBalance.Teams. After the base UI it draws
 * the prize chance and the prize collection item set, and Load and Save pass straight to the
 * settings object.
 */
using UnityEngine;

using Quavetro.Game.Settings;

namespace Quavetro.Game.Utils
{
    public class GETeams : GEEditor
    {
        private TeamSettings mSettings;

        private int mPrizeCollectionIndex = -1;

        public GETeams(string name) : base(name)
        {
            mSettings = Kernel.GameBalance.Teams;
        } //ctor

        public override void DrawUI()
        {
            base.DrawUI();
            DrawPrizeCollection();
        } //DrawUI

        private void DrawPrizeCollection()
        {
            // The 0-100 range appears only in the label; the value entered is stored without
            // clamping.
            mSettings.PrizeChance = Field<int>("Prize Chance (0-100)", mSettings.PrizeChance);
            GEItemSet.DrawItemSet(this, mSettings.PrizeCollection, ref mPrizeCollectionIndex, "Prize Collection", "PC", null);
        } //DrawPrizeCollection

        public override void Load()
        {
            mSettings.Load();
        } //Load

		public override void Save()
        {
            mSettings.Save();
        } //Save
    } //GETeams
} //Quavetro.Game.Utils
