/*
 * Resets the settings menu's selection whenever it becomes enabled or the exit dialog closes, and
 * shows the gamepad button only while a gamepad is the active controller. Update drives both: it
 * runs OnUpdateState when mInvalidState is set, then toggles the button every frame.
 */
using Engine;
using UnityEngine;
using UnityEngine.EventSystems;
using Engine.UI.Forms;
using Quavetro.Game.Input;
using Engine.Components.Extenstions;
using Engine.UI;

namespace Quavetro.Game.UI.MainMenu
{
    class SettingsMenu : MonoBehaviour
    {
        [SerializeField]
        MainMenuButton mGamepadButton;

        private InputManager mInput;
        bool mInvalidState = true;
        private MenuComponent mMenu = default;

        bool mResetDelay = default;

        private void Awake()
        {
            mInput = DContainer.Resolve<InputManager>();
        }

        private void Update()
        {
            if (mInvalidState)
                OnUpdateState();
            if (mGamepadButton == null || mInput == null)
                return;
            mGamepadButton.gameObject.SetActive(mInput.GetControllerType() == InputManager.ControllerType.Gamepad);
        }

        private void OnEnable()
        {
            mInvalidState = true;
        }

        private void OnDestroy()
        {
            mInput = null;
            mMenu = null;
        }

        public void OnPressExit()
        {
            Kernel.FormManager.Activate("ExitMenu", null, OnExitDialogDeactivate);
        }

        private void OnExitDialogDeactivate(Form form)
        {
            mInvalidState = true;
            // After the exit dialog closes, the next state update waits 0.1 s before resetting the
            // menu instead of resetting at once.
            mResetDelay = true;
        }

        System.Collections.IEnumerator ResetMenuDelay(float waitTime)
        {
            // Realtime waiting ignores Time.timeScale. Setting the flag afterwards makes the
            // following Update call MenuReset, since mResetDelay was already cleared.
            yield return new WaitForSecondsRealtime(waitTime);
            mInvalidState = true;
        }

        public void MenuReset()
        {
            if (mMenu != null)
            {
                // Clears the selection and hovers the first button. An empty button list leaves
                // nothing hovered.
                mMenu.MenuSelect(null);
                if (mMenu.Buttons.Length > 0)
                    mMenu.MenuHover(mMenu.Buttons[0]);
            }
        }

        private void OnUpdateState()
        {
            // The MenuComponent is fetched on the first state update and reused after that.
            if (mMenu == null)
                mMenu = this.GetComponent<MenuComponent>();

            mInvalidState = false;
            if (mResetDelay == false)
            {
                MenuReset();
            }
            else
            {
                mResetDelay = false;
                StartCoroutine(ResetMenuDelay(0.1f));
            }
        }
    }
}
