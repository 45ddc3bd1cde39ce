/*
 * When a collider whose object or children carry an ActorBehaviour enters this trigger, the
 * assigned skull is activated if it is currently inactive. Later entries leave it as it is.
 */
using Quavetro.Game.Actors;
using UnityEngine;

namespace Quavetro.Game.Entities
{
    [RequireComponent(typeof(Collider2D))]
    public class GraveChestDoor : MonoBehaviour
    {

        [SerializeField]
        [Engine.Attributes.FieldName("Skull")]
        private Transform       skull       = null;

        void Start()
        {
        }

        public void OnTriggerEnter2D(Collider2D collider)
        {
            // Searches the entering object's own hierarchy, so a collider on an actor's root still
            // matches.
            var actor = collider.gameObject.GetComponentInChildren<ActorBehaviour>();
      
            if (actor != null && skull != null && !skull.gameObject.activeSelf)
            {
                skull.gameObject.SetActive(true);
            }
        }
    }
}
