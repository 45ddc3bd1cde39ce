using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;
using Rewired;
using Quavetro.Game.Actors;
using Quavetro.Game.UI.Forms;
using Tests.Support;

namespace Tests.Menu
{
	using Kernel = Quavetro.Game.Kernel;

	// J22: a key rebound in the controls form and kept in the bindings file.
	[Collection("EngineHost")]
	public class ControlsTests : IDisposable
	{
		public ControlsTests()
		{
			Game.Boot();
		}

		public void Dispose()
		{
			Game.Shutdown();
		}

		[Fact]
		public void ReboundKeyIsSavedToTheBindingsFile()
		{
			Game.StartNewGame(ActorClass.Valkyrie);
			Game.OpenGameMenu();
			Game.Feed("click GameMenu/Settings", "click Settings/Controls", "click inputLine", "wait 2", "key F9", "wait 30", "action ControlsSave");
			ControlField aField = Game.Field<List<ControlField>>(Kernel.FormManager.Get<ControlsForm>(), "controlFields")[0];
			string aAction = ReInput.mapping.GetAction(aField.ActionID).name;
			string aFile = Path.Combine(Game.DataPath, "Resources", "InputSettings3.txt");
			Assert.Contains(aAction + "|F9", File.ReadAllLines(aFile));

			// The defaults back in this run; the next start reads the saved key
			Game.Feed("wait 30", "action ControlsDefault");
			Assert.NotEqual("F9", aField.mappingLabel.text);
			Game.Boot(true);
			ControllerMap aMap = ReInput.players.GetPlayer("Player0").controllers.maps.GetFirstMapInCategory(ControllerType.Keyboard, 0, "Game");
			Assert.Equal(KeyCode.F9, aMap.GetFirstElementMapWithAction(aAction).keyCode);
		}
	}
}
