using System;
using UnityEngine;
using Xunit;
using Engine;
using Engine.Graphics;
using Engine.Localization;
using Quavetro.Game;
using Tests.Support;

namespace Tests.Boot
{
	// J2: the editor's kernel: a scene open in the editor, not playing, gets its own small container.
	[Collection("EngineHost")]
	public class EditModeTests : IDisposable
	{
		public void Dispose()
		{
			Game.Shutdown();
		}

		// J2
		[Fact]
		public void EditorKernelExposesLocalizationSpritesAndTags()
		{
			Game.UseTempData();
			EngineHost.EditMode = true;
			new GameObject("EditorKernel").AddComponent<EditorKernel>();

			ILocalization aLocalization = DContainer.Resolve<ILocalization>();
			Assert.Equal("ru", aLocalization.Language);
			// no Russian column in the shipped table: its first language
			Assert.Equal("Continue", aLocalization.Get("CONTINUE"));
			Assert.NotNull(DContainer.ResolveNamed<SpriteContainer>("ItemSprites"));
			string aText;
			Assert.True(DContainer.Resolve<TagHandler>().EvalTag("CONTINUE", out aText));
			Assert.Equal("Continue", aText);
		}
	}
}
