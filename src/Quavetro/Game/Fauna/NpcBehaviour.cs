/*
 * Lets an NPC creature show short messages by text id through a flying-text source assigned in the
 * inspector. The colour is white unless given, and messages are dropped when no source is
 * assigned.
 */
using UnityEngine;
using Engine.Attributes;
using Engine.Common;
using Quavetro.Game.Base;
using Quavetro.Game.FlyingTexts;

namespace Quavetro.Game.Fauna
{
    public class NpcBehaviour : CreatureBehaviour
    {
        /// <summary>
        /// Optional; when unassigned, both FlyMsgTextId overloads do nothing.
        /// </summary>
        [SerializeField]
        [FieldName("Msg Flying Text")]
        protected FlyingTextSource mMsgFlyingText;

        public void FlyMsgTextId(string theTextId, TagProccessor.TagHandler theTagHandler = null)
        {
            // The text id and tag handler are passed unchanged to the coloured overload with white
            // as the colour.
            FlyMsgTextId(theTextId, Color.white, theTagHandler);
        }

        public void FlyMsgTextId(string theTextId, Color theColor, TagProccessor.TagHandler theTagHandler = null)
        {
            if (mMsgFlyingText != null)
            {
                mMsgFlyingText.FlyTextId(theTextId, theColor, theTagHandler);
            }
        }
    }
}
