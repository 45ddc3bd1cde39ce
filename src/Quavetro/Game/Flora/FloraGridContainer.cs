/*
 * Keeps one FloraGrid for each flora group in the game balance, reachable by location through
 * GetGrid, under a FloraManager parent that supplies balance and session. Load empties the
 * container and rebuilds every grid from the balance. Save asks each grid to write itself back.
 */
using Engine.Common;
using Engine.Storage.Collections;
using Quavetro.Game.Base;
using Quavetro.Game.Session;
using Quavetro.Game.Settings;
using Quavetro.Game.Utils;
using FloraGroupData = Quavetro.Game.Settings.FloraGroup;

namespace Quavetro.Game.Flora
{
    public class FloraGridContainer : Engine.Storage.Collections.Dictionary<int, FloraGrid>, IChild
    {
        object IChild.Parent { get { return mParent; } set { mParent = value as FloraManager; } }

        public FloraManager Parent { get { return mParent; } }
        private FloraManager mParent;
        
        public GameBalance GameBalance { get { return mParent != null ? mParent.GameBalance : null; } }
        public IGameSession GameSession { get { return mParent != null ? mParent.GameSession : null; } }

        public FloraGridContainer() : base(false) { }
        protected override int GetUniqueItemId() { return GetUniqueItemId<FloraGrid>(this); }
        protected override int GetInvalidItemId() { return ushort.MaxValue; }

        /// <summary>
        /// Returns false, leaving the container empty, when no GameBalance is reachable.
        /// </summary>
        public bool Load()
        {
            Clear();
            
            GameBalance gameBalance = GameBalance;

            if (gameBalance == null)
            {
                return false;
            }

            foreach (FloraGroupData floraGroup in gameBalance.Flora)
            {
                Location location = floraGroup.Location;
                FloraGrid floraGrid = new FloraGrid(location);
                floraGrid.AutoGrid = floraGroup.IsAutoGrid;
                // AutoGrid must be set before this line because the path choice reads it. Auto
                // grids use the session directory, and the others use the balance path.
                floraGrid.Path = !floraGrid.AutoGrid ? gameBalance.BalancePath : GameSession.DirectoryPath;
                floraGrid.Load();
                Add(floraGrid);
            }
            
            return true;
        }

        public void Save()
        {
            foreach (FloraGrid floraGrid in this)
            {
                floraGrid.Save();
            }
        }

        public FloraGrid GetGrid(Location theLocation)
        {
            // Grids are keyed by the location's integer value.
            return Get((int)theLocation);
        }
    }
}
