// The Unity stand-in's own host (no Unity counterpart): the trigger messages of 2D physics.
// Each frame after FixedUpdate, two enabled colliders on active objects whose shapes overlap in x and y,
// one of them a trigger and one of them with a Rigidbody2D on its object or a parent, get OnTriggerEnter2D
// (the other collider) when they start to overlap and OnTriggerExit2D when they stop, as Unity sends them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static partial class EngineHost
	{
		private static HashSet<KeyValuePair<Collider2D, Collider2D>> sTouching = new HashSet<KeyValuePair<Collider2D, Collider2D>>();

		private static void RunTriggers(Component[] theComponents)
		{
			List<Collider2D> aColliders = new List<Collider2D>();
			foreach (Component aComponent in theComponents)
			{
				Collider2D aCollider = aComponent as Collider2D;
				if (!ReferenceEquals(aCollider, null) && aCollider.isActiveAndEnabled)
				{
					aColliders.Add(aCollider);
				}
			}

			HashSet<KeyValuePair<Collider2D, Collider2D>> aTouching = new HashSet<KeyValuePair<Collider2D, Collider2D>>();
			foreach (Collider2D aTrigger in aColliders)
			{
				if (!aTrigger.isTrigger)
				{
					continue;
				}
				foreach (Collider2D aOther in aColliders)
				{
					if (ReferenceEquals(aOther, aTrigger) || ReferenceEquals(aOther.gameObject, aTrigger.gameObject)
						|| (aOther.isTrigger && aTouching.Contains(new KeyValuePair<Collider2D, Collider2D>(aOther, aTrigger)))
						|| (!HasBody(aTrigger) && !HasBody(aOther)) || !Overlap(aTrigger.bounds, aOther.bounds))
					{
						continue;
					}
					KeyValuePair<Collider2D, Collider2D> aPair = new KeyValuePair<Collider2D, Collider2D>(aTrigger, aOther);
					aTouching.Add(aPair);
					if (!sTouching.Contains(aPair))
					{
						SendTrigger(aTrigger, aOther, "OnTriggerEnter2D");
					}
				}
			}

			foreach (KeyValuePair<Collider2D, Collider2D> aPair in sTouching)
			{
				if (!aTouching.Contains(aPair))
				{
					SendTrigger(aPair.Key, aPair.Value, "OnTriggerExit2D");
				}
			}
			sTouching = aTouching;
		}

		private static bool HasBody(Collider2D theCollider)
		{
			return !ReferenceEquals(theCollider.GetComponentInParent<Rigidbody2D>(), null);
		}

		private static bool Overlap(Bounds theA, Bounds theB)
		{
			return theA.min.x <= theB.max.x && theB.min.x <= theA.max.x && theA.min.y <= theB.max.y && theB.min.y <= theA.max.y;
		}

		/** Each collider's object gets the message with the other collider. */
		private static void SendTrigger(Collider2D theA, Collider2D theB, string theMessage)
		{
			if (IsAlive(theA) && IsAlive(theB))
			{
				SendMessage(theA.gameObject, theMessage, theB);
			}
			if (IsAlive(theA) && IsAlive(theB))
			{
				SendMessage(theB.gameObject, theMessage, theA);
			}
		}

		private static bool IsAlive(Collider2D theCollider)
		{
			return Object.IsAlive(theCollider) && Object.IsAlive(theCollider.gameObject);
		}
	}
}
