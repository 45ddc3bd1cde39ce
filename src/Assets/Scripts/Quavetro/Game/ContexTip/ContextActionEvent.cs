/*
 * Parameterless UnityEvent made serializable so its listeners can be set in the inspector;
 * ContextComponentBase uses it as its filter event.
 */
using System;
using UnityEngine;
using Rewired;
using Engine.Attributes;

namespace Assets.Scripts.Quavetro.Game.ContexTip
{
    [Serializable]
    public class ContextActionEvent : UnityEngine.Events.UnityEvent
    {
    }
}
