using System;
using UnityEngine;

namespace Quavetro.Game.Rpgs
{
	/// <summary>
	/// Component of a scene object that can be hit: it passes health, target state and hits
	/// to the entity (or other hp owner) the object shows. A disabled component is no target.
	/// </summary>
	public class HpOwner : MonoBehaviour, IHpOwner
	{
		private IHpOwner mOwner;
		private string mName;

		public void Initilize(Entity theEntity)
		{
			Initilize(theEntity, null);
		}

		public void Initilize(IHpOwner theOwner)
		{
			mOwner = theOwner;
			mName = null;
		}

		/// <summary>
		/// theName replaces the entity's name in the health bar (null keeps it).
		/// </summary>
		public void Initilize(Entity theEntity, string theName)
		{
			mOwner = theEntity;
			mName = theName;
		}

		public int Hp
		{
			get { return mOwner != null ? mOwner.Hp : 0; }
		}

		public int HpMax
		{
			get { return mOwner != null ? mOwner.HpMax : 0; }
		}

		public string Name
		{
			get
			{
				if (!String.IsNullOrEmpty(mName))
				{
					return mName;
				}

				return mOwner != null ? mOwner.Name : String.Empty;
			}
		}

		public Vector2 Position
		{
			get { return mOwner != null ? mOwner.Position : (Vector2)transform.position; }
		}

		public bool Alive
		{
			get { return mOwner != null && mOwner.Alive; }
		}

		public bool ValidTarget
		{
			get { return enabled && mOwner != null && mOwner.ValidTarget; }
		}

		public EntityType EntityType
		{
			get { return mOwner != null ? mOwner.EntityType : EntityType.Undefined; }
		}

		public Entity Entity
		{
			get { return mOwner != null ? mOwner.Entity : null; }
		}

		public bool GetHit(IHit theHit)
		{
			if (!enabled || mOwner == null || theHit == null)
			{
				return false;
			}

			return mOwner.GetHit(theHit);
		}
	}
}
