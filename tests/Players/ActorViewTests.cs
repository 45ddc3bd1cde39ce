using System;
using Xunit;
using Spine;
using Quavetro.Game.Actors;
using Quavetro.Game.Players;
using Tests.Support;

namespace Tests.Players
{
	// J79: the hero's look as his skeleton shows it.
	[Collection("EngineHost")]
	public class ActorViewTests : IDisposable
	{
		public void Dispose()
		{
			Game.Shutdown();
		}

		private static string Attachment(Player theHero, string theSlot)
		{
			Slot aSlot = theHero.Behaviour.GetComponentInChildren<ActorView>().Skeleton.FindSlot(theSlot);
			return aSlot != null && aSlot.Attachment != null ? aSlot.Attachment.Name : null;
		}

		// The Valkyrie's skeleton shows her hair and, unhurt, no blood; the bow she takes up (the ChangeWeapon key) goes to the left hand
		[Fact]
		public void ViewDrawsHairAndTheActiveWeapon()
		{
			Player aHero = Hero.Start(ActorClass.Valkyrie);
			Game.Feed("wait 2");
			Assert.Equal("head_" + Quavetro.Game.Hair.GetName(aHero.HairColor), Attachment(aHero, "head"));
			Assert.Null(Attachment(aHero, "blood_01"));

			Game.Feed("action ChangeWeapon", "wait 2");
			Assert.Equal("ID_601", Attachment(aHero, "gun_l"));
			Assert.Null(Attachment(aHero, "gun_r"));
		}
	}
}
