using System;
using UnityEngine;
using Xunit;
using Engine.UI;
using Engine.UI.Forms;

namespace Tests.EngineLibrary
{
	// Forms opened by name from placeholder prefabs of the Unity stand-in.
	[Collection("EngineHost")]
	public class FormManagerTests : IDisposable
	{
		public class TestMenuForm : Form
		{
			public const string PrefabName = "TestMenu";
		}

		public class TestDialogForm : Form
		{
			public const string PrefabName = "TestDialog";

			public int ActivateCount;
			private bool mResult;

			public bool Result
			{
				get { return mResult; }
			}

			public void PressOk()
			{
				mResult = true;
				DeactivateSelf();
			}

			protected override void OnActivate()
			{
				base.OnActivate();
				ActivateCount++;
				mResult = false;
			}
		}

		private readonly FormManager mManager;

		public FormManagerTests()
		{
			EngineHost.Reset();
			FormManager.FormPath = "Forms";
			mManager = new FormManager(null);
		}

		public void Dispose()
		{
			EngineHost.Reset();
		}

		[Fact]
		public void OpensFormByNameWithItsClass()
		{
			Form aForm = mManager.Activate("TestMenu");
			EngineHost.Frame();

			Assert.IsType<TestMenuForm>(aForm);
			Assert.Equal("TestMenu", aForm.gameObject.name);
			Assert.True(aForm.gameObject.activeSelf);
			Assert.True(mManager.Contains("TestMenu"));
			Assert.True(mManager.IsFormInCache("TestMenu"));
		}

		[Fact]
		public void GetFindsOnlyOpenForm()
		{
			TestDialogForm aDialog = mManager.Activate<TestDialogForm>(TestDialogForm.PrefabName, null, null);

			Assert.Same(aDialog, mManager.Get<TestDialogForm>());
			Assert.Null(mManager.Get<TestMenuForm>());

			mManager.Deactivate(TestDialogForm.PrefabName);

			Assert.Null(mManager.Get<TestDialogForm>());
			Assert.False(aDialog.gameObject.activeSelf);
			Assert.True(mManager.IsFormInCache(TestDialogForm.PrefabName));
		}

		[Fact]
		public void TopFormFollowsActivationOrder()
		{
			Form aMenu = mManager.Activate("TestMenu");
			Form aDialog = mManager.Activate("TestDialog");
			Assert.Same(aDialog.gameObject, mManager.TopForm);

			mManager.Activate("TestMenu");
			Assert.Same(aMenu.gameObject, mManager.TopForm);

			mManager.Deactivate(aMenu.gameObject);
			Assert.Same(aDialog.gameObject, mManager.TopForm);

			mManager.DeactivateAll();
			Assert.Null(mManager.TopForm);
		}

		[Fact]
		public void DeactivateRunsAfterCallbackOnceWithResult()
		{
			int aCalls = 0;
			bool aResult = false;
			TestDialogForm aDialog = mManager.Activate<TestDialogForm>("TestDialog", null, theForm =>
			{
				aCalls++;
				aResult = ((TestDialogForm)theForm).Result;
			});

			aDialog.PressOk();

			Assert.Equal(1, aCalls);
			Assert.True(aResult);
			Assert.Null(mManager.TopForm);

			mManager.Activate("TestDialog");
			mManager.Deactivate("TestDialog");
			Assert.Equal(1, aCalls);
		}

		[Fact]
		public void SecondActivateOfOpenFormRerunsBeforeOnly()
		{
			int aBefore = 0;
			TestDialogForm aFirst = mManager.Activate<TestDialogForm>("TestDialog", theForm => aBefore++, null);
			mManager.Activate("TestMenu");

			TestDialogForm aSecond = mManager.Activate<TestDialogForm>("TestDialog", theForm => aBefore++, null);

			Assert.Same(aFirst, aSecond);
			Assert.Equal(2, aBefore);
			Assert.Equal(1, aSecond.ActivateCount);
			Assert.Same(aSecond.gameObject, mManager.TopForm);
		}
	}
}
