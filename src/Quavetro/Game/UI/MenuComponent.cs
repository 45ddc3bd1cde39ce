/*
 * Keeps a group of MainMenuButton entries and their tabs consistent. MenuSelect highlights one
 * button, shows its tab and hides every other active tab under mTabsContainer. CloseAllTabs hides
 * all tabs and moves focus to the button that was selected. OnEnable reselects mDefaultSelect each
 * time the menu is enabled, and ShowMenu animates or snaps the whole panel.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Quavetro.Game.UI
{
	class MenuComponent : MonoBehaviour
	{
		[SerializeField]
		private	MainMenuButton[]				mButtons;
		[SerializeField]
		private MainMenuButton					mDefaultSelect;
		[SerializeField]
		private	GameObject						mTabsContainer;
		[SerializeField]
		private	MainMenuAnimation				mMenuPanel;

		public			MenuComponent()
		{
		}

		public MainMenuButton[]					Buttons 				{ get { return mButtons;}}
		public bool								IsActive				{ get { return mMenuPanel != null ? mMenuPanel.gameObject.activeSelf :  this.gameObject.activeSelf; } }

		public bool								IsAnyTabOpen			()
		{
			if (mTabsContainer != null)
			{
				// Only active objects are searched, and a tab that is fading out stays active
				// until its tween completes, so it still counts as open.
				var component = mTabsContainer.GetComponentInChildren<MainMenuAnimation>(false);
				if (component != null)
				{
					return true;
				}
			}
			return false;
		}

		public void								CloseAllTabs			()
		{
			if (mTabsContainer != null)
			{
				var tabs = mTabsContainer.GetComponentsInChildren<MainMenuAnimation>();
				foreach (var tab in tabs)
				{
					HideTab(tab.gameObject);
				}
			}
			foreach (var button in mButtons)
			{
				// Focus moves to the former selection so navigation continues from that button.
				if (button.IsSelected)
				{
					button.SetSelect(false);
					MenuHover(button);
				}
			}
		}

		private void							OnEnable()
		{
			if (mDefaultSelect != null)
			{
				MenuSelect(mDefaultSelect);
			}			
		}


		public void								ShowMenu				(bool state, bool animation = true)
		{
			if (mMenuPanel != null)
			{
				if (animation)
				{
					mMenuPanel.Show(state);
				}
				else
				{
					mMenuPanel.SetState(state);
				}
			}
		}
		public void								MenuSelect				(MainMenuButton button)
		{
			// Stays null when button is null or not in mButtons, and then every tab is hidden.
			GameObject	visibleTab	= null;

			foreach (var b in mButtons)
			{				
				if (b != null)
				{
					var state = (b == button);

					b.SetSelect(state);
					b.ShowTab(state);
					if (state)
					{
						visibleTab = b.Tab;
					}
				}
			}

			if (mTabsContainer != null)
			{
				MainMenuAnimation[] tabs = mTabsContainer.GetComponentsInChildren<MainMenuAnimation>();
				foreach (var tab in tabs)
				{
					// Skips the selected tab, because b.ShowTab above has already shown it.
					if (tab.gameObject != visibleTab)
					{
						HideTab(tab.gameObject);
					}
				}
			}
		}
		public void								MenuHover				(MainMenuButton button)
		{
			Kernel.FormManager.FocusObject = button == null ? null : button.gameObject;

		}

		public void								ShowTab					(GameObject tabObject)
		{
			var mainMenuAnimation = tabObject.GetComponent<MainMenuAnimation>();
			if (mainMenuAnimation != null)
			{
				mainMenuAnimation.Show(true);
			}
			else
			{
				tabObject.SetActive(true);
			}
		}
		public void								HideTab					(GameObject tabObject)
		{
			var mainMenuAnimation = tabObject.GetComponent<MainMenuAnimation>();
			if (mainMenuAnimation != null)
			{
				mainMenuAnimation.Show(false);
			}
			else
			{
				tabObject.SetActive(false);
			}
		}
	}
}
