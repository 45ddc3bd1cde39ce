using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Xunit;
using Steamworks;
using Quavetro.Game.Profiles;
using Quavetro.Game.UI.Components;
using Quavetro.Game.UI.Forms;
using Tests.Support;

namespace Tests.Menu
{
	using Kernel = Quavetro.Game.Kernel;

	// J19, J20: profile slots of the profiles form; the profile manager's cloud copy.
	[Collection("EngineHost")]
	public class ProfileTests : IDisposable
	{
		public ProfileTests()
		{
			Game.Boot();
		}

		public void Dispose()
		{
			Game.Shutdown();
		}

		// The "Profiles" form prefab's first field: a toggle with its create and destroy groups, name input and labels
		private static void GiveProfileField()
		{
			GameObject aForm = Resources.Load<GameObject>(Engine.UI.FormManager.FormPath + "/" + ProfilesForm.PrefabName);
			GameObject aField = new GameObject("Profile0");
			aField.transform.SetParent(aForm.transform);
			aField.AddComponent<Toggle>();
			new GameObject("Create").transform.SetParent(aField.transform);
			new GameObject("Destroy").transform.SetParent(aField.transform);
			new GameObject("InputField").AddComponent<TMP_InputField>().transform.SetParent(aField.transform);
			new GameObject("Name").AddComponent<TextMeshProUGUI>().transform.SetParent(aField.transform);
			new GameObject("Date").AddComponent<TextMeshProUGUI>().transform.SetParent(aField.transform);
			new GameObject("CreateButton").AddComponent<Button>().transform.SetParent(aField.transform);
			aField.AddComponent<ProfileField>();
		}

		[Fact]
		public void ProfileWithoutNameIsCreatedChosenAndDeleted()
		{
			GiveProfileField();
			ProfilesForm aForm = Kernel.FormManager.Activate<ProfilesForm>(ProfilesForm.PrefabName);
			ProfileField aField = aForm.GetProfileField(0);
			Profile aProfile = Kernel.Profiles.GetProfile(ProfileGroup.GroupType.Begin, 0);
			Assert.False(aField.Created);

			// No name typed: the slot's own name stays
			aField.Selected = true;
			aForm.ProfileSelectionChanged(aField);
			aForm.PressCreateProfile(aField);
			Assert.True(aProfile.IsCreated);
			Assert.Equal("Profile 1", aProfile.Name);
			Assert.True(aField.Created);

			aForm.PressStart();
			Assert.True(aForm.Result);
			Assert.Equal(0, aForm.SelecteIndex);

			aForm = Kernel.FormManager.Activate<ProfilesForm>(ProfilesForm.PrefabName);
			aForm.PressDestroyProfile(aForm.GetProfileField(0));
			Kernel.FormManager.Get<YesNoDialog>().PressYes();
			Assert.False(aProfile.IsCreated);
			Assert.False(Directory.Exists(aProfile.DirectoryPath));
			Assert.False(aForm.GetProfileField(0).Created);
		}

		[Fact]
		public void ProfilesArePackedToTheCloudAndBack()
		{
			Assert.True(Kernel.Profiles.CreateProfile(ProfileGroup.GroupType.Begin, 1, "Cloudy"));
			Profile aProfile = Kernel.Profiles.GetProfile(ProfileGroup.GroupType.Begin, 1);

			Kernel.Profiles.SaveToCloud();
			Assert.False(Directory.Exists(aProfile.DirectoryPath));
			Assert.True(SteamRemoteStorage.FileExists(aProfile.ArchiveFileName));

			File.Delete(aProfile.ArchivePath);
			aProfile.Reset();
			Kernel.Profiles.LoadFromCloud();
			Assert.True(aProfile.IsCreated);
			Assert.Equal("Cloudy", aProfile.Name);
		}
	}
}
