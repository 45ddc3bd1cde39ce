/*
 * Applies a named effect to actors while they stand inside a 2D trigger: entering starts the
 * effect and leaving stops effects with the same id.
 */
using UnityEngine;
using Engine.Attributes;
using Quavetro.Game.Actors;
using Quavetro.Game.Players;

namespace Quavetro.Game.Entities
{
	[RequireComponent(typeof(Collider2D))]
	public class EffectArea : MonoBehaviour
	{
        [FieldName("Effect Id"), SerializeField]
        private string                  mEffectId           = string.Empty;

        public string EffectId
        {
            get { return mEffectId; }
            set { mEffectId = value; }
        }

		public float Radius 
        {
            // Treats the X scale as a diameter. A scale X of 4 gives radius 2, and setting 1.5
            // writes scale X 3 while leaving Y and Z unchanged.
            get { return transform != null ? transform.localScale.x * 0.5f : 0.0f; }
            set { if(transform != null) { Vector3 scale = transform.localScale; scale.x = value * 2.0f; transform.localScale = scale; } }
        }
		
		public void OnTriggerEnter2D(Collider2D theCollider)
		{
            // Colliders without a PlayerBehaviour, or whose behaviour has no Actor, are ignored.
            PlayerBehaviour behaviour = theCollider.GetComponent<PlayerBehaviour>();
            Actor actor = behaviour != null ? behaviour.Actor : null;
			if(actor != null)
			{
				actor.Effects.StartEffect(mEffectId, null);
			}
		}

        public void OnTriggerExit2D(Collider2D theCollider)
        {
			PlayerBehaviour behaviour = theCollider.GetComponent<PlayerBehaviour>();
			Actor actor = behaviour != null ? behaviour.Actor : null;
			if (actor != null)
			{
				actor.Effects.StopEffects(mEffectId);
			}
        }
	}
}
