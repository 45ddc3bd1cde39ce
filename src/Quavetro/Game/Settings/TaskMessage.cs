/*
 * Message variant for a task: it asks for an item in some count and offers an item prize plus
 * money, with a duration. It extends the base serialization with those fields. It also answers the
 * request and prize tags used when the title or text is localized.
 */
using Quavetro.Game.Items;
using Engine.Common;
using Engine.Storage;

namespace Quavetro.Game.Settings
{
    public class TaskMessage: Message
    {
        private int mPrizeMoney;
        private int mDuration;

        /// <summary>
        /// Both ingredients are created once and filled in place by ReadData, so the properties
        /// always return the same instances.
        /// </summary>
        private readonly Ingredient mRequest = new Ingredient();
        private readonly Ingredient mPrize = new Ingredient();

        public TaskMessage()
        {
        }



        public Ingredient Request
        {
            get { return mRequest; }
        }

        public Ingredient Prize
        {
            get { return mPrize; }
        }

        public int PrizeMoney
        {
            get { return mPrizeMoney; }
            set { mPrizeMoney = value; }
        }

        public int Duration
        {
            get { return mDuration; }
            set { mDuration = value; }
        }

        public override MessageType GeEventType()
        {
            return MessageType.Task;
        }

        public override void ReadData(BlockReader reader)
        {
            base.ReadData(reader);

            // After the base fields come prize money, request, prize and duration, and WriteData
            // keeps this order.
            reader.TryRead(out mPrizeMoney);
            mRequest.ReadData(reader);
            mPrize.ReadData(reader);
            reader.TryRead(out mDuration);
        }

        public override void WriteData(BlockWriter writer)
        {
            base.WriteData(writer);

            writer.Write(mPrizeMoney);
            mRequest.WriteData(writer);
            mPrize.WriteData(writer);
            writer.Write(mDuration);
        }

        public override bool EvalTag(string theTag, out string theText)
        {
            switch (theTag)
            {
                case "RequestItem":
                    // Item tags yield the item's name id in braces, not a translated name. Count
                    // tags yield digits, so a request count of 3 gives 3.
                    theText = "{" + Item.GetItemNameId(mRequest.ItemId) + "}";
                    return true;

                case "RequestCount":
                    theText = mRequest.ItemCount.ToString();
                    return true;

                case "PrizeItem":
                    theText = "{" + Item.GetItemNameId(mPrize.ItemId) + "}";
                    return true;

                case "PrizeCount":
                    theText = mPrize.ItemCount.ToString();
                    return true;

                case "PrizeMoney":
                    theText = mPrizeMoney.ToString();
                    return true;

                default:
                    // Unknown tags go to Message.EvalTag, which returns false.
                    return base.EvalTag(theTag, out theText);
            }
        }
    }
}
