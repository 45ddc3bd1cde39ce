/*
 * A mutable record of one attack, filled by the attacker's PrepareHit and reduced by the target,
 * together with a stack-based pool that recycles these records. Allocate pops a used Hit and
 * resets it with Expose, or creates a new one. Free drops the entity reference and pushes the Hit
 * back, so a caller must not use a Hit after freeing it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Quavetro.Game.Rpgs
{
    using Settings;

    public class Hit : IHit, Engine.Common.IResettable, ICloneable, IDisposable
    {
        public EntityType EntityType = EntityType.Undefined;
        public Entity Entity;
        public int EntityId = -1;
        public int EntitySubId = -1;
        
        public int Damage;
        public bool Critical;
        public bool IgnoreArmor;

        public string EffectId = "NULL";
        public EffectType EffectType;
        public bool IsEffectAdded;

        EntityType IHit.EntityType
        {
            get { return EntityType; }
        }

        Entity IHit.Entity
        {
            get { return Entity; }
        }

        int IHit.EntityId
        {
            get { return EntityId; }
        }

        int IHit.Damage
        {
            get { return Damage; }
        }

        bool IHit.IsCritical
        {
            get { return Critical; }
        }

        string IHit.EffectId
        {
            get { return EffectId; }
        }

        EffectType IHit.EffectType
        {
            get { return EffectType; }
        }

        bool IHit.IsEffectAdded
        {
            get { return IsEffectAdded; }
            set { IsEffectAdded = value; }
        }

        /// <summary>
        /// Reports EntityId only for hits with an Undefined entity type; any other type yields -1.
        /// </summary>
        public int PlayerId
        {
            get { return EntityType == EntityType.Undefined ? EntityId : -1;  }
        }

        public Vector2 Position
        {
            get { return Entity != null ? Entity.Position : Vector2.zero;  }
        }

        public void Dispose()
        {
            Entity = null;
        }

        /// <summary>
        /// Resets every field except Entity, which Dispose already cleared when the hit was freed.
        /// </summary>
        public void Expose()
        {
            Damage = 0;

            EntityType = EntityType.Undefined;
            EntityId = -1;
            EntitySubId = -1;

            Critical = false;
            IgnoreArmor = false;

            EffectId = "NULL";
            EffectType = EffectType.None;
            IsEffectAdded = false;
        }

        /// <summary>
        /// Shallow copy: the clone shares the same Entity reference.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }

    public class HitPool
    {
        protected readonly Stack<Hit> mHits = new Stack<Hit>();

        protected HitPool()
        {
        }

        /// <summary>
        /// Reused hits are reset here rather than in Free, so a freed hit keeps its last values
        /// while it sits in the stack.
        /// </summary>
        public Hit Allocate()
        {
            Hit aHit = null;

            if (mHits.Count != 0)
            {
                aHit = mHits.Pop();
                aHit.Expose();
            }
            else
            {
                aHit = new Hit();
            }

            return aHit;
        }

        public void Free(Hit aHit)
        {
            aHit.Dispose();
            mHits.Push(aHit);
        }

        public static readonly HitPool Singleton = new HitPool();

        // static functions for convenience
        public static Hit AllocateHit()
        {
            return Singleton.Allocate();
        }

        /// <summary>
        /// Sets damage, type and entity on a freshly reset hit; all other fields keep their reset
        /// values.
        /// </summary>
        public static Hit AllocateHit(int theForce, EntityType theEntityType = EntityType.Undefined, Entity theEntity = null)
        {
            var aHit = Singleton.Allocate();
            aHit.Damage = theForce;
            aHit.EntityType = theEntityType;
            aHit.Entity = theEntity;

            return aHit;
        }

        public static void FreeHit(Hit theHit)
        {
            Singleton.Free(theHit);
        }
    }
}
