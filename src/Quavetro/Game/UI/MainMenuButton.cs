/*
 * Pairs a menu entry's highlight object with its tab, and the entry counts as selected while the
 * highlight is active. ShowTab animates the tab through its MainMenuAnimation, or snaps it with
 * SetState when animate is false. A tab without that component is simply switched on or off.
 */
using UnityEngine;

namespace Quavetro.Game.UI
{
	public class MainMenuButton : MonoBehaviour
	{
		[SerializeField]
		private	GameObject				mHighlight;
		[SerializeField]
		private	GameObject				mTab;


		public							MainMenuButton()
		{
		}


		public GameObject				Tab						{ get { return mTab; } }
		public bool						IsSelected				{ get { return mHighlight != null ? mHighlight.activeSelf : false; } }

		public void						ShowTab					(bool isVisible, bool animate = true)
		{
			if (mTab != null)
			{
				var animation = mTab.GetComponent<MainMenuAnimation>();
				if (animation != null)
				{
					if (animate)
					{
						animation.Show(isVisible);
					}
					else
					{
						animation.SetState(isVisible);
					}
				}
				else
				{
					mTab.SetActive(isVisible);
				}
			}
		}
		public void						SetSelect				(bool isSelected)
		{
			if (mHighlight != null)
			{
				mHighlight.SetActive(isSelected);
			}
		}
	}
}
