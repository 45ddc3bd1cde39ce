/*
 * Holds a bot's mind, name and class slots; only the mind index is ever set or serialized here.
 */
using System;
using Quavetro.Game.Actors;
using UnityEngine;

namespace Quavetro.Game.Utils
{
	public class MultiplayerBotData
	{
		public int mindIndex;
		public int nameIndex;
		public ActorClass actorClass;

		public MultiplayerBotData()
		{
		}

		public string GetData()
		{
			return this.mindIndex.ToString();
		}

		public void Init()
		{
			// Integer Range excludes the upper bound, so the index stays within the bot list.
			this.mindIndex = UnityEngine.Random.Range(0, Kernel.GameBalance.Bots.Count);
		}
	}
}
