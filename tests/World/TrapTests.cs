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
			Assert.DoesNotContain("[Exception]", Game.Log);
			Game.Shutdown();
		}

		// J114, J115: the trap bought in the shop and put into his first hot slot (tests/Craft/ShopTests.cs), back in his land the hero
		// sets it (hot key 1); a skeleton coming at him steps on it and is caught; the hero turns to it, the Pickup key takes the trap with the catch
		[Fact]
		public void TrapCatchesTheCreatureThatStepsOnIt()
		{
			Game.Feed(Tests.Craft.ShopTests.Outfit);
			Game.Feed("action HotKey1", "wait 2");
			TrapBehaviour aTrap = UnityEngine.Object.FindObjectOfType<TrapBehaviour>();
			Assert.Equal("TrapContainer", aTrap.transform.parent.name);
			Assert.Equal(0, Game.Player.GetItemCount("ID_401"));

			// a skeleton comes at the hero (a temporary troop of the fauna)
			float aSide = Math.Sign(aTrap.transform.position.x - Game.Player.Position.x);
			Troop aTroop = Kernel.GameSession.Fauna.CreateTemporaryTroop(Game.Player.Location, new Vector2(aTrap.transform.position.x + aSide * 5.0f, 0.0f), "ID_2002", 1, FaunaManager.TempTroopID);
			Creature aSkeleton = aTroop.GetCreature(0);
			Game.Until(() => aSkeleton.Dead, "the skeleton caught", 900);
			Assert.Equal("ID_402", aTrap.Trap.CreatureItemId);

			Game.Feed("action MoveLeft 0.1", "wait 10", "action Pickup 0.5", "wait 30");
			Assert.Equal(1, Game.Player.GetItemCount("ID_402"));
			Assert.Equal(1, Game.Player.GetItemCount("ID_401"));
			Assert.Equal(1, Game.Player.Experience.GetSkillExperience(SkillType.Hunter));
			// the picked-up trap lets its pack go: the bag's cell alone holds it
			Assert.Contains(Game.Player.Inventory.GetStorage(Quavetro.Game.Inventories.Inventory.StorageType.ConsumableBag), theCell => theCell.ItemId == "ID_401" && theCell.Pack.RefCount == 1);
		}
	}
}
