/*
 * Message variant for an ultimatum: a type, a requested item and count, a value, a duration and a
 * free-form data string, serialized after the base message fields. Only the request item and count
 * are exposed as text tags.
 */
using Quavetro.Game.Items;
using Engine.Common;
using Engine.Storage;

namespace Quavetro.Game.Settings
{
    public class UltimatumMessage: Message
    {
        /// <summary>
        /// Public field behind the UltimatumType property; either one can be used to set it.
        /// </summary>
        public UltimatumType mUltimatumType;
        private int mValue;
        private int mDuration;

        private readonly Ingredient mRequest = new Ingredient();
        private string mData = string.Empty;

        public UltimatumMessage()
        {
        }



        public UltimatumType UltimatumType
        {
            get { return mUltimatumType; }
            set { mUltimatumType = value; }
        }

        public Ingredient Request
        {
            get { return mRequest; }
        }

        public int Value
        {
            get { return mValue; }
            set { mValue = value; }
        }

        public int Duration
        {
            get { return mDuration; }
            set { mDuration = value; }
        }

        public string Data
        {
            get { return mData; }
            set { mData = value; }
        }



        public override MessageType GeEventType()
        {
            return MessageType.Ultimatum;
        }

        public override void ReadData(BlockReader reader)
        {
            base.ReadData(reader);

            // WriteData stores the type as its name, and this line reads it back as an enum.
            // Request, value, duration and data then follow in the same order on both sides.
            reader.TryReadEnum(out mUltimatumType);
            mRequest.ReadData(reader);
            reader.TryRead(out mValue);
            reader.TryRead(out mDuration);
            reader.TryRead(out mData);
        }

        public override void WriteData(BlockWriter writer)
        {
            base.WriteData(writer);

            writer.Write(mUltimatumType.ToString());

            mRequest.WriteData(writer);
            writer.Write(mValue);
            writer.Write(mDuration);
            writer.Write(mData);
        }

        public override bool EvalTag(string theTag, out string theText)
        {
            switch (theTag)
            {
                case "RequestItem":
                    // Same tag forms as TaskMessage: the request item becomes its name id in
                    // braces and the count becomes digits. Any other tag, including value or
                    // duration, falls through to the base and reports false.
                    theText = "{" + Item.GetItemNameId(mRequest.ItemId) + "}";
                    return true;

                case "RequestCount":
                    theText = mRequest.ItemCount.ToString();
                    return true;

                default:
                    return base.EvalTag(theTag, out theText);
            }
        }
    }
}
