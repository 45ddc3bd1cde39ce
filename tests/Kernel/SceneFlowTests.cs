using System;
using System.Collections.Generic;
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

		// The scene's settings object, as the scene holds it
		private static void PlaceSceneSettings()
		{
			GameObject aObject = new GameObject("SceneSettings");
			aObject.SetActive(false);
			aObject.AddComponent<SceneSettings>();
			aObject.SetActive(true);
		}

		// J3: while the intro's movie plays, the logo waits past its duration; a key goes on to the main menu
		[Fact]
		public void LogoGoesToTheMainMenuOnAKey()
		{
			Game.UseTempData();
			new GameObject("Kernel").AddComponent<Kernel>();
			Game.Until(() => SceneManager.GetActiveScene().name == "Logo", "scene Logo");
			PlaceSceneSettings();
			Game.Until(() => Kernel.FormManager.Get<LogoForm>() != null, "logo form");
			LogoForm aLogo = Kernel.FormManager.Get<LogoForm>();
			// the movie asset's length
			typeof(MovieTexture).GetProperty("duration").SetValue(Game.Field<MovieTexture>(aLogo, "mMovieTexture"), 60.0f);

			Game.Frames((int)(aLogo.LogoDuration * 60.0f) + 60);
			Assert.Equal(Location.Logo, Kernel.SceneLoader.location);
			Assert.False(Kernel.SceneLoader.IsBusy);

			EngineHost.Feed("key Space");
			Game.Frames(1);
			Assert.Equal(Location.MainMenu, Kernel.SceneLoader.NextLocation);
		}

		// J4: a switch fades out, loads, fades in, in the order of its events; a second switch while busy is refused
		[Fact]
		public void SceneSwitchRunsItsEventsInOrder()
		{
			Game.Boot();
			SceneLoader aLoader = Kernel.SceneLoader;
			List<string> aEvents = new List<string>();
			aLoader.FadeOutBegin += (theLoader) => aEvents.Add("FadeOutBegin");
			aLoader.FadeOutEnd += (theLoader) => aEvents.Add("FadeOutEnd");
			aLoader.LoadingBegin += (theLoader) => aEvents.Add("LoadingBegin");
			aLoader.LoadingBodyEnd += (theLoader) => aEvents.Add("LoadingBodyEnd");
			aLoader.LoadingEnd += (theLoader) => aEvents.Add("LoadingEnd");
			aLoader.FadeInEnd += (theLoader) => aEvents.Add("FadeInEnd");

			Assert.True(aLoader.SwitchToScene(Location.MainMenu));
			Assert.False(aLoader.SwitchToScene(Location.Logo));
			Assert.Contains("Can't switch to the scene 'Logo'. Loader is Busy!", Game.Log);
			// the scene is loaded at the end of the frame of LoadingBegin
			Game.Until(() => aEvents.Contains("LoadingBegin"), "loading");
			Game.Frames(1);
			PlaceSceneSettings();
			Game.Until(() => !aLoader.IsBusy, "faded in");

			Assert.Equal(new string[] { "FadeOutBegin", "FadeOutEnd", "LoadingBegin", "LoadingBodyEnd", "LoadingEnd", "FadeInEnd" }, aEvents);
			Assert.Equal(Location.MainMenu, aLoader.location);
			Assert.Equal(2, Game.Log.Split("LoadScene MainMenu").Length - 1);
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
