/*
 * Builds one dungeon level as a block grid, converts it into a double-width entity grid, and saves
 * the result with flora and fauna point files named after the location. Generate runs a fixed
 * sequence of passes: it carves random downward paths, stamps caves, rewrites blocks by neighbour
 * rules, and places doors, cracks, sigils and chests on the entity grid by counting floor cells.
 * It then swaps blocks for visual variants and writes the output files. Later passes read what
 * earlier ones wrote, so the call order in Generate matters. mIdCaves and mUniqueCaveUsed carry
 * cave-id choices between the cave placements of a run. Chest creation is skipped when no parent
 * session is attached.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Quavetro.Game.Base;
using Quavetro.Game.Chests;
using Quavetro.Game.Fauna;
using Quavetro.Game.Settings;
using Quavetro.Game.Storages;
using Engine.Common;
using Engine.Geom2d;
using Engine.IO;
using UnityEngine;

namespace Quavetro.Game.Dungeons
{
	/// <summary>
	/// Attached to a SessionCreator through IChild; the parent's game session is used only to
	/// create chests.
	/// </summary>
	public class DungeonGenerator : BaseDungeonGenerator, IChild
	{
		/// <summary>
		/// Set only through IChild.Parent; stays null until a SessionCreator is assigned.
		/// </summary>
		private SessionCreator mParent;

		/// <summary>
		/// Becomes true once the unique cave id has been handed out; AddCaves resets it at the
		/// start of each run.
		/// </summary>
		private bool mUniqueCaveUsed;

		/// <summary>
		/// Pool of ordinary cave ids drawn without replacement and refilled when it runs empty.
		/// AddCaves does not clear it, so leftover ids carry into a later run on the same instance
		/// until Dispose clears them.
		/// </summary>
		private readonly List<string> mIdCaves = new List<string>();

		object IChild.Parent
		{
			get
			{
				return mParent;
			}
			set
			{
				// Any value that is not a SessionCreator becomes null through the as cast, which
				// detaches the generator.
				mParent = value as SessionCreator;
			}
		}

		public SessionCreator Parent
		{
			get
			{
				return mParent;
			}
		}

		public Session.IGameSession GameSession
		{
			get
			{
				// Returns null without a parent, and the chest passes test for that to skip their
				// work.
				return (!(mParent != null) ? null : mParent.GameSession);
			}
		}

		public void Dispose()
		{
			mIdCaves.Clear();
		}

		public void Expose()
		{
		}

		/// <summary>
		/// The ordering is load-bearing. SetTileObjects must read the base block numbers before
		/// FillWays replaces them with variants, and PlaceFireflies and the grid writers need the
		/// entity grid that SetTileObjects fills.
		/// </summary>
		protected override void Generate()
		{
			base.Generate();
			// Every burn starts from the same start point; only the random offsets differ, so
			// paths overlap near the start and spread lower down.
			for (int i = 0; i < data.countBurns; i++)
			{
				BurnPath((Vector2i)start);
			}
			ClearArtefacts();
			AddCaves();
			CheckBlockRules();
			// Row 0 is derived from row 1, so it must follow the rule pass that settles row 1.
			SetFirstLine();
			SetTileObjects();
			if (dungeon.DungeonType == Dungeon.Type.Dig)
			{
				GenerateRocks();
			}
			FillWays();
			AddCaveChests();
			PlaceFireflies();
			dungeon.UpdateTileOffset();
			WriteFloraGrid();
			WriteFaunaGrid();
			// Runs last before saving, so the saved file holds the final block numbers.
			SetDynamicAndStaticBlocks();
			string theFilePath = PathEx.Combine(Kernel.Profiles.DirectoryPath, data.Location + ".txt");
			dungeon.Save(theFilePath);
		}

		/// <summary>
		/// Walks down one row per accepted step and fills block 101 across the horizontal span
		/// between the old and new x. A step whose new x falls outside the allowed columns is
		/// discarded without advancing i, and the row is retried with a fresh random x. Example:
		/// current.x 10 and next.x 14 fill x 8..14 on the next row, while next.x 6 fills x 12 down
		/// to 6.
		/// </summary>
		private void BurnPath(Vector2i theStart)
		{
			Vector2i current = theStart;
			Vector2i next = Vector2i.Zero;
			int i = 0;
			while (i < dungeon.Height - 3)
			{
				next.x = GetRandX(current.x, data.lenghtBurn);
				next.y = current.y + 1;
				// The limits 3 < x < Width-4 keep the two-cell overhang (current.x-2 or
				// current.x+2) inside the grid.
				if (next.x > 3 && next.x < dungeon.Width - 4 && next.y < dungeon.Height - 2)
				{
					if (current.x <= next.x)
					{
						for (int j = current.x - 2; j <= next.x; j++)
						{
							dungeon.SetBlock(j, next.y, 101);
						}
					}
					else
					{
						for (int k = current.x + 2; k >= next.x; k--)
						{
							dungeon.SetBlock(k, next.y, 101);
						}
					}
					current = next;
					i++;
				}
			}
		}

		/// <summary>
		/// Returns the column for the next path row. Offsets are drawn from -amplitude..amplitude,
		/// and any offset with magnitude 2 or less is replaced by 3 or -3, so each step moves at
		/// least three columns. With amplitude 5, a roll of 1 becomes ±3 and a roll of 4 is kept.
		/// </summary>
		private int GetRandX(int currentX, int amplitude)
		{
			int offset = UnityEngine.Random.Range(-amplitude, amplitude + 1);
			if (Mathf.Abs(offset) <= 2)
			{
				// Range(1, 100) yields 1..99, so there are 49 even values against 50 odd ones, and
				// -3 is picked slightly more often.
				int roll = UnityEngine.Random.Range(1, 100);
				if (roll % 2 == 0)
				{
					offset = 3;
				}
				else
				{
					offset = -3;
				}
			}
			return currentX + offset;
		}

		/// <summary>
		/// Turns a single block 114 into 101 when both horizontal neighbours are 101. Columns run
		/// 1..Width-2, so both neighbours exist.
		/// </summary>
		private void ClearArtefacts()
		{
			for (int i = 0; i < dungeon.Height; i++)
			{
				for (int j = 1; j < dungeon.Width - 1; j++)
				{
					if (dungeon.GetBlock(j, i) == 114 && dungeon.GetBlock(j - 1, i) == 101 && dungeon.GetBlock(j + 1, i) == 101)
					{
						dungeon.SetBlock(j, i, 101);
					}
				}
			}
		}

		/// <summary>
		/// Changes block 101 to 102 when block 101 sits directly below it. Rows are processed
		/// top-down, and each test reads a lower row that is not yet rewritten. A vertical run
		/// 101,101,101 therefore becomes 102,102,101.
		/// </summary>
		private void ClearWays()
		{
			for (int i = 0; i < dungeon.Height - 1; i++)
			{
				for (int j = 0; j < dungeon.Width; j++)
				{
					if (dungeon.GetBlock(j, i) == 101 && dungeon.GetBlock(j, i + 1) == 101)
					{
						dungeon.SetBlock(j, i, 102);
					}
				}
			}
		}

		/// <summary>
		/// Visits every data.offsetY-th row from 3 and looks for a fixed pattern of 101 cells
		/// around (j, i). On a match it stamps a two-row, four-column cave, records a cave id at
		/// (j+3, i), and skips data.offsetX more columns. The Width-9 and Height-4 limits keep the
		/// probed cells up to j+5 and i+2 inside the grid.
		/// </summary>
		private void AddCaves()
		{
			mUniqueCaveUsed = false;
			for (int i = 3; i < dungeon.Height - 4; i = i + data.offsetY)
			{
				for (int j = 2; j < dungeon.Width - 9; j++)
				{
					if (dungeon.GetBlock(j, i) == 101 && dungeon.GetBlock(j, i - 1) == 101 && dungeon.GetBlock(j + 1, i - 1) == 101 && dungeon.GetBlock(j + 1, i) == 101 && dungeon.GetBlock(j + 3, i) == 101 && dungeon.GetBlock(j + 1, i + 1) == 101 && dungeon.GetBlock(j, i + 1) == 101 && dungeon.GetBlock(j, i + 2) == 101 && dungeon.GetBlock(j + 1, i + 2) == 101 && (dungeon.GetBlock(j + 5, i + 1) == 101 || dungeon.GetBlock(j + 5, i + 1) == 114) && (dungeon.GetBlock(j + 5, i) == 101 || dungeon.GetBlock(j + 5, i) == 114))
					{
						dungeon.SetBlock(j + 2, i, 117);
						dungeon.SetBlock(j + 3, i, 122);
						dungeon.SetBlock(j + 4, i, 123);
						dungeon.SetBlock(j + 5, i, 124);
						dungeon.SetCave(j + 3, i, GenerateCaveId());
						dungeon.SetBlock(j + 2, i + 1, 101);
						dungeon.SetBlock(j + 3, i + 1, 121);
						dungeon.SetBlock(j + 4, i + 1, 121);
						dungeon.SetBlock(j + 5, i + 1, 101);
						// If the skip would pass the column limit, the rest of this row is
						// abandoned.
						if (j + data.offsetX >= dungeon.Width - 9)
						{
							j = 2;
							break;
						}
						else
						{
							j = j + data.offsetX;
						}
					}
				}
			}
		}

		/// <summary>
		/// Counts Floor and BumpyFloor entities, then puts a FireflySwarm light on every Nth one,
		/// where N = floorCount / data.FireflyCount. Example: 600 floors and FireflyCount 20 give a
		/// light on every 30th floor cell. data.FireflyCount must be non-zero or the division
		/// throws.
		/// </summary>
		private void PlaceFireflies()
		{
			int floorCount = 0;
			for (int i = 0; i < dungeon.Height; i++)
			{
				for (int j = 0; j < dungeon.Width2; j++)
				{
					EntityType entity = dungeon.GetEntity(j, i);
					if (entity == EntityType.Floor || entity == EntityType.BumpyFloor)
					{
						floorCount++;
					}
				}
			}
			int fireflyCount = floorCount / data.FireflyCount;
			int floorsSinceLast = 0;
			for (int k = 0; k < dungeon.Height; k++)
			{
				for (int l = 0; l < dungeon.Width2; l++)
				{
					EntityType entityType = dungeon.GetEntity(l, k);
					if (entityType == EntityType.Floor || entityType == EntityType.BumpyFloor)
					{
						floorsSinceLast++;
						// If the spacing is 0, the counter never matches after being incremented,
						// so no firefly is placed.
						if (floorsSinceLast == fireflyCount)
						{
							floorsSinceLast = 0;
							dungeon.PlaceLightSource(l, k, "FireflySwarm");
						}
					}
				}
			}
		}

		private void CheckBlockRules()
		{
			// Runs before the rule list, so every rule sees the grid after vertical 101 runs have
			// been rewritten.
			ClearWays();
			Check(114, 100, new int[] { 114, 104, 106 }, new int[] { 102, 101 }, null, null, 1);
			Check(114, 106, new int[] { 102, 101 }, new int[] { 114, 104, 100 }, null, null, 1);
			Check(124, 107, null, new int[] { 102, 101 }, new int[] { 102, 101 }, null, 1);
			Check(117, 103, new int[] { 102, 101 }, null, new int[] { 102, 101 }, null, 1);
			Check(100, 107, null, null, new int[] { 101, 102 }, null, 1);
			Check(100, 109, null, null, new int[] { 100, 107, 109, 130 }, null, 1);
			Check(100, 130, null, null, new int[] { 106, 103, 108, 129 }, null, 1);
			Check(106, 103, null, null, new int[] { 101, 102 }, null, 1);
			Check(106, 108, null, null, new int[] { 106, 103, 108, 129 }, null, 1);
			Check(106, 129, null, null, new int[] { 100, 107, 109, 130 }, null, 1);
			Check(114, 104, null, null, new int[] { 102, 101 }, null, 1);
			Check(101, 128, null, null, new int[] { 100, 107, 109, 130 }, null, 1);
			Check(101, 127, null, null, new int[] { 106, 103, 108, 129 }, null, 1);
			Check(114, 113, null, null, new int[] { 100, 107, 109, 130 }, null, 1);
			Check(114, 118, null, null, new int[] { 106, 103, 108, 129 }, null, 1);
			Check(101, 127, null, null, new int[] { 106, 103, 108, 129 }, null, 1);
			Check(101, 128, null, null, new int[] { 100, 107, 109, 130 }, null, 1);
			Check(121, 120, null, null, new int[] { 102, 127, 128, 101 }, null, 1);
			Check(121, 125, null, null, new int[] { 106, 103, 108, 129 }, null, 1);
			Check(121, 126, null, null, new int[] { 100, 107, 109, 130 }, null, 1);
			Check(104, 124, new int[] { 103 }, null, new int[] { 102, 101, 112, 127, 128 }, new int[] { 101 }, 1);
			Check(101, 112, null, null, new int[] { 122, 123, 124, 117 }, null, 1);
			Check(114, 116, new int[] { 114 }, null, new int[] { 114, 104 }, new int[] { 106 }, 1);
			Check(114, 116, new int[] { 114, 118 }, null, new int[] { 118 }, null, 1);
			Check(114, 119, new int[] { 114 }, null, new int[] { 114, 104 }, new int[] { 100 }, 1);
			Check(104, 117, new int[] { 104 }, null, new int[] { 102, 101, 112, 127, 128 }, new int[] { 100 }, 1);
		}

		/// <summary>
		/// Derives row 0 from the block below it in three groups. Columns whose row-1 block is in
		/// none of the groups keep their row-0 block.
		/// </summary>
		private void SetFirstLine()
		{
			for (int i = 0; i < dungeon.Width; i++)
			{
				if (dungeon.GetBlock(i, 1) == 100 || dungeon.GetBlock(i, 1) == 107 || dungeon.GetBlock(i, 1) == 109)
				{
					dungeon.SetBlock(i, 0, 113);
				}
				else if (dungeon.GetBlock(i, 1) == 101 || dungeon.GetBlock(i, 1) == 102 || dungeon.GetBlock(i, 1) == 112 || dungeon.GetBlock(i, 1) == 110 || dungeon.GetBlock(i, 1) == 111 || dungeon.GetBlock(i, 1) == 127 || dungeon.GetBlock(i, 1) == 128)
				{
					dungeon.SetBlock(i, 0, 104);
				}
				else if (dungeon.GetBlock(i, 1) == 103 || dungeon.GetBlock(i, 1) == 106 || dungeon.GetBlock(i, 1) == 108)
				{
					dungeon.SetBlock(i, 0, 118);
				}
			}
		}

		private void FillWays()
		{
			// Only these base blocks get variants. Cave blocks such as 120 and 121 keep their
			// numbers, which AddPatchs relies on next.
			int[] wayBlocks = new int[] { 100, 101, 102, 103, 106, 107, 108, 109, 110, 111, 112, 127, 128, 129, 130 };
			// Row r holds base block wayBlocks[r] in column 0 and 17 consecutive variant numbers
			// after it. Row 0 gets 131..147, row 1 gets 148..164, and row 14 ends at 385. Variant
			// index 0 keeps the base number.
			int[,] wayVariants = new int[15, 18];
			int nextBlock = 131;
			for (int i = 0; i < 15; i++)
			{
				wayVariants[i, 0] = wayBlocks[i];
			}
			for (int j = 0; j < 15; j++)
			{
				for (int k = 1; k < 18; k++)
				{
					wayVariants[j, k] = nextBlock;
					nextBlock++;
				}
			}
			// Matching cells are changed in runs of 7..15 that share one variant index. The run
			// counter carries across rows, so a run can continue on the next line.
			int runLeft = UnityEngine.Random.Range(7, 16);
			int variant = UnityEngine.Random.Range(0, 18);
			for (int l = 0; l < dungeon.Height - 1; l++)
			{
				for (int m = 0; m < dungeon.Width - 1; m++)
				{
					int wayIndex = 0;
					while (wayIndex < wayBlocks.Length)
					{
						if (dungeon.GetBlock(m, l) != wayBlocks[wayIndex])
						{
							wayIndex++;
						}
						else
						{
							// When a run ends, a new length and variant are drawn, and the cell
							// that starts the new run gets a random patch type from 1..3.
							if (runLeft == 0)
							{
								runLeft = UnityEngine.Random.Range(7, 16);
								variant = UnityEngine.Random.Range(0, 18);
								dungeon.SetPatch(m, l, (PatchType)UnityEngine.Random.Range(1, 4));
							}
							dungeon.SetBlock(m, l, wayVariants[wayIndex, variant]);
							runLeft--;
							break;
						}
					}
				}
			}
			AddPatchs();
		}

		/// <summary>
		/// Puts Patch1 at j and j+2 wherever two horizontally adjacent cells are blocks 120 or 121.
		/// The Width-3 limit keeps j+2 inside the grid.
		/// </summary>
		private void AddPatchs()
		{
			for (int i = 0; i < dungeon.Height - 1; i++)
			{
				for (int j = 0; j < dungeon.Width - 3; j++)
				{
					if ((dungeon.GetBlock(j, i) == 120 || dungeon.GetBlock(j, i) == 121) && (dungeon.GetBlock(j + 1, i) == 120 || dungeon.GetBlock(j + 1, i) == 121))
					{
						dungeon.SetPatch(j, i, PatchType.Patch1);
						dungeon.SetPatch(j + 2, i, PatchType.Patch1);
					}
				}
			}
		}

		/// <summary>
		/// Each placement step counts only the cells that are still Floor or BumpyFloor, so cells
		/// taken by the door, doorways, cracks or sigils are skipped by the steps after them.
		/// Chests are placed only for dungeons of type Empty.
		/// </summary>
		private void SetTileObjects()
		{
			InitializeTileArray();
			SetStartDoor();
			SetDoorWays();
			SetCracks();
			SetSigils();
			if (data.Type == Dungeon.Type.Empty)
			{
				SetChests();
			}
			FillTileArray();
		}

		/// <summary>
		/// Copies the entity grid into the dungeon for rows 0..Height-2; the last row is not
		/// copied.
		/// </summary>
		private void FillTileArray()
		{
			for (int i = 0; i < dungeon.Height - 1; i++)
			{
				for (int j = 0; j < dungeon.Width2; j++)
				{
					dungeon.SetEntity(j, i, graphArray[j, i].value);
				}
			}
		}

		/// <summary>
		/// Each block column l maps to entity columns 2l and 2l+1. Entity kinds are assigned by
		/// block number, and any block that matches no group stays None. wayNumber increases after
		/// each block that ends a stretch (103, 108, 106, 129). Example: the row 107,102,102,103
		/// gives one number to all eight cells, and the next stretch gets the next number.
		/// </summary>
		private void InitializeTileArray()
		{
			int wayNumber = 1;
			graphArray = new BaseDungeonGenerator.Point[dungeon.Width * 2, dungeon.Height];
			for (int i = 0; i < dungeon.Height; i++)
			{
				for (int j = 0; j < dungeon.Width * 2; j++)
				{
					graphArray[j, i] = new BaseDungeonGenerator.Point(EntityType.None);
				}
			}
			for (int k = 0; k < dungeon.Height; k++)
			{
				for (int l = 0; l < dungeon.Width; l++)
				{
					if (dungeon.GetBlock(l, k) == 102)
					{
						graphArray[l * 2, k].value = EntityType.Floor;
						graphArray[l * 2 + 1, k].value = EntityType.Floor;
						graphArray[l * 2, k].numWay = wayNumber;
						graphArray[l * 2 + 1, k].numWay = wayNumber;
					}
					else if (dungeon.GetBlock(l, k) == 103 || dungeon.GetBlock(l, k) == 108)
					{
						graphArray[l * 2, k].value = EntityType.Floor;
						graphArray[l * 2 + 1, k].value = EntityType.FloorEnd;
						graphArray[l * 2, k].numWay = wayNumber;
						graphArray[l * 2 + 1, k].numWay = wayNumber;
						wayNumber++;
					}
					else if (dungeon.GetBlock(l, k) == 107 || dungeon.GetBlock(l, k) == 109)
					{
						graphArray[l * 2, k].value = EntityType.FloorBegin;
						graphArray[l * 2 + 1, k].value = EntityType.Floor;
						graphArray[l * 2, k].numWay = wayNumber;
						graphArray[l * 2 + 1, k].numWay = wayNumber;
					}
					else if (dungeon.GetBlock(l, k) == 110 || dungeon.GetBlock(l, k) == 128)
					{
						graphArray[l * 2, k].value = EntityType.BumpyFloor;
						graphArray[l * 2 + 1, k].value = EntityType.Floor;
						graphArray[l * 2, k].numWay = wayNumber;
						graphArray[l * 2 + 1, k].numWay = wayNumber;
					}
					else if (dungeon.GetBlock(l, k) == 111 || dungeon.GetBlock(l, k) == 127)
					{
						graphArray[l * 2, k].value = EntityType.Floor;
						graphArray[l * 2 + 1, k].value = EntityType.BumpyFloor;
						graphArray[l * 2, k].numWay = wayNumber;
						graphArray[l * 2 + 1, k].numWay = wayNumber;
					}
					else if (dungeon.GetBlock(l, k) == 100 || dungeon.GetBlock(l, k) == 130)
					{
						graphArray[l * 2, k].value = EntityType.FloorBegin;
						graphArray[l * 2 + 1, k].value = EntityType.BumpyFloor;
						graphArray[l * 2, k].numWay = wayNumber;
						graphArray[l * 2 + 1, k].numWay = wayNumber;
					}
					else if (dungeon.GetBlock(l, k) == 101 || dungeon.GetBlock(l, k) == 112)
					{
						graphArray[l * 2, k].value = EntityType.BumpyFloor;
						graphArray[l * 2 + 1, k].value = EntityType.BumpyFloor;
						graphArray[l * 2, k].numWay = wayNumber;
						graphArray[l * 2 + 1, k].numWay = wayNumber;
					}
					else if (dungeon.GetBlock(l, k) == 106 || dungeon.GetBlock(l, k) == 129)
					{
						graphArray[l * 2, k].value = EntityType.BumpyFloor;
						graphArray[l * 2 + 1, k].value = EntityType.FloorEnd;
						graphArray[l * 2, k].numWay = wayNumber;
						graphArray[l * 2 + 1, k].numWay = wayNumber;
						wayNumber++;
					}
					// A separate if, not else-if; cave blocks are never in the groups above, so
					// nothing is overwritten.
					if (dungeon.GetBlock(l, k) == 120 || dungeon.GetBlock(l, k) == 121 || dungeon.GetBlock(l, k) == 125 || dungeon.GetBlock(l, k) == 126)
					{
						graphArray[l * 2, k].value = EntityType.CaveFloor;
						graphArray[l * 2 + 1, k].value = EntityType.CaveFloor;
						graphArray[l * 2, k].numWay = wayNumber;
						graphArray[l * 2 + 1, k].numWay = wayNumber;
					}
				}
			}
		}

		/// <summary>
		/// Counts floor cells on entity row 1, halves the count, and marks that floor cell as
		/// StartDoor. Example: 9 floors give 4, so the fourth floor cell becomes the door. With 0
		/// or 1 floors the target is 0, the counter goes negative, and no door is set.
		/// </summary>
		private void SetStartDoor()
		{
			int floorCount = 0;
			for (int i = 0; i < dungeon.Width2; i++)
			{
				if (graphArray[i, 1].value == EntityType.Floor || graphArray[i, 1].value == EntityType.BumpyFloor)
				{
					floorCount++;
				}
			}
			floorCount = floorCount / 2;
			for (int j = 0; j < dungeon.Width2; j++)
			{
				if (graphArray[j, 1].value == EntityType.Floor || graphArray[j, 1].value == EntityType.BumpyFloor)
				{
					floorCount--;
					if (floorCount == 0)
					{
						graphArray[j, 1].value = EntityType.StartDoor;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Groups Floor cells that have a floor directly below them by their numWay. For each group
		/// it picks one such cell and turns it and the cell below into a Doorway. The search starts
		/// at a random node and wraps around the list.
		/// </summary>
		private void SetDoorWays()
		{
			wayNode.Clear();
			for (int i = 0; i < dungeon.Height - 1; i++)
			{
				for (int j = 0; j < dungeon.Width2; j++)
				{
					if (graphArray[j, i].value == EntityType.Floor && (graphArray[j, i + 1].value == EntityType.Floor || graphArray[j, i + 1].value == EntityType.BumpyFloor))
					{
						if (!wayNode.ContainsKey(graphArray[j, i].numWay))
						{
							wayNode.Add(graphArray[j, i].numWay, new BaseDungeonGenerator.WayNode());
						}
						BaseDungeonGenerator.WayNode way = wayNode[graphArray[j, i].numWay];
						way.numWay = graphArray[j, i].numWay;
						way.Add(j, i);
					}
				}
			}
			foreach (KeyValuePair<int, BaseDungeonGenerator.WayNode> keyValuePair in wayNode)
			{
				BaseDungeonGenerator.WayNode way = keyValuePair.Value;
				int startIndex = UnityEngine.Random.Range(0, way.nodes.Count);
				for (int k = 0; k < way.nodes.Count; k++)
				{
					int index = (startIndex + k) % way.nodes.Count;
					int tileX = way.nodes[index].tileX;
					int tileY = way.nodes[index].tileY;
					// The cell below is checked again because a doorway placed for an earlier
					// group may already have taken it.
					if (graphArray[tileX, tileY + 1].value == EntityType.Floor || graphArray[tileX, tileY + 1].value == EntityType.BumpyFloor)
					{
						graphArray[tileX, tileY].value = EntityType.Doorway;
						graphArray[tileX, tileY + 1].value = EntityType.Doorway;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Places up to countCracks crack entities (6..8) evenly among the floor cells, using a
		/// spacing of floorCount / countCracks.
		/// </summary>
		private void SetCracks()
		{
			int floorCount = 0;
			for (int i = 0; i < dungeon.Height; i++)
			{
				for (int j = 0; j < dungeon.Width * 2; j++)
				{
					if (graphArray[j, i].value == EntityType.Floor || graphArray[j, i].value == EntityType.BumpyFloor)
					{
						floorCount++;
					}
				}
			}
			int countCracks = floorCount / data.countCracks;
			int floorsSinceLast = 0;
			int[] cracks = new int[data.countCracks];
			int[] crackTypes = new int[] { 6, 7, 8 };
			// Crack types are rolled in advance with three chance tables, one per third. Example:
			// with countCracks 9, indices 0..2 use chancesFirst, 3..5 chancesSecond and 6..8
			// chancesThird.
			for (int k = 0; k < data.countCracks; k++)
			{
				if (k < data.countCracks / 3)
				{
					cracks[k] = Randomizer.GetOne<int>(crackTypes, data.chancesFirst);
				}
				else if (k < data.countCracks - data.countCracks / 3)
				{
					cracks[k] = Randomizer.GetOne<int>(crackTypes, data.chancesSecond);
				}
				else
				{
					cracks[k] = Randomizer.GetOne<int>(crackTypes, data.chancesThird);
				}
			}
			int crackIndex = 0;
			for (int l = 0; l < dungeon.Height; l++)
			{
				for (int m = 0; m < dungeon.Width * 2; m++)
				{
					if (graphArray[m, l].value == EntityType.Floor || graphArray[m, l].value == EntityType.BumpyFloor)
					{
						floorsSinceLast++;
						if (floorsSinceLast == countCracks)
						{
							floorsSinceLast = 0;
							graphArray[m, l].value = (EntityType)cracks[crackIndex];
							// After the last type is used, the index stops advancing, and any
							// further placements repeat it. Example: 100 floors and countCracks 30
							// give spacing 3, which is 33 placements; the last 4 repeat type 29.
							if (crackIndex >= data.countCracks - 1)
							{
								continue;
							}
							crackIndex++;
						}
					}
				}
			}
		}

		/// <summary>
		/// Uses the same evenly spaced pattern as SetCracks, with entity values taken from
		/// sigilsList in order. The last entry repeats once the list is used up. sigilsList must be
		/// non-empty or the division throws.
		/// </summary>
		private void SetSigils()
		{
			int floorCount = 0;
			for (int i = 0; i < dungeon.Height; i++)
			{
				for (int j = 0; j < dungeon.Width * 2; j++)
				{
					if (graphArray[j, i].value == EntityType.Floor || graphArray[j, i].value == EntityType.BumpyFloor)
					{
						floorCount++;
					}
				}
			}
			int count = floorCount / sigilsList.Count;
			int floorsSinceLast = 0;
			int sigilIndex = 0;
			for (int k = 0; k < dungeon.Height; k++)
			{
				for (int l = 0; l < dungeon.Width * 2; l++)
				{
					if (graphArray[l, k].value == EntityType.Floor || graphArray[l, k].value == EntityType.BumpyFloor)
					{
						floorsSinceLast++;
						if (floorsSinceLast == count)
						{
							floorsSinceLast = 0;
							graphArray[l, k].value = (EntityType)sigilsList[sigilIndex];
							if (sigilIndex >= sigilsList.Count - 1)
							{
								continue;
							}
							sigilIndex++;
						}
					}
				}
			}
		}

		/// <summary>
		/// Uses the same spacing pattern with data.ChestCount. Each chosen cell gets a random
		/// entity value from 201..214 (the upper bound is exclusive) and a chest record.
		/// </summary>
		private void SetChests()
		{
			int floorCount = 0;
			for (int i = 0; i < dungeon.Height; i++)
			{
				for (int j = 0; j < dungeon.Width2; j++)
				{
					if (graphArray[j, i].value == EntityType.Floor || graphArray[j, i].value == EntityType.BumpyFloor)
					{
						floorCount++;
					}
				}
			}
			int chestCount = floorCount / data.ChestCount;
			int floorsSinceLast = 0;
			int chestIndex = 0;
			for (int k = 0; k < dungeon.Height; k++)
			{
				for (int l = 0; l < dungeon.Width * 2; l++)
				{
					if (graphArray[l, k].value == EntityType.Floor || graphArray[l, k].value == EntityType.BumpyFloor)
					{
						floorsSinceLast++;
						if (floorsSinceLast == chestCount)
						{
							floorsSinceLast = 0;
							graphArray[l, k].value = (EntityType)UnityEngine.Random.Range(201, 215);
							CreateChest(l, k);
							if (chestIndex >= data.ChestCount - 1)
							{
								continue;
							}
							chestIndex++;
						}
					}
				}
			}
		}

		/// <summary>
		/// Without a session the entity still shows a chest, but no chest record is made. The
		/// chest's contents come from the level given by the cell's row, and only when any chest
		/// tables are configured.
		/// </summary>
		private void CreateChest(int theTileX, int theTileY)
		{
			Session.IGameSession gameSession = GameSession;
			if (gameSession == null)
			{
				return;
			}
			int chestLevel = dungeon.GetChestLevel(theTileY);
			Chest chest = gameSession.Chests.CreateChest(data.Location);
			dungeon.Chests.SetValue(new Vector2i(theTileX, theTileY), chest.Id);
			chest.Created = true;
			chest.ResizeStorage(7, 6);
			if (data.Chests.Length > 0)
			{
				chest.Fill(data.Chests[chestLevel]);
			}
		}

		/// <summary>
		/// Writes one x,y line per Floor entity, with two decimals and a '.' separator whatever the
		/// locale. Positions start at the tile offset, step 5.12 per entity column and -7.38 per
		/// row, and are jittered. Example: offset (0,0) with j=3 and i=2 gives x in 14.36..16.36
		/// and y between -19.51 and -19.76.
		/// </summary>
		private void WriteFloraGrid()
		{
			float x = dungeon.TileOffset.x;
			float y = dungeon.TileOffset.y;
			string filePath = PathEx.Combine(Kernel.Profiles.DirectoryPath, data.Location + "FloraGrid.txt");
			using (StreamWriter streamWriter = new StreamWriter(filePath))
			{
				for (int i = 0; i < dungeon.Height; i++)
				{
					for (int j = 0; j < dungeon.Width * 2; j++)
					{
						if (dungeon.GetEntity(j, i) == EntityType.Floor)
						{
							float pointY = y - (float)i * 7.38f - UnityEngine.Random.Range(4.75f, 5f);
							float pointX = x + (float)j * 5.12f + UnityEngine.Random.Range(-1f, 1f);
							string line = string.Format(CultureInfo.InvariantCulture, "{0:0.00},{1:0.00}", pointX
								, pointY);
							streamWriter.WriteLine(line);
						}
					}
				}
				streamWriter.Close();
			}
		}

		/// <summary>
		/// Adds a fauna point at the centre of each crack entity (values 6..8; 2.56 is half of the
		/// 5.12 column width) and levels them with SetDungeonPointLevels. Cave points are added
		/// afterwards with levels taken from cave data.
		/// </summary>
		private void WriteFaunaGrid()
		{
			float x = dungeon.TileOffset.x;
			float y = dungeon.TileOffset.y;
			FaunaGrid faunaGrid = new FaunaGrid();
			faunaGrid.IsAutoGrid = true;
			faunaGrid.FolderPath = Kernel.Profiles.DirectoryPath;
			for (int i = 0; i < dungeon.Height; i++)
			{
				for (int j = 0; j < dungeon.Width * 2; j++)
				{
					EntityType entity = dungeon.GetEntity(j, i);
					if ((int)entity >= 6 && (int)entity <= 8)
					{
						float pointY = y - (float)i * 7.38f - 4.75f;
						float pointX = x + (float)j * 5.12f + 2.56f;
						faunaGrid.Add(new FaunaGridPoint(pointX, pointY, 0, -1));
					}
				}
			}
			faunaGrid.SetDungeonPointLevels();
			foreach (Vector2i cavePosition in dungeon.Caves)
			{
				// A cave at block (10, 5) maps to entity column 22 and row 6, which gives offset x
				// + 115.2 and offset y - 49.03.
				float caveY = y - (float)(cavePosition.y + 1) * 7.38f - 4.75f;
				float caveX = x + (float)((cavePosition.x + 1) * 2) * 5.12f + 2.56f;
				string caveId = null;
				if (!dungeon.TryGetCave(cavePosition.x, cavePosition.y, out caveId))
				{
					// Caves with no recorded id, or with an id missing from the balance data, get
					// no fauna point.
					continue;
				}
				Cave cave = Kernel.GameBalance.Caves.Get(caveId);
				if (cave == null)
				{
					continue;
				}
				FaunaGridPoint faunaGridPoint = new FaunaGridPoint(caveX, caveY, 0, -1)
				{
					Level = cave.PointLevel
				};
				faunaGrid.Add(faunaGridPoint);
			}
			faunaGrid.Location = data.Location;
			faunaGrid.Save();
		}

		private void GenerateRocks()
		{
			dungeon.FillRocks();
			dungeon.MakeVoidsInRocks();
			dungeon.SmoothRocks();
			dungeon.FillOreVeins();
			dungeon.UpdateRocksHp();
		}

		/// <summary>
		/// Replaces each block with the number returned by the first balance entry whose
		/// etalonNumber matches. The entry's chance is copied from the shared value before the
		/// replacement is picked. It runs after FillWays, so it sees the variant numbers.
		/// </summary>
		private void SetDynamicAndStaticBlocks()
		{
			DungeonBlocks blocks = Kernel.GameBalance.Dungeons.Blocks;
			for (int i = 0; i < dungeon.Height; i++)
			{
				for (int j = 0; j < dungeon.Width; j++)
				{
					int block = dungeon.GetBlock(j, i);
					for (int k = 0; k < blocks.Count; k++)
					{
						if (block == blocks[k].etalonNumber)
						{
							blocks[k].chance = blocks.chance;
							dungeon.SetBlock(j, i, blocks[k].GetNewNum());
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// On the first call of a run, it returns the configured unique cave id unless the
		/// configured value is the literal "NULL". After that, ids are drawn at random and removed
		/// from mIdCaves, and the pool is refilled from data.Caves without the unique id when it is
		/// empty. data.Caves needs at least one other id, or indexing the empty pool throws.
		/// </summary>
		private string GenerateCaveId()
		{
			if (mUniqueCaveUsed || !(data.UniqueCaveId != "NULL"))
			{
				if (mIdCaves.Count == 0)
				{
					foreach (string caveId in data.Caves)
					{
						if (caveId == data.UniqueCaveId)
						{
							continue;
						}
						mIdCaves.Add(caveId);
					}
				}
				int index = UnityEngine.Random.Range(0, mIdCaves.Count);
				string chosenId = mIdCaves[index];
				mIdCaves.RemoveAt(index);
				return chosenId;
			}
			mUniqueCaveUsed = true;
			return data.UniqueCaveId;
		}

		/// <summary>
		/// Gives each recorded cave a locked chest. Its storage has 40 slots in 8 columns, which is
		/// five rows.
		/// </summary>
		private void AddCaveChests()
		{
			Session.IGameSession gameSession = GameSession;
			if (gameSession == null)
			{
				return;
			}
			foreach (Vector2i cavePosition in dungeon.Caves)
			{
				Chest chest = gameSession.Chests.CreateChest(data.Location);
				chest.Created = true;
				chest.Locked = true;
				dungeon.Chests.SetValue(cavePosition, chest.Id);
				Storage storage = gameSession.Storages.GetStorage(chest.StorageId);
				storage.Resize(40);
				storage.ColumnCount = 8;
			}
		}
	}
}
