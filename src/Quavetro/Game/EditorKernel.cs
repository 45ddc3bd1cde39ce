/*
 * Only in the editor, not in play mode, this component rebuilds the dependency container each time
 * it is enabled. It then points the localization at its resource file and language and loads the
 * item sprite sheet, so editor-time code can resolve these services.
 */
using Quavetro.Game.Journals;
using Quavetro.Game.Utils;
using UnityEngine;
using Engine;
using Engine.Storage.Collections;
using Engine.Collections;
using Engine.Localization;
using Engine.Graphics;
using Engine.Common;

using Autofac;

namespace Quavetro.Game
{
	[ExecuteInEditMode]
    public class EditorKernel : MonoBehaviour 
{
        public EditorKernel()
        {
        }

        private void OnEnable()
        {
            // The early return means the container is only built here in edit mode.
            if (Application.isPlaying)
            {
                return;
            }

            UpdateState();
        }
        private void OnDisable()
        { }

        private void Expose()
        {
            // Any existing container is disposed before a new one replaces it.
            if(DContainer.Container != null)
            {
                DContainer.Dispose();
            }

            ContainerBuilder aBuilder = new ContainerBuilder();

            // The localization is registered as a ready-made instance, so every resolve of
            // ILocalization returns this same Manager.
            aBuilder.RegisterInstance(new Manager()).As<ILocalization>();

            aBuilder.RegisterInstance(new SpriteContainer()).Named<SpriteContainer>("ItemSprites").SingleInstance();

            // TagHandler is created on first resolve and gets the ILocalization registered above.
            // SingleInstance keeps one per container.
            aBuilder.Register((c) => 
            {
                return new TagHandler(c.Resolve<ILocalization>());
            }).SingleInstance();                

            DContainer.Expose(aBuilder.Build());
        }

        private void UpdateState()
        {
            // Expose must run first, because the resolves below read from the container it
            // installs.
            Expose();

            {
                ILocalization aLocalization = DContainer.Resolve<ILocalization>();
                if (aLocalization != null)
                {
                    aLocalization.ResourcePath = "GameData/Localizations/Localization.txt";
                    aLocalization.Language = "ru";
                }
            }

            {
                SpriteContainer aSpriteContainer = DContainer.ResolveNamed<SpriteContainer>("ItemSprites");
                if (aSpriteContainer != null)
                {
                    aSpriteContainer.Load("Textures/Items/items");
                }
            }
        }
	}
}
