// Stand-in for UnityEngine 2D physics (Physics2D queries, Collider2D, BoxCollider2D, CircleCollider2D, Rigidbody2D, Collision2D ...): queries test the enabled colliders in the scene for real; the host sends the trigger messages (EngineHost.Physics.cs); there are no dynamics.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode2D
	{
		Force,
		Impulse
	}

	/** A collider placed at its transform's position plus offset (rotation and scale are not applied). */
	public class Collider2D : Behaviour
	{
		public bool isTrigger { get; set; }
		public Vector2 offset { get; set; }

		public virtual Bounds bounds
		{
			get { return new Bounds(Center3, Vector3.zero); }
		}

		public virtual bool OverlapPoint(Vector2 thePoint)
		{
			return false;
		}

		/** Distance along theDirection (unit length) from theOrigin to the shape; 0 when theOrigin is inside. */
		internal virtual bool Cast(Vector2 theOrigin, Vector2 theDirection, out float theDistance)
		{
			theDistance = 0f;
			return false;
		}

		internal Vector3 Center3
		{
			get
			{
				Vector3 aPosition = ReferenceEquals(transform, null) ? Vector3.zero : transform.position;
				return new Vector3(aPosition.x + offset.x, aPosition.y + offset.y, aPosition.z);
			}
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = new Vector2(1f, 1f);

		public override Bounds bounds
		{
			get { return new Bounds(Center3, new Vector3(Math.Abs(size.x), Math.Abs(size.y), 0f)); }
		}

		public override bool OverlapPoint(Vector2 thePoint)
		{
			Vector3 aCenter = Center3;
			return Math.Abs(thePoint.x - aCenter.x) <= Math.Abs(size.x) * 0.5f && Math.Abs(thePoint.y - aCenter.y) <= Math.Abs(size.y) * 0.5f;
		}

		internal override bool Cast(Vector2 theOrigin, Vector2 theDirection, out float theDistance)
		{
			theDistance = 0f;
			Bounds aBounds = bounds;
			float aNear = float.NegativeInfinity;
			float aFar = float.PositiveInfinity;
			for (int anAxis = 0; anAxis < 2; anAxis++)
			{
				float anOrigin = anAxis == 0 ? theOrigin.x : theOrigin.y;
				float aDirection = anAxis == 0 ? theDirection.x : theDirection.y;
				float aMin = anAxis == 0 ? aBounds.min.x : aBounds.min.y;
				float aMax = anAxis == 0 ? aBounds.max.x : aBounds.max.y;
				if (Math.Abs(aDirection) < 1e-9f)
				{
					if (anOrigin < aMin || anOrigin > aMax) return false;
					continue;
				}
				float aT1 = (aMin - anOrigin) / aDirection;
				float aT2 = (aMax - anOrigin) / aDirection;
				aNear = Math.Max(aNear, Math.Min(aT1, aT2));
				aFar = Math.Min(aFar, Math.Max(aT1, aT2));
			}
			if (aFar < Math.Max(aNear, 0f)) return false;
			theDistance = Math.Max(aNear, 0f);
			return true;
		}
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius { get; set; } = 0.5f;

		public override Bounds bounds
		{
			get { return new Bounds(Center3, new Vector3(radius * 2f, radius * 2f, 0f)); }
		}

		public override bool OverlapPoint(Vector2 thePoint)
		{
			return ((Vector2)Center3 - thePoint).sqrMagnitude <= radius * radius;
		}

		internal override bool Cast(Vector2 theOrigin, Vector2 theDirection, out float theDistance)
		{
			theDistance = 0f;
			Vector2 aToOrigin = theOrigin - (Vector2)Center3;
			float aB = Vector2.Dot(aToOrigin, theDirection);
			float aC = aToOrigin.sqrMagnitude - radius * radius;
			if (aC <= 0f) return true;
			if (aB > 0f) return false;
			float aDiscriminant = aB * aB - aC;
			if (aDiscriminant < 0f) return false;
			theDistance = -aB - (float)Math.Sqrt(aDiscriminant);
			return true;
		}
	}

	public struct ContactPoint2D
	{
		public Collider2D collider { get; internal set; }
		public Vector2 point { get; internal set; }
	}

	public class Collision2D
	{
		internal Collision2D(Collider2D theCollider, ContactPoint2D[] theContacts)
		{
			collider = theCollider;
			contacts = theContacts ?? new ContactPoint2D[0];
		}

		public Collider2D collider { get; private set; }
		public ContactPoint2D[] contacts { get; private set; }
		public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
		public Vector2 point { get; internal set; }
		public float distance { get; internal set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }

		public static implicit operator bool(RaycastHit2D theHit)
		{
			return theHit.collider != null;
		}
	}

	/** Holds velocity and mass: forces change the velocity, nothing moves the body by itself. */
	public class Rigidbody2D : Component
	{
		public bool isKinematic { get; set; }
		public Vector2 velocity { get; set; }
		public float mass { get; set; } = 1f;

		/** Ignored by kinematic bodies; a Force acts for one fixed step, an Impulse at once. */
		public void AddForce(Vector2 theForce, ForceMode2D theMode)
		{
			if (isKinematic || mass <= 0f) return;
			Vector2 aDelta = theForce / mass;
			if (theMode == ForceMode2D.Force) aDelta = aDelta * Time.fixedDeltaTime;
			velocity = velocity + aDelta;
		}
	}

	/** Queries over the enabled Collider2D components on active scene objects (triggers included). */
	public static class Physics2D
	{
		public static RaycastHit2D Raycast(Vector2 theOrigin, Vector2 theDirection, float theDistance, int theLayerMask)
		{
			List<RaycastHit2D> aHits = Cast(theOrigin, theDirection, theDistance, theLayerMask);
			return aHits.Count > 0 ? aHits[0] : new RaycastHit2D();
		}

		/** Every collider on the segment, nearest first. */
		public static RaycastHit2D[] LinecastAll(Vector2 theStart, Vector2 theEnd, int theLayerMask)
		{
			Vector2 aDelta = theEnd - theStart;
			return Cast(theStart, aDelta, aDelta.magnitude, theLayerMask).ToArray();
		}

		/** A collider containing thePoint whose z lies in [theMinDepth, theMaxDepth]. */
		public static Collider2D OverlapPoint(Vector2 thePoint, int theLayerMask, float theMinDepth, float theMaxDepth)
		{
			foreach (Collider2D aCollider in Candidates(theLayerMask))
			{
				float aDepth = aCollider.transform.position.z;
				if (aDepth < theMinDepth || aDepth > theMaxDepth) continue;
				if (aCollider.OverlapPoint(thePoint)) return aCollider;
			}
			return null;
		}

		private static List<RaycastHit2D> Cast(Vector2 theOrigin, Vector2 theDirection, float theDistance, int theLayerMask)
		{
			List<RaycastHit2D> aHits = new List<RaycastHit2D>();
			Vector2 aDirection = theDirection.normalized;
			if (aDirection.sqrMagnitude == 0f && theDistance > 0f) return aHits;
			foreach (Collider2D aCollider in Candidates(theLayerMask))
			{
				float aDistance;
				if (!aCollider.Cast(theOrigin, aDirection, out aDistance) || aDistance > theDistance) continue;
				RaycastHit2D aHit = new RaycastHit2D();
				aHit.collider = aCollider;
				aHit.distance = aDistance;
				aHit.point = theOrigin + aDirection * aDistance;
				aHits.Add(aHit);
			}
			aHits.Sort(delegate(RaycastHit2D theA, RaycastHit2D theB) { return theA.distance.CompareTo(theB.distance); });
			return aHits;
		}

		private static IEnumerable<Collider2D> Candidates(int theLayerMask)
		{
			foreach (Collider2D aCollider in Object.FindObjectsOfType<Collider2D>())
			{
				if (aCollider.isActiveAndEnabled && (theLayerMask & (1 << aCollider.gameObject.layer)) != 0) yield return aCollider;
			}
		}
	}
}
