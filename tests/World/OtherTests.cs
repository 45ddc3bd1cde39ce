using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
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
		private readonly StringWriter mLog = new StringWriter();

		public void Dispose()
		{
			Assert.DoesNotContain("[Exception]", Game.Log + mLog);
			Game.Shutdown();
		}

		// J150: a creature's strike makes its effect (the balance's wolf: its attack animation's effect, from its prefab, on the wolf); the
		// effect is pooled by name when its particles have stopped and the next strike takes it up again
		[Fact]
		public void CreaturesStrikeMakesItsPooledEffect()
		{
			World.Start();
			int aHp = Game.Player.Hp;
			Game.Feed(World.WolfFight[0]);
			Game.Until(() => Pool("RightDigFX").Count > 0, "the wolf's strike's effect", 900);
			GameObject aEffect = Pool("RightDigFX").Peek();
			Assert.NotNull(aEffect.transform.parent.GetComponent<Quavetro.Game.Fauna.CreatureBehaviour>());
			Assert.False(aEffect.activeSelf);

			Game.Until(() => Game.Player.Hp < aHp, "the strike's bite", 300);
			aHp = Game.Player.Hp;
			Game.Until(() => Game.Player.Hp < aHp, "the next strike", 900);
			Game.Frames(2);
			Assert.Single(Pool("RightDigFX"));
			Assert.Same(aEffect, Pool("RightDigFX").Peek());
		}

		private static System.Collections.Generic.Stack<GameObject> Pool(string theName)
		{
			System.Collections.Generic.Stack<GameObject> aStack;
			Game.Field<System.Collections.Generic.Dictionary<string, System.Collections.Generic.Stack<GameObject>>>(Kernel.Effects, "mPoolObjects").TryGetValue(theName, out aStack);
			return aStack ?? new System.Collections.Generic.Stack<GameObject>();
		}

		// J151: the scene's decor (placed as the scene holds it): a cloud of the sky drifts and comes round again from the sky's other end; a prop starts its animation after its delay
		[Fact]
		public void DecorAnimates()
		{
			World.Start();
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
			World.Start();
			Game.Feed("action Teleport", "wait 5", "click YesNoDialog/Yes");
			Game.LoadScene("MainMap");
			Transform aButton = GameObject.Find("Stone").transform.Find("Buy");
			Game.Feed("click Stone/Buy", "wait 7");
			Assert.True(aButton.localScale.x < 1.0f);
			Assert.NotNull(Kernel.FormManager.Get<Quavetro.Game.UI.Forms.YesNoDialog>());
			Game.Feed("wait 20");
			Assert.Equal(1.0f, aButton.localScale.x, 3);
		}

		// J154: the player started with the developer's scene open (DEV: its Kernel hands over to DevelopMananager, which adds the
		// developer panel): the BackQuote key shows the dashboard with its FPS label; its teleport list jumps to the world map; BackQuote hides it
		[Fact]
		public void BackQuoteTogglesTheDeveloperDashboard()
		{
			Game.UseTempData();
			TextWriter aConsole = Console.Out;
			Console.SetOut(mLog);
			SceneManager.LoadScene("DEV");
			EngineHost.Frame();
			Game.Feed("place Kernel 0 0", "wait 5", "key BackQuote", "wait 90");
			Assert.NotNull(GameObject.Find("[Developer_Dashboard]").GetComponent<DevelopConsole>());
			Assert.Contains(" fps", GameObject.Find("[FPS]").GetComponent<TextMesh>().text);

			Game.Feed("gui ^", "wait 1", "gui Teleport: off", "wait 1", "gui MainMap", "wait 5");
			Assert.Equal("MainMap", SceneManager.GetActiveScene().name);
			Game.Feed("key BackQuote", "wait 2");
			Console.SetOut(aConsole);
			Assert.Null(GameObject.Find("[Developer_Dashboard]"));
		}
	}
}
