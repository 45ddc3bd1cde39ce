/*
 * Wraps the Rewired input system's player 0 behind the engine's IInputModule interface. The
 * constructor loads a Rewired prefab from a path looked up in the PathContainer, instantiates it
 * and takes player 0. If any step fails, mPlayer stays null, and every query then returns false or
 * 0 instead of calling Rewired. The category methods turn Rewired map categories on and off and
 * record each last state, which is replayed whenever a controller connects. EnableCategory and
 * DisableCategory also keep a per-name disable count, so nested disables need the same number of
 * enables before a category comes back.
 */
namespace Quavetro.Game.Input
{
	using Engine.Input;

	using System.Collections.Generic;
	using Rewired;
    using UnityEngine;
    using Quavetro.Game.Utils;

    public class InputManager : Engine.Input.IInputModule
    {
        #region Helpers

			public enum ControllerType
			{
				/// <summary>
				/// Setting Unkonwn to -1 makes Keyboard 0 and Gamepad 1, so Count equals 2, the
				/// number of real device kinds.
				/// </summary>
				Unkonwn = -1,
				Keyboard,
				Gamepad,
				Count
			}

			public enum Action
			{
				/// <summary>
				/// Each member takes its value from a RewiredActions constant, so casting an Action
				/// to int gives the id that the int overloads below pass to Rewired.
				/// </summary>
				UI_PREV = RewiredActions.KeybordSelectorLeft,
				UI_NEXT = RewiredActions.KeybordSelectorRight,
				UI_SCROLL_DOWN = RewiredActions.ControlsScrollDown,
				UI_SCROLL_UP = RewiredActions.ControlsScrollUp,
				UI_DEFAULT = RewiredActions.ControlsDefault,
				UI_SUBMIT = RewiredActions.ControlsSave
			}

        #endregion
        #region Fields

        Rewired.Player mPlayer;
        PathContainer mPaths;
        /// <summary>
        /// Holds the last enabled state per category name, written only by AddCategory and
        /// RemoveCategory and reapplied in OnControllerConnected.
        /// </summary>
        Dictionary<string, bool> _mapCategoriesState = new Dictionary<string, bool>();
        #endregion
        public InputManager(PathContainer thePaths)
		{
			mPaths = thePaths;
			// CreateRewired reads mPaths, so the path container has to be assigned before this
			// call.
			mPlayer = CreateRewired();
		}
       
        void SaveCategoryState(string categoryName, bool isEnable)
        {
            if (_mapCategoriesState.ContainsKey(categoryName)) _mapCategoriesState[categoryName] = isEnable;
            else _mapCategoriesState.Add(categoryName, isEnable);
        }


        #region IInputModule members

        public bool GetAnyButton()
        {
			// The && chain short-circuits, so Rewired is never queried before it is ready or when
			// creation failed; the answer is then false. Every query below follows the same guard.
			return Rewired.ReInput.isReady && mPlayer != null && mPlayer.GetAnyButton();
		}

		public bool GetAnyButtonDown()
        {
			return Rewired.ReInput.isReady && mPlayer != null && mPlayer.GetAnyButtonDown();
		}

		public bool GetAnyButtonUp()
        {
			return Rewired.ReInput.isReady && mPlayer != null && mPlayer.GetAnyButtonUp();
		}

		public bool GetButton(string theActionId)
        {
			return Rewired.ReInput.isReady && mPlayer != null && mPlayer.GetButton(theActionId);
		}

		public bool GetButtonDown(string theActionId)
        {
			return Rewired.ReInput.isReady && mPlayer != null && mPlayer.GetButtonDown(theActionId);
		}

		public bool GetButtonUp(string theActionId)
        {
			return Rewired.ReInput.isReady && mPlayer != null && mPlayer.GetButtonUp(theActionId);
		}

		public bool GetButton(int theActionId)
        {
			return Rewired.ReInput.isReady && mPlayer != null && mPlayer.GetButton(theActionId);
		}

