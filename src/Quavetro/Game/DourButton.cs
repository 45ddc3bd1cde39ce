/*
 * Lets the player trigger a scene change by pressing the move-down or move-up input while standing
 * within 3 units horizontally of this object. The scene name for that direction is parsed into a
 * Location and passed to the matching action. The once flag lets only the first such trigger
 * through.
 */
using System;

using UnityEngine;

using Quavetro.Game.Base;

namespace Quavetro.Game
{
	public class DourButton : InteractiveElement
	{
		public enum Direction
		{
			DOWN,
			UP,
		}

		public string 		downScene;
		public string   	upScene;
		public DourAction	downAction;
		public DourAction 	upAction;
		private bool       	once = true;

		public override void OnPressDown()
		{
			base.OnPressDown();
		}

		protected override void Update()
		{
			base.Update();

			if (Kernel.InputModule.GetButtonDown(RewiredActions.MoveDown))
			{
				if (isNearPlayer ())
					StartAction (Direction.DOWN);
			}
			else if (Kernel.InputModule.GetButtonDown(RewiredActions.MoveUp))
			{
				if (isNearPlayer ())
					StartAction (Direction.UP);
			}
		}

		private bool isNearPlayer ()
		{
			// Only horizontal distance counts; any vertical offset is ignored.
			if (Mathf.Abs (transform.position.x  - Kernel.GameSession.Actors.Player.GameObject.transform.position.x) < 3f) 
			{
				return true;		
			}
			return false;
		}

		private void StartAction (Direction cur_dir)
		{
			if (cur_dir == Direction.DOWN && downScene !=string.Empty && once) 
			{
				// Cleared before the null check, so a missing action still uses up the single
				// trigger.
				once = false;
				if (downAction != null) 
				{
					// downScene must spell a Location member exactly, otherwise Enum.Parse throws.
					Location grot = (Location)Enum.Parse (typeof(Location), downScene);
					downAction.Invoke (grot);
				}
			} 
			else if (cur_dir == Direction.UP && upScene != string.Empty && once) 
			{
				once = false;
				if (upAction != null)
				{
					Location asgard = (Location)Enum.Parse (typeof(Location), upScene);
					upAction.Invoke (asgard);
				}
			}
		}
	}
}
