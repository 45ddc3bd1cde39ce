/*
 * Spawns firefly prefabs as children of this object and gives them random targets and speeds.
 * Expose stores the speed range and instantiates theCount copies, skipping any without
 * FireflyBehaviour. Each firefly then calls GetFireflyTarget and GetFireflySpeed for every leg of
 * its flight.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Quavetro.Game.Fauna
{
	public class FireflySwarmBehaviour : MonoBehaviour
	{
		private readonly List<GameObject> mFireflies = new List<GameObject>();
		private float mMinSpeed = 1.0f;
		private float mMaxSpeed = 2.0f;

		private void OnDestroy()
		{
			mFireflies.Clear();
		}

		internal void Expose(int theCount, float theMinSpeed, float theMaxSpeed, float theLightRadius)
		{
			mMinSpeed			= theMinSpeed;
			mMaxSpeed			= theMaxSpeed;
			GameObject prefab	= Resources.Load<GameObject>(Kernel.PrefabPaths.GetPath("[E]Firefly"));
			if (prefab == null)
			{
				return;
			}

			for (int i = 0; i < theCount; ++i)
			{
				GameObject behaviour= Instantiate(prefab);
				if (behaviour == null)
				{
					continue;
				}

				FireflyBehaviour firefly	= behaviour.GetComponent<FireflyBehaviour>();
				if (firefly == null)
				{
					continue;
				}

				// Instantiate adds "(Clone)" to the name; this line restores the prefab's name.
				behaviour.name				= prefab.name;
				behaviour.transform.parent	= transform;
				firefly.Expose(this);
				mFireflies.Add(behaviour);
			}
		}

		internal float GetFireflySpeed()
		{
			return Random.Range(mMinSpeed, mMaxSpeed);
		}

		internal Vector2 GetFireflyTarget()
		{
			Vector2 target			= Vector2.zero;
			// Without a collider, or when the bounds have zero size, the target is the world
			// origin.
			if (GetComponent<Collider2D>() == null)
			{
				return target;
			}

			Bounds bounds			= GetComponent<Collider2D>().bounds;
			if (bounds.size.sqrMagnitude <= float.Epsilon)
			{
				return target;
			}

			// Picks random points in the bounding box until one lies inside the collider's actual
			// shape.
			do
			{
				target			= bounds.min;

				target.x		+= Random.Range(0.0f, bounds.size.x);
				target.y		+= Random.Range(0.0f, bounds.size.y);
			}
			while (!GetComponent<Collider2D>().OverlapPoint(target));

			return target;
		}
	}
}
