/*
 * Builds and drives the service container for a balancer test scene as a singleton Unity
 * component. When the singleton is enabled, Expose registers single-instance services in an
 * Autofac container and hands it to DContainer. LoadSettings then loads the path table and uses it
 * to configure forms, cursors, carriers, localization, item sprites and game balance. The static
 * properties resolve each service on first read and cache it on the instance, and Update ticks
 * only the managers that are already cached. Disabling the singleton clears some of these caches
 * and disposes the container.
 */
using System;
using Autofac;
using Engine;
using Engine.Audio;
using Engine.Common;
using Engine.Components;
using Engine.Graphics;
using Engine.IO;
using Engine.Input;
using Engine.Localization;
using Engine.UI;
using Engine.UI.Forms;
using Quavetro.Game.Input;
using Quavetro.Game.Utils;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using CursorManager = Engine.Cursor.Manager;
using CarrierManager = Engine.Carrier.Manager;

namespace Quavetro.Game.Balancer
{
    public class TestKernel : SingletonBehaviour<TestKernel>
    {
        #region Static Members
        public string FormsPath = "Prefabs/UI/Forms";
        public string UiCameraPrefabPath = "Prefabs/UI/UICamera";
        public string EventSystemPrefabPath = "Prefabs/UI/UIEventSystem";
        public string CursorResourcePath = string.Empty;
        public string CursorDefaultName = string.Empty;
        public string LocResourcePath = string.Empty;
        /// <summary>
        /// An empty value makes LoadSettings fall back to the system language.
        /// </summary>
        public string LocDefaultLang = string.Empty;
        public string CarrierPrefabPath = "Prefabs/Other/Carrier";
        public string RewiredPrefabPath = "Prefabs/Other/RewiredManager";

        public string ItemIconPath = "Textures/GUI/Icons/Icons";

        public string[] AudioDirectoryes = Array.Empty<string>();

        private ILocalization mLocalization;
        /// <summary>
        /// Every static accessor follows this pattern: it returns null when no singleton exists,
        /// otherwise it resolves from DContainer once and keeps the result in the matching field.
        /// Each registration in Expose is single-instance, so the cached object is the same one
        /// that later Resolve calls return.
        /// </summary>
        public static ILocalization Localization
        {
            get
            {
                return (Instance == null) ? null : Instance.mLocalization ?? (Instance.mLocalization = DContainer.Resolve<ILocalization>());
            }
        }

        private FormManager mFormManager;
        public static FormManager FormManager
        {
            get
            {
                if (Instance == null) return null;
                if (Instance.mFormManager == null)
                {
                    Instance.mFormManager = DContainer.Resolve<FormManager>();
                }
                return Instance.mFormManager;
            }
        }

        private CursorManager mCursorManager;
        public static CursorManager CursorManager
        {
            get
            {
                if (Instance == null) return null;
                if (Instance.mCursorManager == null)
                {
                    Instance.mCursorManager = DContainer.Resolve<CursorManager>();
                }
                return Instance.mCursorManager;
            }
        }

        private CarrierManager mCarrierManager;
        public static CarrierManager CarrierManager
        {
            get
            {
                if (Instance == null) return null;
                if (Instance.mCarrierManager == null)
                {
                    Instance.mCarrierManager = DContainer.Resolve<CarrierManager>();
                }
                return Instance.mCarrierManager;
            }
        }

        private SpriteContainer mItemSprites;
        public static SpriteContainer ItemSprites
        {
            get
            {
                if (Instance == null) return null;
                if (Instance.mItemSprites == null)
                {
                    // Resolved by name because Expose registers the sprite container under
                    // "ItemSprites" rather than by its type.
                    Instance.mItemSprites = DContainer.ResolveNamed<SpriteContainer>("ItemSprites");
                }
                return Instance.mItemSprites;
            }
        }

        private CoroutineManager mCoroutineManager;
        public static CoroutineManager CoroutineManager
        {
            get
            {
                if (Instance == null) return null;
                if (Instance.mCoroutineManager == null)
                {
                    Instance.mCoroutineManager = DContainer.Resolve<CoroutineManager>();
                }
                return Instance.mCoroutineManager;
            }
        }

        private AudioClipLoader mAudioLoader;
        public static AudioClipLoader AudioLoader
        {
            get
            {
                if (Instance == null) return null;
                if (Instance.mAudioLoader == null)
                {
                    Instance.mAudioLoader = DContainer.Resolve<AudioClipLoader>();
                }
                return Instance.mAudioLoader;
            }
        }

        private PathContainer mPaths;
        public static PathContainer Paths
        {
            get
            {
                if (Instance == null) return null;
                if (Instance.mPaths == null)
                {
                    Instance.mPaths = DContainer.Resolve<PathContainer>();
                }
                return Instance.mPaths;
            }
        }

        private GameBalance mGameBalance;
        public static GameBalance GameBalance
        {
            get
            {
                if (Instance == null) return null;
                if (Instance.mGameBalance == null)
                {
                    Instance.mGameBalance = DContainer.Resolve<GameBalance>();
                }
                return Instance.mGameBalance;
            }
        }
        #endregion

        /// <summary>
        /// Only the singleton sets things up. Expose must run before LoadSettings, because every
        /// accessor LoadSettings uses resolves from the container.
        /// </summary>
        protected void OnEnable()
        {
            if (IsSingleton)
            {
                Expose();
                LoadSettings();
            }
        }

        /// <summary>
        /// Disabling a non-singleton copy leaves the shared container untouched.
        /// </summary>
        private void OnDisable()
        {
            if (IsSingleton)
            {
                Dispose();
            }
        }

