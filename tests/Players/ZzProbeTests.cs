using System;
using System.Text;
using UnityEngine;
using Xunit;
using Quavetro.Game.Dungeons;
using Tests.Support;

namespace Tests.Players
{
	[Collection("EngineHost")]
	public class ZzProbeTests : IDisposable
	{
		public void Dispose() { Game.Shutdown(); }

		[Fact]
		public void Probe()
		{
			Tests.World.World.Start();
			Dungeon aDungeon = Tests.World.World.EnterDungeon();
			StringBuilder s = new StringBuilder();
			s.Append("hero " + Game.Player.Position + " floor " + Game.Player.Floor + " t " + Game.Player.Behaviour.transform.position + "\n");
			foreach (Rock aRock in aDungeon.Rocks)
			{
				if (aRock.Behaviour != null)
					s.Append("rock " + aRock.TilePos + " pos " + aRock.Behaviour.transform.position + " tag " + aRock.Behaviour.gameObject.tag + "\n");
			}
			for (int y = 0; y < aDungeon.Height; y++)
			{
				for (int x = 0; x < aDungeon.Width * 4; x++)
				{
					s.Append(aDungeon.GetRock(x, y) != null ? "#" : ".");
				}
				s.Append("\n");
			}
			Assert.Fail(s.ToString());
		}
	}
}
