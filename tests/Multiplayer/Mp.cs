using System;
using UnityEngine;
using UnityEngine.UI;
using Engine.UI;
using TMPro;
using Quavetro.Game.Actors;
using Quavetro.Game.Base;
using Quavetro.Game.Players;
using Quavetro.Game.Profiles;
using Quavetro.Game.Rpgs;
using Quavetro.Game.UI;
using Quavetro.Game.UI.Components;
using Quavetro.Game.UI.Forms;
using Quavetro.Game.Utils;
using Tests.Support;

namespace Tests.Multiplayer
{
	using Kernel = Quavetro.Game.Kernel;

	// Multiplayer test support: the host's game started from the main menu's multiplayer slot (the MP_Player and
	// PlayerPeople prefabs' contents are their plain descriptions under src/Assets/Resources/Prefabs).
	public static class Mp
	{
		/// <summary>
		/// Boots into the main menu and hosts a new game from the first multiplayer slot: a public server with thePassword,
		/// two players a land; frames until the host's session runs in the hero's location.
		/// </summary>
		public static void Host(string thePassword = "")
		{
			Game.Boot();
			HostNewGame(ActorClass.Berserk, thePassword, 2);
		}

		/// <summary>
		/// From the main menu: a new server in the first multiplayer slot (its server settings: thePassword, public,
		/// theSlots players a land), world settings OK, theClass chosen; frames until the lobby is made, the world created
		/// and the host's session runs in the hero's location.
		/// </summary>
		public static void HostNewGame(ActorClass theClass, string thePassword, int theSlots)
		{
			GameObject aPanelObject = new GameObject("MultiplayerProfilesPanel");
			aPanelObject.SetActive(false);
			ProfilesPanel aPanel = aPanelObject.AddComponent<ProfilesPanel>();
			Game.SetField(aPanel, "mProfileGroupType", ProfileGroup.GroupType.Multiplayer);
			MultiplayerProfileSlot aSlot = new GameObject("MultiplayerProfileSlot").AddComponent<MultiplayerProfileSlot>();
			aSlot.transform.SetParent(aPanelObject.transform);
			Game.SetField(aPanel, "mProfiles", new ProfileSlot[] { aSlot });

			GameObject aSettingsObject = new GameObject("ServerSettings");
			aSettingsObject.SetActive(false);
			aSettingsObject.transform.SetParent(aSlot.transform);
			ServerSettingsPanel aSettings = aSettingsObject.AddComponent<ServerSettingsPanel>();
			Game.SetField(aSettings, "mWorldName", new GameObject("WorldName").AddComponent<TextLabel>());
			Game.SetField(aSettings, "mServerMode", Selector("ServerMode", "PUBLIC", "FRIENDS"));
			Game.SetField(aSettings, "mPlayerCount", Selector("PlayerCount", "1", "2", "3", "4"));
			Game.SetField(aSettings, "mPassword", new GameObject("Password").AddComponent<TMP_InputField>());
			Game.SetField(aSlot, "mServerSettings", aSettings);
			aPanelObject.SetActive(true);

			// The slot's new-game button opens the server settings; the player types the password, picks the count, creates
			aSlot.NewGame();
			aSettings.Password = thePassword;
			aSettings.PlayerCount = theSlots;
			Game.MainMenu.CreateMultiplayerServer(aSlot);

			Game.Until(() => Kernel.FormManager.Get<WorldSettingsDialog>() != null && Kernel.FormManager.TopForm == Kernel.FormManager.Get<WorldSettingsDialog>().gameObject, "world settings");
			Kernel.FormManager.Get<WorldSettingsDialog>().PressOk();

			ChooseCharacter(theClass);

			Game.Until(() => Kernel.GameSession.Run && Game.Player != null, "host session started", 3000);
			Game.LoadScene(Locations.GetSceneName(Game.Player.Location), true);
		}

		/// <summary>In the character choice form: theClass selected, activated, OK.</summary>
		public static void ChooseCharacter(ActorClass theClass)
		{
			Game.Until(() => Kernel.FormManager.Get<CharacterChoiceForm>() != null && Kernel.FormManager.TopForm == Kernel.FormManager.Get<CharacterChoiceForm>().gameObject, "character choice");
			CharacterChoiceForm aChoice = Kernel.FormManager.Get<CharacterChoiceForm>();
			CharacterView aView = aChoice.GetCharacter((int)theClass % 4);
			Game.SetField(aView, "mActorClass", theClass);
			Toggle aToggle = aView.Toggle;
			if (aToggle == null)
			{
				aToggle = aView.gameObject.AddComponent<Toggle>();
				Game.SetField(aView, "toggle", aToggle);
			}
			aToggle.isOn = true;
			aChoice.OnSelectCharacter(aView);
			aChoice.OnActivateCharacter(aView);
			aChoice.PressOk();
		}

		/// <summary>The main menu's server list tab as its prefab holds it: join and refresh buttons, the server line prefab.
		/// Shown, it refreshes the list.</summary>
		public static ServerListPanel ServerList()
		{
			GameObject aObject = new GameObject("ServerListPanel");
			aObject.SetActive(false);
			ServerListPanel aList = aObject.AddComponent<ServerListPanel>();
			foreach (string aButton in new string[] { "joinButton", "refreshButton" })
			{
				GameObject aChild = new GameObject(aButton);
				aChild.transform.SetParent(aObject.transform);
				Game.SetField(aList, aButton, aChild.AddComponent<Button>());
			}
			ServerLinePrefab(aList);
			aObject.SetActive(true);
			return aList;
		}

		/// <summary>The server line prefab of theList: a toggle with name, lock, friends, count and ping labels.</summary>
		public static void ServerLinePrefab(ServerListPanel theList)
		{
			GameObject aLine = new GameObject("ServerLine");
			aLine.SetActive(false);
			aLine.transform.SetParent(theList.transform);
			aLine.AddComponent<Toggle>();
			foreach (string aLabel in new string[] { "ServerNameLabel", "CountNameLabel", "PingNameLabel" })
			{
				new GameObject(aLabel).AddComponent<TextMeshProUGUI>().transform.SetParent(aLine.transform);
			}
			new GameObject("PrivateServer").transform.SetParent(aLine.transform);
			new GameObject("FriendsOnly").transform.SetParent(aLine.transform);
			aLine.AddComponent<ServerLine>();
			Game.SetField(theList, "serverLine", aLine);
		}

		/// <summary>A serialized field the prefab or scene holds (the reading twin of Game.SetField).</summary>
		public static object GetField(object theTarget, string theField)
		{
			for (Type aType = theTarget.GetType(); aType != null; aType = aType.BaseType)
			{
				System.Reflection.FieldInfo aField = aType.GetField(theField, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
				if (aField != null)
				{
					return aField.GetValue(theTarget);
				}
			}
			throw new ArgumentException(theField);
		}

		private static TextSelector Selector(string theName, params string[] theItems)
		{
			TextSelector aSelector = new GameObject(theName).AddComponent<TextSelector>();
			foreach (string aItem in theItems)
			{
				aSelector.AddItem(aItem, null);
			}
			return aSelector;
		}
	}
}
