using System;
using UnityEngine;
using Xunit;
using Quavetro.Game.UI.Forms;
using Quavetro.Game.UI.Game;
using Tests.Support;

namespace Tests.Hud
{
	using Kernel = Quavetro.Game.Kernel;

	// J29, J150: the HUD's gold value follows the hero's money (a wolf's gold, killed by the held Attack key), its day dial
	// turns with the game hours and the night's colour grading tints the scene
	[Collection("EngineHost")]
	public class DayDialTests : IDisposable
	{
		public void Dispose()
		{
			Assert.DoesNotContain("[Exception]", Game.Log);
			Game.Shutdown();
		}

		[Fact]
		public void DayDialAndGoldFollowTheHourAndTheMoney()
		{
			Tests.World.World.Start();
			GameObject aHud = Kernel.FormManager.Get<GameForm>().gameObject;
			TMPro.TextMeshProUGUI aGold = aHud.GetComponentInChildren<ComponentGoldValue>().GetComponentInChildren<TMPro.TextMeshProUGUI>();
			Transform aRotator = aHud.GetComponentInChildren<DayCycleView>().transform.Find("Rotator");
			int aMoney = Game.Player.Money;
			Assert.Equal(aMoney.ToString(), aGold.text);

			Game.Feed(Tests.World.World.WolfFight);
			Game.Until(() => Game.Player.Money > aMoney, "the wolf's gold", 900);
			Game.Frames(1);
			Assert.Equal(Game.Player.Money.ToString(), aGold.text);

			Colorful.ShadowsMidtonesHighlights aGrading = Engine.DContainer.ResolveNamed<Camera>("SceneCamera").GetComponent<Colorful.ShadowsMidtonesHighlights>();
			float anAngle = aRotator.localEulerAngles.z;
			Assert.Equal(1.0f, aGrading.Shadows.b, 2);
			Tests.World.World.Hours(7);
			Game.Frames(60);
			Assert.NotEqual(anAngle, aRotator.localEulerAngles.z);
			Assert.False(Kernel.GameSession.GameTimer.IsDaytime);
			Assert.True(aGrading.Shadows.b < 0.9f);
		}
	}
}
