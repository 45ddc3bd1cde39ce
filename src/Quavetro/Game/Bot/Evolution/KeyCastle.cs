/*
 * Evolution key with no payload that only reports the Castle kind, which makes BotPlayer try a
 * random castle upgrade.
 */
using System;
using Engine.Common;
using Engine.Storage;
using Quavetro.Game.Actors;
using Quavetro.Game.Buildings;
using UnityEngine;

namespace Quavetro.Game.Bot.Evolution
{
    public class KeyCastle : Key
    {
        public KeyCastle() {}
		
		public override Key.Type GetKeyType() {
			return Key.Type.Castle;
		}
    }
}
