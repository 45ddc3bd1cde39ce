/*
 * Turns a light object and its on/off actions on when visible and off when hidden if autoRun is
 * set, and switches it off after runTime seconds.
 */
using UnityEngine;
using Quavetro.Game.Base;

namespace Quavetro.Game.Entities
{
	public class ButtonBuildingLight : MonoBehaviour
	{

		public Transform lightButton;

		private float runTime = 8f;

		public bool autoRun = true;

		private bool isRun;
		private float dt;

		public SimpleAction on, off;

		private void Start()
		{
			TurnLight(false);
		}

		private void OnBecameVisible()
		{
			if (autoRun)
				TurnLight(true);
		}

		private void OnBecameInvisible()
		{
			if (autoRun)
				TurnLight(false);
		}

		public void TurnLight(bool flag)
		{
			TurnLight(flag, runTime);
		}

		/// <summary>
		/// Stores time as runTime, so later one-argument calls reuse it. Off is invoked even when
		/// the light is already off.
		/// </summary>
		public void TurnLight(bool flag, float time)
		{
			if (flag)
			{
				if (on != null)
					on.Invoke();
			}
			else
			{
				if (off != null)
					off.Invoke();
			}

			runTime = time;

			if (lightButton != null)
				lightButton.gameObject.SetActive(flag);

			isRun = flag;
			dt = 0f;
		}

		/// <summary>
		/// With runTime 8 and a 0.02 s step, the light goes off after about 400 steps.
		/// </summary>
		private void FixedUpdate()
		{
			if (isRun)
			{
				dt += Time.fixedDeltaTime;

				if (dt > runTime)
					TurnLight(false);
			}
		}
	}
}
