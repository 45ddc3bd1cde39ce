/*
 * Drives the main menu scene. After the base Awake, it creates one instance of each of four player
 * prefabs and discards each one at once.
 */
using Quavetro.Game.Utils;
using UnityEngine;

namespace Quavetro.Game.Scenes
{
	public class MainMenu : Base.SceneBehaviour
	{
		public MainMenu()
		{
		}
		protected override void Awake()
		{
			base.Awake();
			PrepareActorPrefabs();
		}
		
		public void PrepareActorPrefabs()
		{
			string[] aPlayerPrefabs = 
			{ 
				"Warrior",
				"Valkyrie",
				"Berserk",
				"Shaman",
			};
			
			foreach (var aName in aPlayerPrefabs)
			{
				// Each instance is deactivated right away and then passed to Destroy, which
				// removes it at the end of the frame, so none of them stays in the menu.
				GameObject aActor = Utility.CreateInstance(aName, null);
				aActor.SetActive(false);
				Destroy(aActor);
			}
		}
	}
}
