/*
 * Reports when a 2D collider on a chosen layer enters or leaves this object's trigger collider.
 * Both callbacks apply the same filter: the layer name plus an optional component type name. On a
 * match they raise the protected delegate first and then the inspector-configured UnityEvent.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

using Engine.Attributes;


namespace Quavetro.Game.Entities
{
    [RequireComponent(typeof(Collider2D))]
    public class TriggerArea : MonoBehaviour
    {
        /// <summary>
        /// A concrete, non-generic UnityEvent marked Serializable, so the enter and leave events
        /// can be set up in the inspector.
        /// </summary>
        [Serializable]
        public class ComponentEvent : UnityEvent
        {
        }

        /// <summary>
        /// Callback that receives the area that fired. The enter and leave fields are protected, so
        /// derived classes can assign them.
        /// </summary>
        public delegate void EventHandler(TriggerArea theTriggerArea);

        protected EventHandler mEnterEvent;
        protected EventHandler mLeaveEvent;

        [SerializeField, EventName("Enter Event")]
        private ComponentEvent mEnterComponentEvent = new ComponentEvent();

        [SerializeField, EventName("Leave Event")]
        private ComponentEvent mLeaveComponentEvent = new ComponentEvent();

        /// <summary>
        /// Compared through LayerMask.NameToLayer, which returns -1 for an unknown name, so a
        /// misspelled layer matches no object.
        /// </summary>
        [SerializeField, FieldName("Collision layer")]
        private string mCollisionLayer = "Pawns";

        /// <summary>
        /// Empty means any object on the layer qualifies. Otherwise the collider's GameObject must
        /// have a component with this type name.
        /// </summary>
        [SerializeField, FieldName("Required component")]
        private string mRequiredComponent = string.Empty;

        public virtual void OnTriggerEnter2D(Collider2D theCollider)
        {
            int aObjectLayer = theCollider.gameObject.layer;
            if (aObjectLayer == LayerMask.NameToLayer(mCollisionLayer))
            {
                if (string.IsNullOrEmpty(mRequiredComponent) || theCollider.GetComponent(mRequiredComponent) != null)
                {
                    // The delegate may be unset and is null-checked. The UnityEvent is created at
                    // field initialization and is invoked directly.
                    if (mEnterEvent != null) mEnterEvent(this);
                    mEnterComponentEvent.Invoke();
                }
            }
        }

        public virtual void OnTriggerExit2D(Collider2D theCollider)
        {
            int aObjectLayer = theCollider.gameObject.layer;
            if (aObjectLayer == LayerMask.NameToLayer(mCollisionLayer))
            {
                if (string.IsNullOrEmpty(mRequiredComponent) || theCollider.GetComponent(mRequiredComponent) != null)
                {
                    if (mLeaveEvent != null) mLeaveEvent(this);
                    mLeaveComponentEvent.Invoke();
                }
            }
        }
    }
}
