/*
 * Decides, from a player's input, whether one context action fires, and raises its serialized
 * event when it does. CheckInput picks the negative or positive button of the inherited Action and
 * applies exactly one trigger mode, checked in this order: release, held delay, auto-repeat, plain
 * press. Held time is kept in mButtonDownTime between calls, so delay and repeat modes need
 * CheckInput polled every frame, with Invoke called when it returns true.
 */
using System;
using Engine.Attributes;
using UnityEngine;
using UnityEngine.Events;

using Rewired;
using Object = UnityEngine.Object;

namespace Assets.Scripts.Quavetro.Game.ContexTip
{
    [Serializable]
    public class ContextAction : ContextComponentBase
    {
        /// <summary>
        /// Raised by Invoke; if it is left unset, firing the action does nothing.
        /// </summary>
        [SerializeField]
        ContextActionEvent mActionEvent;

        [FieldName("On button up")]
        [SerializeField]
        bool mInvokeOnButtonUp;

        /// <summary>
        /// Only values above 0.01 count as a delay; anything at or below that is treated as an
        /// ordinary press.
        /// </summary>
        [FieldName("Delay")]
        [SerializeField]
        float mInvokeDelay; //0==instant call

        [SerializeField]
        [FieldName("Repeat")]
        bool mRepeat;
        [SerializeField]
        [FieldName("RepeatTime")]
        float mRepeatTime = 0.1f;

        /// <summary>
        /// Seconds the button has been held as of the last check, reset to zero whenever the check
        /// finds it released.
        /// </summary>
        float mButtonDownTime;

        public float ButtonDownTime { get { return mButtonDownTime; } set { mButtonDownTime = value; } }
        public float InvokeDelay { get { return mInvokeDelay; } set { mInvokeDelay = value; } }

        public bool CheckInput(Player player)
        {
            return mNegativeButton 
                ? CheckInputNegative(player) 
                : CheckInputPositive(player);
        }

        private bool CheckInputNegative(Player player)
        {
            if (mInvokeOnButtonUp)
                return player.GetNegativeButtonUp(Action);

            if (mInvokeDelay > 0.01f)
            {
                if (player.GetNegativeButton(Action))
                    mButtonDownTime = player.GetNegativeButtonTimePressed(Action);
                else 
                    mButtonDownTime = 0.0f;

                return player.GetNegativeButtonTimedPress(Action, mInvokeDelay);
            }

            if (mRepeat)
            {
                if (player.GetNegativeButton(Action))
                {
                    // Repeat fires each time the held time crosses a multiple of mRepeatTime. With
                    // 0.1, a previous 0.25 gives 2 and a new 0.31 gives 3, so it returns true.
                    // Starting from zero, the first firing comes only once 0.1 seconds is reached.
                    int prevTime = (int)(mButtonDownTime/mRepeatTime);
                    mButtonDownTime = player.GetNegativeButtonTimePressed(Action);
                    return prevTime < (int)(mButtonDownTime / mRepeatTime);
                }
                mButtonDownTime = 0.0f;
                return false;
            }

            return player.GetNegativeButtonDown(Action);

        }
        private bool CheckInputPositive(Player player)
        {
            if (mInvokeOnButtonUp)
                return player.GetButtonUp(Action);

            if (mInvokeDelay > 0.01f)
            {
                if (player.GetButton(Action))
                    mButtonDownTime = player.GetButtonTimePressed(Action);
                else 
                    mButtonDownTime = 0.0f;
 
                return player.GetButtonTimedPress(Action, mInvokeDelay);
            }

            if (mRepeat)
            {
                if (player.GetButton(Action))
                {
                    int prevTime = (int)(mButtonDownTime/mRepeatTime);
                    mButtonDownTime = player.GetButtonTimePressed(Action);
                    return prevTime < (int)(mButtonDownTime / mRepeatTime);
                }
                mButtonDownTime = 0.0f;
                return false;
            }

            return player.GetButtonDown(Action);
        }

        public void Invoke()
        {
            if (mActionEvent != null)
                mActionEvent.Invoke();
        }
    }
}
