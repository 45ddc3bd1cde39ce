using System;
using UnityEngine;
using Xunit;
using Spine;
using Engine.Audio;
using Quavetro.Game.Actors;
using Quavetro.Game.Players;
using Quavetro.Game.Settings;
using Tests.Support;

namespace Tests.Players
{
	// The hero's look and steps as his skeleton shows them.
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

		// J79: the hero's skeleton shows his hair and his sword in the right hand; the bow he takes up goes to the left hand
		[Fact]
		public void ViewDrawsHairAndTheActiveWeapon()
		{
			Player aHero = Hero.Start();
			Game.Frames(2);
			Assert.Equal("head_" + Quavetro.Game.Hair.GetName(aHero.HairColor), Attachment(aHero, "head"));
			Assert.Equal(aHero.GetActiveWeapon().Id, Attachment(aHero, "gun_r"));

			aHero.Inventory.AddItemToBags("ID_601", 1);
			Assert.True(aHero.UseCell(aHero.Find<Item>(theItem => theItem.Id == "ID_601")));
			aHero.SelectAttackWeapon();
			Game.Frames(1);

			Assert.Equal("ID_601", Attachment(aHero, "gun_l"));
			Assert.Null(Attachment(aHero, "gun_r"));
		}

		// J78: a walk set on the hero's animator plays its step sound; his mover takes him to the x asked for
		[Fact]
		public void MoverTakesTheHeroToTheXAskedWithSteps()
		{
			Player aHero = Hero.Start();
			ActorMover aMover = aHero.Behaviour.GetComponent<ActorMover>();
			float aTarget = aHero.Behaviour.transform.position.x + 1.5f;

			Assert.True(aHero.Behaviour.Animator.SetAnimation(ActorAnimator.AnimationId.Walk, true));
			Assert.True(aMover.MoveTo(aTarget));
			Game.Until(() => !aMover.IsRun, "the move's end", 600);

			Assert.Equal(aTarget, aHero.Behaviour.transform.position.x, 3);
			Assert.False(aMover.IsFactingLeft);
			string aStep = aHero.Behaviour.Animator.GetStepSoundName();
			Assert.True(Array.Exists(UnityEngine.Object.FindObjectsOfType<AudioPlayer>(), thePlayer => thePlayer.AudioClip != null && thePlayer.AudioClip.name == aStep));
		}
	}
}