		public bool GetButtonDown(int theActionId)
        {
			return Rewired.ReInput.isReady && mPlayer != null && mPlayer.GetButtonDown(theActionId);
		}

		public bool GetButtonDoublePress(int theActionId)
		{
			// This overload reports a double press on its down frame, not a plain press.
			return Rewired.ReInput.isReady && mPlayer != null && mPlayer.GetButtonDoublePressDown (theActionId);
		}

		public bool GetButtonPress(int theActionId)
		{
			// This overload maps to Rewired's short press rather than an ordinary button-down.
			return Rewired.ReInput.isReady && mPlayer != null && mPlayer.GetButtonShortPress (theActionId);
		}

		public float GetButtonTimePressed(int theAction)
		{
			if (Rewired.ReInput.isReady && mPlayer != null)
				return mPlayer.GetButtonTimePressed (theAction);
			// Returns 0 seconds while Rewired is not ready or no player exists.
			return 0;
		}

		public bool GetButtonUp(int theActionId)
        {
			return Rewired.ReInput.isReady && mPlayer != null && mPlayer.GetButtonUp(theActionId);
		}

		public bool GetButtonDown(int theActionId, int theModifier)
        {
			if( !Rewired.ReInput.isReady || mPlayer == null )
				return false;

            // True only on the frame the action goes down while the modifier is already held.
            // Holding the modifier and then pressing the action gives true. Pressing the action
            // first and the modifier later gives false, because the action's down frame has
            // passed.
            return mPlayer.GetButtonDown(theActionId) && mPlayer.GetButton(theModifier);
        }

		public float GetAxis(string theAxis)
        {
			if (!Rewired.ReInput.isReady || mPlayer == null)
				return 0.0f;

			// Uses the raw axis value rather than Rewired's GetAxis.
			return mPlayer.GetAxisRaw(theAxis);
		}

		public float GetAxis(int theAxis)
        {
			if (!Rewired.ReInput.isReady || mPlayer == null)
				return 0.0f;

			return mPlayer.GetAxisRaw(theAxis);
		}

		public bool IsController()
		{
			return (GetControllerType() == ControllerType.Gamepad);
		}

		/// <summary>
		/// Проверка какой тип устройства ввода подключен
		/// </summary>
		/// <returns>Тип устройства</returns>
		public ControllerType GetControllerType()
		{
			ControllerType aType = ControllerType.Keyboard;
			if (Rewired.ReInput.isReady && mPlayer != null)
			{
				// Only a joystick at index 0 among the player's controllers counts as a gamepad.
				// Anything else, including Rewired not being ready, yields Keyboard, so Unkonwn is
				// never returned here.
				if(mPlayer.controllers.ContainsController(Rewired.ControllerType.Joystick,0))
					aType = ControllerType.Gamepad;
			}
			return aType;
		}

		public bool AddCategory(string theCategoryName)
		{
			// Fails without recording any state unless Rewired is ready and the player is playing
			// with a map helper present.
			if (!Rewired.ReInput.isReady || mPlayer == null ||
				!mPlayer.isPlaying || mPlayer.controllers == null || mPlayer.controllers.maps == null)
				return false;

			mPlayer.controllers.maps.SetMapsEnabled(true, theCategoryName);
            // The state is saved only after the maps were actually changed, so _mapCategoriesState
            // mirrors the last successful call.
            SaveCategoryState(theCategoryName, true);

            return true;
		}

		public bool RemoveCategory(string theCategoryName)
		{
			if (!Rewired.ReInput.isReady || mPlayer == null ||
				!mPlayer.isPlaying || mPlayer.controllers == null || mPlayer.controllers.maps == null)
				return false;

			mPlayer.controllers.maps.SetMapsEnabled(false, theCategoryName);
            SaveCategoryState(theCategoryName, false);

            return true;
		}

