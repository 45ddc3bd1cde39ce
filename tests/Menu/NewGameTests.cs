using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Engine.Components;
using Engine.UI;
using Quavetro.Game.Actors;
using Quavetro.Game.Base;
using Quavetro.Game.UI;
using Quavetro.Game.UI.Components;
using Quavetro.Game.UI.Forms;
using Quavetro.Game.Utils;
using Tests.Support;

namespace Tests.Menu
{
	using Kernel = Quavetro.Game.Kernel;

	// J14, J17, J18: a new game from a profile slot through the world settings (totems) and the character choice.
	[Collection("EngineHost")]
	public class NewGameTests : IDisposable
	{
		public NewGameTests()
		{
			Game.Boot();
		}

		public void Dispose()
		{
			Game.Shutdown();
		}

		// The "WorldSettings" prefab's four totems: selection toggle with its index, mode selector, four player labels
		private static void GiveTotems()
		{
			GameObject aForm = Resources.Load<GameObject>(Engine.UI.FormManager.FormPath + "/" + WorldSettingsDialog.PrefabName);
			for (int i = 0; i < 4; i++)
			{
				GameObject aTotem = new GameObject("Totem" + i);
				aTotem.transform.SetParent(aForm.transform);
				GameObject aCheckBox = new GameObject("CheckBoxCircle");
				aCheckBox.transform.SetParent(aTotem.transform);
				aCheckBox.AddComponent<Toggle>();
				KeyIntContainer aIndex = aCheckBox.AddComponent<KeyIntContainer>();
				Game.Field<System.Collections.Generic.List<KeyIntContainer.Entry>>(aIndex, "mItems").Add(new KeyIntContainer.Entry { Key = WorldTotem.TotemAttributeName, Value = i });
				new GameObject("ModeSelector").AddComponent<TextSelector>().transform.SetParent(aTotem.transform);
				TextLabel[] aPlayers = new TextLabel[4];
				for (int j = 0; j < 4; j++)
				{
					GameObject aSlot = new GameObject("Slot" + j);
					aSlot.transform.SetParent(aTotem.transform);
					aPlayers[j] = new GameObject("Name").AddComponent<TextLabel>();
					aPlayers[j].transform.SetParent(aSlot.transform);
				}
				WorldTotem aWorldTotem = aTotem.AddComponent<WorldTotem>();
				Game.SetField(aWorldTotem, "players", aPlayers);
			}
		}

		// The first single-player slot's new-game button; frames until the world settings are open
		private static WorldSettingsDialog OpenWorldSettings()
		{
			Game.Feed("click Play", "click Slot0/NewGame");
			Game.Until(() => Kernel.FormManager.Get<WorldSettingsDialog>() != null && Kernel.FormManager.TopForm == Kernel.FormManager.Get<WorldSettingsDialog>().gameObject, "world settings");
			return Kernel.FormManager.Get<WorldSettingsDialog>();
		}

		[Fact]
		public void TotemButtonTurnsAClosedLandIntoABotLand()
		{
			GiveTotems();
			WorldSettingsDialog aDialog = OpenWorldSettings();
			WorldTotem[] aTotems = Game.Field<WorldTotem[]>(aDialog, "mTotems");
			Game.Frames(1);
			Assert.Equal(0, aDialog.TotemIndex);
			Assert.True(aTotems[0].IsSelected);
			Assert.Equal(MultiplayerWorldMode.Close, aTotems[1].WorldMode);

			aTotems[1].OnModeSelector();
			Game.Frames(2);
			Assert.Contains("OnModeSelector 1 Close -> Ai", Game.Log);
			Assert.Equal(MultiplayerWorldMode.Ai, Kernel.Multiplayers.gameSettings.worldMode[1]);
			Assert.Equal(1, aTotems[1].NumPlayers);

			// Own land can't be given to bots
			Assert.False(aDialog.CanChangeWorldMode(0));

			aDialog.PressOk();
			Assert.True(aDialog.Result);
			Assert.Equal(Kernel.Multiplayers.GetBotClass(0), Kernel.Multiplayers.gameSettings.bots[0].actorClass);
			Assert.Same(Kernel.FormManager.Get<CharacterChoiceForm>().gameObject, Kernel.FormManager.TopForm);
		}

		[Fact]
		public void CharacterChoiceShowsTheClassGoesBackAndStartsTheWorldWithIt()
		{
			WorldSettingsDialog aDialog = OpenWorldSettings();
			Game.Feed("click WorldSettings/mOkButton");
			CharacterChoiceForm aChoice = Kernel.FormManager.Get<CharacterChoiceForm>();

			// No class taken yet: OK is off and does nothing
			Assert.False(aChoice.OkButtonEnable);
			Game.Feed("click CharacterChoice/mOkButton");
			Assert.Same(aChoice.gameObject, Kernel.FormManager.TopForm);

			Game.Feed("click mCharacter1");
			Quavetro.Game.Settings.Actor aSettings = Kernel.GameBalance.Actors.Get("Valkyrie");
			Assert.Equal(aSettings.Characteristics.GetIntValue(Quavetro.Game.Settings.CharacteristicType.HpMax).ToString(), Game.Field<TextLabel>(aChoice, "mCharacterHp").Text);
			Assert.True(aChoice.OkButtonEnable);

			// Back returns to the world settings; OK there and here starts the world with the class
			Game.Feed("click CharacterChoice/Back");
			Assert.Same(aDialog.gameObject, Kernel.FormManager.TopForm);
			Game.Feed("click WorldSettings/mOkButton", "click CharacterChoice/mOkButton");
			Game.Until(() => Kernel.GameSession.Run, "game started", 3000);

			Assert.Equal(ActorClass.Valkyrie, Game.Player.ActorClass);
			Assert.Equal(Land.Siberia, Game.Player.HomeLand);
			Assert.True(Kernel.Profiles.ActiveProfile.WorldCreated);
		}
	}
}
