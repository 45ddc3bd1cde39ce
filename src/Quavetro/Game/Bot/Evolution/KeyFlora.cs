using System;
using Engine.Common;
using Engine.Storage;
using UnityEngine;

namespace Quavetro.Game.Bot.Evolution
{
    /// <summary>
    /// Adds no data of its own; only the key type differs.
    /// </summary>
    public class KeyFlora : Key
    {
		public KeyFlora() {}

		public override Key.Type GetKeyType() {
			return Key.Type.Flora;
		}

	}
}