		#region DISABLED CATEGORIES SUPPORT
		// Список выключенных категорий
		Dictionary<string, int> disabledCategories = new Dictionary<string, int>();

		/// <summary>
		/// Добавить категорию
		/// </summary>
		public bool EnableCategory(string theCategoryName)
		{
			// Если категория была отключена, то итерация отключения уменьшается
			// На выключенной категории должны быть все её итерации отключения отменены, что бы включить категорию
			int aDisabledCounter;
			// Example: two DisableCategory calls leave the count at 2. The first EnableCategory
			// drops it to 1 and returns false, leaving the maps off. The second drops it to 0 and
			// enables them. Names with no entry, or a count already at 0, go straight to
			// AddCategory.
			if (disabledCategories.TryGetValue(theCategoryName, out aDisabledCounter))
			{
				if (aDisabledCounter > 0)
				{
					--aDisabledCounter;
					disabledCategories[theCategoryName] = aDisabledCounter;
					if (aDisabledCounter > 0)
						return false;
				}
			}

			return AddCategory(theCategoryName);
		}

		/// <summary>
		/// Отключить категорию
		/// </summary>
		public bool DisableCategory(string theCategoryName)
		{
			// Если категория была выключена, то итерация отключения увеличивается
			// Выключенная категория подлежит обязательному включению, что бы быть включенной обрабатываться
			int aDisabledCounter;
			// Every call raises the count and disables the maps again, even if the category is
			// already off.
			if (disabledCategories.TryGetValue(theCategoryName, out aDisabledCounter))
			{
				++aDisabledCounter;
				disabledCategories[theCategoryName] = aDisabledCounter;
			}
			else
			{
				disabledCategories.Add(theCategoryName, 1);
			}

			return RemoveCategory(theCategoryName);
		}

		/// <summary>
		/// Сбросить категории управления
		/// </summary>
		public void ResetCategories()
		{
			// Clears only the counters. The map states and _mapCategoriesState are untouched, so
			// the next EnableCategory on any name enables it at once.
			disabledCategories.Clear();
		}
		#endregion
		#endregion
		#region Private methods

		/// <summary>
		/// Инициализация модуля ввода
		/// </summary>
		private Rewired.Player CreateRewired()
        {
            // The prefab path comes from the container under the key "Rewired". A null return here
            // leaves the manager with no player.
            var aPrefab = Resources.Load<GameObject>(mPaths.Get("Rewired"));
            if (aPrefab == null) 
				return null;

            var aRewiredInstance = GameObject.Instantiate(aPrefab);
            if (aRewiredInstance == null) 
				return null;

            aRewiredInstance.name = "Rewired";

            var aRewired = aRewiredInstance.GetComponent<Rewired.InputManager>();
            if (aRewired == null)
            {
                // An instance lacking a Rewired.InputManager component is destroyed before giving
                // up.
                GameObject.Destroy(aRewiredInstance);
                return null;
            }

			// Проверка инициализации менеджера ввода
			if (ReInput.players == null)
				return null;

			// The handler is attached only once Rewired's player list exists.
			ReInput.ControllerConnectedEvent += OnControllerConnected;
			return ReInput.players.GetPlayer(0);
        }
        //only up on connected to game
        void OnControllerConnected(ControllerStatusChangedEventArgs args)
        {
            Debug.Log("A controller was connected! Name = " + args.name + " Id = " + args.controllerId + " Type = " + args.controllerType);
            // Reapplies every recorded category state to the player's maps, so a controller
            // connected mid-game follows the same enabled categories. Categories never passed to
            // AddCategory or RemoveCategory are left as Rewired sets them.
            var aMapHelper = mPlayer.controllers.maps;
            foreach (var aMap in _mapCategoriesState)
            {
                var aEnabled = aMap.Value;
                var aMapName = aMap.Key;
                aMapHelper.SetMapsEnabled(aEnabled, aMapName);
            }
        }
        #endregion
    }
}
