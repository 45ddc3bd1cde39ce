/*
 * Shows a task message. Beyond the base text, it fills the requested ingredient for the current
 * actor, the prize ingredient and a prize money label. The money label gets its value through
 * TagHandler, which is registered in OnExpose, removed in OnDispose, and answers the
 * Task.PrizeMoney tag from the current message.
 */
using Engine.Attributes;
using Engine.Components.Extenstions;
using Engine.UI;
using Quavetro.Game.Settings;
using Quavetro.Game.UI.Message;
using UnityEngine;

namespace Quavetro.Game.UI
{
    public class TaskPanel : MessagePanel
    {
        [SerializeField]
        [FieldName("Request Ingredient")]
        private IngredientComponent mRequestIngredient;

        [SerializeField]
        [FieldName("Prize Ingredient")]
        private IngredientComponent mPrizeIngredient;

        [SerializeField]
        [FieldName("Prize Money Label")]
        private TextLabel mPrizeMoneyLabel;

        protected override void OnExpose()
        {
            base.OnExpose();
            mPrizeMoneyLabel.AddTagHandler(TagHandler);
        }

        protected override void OnDispose()
        {
            mPrizeMoneyLabel.RemoveTagHandler(TagHandler);
            base.OnDispose();
        }

        protected override void OnUpdateState()
        {
            base.OnUpdateState();
            var taskMessage = mMessage as TaskMessage;
            if (taskMessage == null)
            {
                return;
            }
            if (mRequestIngredient != null)
            {
                // The request is filled against the current actor, while the prize below is filled
                // with no actor.
                mRequestIngredient.SetItem(taskMessage.Request.ItemId, taskMessage.Request.ItemCount, mActor);
            }
            if (mPrizeIngredient != null)
            {
                // A prize with item id "NULL" or a count of 0 means there is no item prize, so the
                // slot is hidden; otherwise the slot is shown and filled.
                if (taskMessage.Prize.ItemId == "NULL" || taskMessage.Prize.ItemCount == 0)
                {
                    mPrizeIngredient.gameObject.SetActive(false);
                }
                else
                {
                    mPrizeIngredient.gameObject.SetActive(true);
                    mPrizeIngredient.SetItem(taskMessage.Prize.ItemId, taskMessage.Prize.ItemCount, null);
                }
            }
            if (mPrizeMoneyLabel != null)
            {
                // The label is hidden when PrizeMoney is 0 and invalidated so that its text is
                // rebuilt for the current message.
                mPrizeMoneyLabel.gameObject.SetActive(taskMessage.PrizeMoney != 0);
                mPrizeMoneyLabel.InvalidateState();
            }
        }

        protected bool TagHandler(string theTag, out string theText)
        {
            switch (theTag)
            {
                case "Task.PrizeMoney":
                    var taskMessage = mMessage as TaskMessage;
                    // For example, a PrizeMoney of 250 yields "250"; a non-task message yields
                    // empty text but still counts as handled.
                    theText = taskMessage != null ? taskMessage.PrizeMoney.ToString() : string.Empty;
                    return true;
            }
            // Any other tag returns false with empty text, meaning it is not handled here.
            theText = string.Empty;
            return false;
        }
    }
}
