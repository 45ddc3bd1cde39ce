/*
 * Holds a text and color pair handed out from the shared static Pool; Expose puts an instance back
 * to empty text and white, so a message taken from the pool carries none of its earlier content.
 */
using System;
using UnityEngine;
using Engine.Common;
using Engine.Components;
using Engine.UI;
using Engine.Attributes;

namespace Quavetro.Game.FlyingTexts
{
    // Message for flying text
    public class FlyingMessage : IResettable, IDisposable
    {
        public static readonly Engine.Collections.Pool<FlyingMessage> Pool = new Engine.Collections.Pool<FlyingMessage>();

        public string Text = string.Empty;

        public Color Color = Color.white;

        public void Expose()
        {
            Text = string.Empty;
            Color = Color.white;
        }

        public void Dispose()
        {
        }
    } // FlyingMessage
} // namespace Quavetro.Game.FlyingTexts
