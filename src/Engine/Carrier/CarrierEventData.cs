/*
 * Carries the state of an item carrying action through the event system: flags for take, drop,
 * append and swap, the portion setting and the item with its sprite and counts.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Engine.Carrier
{
    public class CarrierEventData : BaseEventData
    {
        public bool Take = false;
        public bool Drop = false;
        public bool Append = false;
        public bool Swap = false;
        public Manager.Portion Portion = Manager.Portion.All;
        public Sprite ItemSprite = null;
        public object Item = null;
        public int ItemCount = 0;
        public int PortionSize = 1;

        public CarrierEventData(EventSystem theEventSystem) : base(theEventSystem) 
        {
        }

        /// <summary>
        /// Restores every field to the same value as its initializer, so a reused instance starts
        /// with no item, a count of 0 and a portion size of 1.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            Take = false;
            Drop = false;
            Append = false;
            Swap = false;
            Portion = Manager.Portion.All;
            ItemSprite = null;
            Item = null;
            ItemCount = 0;
            PortionSize = 1;
        }

        public override void Use()
        {
            base.Use();
        }
    }
}
