/*
 * Each time a collider tagged "Pawn" enters, plays the bells skeleton's "left" or "right"
 * animation, alternating between them.
 */
using Spine.Unity;
using UnityEngine;


namespace Quavetro.Game.Entities
{
    public class BellsTrigger : MonoBehaviour
	{
		public SkeletonAnimation bells;
		/// <summary>
		/// Starts false and is flipped before use, so the first pawn plays "left", the second
		/// "right", and so on.
		/// </summary>
		bool left = false;

		void OnTriggerEnter2D (Collider2D other)
		{
			if (other.gameObject.tag == "Pawn") {
				left = !left;
				if (left)
					bells.state.SetAnimation (0, "left", false);
				else 
					bells.state.SetAnimation (0, "right", false);
			}
		}
	}
}
