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

	// The rest of the world's parts: the effect pool, decor, UI widgets, the developer console (trigger areas: StoryTests J125; delayed actions: TravelTests J12)
	[Collection("EngineHost")]
	public class OtherTests : IDisposable
	{
		public OtherTests()
		{
			World.Start();
		}

		public void Dispose()
		{
			Assert.DoesNotContain("[Exception]", Game.Log);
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

		// J151: the scene's decor (placed as the scene holds it): a cloud of the sky drifts and comes round again from the sky's other end; a prop starts its animation after its delay
		[Fact]
		public void DecorAnimates()
		{
			Game.Feed("place CloudAnimation 0 5 Sky", "set Cloud:", "set Cloud: Transform.localPosition = 15.5, 0", "set CloudAnimation.anim[0].obj = Cloud",
				"set CloudAnimation.anim[0].speed = 0.25", "place SceneObjectAnimation 4 0 Flag", "set Skeleton: SkeletonAnimation",
				"set SceneObjectAnimation.animationName = wave", "set SceneObjectAnimation.animationLoop = true", "set SceneObjectAnimation.animationDelay = 1", "wait 30");
			Assert.True(GameObject.Find("Cloud").transform.localPosition.x < 0.0f);
			Spine.Unity.SkeletonAnimation aFlag = GameObject.Find("Flag").GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
			Assert.Null(aFlag.state.GetCurrent(0));

			Game.Feed("wait 40");
			Assert.Equal("wave", aFlag.state.GetCurrent(0).Animation.Name);
		}

		// J152: on the world map (the HUD's teleport) a land's buy button bounces on a press and opens its question
		[Fact]
		public void ComponentButtonBouncesOnAPress()
		{
			Game.Feed("action Teleport", "wait 5", "click YesNoDialog/Yes");
			Game.LoadScene("MainMap");
			Transform aButton = GameObject.Find("Stone").transform.Find("Buy");
			Game.Feed("click Stone/Buy", "wait 7");
			Assert.True(aButton.localScale.x < 1.0f);
			Assert.NotNull(Kernel.FormManager.Get<Quavetro.Game.UI.Forms.YesNoDialog>());
			Game.Feed("wait 20");
			Assert.Equal(1.0f, aButton.localScale.x, 3);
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
	}
}
