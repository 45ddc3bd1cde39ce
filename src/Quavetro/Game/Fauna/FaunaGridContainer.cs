/*
 * Builds one FaunaGrid for each non-null fauna group in Kernel.GameBalance, decides which folder
 * each grid's data lives in, and gives access to the grids by index, by location or by location
 * name. Load rebuilds the list from scratch. Save and Clear pass the call on to each grid, and
 * Dispose disposes every grid before emptying the list.
 */
using System.Collections.Generic;

namespace Quavetro.Game.Fauna {
    public class FaunaGridContainer {
        readonly List<FaunaGrid> mGrids = new List<FaunaGrid>();

        public FaunaGridContainer() {
        }

        public int Count {
            get { return mGrids.Count; }
        }

        public FaunaGrid this[int theIndex] {
            get { return mGrids[theIndex]; }
        }
        
        public void Dispose() {
            foreach (FaunaGrid aGrid in mGrids) {
                aGrid.Dispose();
            }
            mGrids.Clear();
        }
        
        public void Expose() {
        }

        /// <summary>
        /// Calling Load again replaces the whole list, so each index follows the order of
        /// GameBalance.Fauna with the null entries left out.
        /// </summary>
        public void Load() {
            mGrids.Clear();

            for (int i = 0, I = Kernel.GameBalance.Fauna.Count; i < I; i++) {
                Quavetro.Game.Settings.FaunaGroup aFaunaSettings = Kernel.GameBalance.Fauna[i];
                if (aFaunaSettings == null) {
                    continue;
                }

                FaunaGrid aFaunaGrid = new FaunaGrid {
                    Location = aFaunaSettings.Location,
                    FolderPath = Kernel.GameBalance.BalancePath 
                };
                
                // An auto grid reads and writes under the profile directory instead of the balance
                // path set just above.
                if (aFaunaSettings.IsAutoGrid) {
                    aFaunaGrid.IsAutoGrid = aFaunaSettings.IsAutoGrid;
                    aFaunaGrid.FolderPath = Kernel.Profiles.DirectoryPath;
                }
                
                mGrids.Add(aFaunaGrid);
                aFaunaGrid.Load();
            }
        }

        public void Save() {
            foreach (FaunaGrid aGrid in mGrids) {
                aGrid.Save();
            }
        }

        /// <summary>
        /// Unlike Dispose, this asks each grid to clear itself and then drops them all, so lookups
        /// find nothing until Load runs again.
        /// </summary>
        public void Clear() {
            foreach (FaunaGrid aGrid in mGrids) {
                aGrid.Clear();
            }
            mGrids.Clear();
        }

        /// <summary>
        /// Matches against Location.ToString() with an ordinal, case-sensitive comparison. The
        /// first match wins, and the result is null when no grid has that name.
        /// </summary>
        public FaunaGrid GetGrid(string sceneName) {
            for (int i = 0; i < mGrids.Count; ++i) {
                if (mGrids[i].Location.ToString() == sceneName) {
                    return mGrids[i];
                }
            }

            return null;
        }

        public FaunaGrid GetGrid(Base.Location theLocation) {
            for (int i = 0; i < mGrids.Count; ++i) {
                if (mGrids[i].Location == theLocation) {
                    return mGrids[i];
                }
            }
            
            return null;
        }
    }
}
