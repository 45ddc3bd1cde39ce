using System;
using UnityEngine;
using Xunit;
using Quavetro.Entities;
using Quavetro.Game.Actors;
using Quavetro.Game.Base;
using Quavetro.Game.Fauna;
using Quavetro.Game.Players;
using Tests.Support;

namespace Tests.Players
{
	using Kernel = Quavetro.Game.Kernel;
	using Creature = Quavetro.Game.Fauna.Creature;

	// The pointer on the scene's elements (the scene camera passes hover and press on to the element under it,
	// tests/Kernel/CameraTests.cs; here the element's own handlers are called as it does).
	[Collection("EngineHost")]
	public class InteractTests : IDisposable
	{
		public void Dispose()
		{
			Game.Shutdown();
		}

		private static string Cursor()
		{
			return Game.Field<string>(Kernel.CursorManager, "mCurrent");
		}

		// J62: hovering a "use" element shows the Use cursor and lights it; pressed, the hero walks up to it and its post action runs
		[Fact]
		public void PressedElementIsUsedByTheHero()
		{
			Player aHero = Hero.Start();
			GameObject aObject = new GameObject("Lever");
			aObject.SetActive(false);
			aObject.tag = "use";
			aObject.layer = 9;
			aObject.transform.position = new Vector3(aHero.Position.x + 1.5f, 0.0f, 0.0f);
			aObject.AddComponent<BoxCollider2D>();
			MeshRenderer aRenderer = aObject.AddComponent<MeshRenderer>();
			ActiveElement aElement = aObject.AddComponent<ActiveElement>();
			int aUses = 0;
			aElement.PostAction = () => ++aUses > 0;
			aObject.SetActive(true);
			Game.Frames(1);

			aElement.OnPointerEnter();
			Game.Frames(2);
			Assert.Equal("Use", Cursor());
			Assert.Same(aElement.burnShader, aRenderer.material.shader);

			aElement.OnPressDown();
			aElement.OnPressUp();
			Assert.Same(aObject, aHero.Behaviour.Controller.Target);
			Game.Until(() => aUses > 0, "the element's post action", 300);

			aElement.OnPointerLeave();
			Game.Frames(2);
			Assert.Equal(string.Empty, Cursor());
		}

		// J63: hovering a creature's trigger shows its health bar; pressed, the creature becomes the hero's target and the "attack" tag makes him strike it
		[Fact]
		public void PressedCreatureIsTargetedAndAttacked()
		{
			Player aHero = Hero.Start();
			Creature aSkeleton = Kernel.GameSession.Fauna.CreateTemporaryTroop(aHero.Location, new Vector2(aHero.Position.x + 0.8f, 0), "ID_2002", 1, FaunaManager.TempTroopID).GetCreature(0);
			Game.Until(() => aSkeleton.Instatiated, "the skeleton in the scene");
			CreatureTrigger aTrigger = aSkeleton.GameObject.GetComponentInChildren<CreatureTrigger>();
			int aHp = aSkeleton.Hp;

			aTrigger.OnPointerEnter();
			GameObject aBar = Game.Field<GameObject>(aTrigger, "mHealthBarObject");
			Assert.NotNull(aBar);
			Assert.True(aBar.activeSelf);

			aTrigger.OnPressDown();
			aTrigger.OnPressUp();
			Assert.Same(aTrigger.gameObject, aHero.Behaviour.Controller.Target);
			Game.Until(() => aSkeleton.Hp < aHp, "the hero's blow", 300);
		}
	}
}
