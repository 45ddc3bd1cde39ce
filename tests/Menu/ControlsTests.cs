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

	// J22: a key (and with a pad plugged in, a pad button) rebound in the controls form and kept in the bindings file.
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

			// J22, J61: a pad plugged in, the selector turns to its lines (its default buttons); one rebound is kept beside the keys
			Game.Feed("pad connect", "wait 30", "action KeybordSelectorRight", "wait 30");
			Assert.Equal("Button 14", aField.mappingLabel.text);
			Game.Feed("click inputLine", "wait 2", "key JoystickButton19", "wait 30", "action ControlsSave");
			Assert.Contains(aAction + "|19|Button|Positive|Positive", File.ReadAllLines(aFile));

			// The defaults back in this run (the pad's, then, pulled out, the keys'); the next start reads the saved key and,
			// the pad plugged in, its button
			Game.Feed("wait 30", "action ControlsDefault", "wait 2");
			Assert.Equal("Button 14", aField.mappingLabel.text);
			Game.Feed("pad disconnect", "wait 30", "action ControlsDefault");
			Assert.NotEqual("F9", aField.mappingLabel.text);
			Game.Boot(true);
			Rewired.Player.ControllerHelper.MapHelper aMaps = ReInput.players.GetPlayer("Player0").controllers.maps;
			Assert.Equal(KeyCode.F9, aMaps.GetFirstMapInCategory(ControllerType.Keyboard, 0, "Game").GetFirstElementMapWithAction(aAction).keyCode);
			Game.Feed("pad connect", "wait 2");
			Assert.Equal(19, aMaps.GetFirstMapInCategory(ControllerType.Joystick, 0, "Game").GetFirstElementMapWithAction(aAction).elementIdentifierId);
			Game.Feed("pad disconnect", "wait 2");
		}
	}
}