        /// <summary>
        /// A manager advances by the frame's deltaTime only once its field is cached. LoadSettings
        /// caches the cursor, carrier and form managers, so the coroutine manager is ticked only
        /// after something reads the CoroutineManager property.
        /// </summary>
        private void Update()
        {
            if (mCursorManager != null)
            {
                mCursorManager.Update(Time.deltaTime);
            }

            if (mCarrierManager != null)
            {
                mCarrierManager.Update(Time.deltaTime);
            }

            if (mCoroutineManager != null)
            {
                mCoroutineManager.Update(Time.deltaTime);
            }
            if (mFormManager != null)
            {
                mFormManager.Update(Time.deltaTime);
            }
        }

        #region Funcs
        /// <summary>
        /// Any earlier container is disposed first, so enabling again starts from a freshly built
        /// container.
        /// </summary>
        protected void Expose()
        {
            if (DContainer.Container != null)
            {
                DContainer.Dispose();
            }

            var builder = new ContainerBuilder();

            builder.RegisterType<TagHandler>().SingleInstance();
            // The lambda runs only when IInputModule is first resolved, which happens in
            // LoadSettings, and only then is the Rewired prefab instantiated.
            builder.Register(c => new PlayerInputModule(CreateInputManager())).SingleInstance().As<IInputModule>();

            builder.RegisterType<Engine.Localization.Manager>().SingleInstance().As<ILocalization>();
            builder.RegisterType<TagHandler>().SingleInstance();

            builder.RegisterType<CursorManager>().SingleInstance();
            builder.RegisterType<CarrierManager>().SingleInstance();

            // The camera is registered as itself and under the name "UICamera". The event system
            // registration below resolves that name, so resolving the event system creates the
            // camera first.
            builder.Register(c => FormManager.CreateCamera(UiCameraPrefabPath)).SingleInstance().AsSelf().Named<Camera>("UICamera");
            builder.Register(c => FormManager.CreateEventSystem(c.ResolveNamed<Camera>("UICamera"), EventSystemPrefabPath)).SingleInstance();
            builder.RegisterType<FormManager>().SingleInstance();

            builder.RegisterType<CoroutineManager>().SingleInstance();

            builder.RegisterType<AudioClipLoader>().SingleInstance().AsSelf().As<IAudioClipLoader>();

            builder.RegisterInstance(new SpriteContainer()).SingleInstance().Named<SpriteContainer>("ItemSprites");

            builder.RegisterType<PathContainer>().SingleInstance();
            builder.RegisterType<GameBalance>().SingleInstance();

            var container = builder.Build();
            DContainer.Expose(container);
        }

        /// <summary>
        /// With these fields null, Update stops ticking the cursor, carrier and form managers once
        /// the container is gone.
        /// </summary>
        private void Dispose()
        {
            mLocalization = null;

            mFormManager = null;
            mCursorManager = null;
            mCarrierManager = null;
            DContainer.Dispose();
        }

        /// <summary>
        /// Paths.Load must come first, because every later setting reads a key from the loaded
        /// table through Paths.Get.
        /// </summary>
        protected void LoadSettings()
        {
            Paths.Load("GameData/Paths/Paths.xml");
            var inputModule = DContainer.Resolve<IInputModule>();

            FormManager.FormPath = FormsPath;
            // This replaces the FormsPath assigned just above, so the "Forms" entry decides the
            // final form path.
            FormManager.FormPath = Paths.Get("Forms");

            CursorManager.ResourcePath = Paths.Get("Cursors");

            CarrierManager.CarrrierPrefabPath = Paths.Get("Carrier");

            Localization.ResourcePath = Paths.Get("Localization");

            // Устанавливает первый курсор из стека
            CursorManager.Push(CursorDefaultName);

            // When LocDefaultLang is empty, which is its default, the language comes from
            // BalancerKernel.GetSystemLanguage.
            if (string.IsNullOrEmpty(LocDefaultLang))
            {
                Localization.Language = BalancerKernel.GetSystemLanguage();
            }
            else
            {
                Localization.Language = LocDefaultLang;
            }

            ItemSprites.Load(Paths.Get("ItemSprites"));

            GameBalance.Load(null);

            // Удаляет GUI компоненты
            var vFormManager = DContainer.Resolve<FormManager>();
            if (vFormManager != null)
            {
                // Walks the kernel's children from last to first. For each one it activates the
                // form with the same name, passing null extra arguments, and then destroys the
                // child's GameObject.
                for (int i = transform.childCount - 1; i >= 0; i--)
                {
                    var child = transform.GetChild(i);
                    if (child != null)
                    {
                        vFormManager.Activate<Form>(child.name, null, null);
                        Destroy(child.gameObject);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Returns Rewired player 0, or null when the prefab at the fixed resource path is missing,
        /// fails to instantiate, or lacks a Rewired.InputManager component; in that last case the
        /// new object is destroyed first. A null ReInput.players also yields null. The result goes
        /// straight into PlayerInputModule.
        /// </summary>
        private static Player CreateInputManager()
        {
            var rewired_prefab = Resources.Load<GameObject>("Prefabs/Other/RewiredManager");
            if (rewired_prefab == null)
            {
                return null;
            }

            var gameobject = Instantiate(rewired_prefab);
            if (gameobject == null)
            {
                return null;
            }

            gameobject.name = "InputManager";

            var inputmanager = gameobject.GetComponent<Rewired.InputManager>();
            if (inputmanager == null)
            {
                Destroy(gameobject);
                return null;
            }

            return ReInput.players != null ? ReInput.players.GetPlayer(0) : null;
        }
    }
}
