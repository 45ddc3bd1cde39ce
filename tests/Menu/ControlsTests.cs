using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;
using Rewired;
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
			// The "Controls" prefab: its input line is a control field
			GameObject aPrefab = Resources.Load<GameObject>(Engine.UI.FormManager.FormPath + "/" + ControlsForm.PrefabName);
			ControlsForm aPrefabForm = aPrefab.AddComponent<ControlsForm>();
			Game.Field<GameObject>(aPrefabForm, "inputLine").AddComponent<ControlField>();

			Kernel.FormManager.Activate<SettingsDialog>("Settings").PressControls();
			ControlsForm aForm = Kernel.FormManager.Get<ControlsForm>();
			Assert.Same(aForm.gameObject, Kernel.FormManager.TopForm);
			ControlField aField = Game.Field<List<ControlField>>(aForm, "controlFields")[0];
			Assert.True(aField.gameObject.activeSelf);
			string aAction = ReInput.mapping.GetAction(aField.ActionID).name;

			aField.StartInput();
			Game.Frames(2);
			EngineHost.Feed("key F9");
			Game.Frames(2);
			Assert.Equal("F9", aField.mappingLabel.text);

			aForm.SaveSettings();
			string aFile = Path.Combine(Game.DataPath, "Resources", "InputSettings3.txt");
			Assert.Contains(aAction + "|F9", File.ReadAllLines(aFile));

			// The defaults back in this run; the next start reads the saved key
			aForm.LoadDefaultSettings();
			Assert.NotEqual("F9", aField.mappingLabel.text);
			Game.Boot(true);
			Assert.Contains(aAction + "|F9", File.ReadAllLines(aFile));
			ControllerMap aMap = ReInput.players.GetPlayer("Player0").controllers.maps.GetFirstMapInCategory(ControllerType.Keyboard, 0, "Game");
			Assert.Equal(KeyCode.F9, aMap.GetFirstElementMapWithAction(aAction).keyCode);
		}
	}
}
