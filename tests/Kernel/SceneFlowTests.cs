using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Quavetro.Game;
using Quavetro.Game.Base;
using Quavetro.Game.Scenes;
using Quavetro.Game.UI.Forms;
using Tests.Support;

namespace Tests.Boot
{
	using Kernel = Quavetro.Game.Kernel;

	// J3, J4, J5: the intro's movie, the scene loader's switch, the form of each location.
	[Collection("EngineHost")]
	public class SceneFlowTests : IDisposable
	{
		public void Dispose()
		{
			Game.Shutdown();
		}

		// J3, J4: the logo plays the intro's movie (a blank one ends at once) for the logo's duration, then asks for the main menu; the
		// loader, busy till the logo's scene has faded in, refuses it, then takes it
		[Fact]
		public void LogoGoesToTheMainMenuAfterItsDuration()
		{
			Game.UseTempData();
			TextWriter aConsole = Console.Out;
			StringWriter aLog = new StringWriter();
			Console.SetOut(aLog);
			try
			{
				new GameObject("Kernel").AddComponent<Kernel>();
				Game.Until(() => SceneManager.GetActiveScene().name == "Logo", "scene Logo");
				Game.Feed("place SceneSettings 0 0");
				Game.Until(() => UnityEngine.Object.FindObjectOfType<LogoForm>() != null, "logo form");
				LogoForm aLogo = UnityEngine.Object.FindObjectOfType<LogoForm>();
				Game.Feed("wait " + ((int)(aLogo.LogoDuration * 60.0f) - 5));
				Assert.DoesNotContain("MainMenu", aLog.ToString());
				Game.Until(() => Kernel.SceneLoader.NextLocation == Location.MainMenu, "the switch to the main menu", 60);
				Assert.Contains("Can't switch to the scene 'MainMenu'. Loader is Busy!\nLoadScene MainMenu", aLog.ToString().Replace("\r", ""));
				Assert.DoesNotContain("[Exception]", aLog.ToString());
			}
			finally
			{
				Console.SetOut(aConsole);
			}
		}

		// J4: the door's key switches the scene: it fades out, loads, fades in, in the order of its events
		[Fact]
		public void DoorSwitchesTheSceneWithItsEventsInOrder()
		{
			Tests.Players.Hero.Start();
			SceneLoader aLoader = Kernel.SceneLoader;
			List<string> aEvents = new List<string>();
			aLoader.FadeOutBegin += (theLoader) => aEvents.Add("FadeOutBegin");
			aLoader.FadeOutEnd += (theLoader) => aEvents.Add("FadeOutEnd");
			aLoader.LoadingBegin += (theLoader) => aEvents.Add("LoadingBegin");
			aLoader.LoadingBodyEnd += (theLoader) => aEvents.Add("LoadingBodyEnd");
			aLoader.LoadingEnd += (theLoader) => aEvents.Add("LoadingEnd");
			aLoader.FadeInEnd += (theLoader) => aEvents.Add("FadeInEnd");

			Game.Feed(Tests.Castle.CastleScene.ToWorkshop);

			Assert.Equal(new string[] { "FadeOutBegin", "FadeOutEnd", "LoadingBegin", "LoadingBodyEnd", "LoadingEnd", "FadeInEnd" }, aEvents);
			Assert.Equal(Location.WorkshopSiberia, aLoader.location);
			Assert.False(aLoader.IsBusy);
			Assert.Contains("LoadScene WorkshopSiberia", Game.Log);
			Assert.DoesNotContain("[Exception]", Game.Log);
		}

		// J5: a game location opens the HUD with the hero's form cached; a dungeon shows the loading picture while it loads
		[Fact]
		public void GameLocationOpensTheHudAndADungeonItsLoadingPicture()
		{
			Game.Boot();
			Game.StartNewGame(Quavetro.Game.Actors.ActorClass.Warrior);

			Assert.Same(Kernel.FormManager.Get<GameForm>().gameObject, Kernel.FormManager.TopForm);
			Assert.True(Kernel.FormManager.IsFormInCache("Hero"));

			// up to the workshop, then down its dungeon door (the world jobs' lines up to the door's MoveUp)
			Game.Feed(Tests.Castle.CastleScene.ToWorkshop);
			Game.Feed(System.Linq.Enumerable.ToArray(System.Linq.Enumerable.TakeWhile(Tests.World.World.Down, theLine => theLine != "wait 300")));
			Game.Until(() => GameObject.Find("LoadingBack") != null, "loading picture");
			Assert.Null(Kernel.FormManager.TopForm);
		}
	}
}
