/*
 * Builds every dungeon listed in the balance settings, spreading the work across frames.
 * AsyncGenerator first deals sigil ids into one list per dungeon. For each dungeon it then sets
 * data and the sigil list before calling Generate. Generate resets the shared dungeon object,
 * creates and fills its grid, and places the player start. Because data, dungeon and sigilsList
 * are shared fields overwritten at each step, Generate only sees the current dungeon's settings.
 * Nested types hold points, path nodes, cells and resource entries.
 */
using Quavetro.Game.Settings;
using Engine.Common;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Quavetro.Game.Dungeons
{
    public partial class BaseDungeonGenerator
    {
        protected Point[,] graphArray;
        protected Dictionary<int, WayNode> wayNode = new Dictionary<int, WayNode>();
        public Quavetro.Game.Settings.Dungeon data;

        protected Dungeon dungeon = new Dungeon();
        protected List<int> sigilsList = new List<int>();

        public IEnumerator AsyncGenerator()
        {
            // One list of sigil ids per dungeon, where index i matches dungeonSettings[i].
            var sig = new List<List<int>>();

            var dungeonSettings = Kernel.GameBalance.Dungeons;
            // Dungeons are taken in groups of three, and each group shares one pool of 25 ids, so
            // no id repeats within a group; when the count isn't a multiple of three, the last
            // group still adds three lists.
            for (var i = 0; i < dungeonSettings.Count; i += 3)
            {
                for (var j = 0; j < 3; j++)
                {
                    sig.Add(new List<int>());
                }

                List<int> tempList = new List<int>();

                // The pool holds ids 31 through 55.
                for (var a = 0; a < 25; a++)
                {
                    tempList.Add(a + 31);
                }

                var index = 0;
                // Draws a random remaining id and deals it round robin, so with 25 ids the group's
                // first list gets 9 (draws 0, 3, ... 24) and the other two get 8 each.
                while (tempList.Count > 0)
                {
                    int value = Random.Range(0, tempList.Count);
                    int elem = tempList[value];
                    sig[(index % 3) + i].Add(elem);

                    tempList.RemoveRange(value, 1);
                    index++;
                }
            } //end sigils count

            // Generates one dungeon per settings entry and waits for the end of the frame between
            // them.
            for (var i = 0; i < dungeonSettings.Count; i++)
            {
                data = dungeonSettings[i];
                SetSigilsList(sig[i]);
                Generate();
                yield return new WaitForEndOfFrame();
            }

            yield return null;
        }

        public void SetSigilsList(List<int> list)
        {
            // Clears and then copies the list, so sigilsList does not share the caller's list.
            sigilsList.Clear();
            for (var i = 0; i < list.Count; i++)
            {
                sigilsList.Add(list[i]);
            }
        }

        protected virtual void Generate()
        {
            // Without settings, the step is skipped with a warning and the previous dungeon state
            // is left as it was.
            if (data == null)
            {
                Debug.LogWarning("No data for dungeon generation");
                return;
            }

            // The reset comes first because the same dungeon instance is reused for every settings
            // entry.
            dungeon.Reset();
            dungeon.SafeFlag = Engine.Storage.SafeDataBlock.SafeFlags.Correct;
            ((IOwnerId<ushort>)dungeon).Id = (ushort)data.Location;

            dungeon.Data = data;

            // The grid size comes from the settings' width and height getters, and blocks are
            // filled only after the grid is created.
            dungeon.Create(data.Type, data.Width.GetValue(), data.Height.GetValue());
            dungeon.FillBlocks();
            SetStartPlayer();
        }

        private void SetStartPlayer()
        {
            // The player starts at column Width/2 on row 0, so with integer division a width of 7
            // gives 3.
            start = new Vector2(dungeon.Width / 2, 0);
        }

        protected void Check(int block, int blockResult, int[] blockLeft, int[] blockRight, int[] blockDown, int[] blockUp, int countIteration = 1)
        {
            // Passes the left, right, down and up neighbour block sets and the iteration count on
            // to the dungeon.
            dungeon.TryReplaceBlock(block, blockResult, blockLeft, blockRight, blockDown, blockUp, countIteration);
        }

        protected void PrintSum(string name, int[] sum)
        {
            string str = string.Empty;
            foreach(int i in sum)
            {
                // Each entry is logged times three, so {1, 2} logs "name:3 6 ".
                str += i * 3 + " ";
            }
            Debug.Log(name + ":" + str);
        }

        /// <summary>
        /// Groups tile coordinates under a path number.
        /// </summary>
        public class WayNode
        {
            public int numWay;
            public List<PointData> nodes = new List<PointData>();

            public WayNode()
            {
            }

            public void Add(int theTileX, int theTileY)
            {
                nodes.Add(new PointData(theTileX, theTileY));
            }

            public class PointData
            {
                public int tileX;
                public int tileY;

                public PointData(int theTileX, int theTileY)
                {
                    tileX = theTileX;
                    tileY = theTileY;
                }
            }
        }

        public class Point
        {
            public EntityType value;
            public int numWay;

            public Point(EntityType value)
            {
                this.value = value;
            }
        }

        public class Cell
        {
            public int x;
            public int y;
            public int num;
            public int id;
            public int count;
        }
        public class Res
        {
            public int id;
            public int amount;
            public RangeI count = new RangeI();
        }
    }
}
