using System;
using System.IO;
using UnityEngine;
using Xunit;
using Quavetro.Game.Actors;
using Quavetro.Game.Base;
using Quavetro.Game.Dungeons;
using Quavetro.Game.Fauna;
using Quavetro.Game.Entities;
using Tests.Support;

namespace Tests.World
{
	using Kernel = Quavetro.Game.Kernel;

	[Collection("EngineHost")]
	public class ScratchTests : IDisposable
	{
		public void Dispose()
		{
			Game.Shutdown();
		}

		[Fact(Skip = "scratch")]
		public void Explore()
		{
			try
			{
				World.Start();
				Console.WriteLine("=== STARTED");
				Dungeon d = World.EnterDungeon();
				Console.WriteLine("=== LOADED frame " + Time.frameCount + " hero " + Game.Player.Position + " floor " + Game.Player.Floor + " loc " + Game.Player.Location + " tile " + d.GetTilePos4X(Game.Player.Position));
				Console.WriteLine("dungeon " + d.Width + "x" + d.Height + " rocks " + d.Rocks.Count + " caves " + d.Caves.Count + " chests " + d.Chests.Count);
				foreach (Engine.Geom2d.Vector2i t in d.Caves) { ushort id; d.Chests.TryGetValue(t, out id); var ch = Kernel.GameSession.Chests.GetChest(d.Location, id); Console.WriteLine("cave " + t + " " + d.Caves[t] + " chest " + id + " locked " + (ch != null ? ch.Locked + "" : "-")); }
				foreach (Quavetro.Game.Fauna.Troop t in Kernel.GameSession.Fauna.GetGroup(d.Location)) { Console.WriteLine("troop " + t.DataId + " floor " + t.DungeonFloor + " borned " + t.Borned + " count " + t.Count + " pointlevel " + t.PointLevel); foreach (Quavetro.Game.Fauna.Creature c in t) Console.WriteLine("  c " + c.DataId + " boss " + c.Boss + " chest " + c.ChestId + " inst " + c.Instatiated + " pos " + c.Position); }
				foreach (DungeonDoor dd in UnityEngine.Object.FindObjectsOfType<DungeonDoor>()) Console.WriteLine("door " + dd.name + " tile " + dd.TilePos + " up " + dd.AvailableUp + " down " + dd.AvailableDown + " created " + dd.Created + " active " + dd.gameObject.activeInHierarchy);
				DungeonDoor aDown = null;
				foreach (DungeonDoor dd in UnityEngine.Object.FindObjectsOfType<DungeonDoor>()) if (dd.AvailableDown) { aDown = dd; break; }
				Game.Player.Position = aDown.transform.position;
				Game.Player.GameObject.transform.position = aDown.transform.position;
				Game.Frames(5);
				Console.WriteLine("=== ELEVATOR from " + aDown.name + " hero floor " + Game.Player.Floor + " pos " + Game.Player.Position);
				d.Behaviour.scene.OnDoorMoveDown(aDown);
				for (int i = 0; i < 10; i++) { Game.Frames(30); Console.WriteLine("hero floor " + Game.Player.Floor + " pos " + Game.Player.Position + " scene floor " + d.Behaviour.scene.GetActorFloor(null)); }
				// nearest rock on the hero's floor
				Rock aRock = null;
				foreach (Rock r in d.Rocks) { if (r.Behaviour != null && (aRock == null || Mathf.Abs(r.Position.x - Game.Player.Position.x) < Mathf.Abs(aRock.Position.x - Game.Player.Position.x))) aRock = r; }
				Console.WriteLine("rock " + (aRock != null ? aRock.TilePos + " floor " + d.GetFloor(aRock.Position) + " type " + aRock.Type + " hp " + aRock.Hp + " ore " + aRock.OreType + " beh " + aRock.Behaviour : "none"));
				if (aRock != null)
				{
					int ore = Game.Player.GetItemCount("ID_525") + Game.Player.GetItemCount("ID_526");
					for (int i = 0; i < 200 && aRock.Hp > 0; i++) { Game.Player.Hit(aRock); Game.Frames(1); }
					Game.Frames(10);
					Console.WriteLine("after dig hp " + aRock.Hp + " ore " + (Game.Player.GetItemCount("ID_525") + Game.Player.GetItemCount("ID_526") - ore) + " xp " + Game.Player.Experience.GetSkillExperience(SkillType.Miner) + " rock in dungeon " + (d.GetRock(aRock.TilePos) != null));
				}
			}
			finally { File.WriteAllText("/tmp/ws-log.txt", Game.Log); }
		}
	}
}
