using System;
using UnityEngine;
using Xunit;
using Quavetro.Game.Actors;
using Quavetro.Game.Fauna;
using Quavetro.Game.Settings;
using Quavetro.Game.Traps;
using Tests.Support;
using Creature = Quavetro.Game.Fauna.Creature;
using Trap = Quavetro.Game.Traps.Trap;
using Troop = Quavetro.Game.Fauna.Troop;

namespace Tests.World
{
	using Kernel = Quavetro.Game.Kernel;

	// Traps: set by the hero, catching the creature that steps on them, picked up with the catch
	[Collection("EngineHost")]
	public class TrapTests : IDisposable
	{
		public TrapTests()
		{
			World.Start();
		}

		public void Dispose()
		{
			Game.Shutdown();
		}

		// J114, J115: the hero sets a trap; a skeleton coming at him steps on it and is caught; the hero takes the catch
		[Fact]
		public void TrapCatchesTheCreatureThatStepsOnIt()
		{
			Game.Player.GivePrize("ID_401", 1, 0);
			Assert.True(Game.Player.UseCell(Game.Player.Find<Item>(theItem => theItem.Id == "ID_401")));
			TrapBehaviour aTrap = UnityEngine.Object.FindObjectOfType<TrapBehaviour>();
			Assert.Equal("TrapContainer", aTrap.transform.parent.name);
			Assert.Equal(0, Game.Player.GetItemCount("ID_401"));

			float aSide = Math.Sign(aTrap.transform.position.x - Game.Player.Position.x);
			Troop aTroop = Kernel.GameSession.Fauna.CreateTemporaryTroop(Game.Player.Location, new Vector2(aTrap.transform.position.x + aSide * 5.0f, 0.0f), "ID_2002", 1, FaunaManager.TempTroopID);
			Creature aSkeleton = aTroop.GetCreature(0);
			Game.Until(() => aSkeleton.Dead, "the skeleton caught", 900);

			Assert.True(aTrap.Trap.IsValidCreature);
			Assert.Equal("ID_402", aTrap.Trap.CreatureItemId);
			Assert.True(aTrap.PickUp());
			Assert.Equal(1, Game.Player.GetItemCount("ID_402"));
			Assert.Equal(1, Game.Player.Experience.GetSkillExperience(SkillType.Hunter));
		}
	}
}
