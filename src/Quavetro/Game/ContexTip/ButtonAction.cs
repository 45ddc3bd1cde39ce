/*
 * Lets a Rewired action trigger a UI Button.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Rewired;
using Engine.Attributes;
using Engine.Input;


namespace Quavetro.Game.ContexTip
{
    /// <summary>
    /// RequireComponent makes sure the Button fetched in Awake exists on this object.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class ButtonAction : MonoBehaviour
    {
        [SerializeField, Rewired.ActionIdProperty(typeof(RewiredActions))]
        int mAction;

        private Button mButton;

        protected IInputModule mInput;

        private void Awake()
        {
            // The input module comes from the engine's dependency container; if it resolves to
            // null, Update does nothing.
            mInput = Engine.DContainer.Resolve<IInputModule>();
            mButton = GetComponent<Button>();
        }

        private void OnDestroy()
        {
            mInput = null;
            mButton = null;
        }

        public void Update()
        {
            // Checked every frame: the button must be interactable and active, and the action
            // pressed this frame; then onClick runs directly, as if the button were clicked.
            if (mInput != null && mButton != null &&
                mButton.interactable && mButton.isActiveAndEnabled &&
                mInput.GetButtonDown(mAction))
            {
                mButton.onClick.Invoke();
            }
        }
    }
}
