/*
 * Plant entries keyed by string id, kept in a sorted list with PlantsSettings.txt as the file
 * name. The owning GameBalance is set through IChild and exposed as Parent and as the game
 * balance.
 */
using Quavetro.Game.Base;
using Quavetro.Game.Utils;
using Engine.Common;
using Engine.Storage.Collections;

namespace Quavetro.Game.Settings
{
    public class PlantsSetings: SortedListSettings<string, Plant>, IChild, IGameBalanceHolder
    {
        private GameBalance mParent;

        public PlantsSetings()
        {
            FileName = "PlantsSettings.txt";
        }

        /// IChild
        object IChild.Parent
        {
            get { return mParent; }
            set { mParent = value as GameBalance; }
        }

        GameBalance IGameBalanceHolder.GameBalance
        {
            get { return mParent; }
        }

        public GameBalance Parent
        {
            get { return mParent; }
        }

        public override string GetUniqueItemId()
        {
            // New ids use three-digit zero padding; for example, 12 gives ID_012.
            return GetUniqueItemId<Plant>(this, "ID_{0:000}");
        }

        public override string GetInvalidItemId()
        {
            // Plants use the literal text NULL as their invalid key.
            return "NULL";
        }
    }
}
