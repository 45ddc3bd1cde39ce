using System.Collections;
using Engine.Geom2d;
using Quavetro.Game.Settings;
using UnityEngine;

namespace Quavetro.Game.Dungeons
{
	public partial class DungeonBehaviour
	{
		/// <summary>
		/// Places the caves of the dungeon: the prefab of each cave's settings
		/// (the Cave_1..Cave_3 prefabs in turn when it names none) at the cave's
		/// archway tile, living on the floor below it. A cave that holds a chest
		/// (Cave.IsChest) shows it, bound to the chest the generator gave the
		/// tile (Dungeon.Chests).
		/// </summary>
		IEnumerator InstallCaves()
		{
			mCaves.Clear();
			indexCave = 1;
			if (mGameBalance == null || mDungeon == null)
			{
				yield break;
			}

			foreach (Vector2i aTile in mDungeon.Caves)
			{
				Cave aCave = mGameBalance.Caves.Get(mDungeon.Caves[aTile]);
				if (aCave == null)
				{
					continue;
				}

				string aPrefabName = aCave.PrefabName;
				if (string.IsNullOrEmpty(aPrefabName))
				{
					aPrefabName = string.Format("Cave_{0}", indexCave);
					indexCave = indexCave % 3 + 1;
				}
				GameObject aPrefab = LoadPrefab(aPrefabName);
				if (aPrefab == null)
				{
					continue;
				}

				GameObject aGameObject = Instantiate(aPrefab);
				aGameObject.name = string.Format("CAVE_{0}_{1}", aTile.x, aTile.y);
				aGameObject.transform.parent = container.transform;
				aGameObject.transform.localPosition = Dungeon.GetTileLocation(aTile.x, aTile.y, 5.0f);
				mCaves.SetValue(aTile, aGameObject);

				CaveBehaviour aBehaviour = aGameObject.GetComponentInChildren<CaveBehaviour>();
				if (aBehaviour != null)
				{
					ushort aChestId = 0;
					bool aHasChest = aCave.IsChest && mDungeon.Chests.TryGetValue(aTile, out aChestId);
					aBehaviour.ShowChest(aHasChest);
					if (aHasChest && aBehaviour.chest != null)
					{
						aBehaviour.chest.Initialize(mDungeon.Location, aChestId);
					}
				}

				AddFloorObject(aTile.y + 1, aGameObject);
				yield return new WaitForEndOfFrame();
			}
		}
	}
}
