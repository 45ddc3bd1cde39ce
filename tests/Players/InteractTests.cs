using System;
using UnityEngine;
using Xunit;
using Engine;
using Quavetro.Entities;
using Quavetro.Game.Base;
using Quavetro.Game.Entities;
using Quavetro.Game.Fauna;
using Quavetro.Game.Players;
using Tests.Support;

namespace Tests.Players
{
	using Kernel = Quavetro.Game.Kernel;
	using Creature = Quavetro.Game.Fauna.Creature;

	// The mouse over the scene's elements (the scene camera passes hover and press on to the element under the pointer).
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

		// The mouse line over a point of the scene
		private static string Mouse(Vector3 thePosition)
		{
			Vector3 aScreen = DContainer.Resolve<SceneCamera>().Camera.WorldToScreenPoint(thePosition);
			return "mouse " + aScreen.x + " " + aScreen.y;
		}

		// J62, J68: the pointer on a "use" lever shows the Use cursor and lights it; pressed, the hero walks up to it and uses it (its post action puts its light out)
		[Fact]
		public void PressedElementIsUsedByTheHero()
		{
			Player aHero = Hero.Start();
			Game.Feed("place ActiveElement 1.5 0 Lever", "set GameObject.tag = use", "set GameObject.layer = 9", "set BoxCollider2D", "set MeshRenderer", "set Light:",
				"set ActiveElement.mPostActionEvent = Light GameObject.SetActive(false)", "wait 2");
			GameObject aLever = GameObject.Find("Lever");
			GameObject aLight = GameObject.Find("Light");

			Game.Feed(Mouse(aLever.transform.position), "wait 2");
			Assert.Equal("Use", Cursor());
			Assert.Same(aLever.GetComponent<ActiveElement>().burnShader, aLever.GetComponent<MeshRenderer>().material.shader);

			Game.Feed("action Mouse0", "wait 2");
			Assert.Same(aLever, aHero.Behaviour.Controller.Target);
			Game.Until(() => !aLight.activeSelf, "the lever's post action", 300);
		}

		// J63: the pointer on a creature shows its health bar; pressed, the creature becomes the hero's target and the "attack" tag makes him strike it
		[Fact]
		public void PressedCreatureIsTargetedAndAttacked()
		{
			Player aHero = Hero.Start();
			Creature aSkeleton = Kernel.GameSession.Fauna.CreateTemporaryTroop(aHero.Location, new Vector2(aHero.Position.x + 0.8f, 0), "ID_2002", 1, FaunaManager.TempTroopID).GetCreature(0);
			Game.Until(() => aSkeleton.Instatiated, "the skeleton in the scene");
			CreatureTrigger aTrigger = aSkeleton.GameObject.GetComponentInChildren<CreatureTrigger>();
			int aHp = aSkeleton.Hp;

			Game.Feed(Mouse(aTrigger.transform.position), "wait 2");
			Assert.True(Game.Field<GameObject>(aTrigger, "mHealthBarObject").activeSelf);

			Game.Feed("action Mouse0", "wait 2");
			Assert.Same(aTrigger.gameObject, aHero.Behaviour.Controller.Target);
			Game.Until(() => aSkeleton.Hp < aHp, "the hero's blow", 300);
		}
	}
}
