using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Quavetro.Game.Develop;
using Quavetro.Game.Effects;
using Quavetro.Game.Entities;
using Tests.Support;

namespace Tests.World
{
	using Kernel = Quavetro.Game.Kernel;

	// The rest of the world's parts: the effect pool, trigger areas, UI widgets, the developer console, delayed actions
	[Collection("EngineHost")]
	public class OtherTests : IDisposable
	{
		public OtherTests()
		{
			World.Start();
		}

		public void Dispose()
		{
			Game.Shutdown();
		}

		// J150: effects are made from their prefab under "Effects" and pooled by name when their particles have stopped
		[Fact]
		public void EffectsArePooledByName()
		{
			EffectPlayer aEffect = Kernel.Effects.CreateEffect("RightDigFX");
			Assert.Equal("Effects", aEffect.transform.parent.name);
			Assert.True(aEffect.gameObject.activeSelf);

			aEffect.Play();
			aEffect.Stop();
			Game.Frames(2);
			Assert.False(aEffect.gameObject.activeSelf);

			Assert.Same(aEffect, Kernel.Effects.CreateEffect("RightDigFX"));
		}

		// J151: a trigger area tells when a body of its layer comes in and goes out
		[Fact]
		public void TriggerAreaTellsTheHerosEnterAndLeave()
		{
			GameObject aObject = new GameObject("Area");
			aObject.SetActive(false);
			aObject.transform.position = new Vector3(10.0f, 0.0f, 0.0f);
			aObject.AddComponent<BoxCollider2D>().isTrigger = true;
			TriggerArea anArea = aObject.AddComponent<TriggerArea>();
			Game.SetField(anArea, "mCollisionLayer", "Default");
			int anEnters = 0;
			int aLeaves = 0;
			Game.Field<TriggerArea.ComponentEvent>(anArea, "mEnterComponentEvent").AddListener(() => anEnters++);
			Game.Field<TriggerArea.ComponentEvent>(anArea, "mLeaveComponentEvent").AddListener(() => aLeaves++);
			aObject.SetActive(true);
			Game.Frames(2);
			Assert.Equal(0, anEnters);

			Game.Player.GameObject.transform.position = new Vector3(10.0f, 0.0f, 0.0f);
			Game.Frames(2);
			Assert.Equal(1, anEnters);

			Game.Player.GameObject.transform.position = new Vector3(0.0f, 0.0f, 0.0f);
			Game.Frames(2);
			Assert.Equal(1, aLeaves);
		}

		// J152: a component button takes its hover colour under the pointer, its own after, and bounces on a click
		[Fact]
		public void ComponentButtonHoversAndBounces()
		{
			GameObject aObject = new GameObject("Button");
			aObject.SetActive(false);
			Image anImage = aObject.AddComponent<Image>();
			ComponentButton aButton = aObject.AddComponent<ComponentButton>();
			aButton.colorActive = Color.white;
			aButton.colorActiveHover = Color.yellow;
			aObject.SetActive(true);

			aButton.OnPointerEnter(null);
			Assert.Equal(Color.yellow, anImage.color);
			aButton.OnPointerExit(null);
			Assert.Equal(Color.white, anImage.color);

			aButton.OnPointerClick(null);
			Game.Frames(7);
			Assert.True(aObject.transform.localScale.x < 1.0f);
			Game.Frames(20);
			Assert.Equal(1.0f, aObject.transform.localScale.x, 3);
		}

		// J154: the BackQuote key shows the developer dashboard, and hides it again
		[Fact]
		public void BackQuoteTogglesTheDeveloperDashboard()
		{
			GameObject aObject = new GameObject("Dev");
			aObject.SetActive(false);
			DeveloperPanel aPanel = aObject.AddComponent<DeveloperPanel>();
			GameObject aLabel = new GameObject("NameScene");
			aLabel.AddComponent<TextMesh>();
			aLabel.transform.SetParent(aObject.transform);
			aObject.SetActive(true);
			Game.Frames(2);

			EngineHost.Feed("key BackQuote");
			Game.Frames(3);
			Assert.True(aPanel.showConsole);
			Assert.NotNull(GameObject.Find("[Developer_Dashboard]").GetComponent<DevelopConsole>());

			EngineHost.Feed("key BackQuote");
			Game.Frames(3);
			Assert.False(aPanel.showConsole);
			Assert.Null(GameObject.Find("[Developer_Dashboard]"));
		}

		// J155: the coroutine manager runs an action after its delay
		[Fact]
		public void CoroutineManagerRunsDelayedActions()
		{
			int aRuns = 0;
			Kernel.CoroutineManager.StartAction(() => aRuns++, 1.0f);

			Game.Frames(30);
			Assert.Equal(0, aRuns);
			Game.Frames(40);
			Assert.Equal(1, aRuns);
		}
	}
}
