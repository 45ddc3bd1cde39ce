/*
 * Shows a random crack sprite that, after one second, fades out and destroys its object.
 */
using System;
using UnityEngine;

namespace Quavetro.Game.Dungeons
{
	public class DungeonFoorCrack : MonoBehaviour
	{
		public Sprite[] cracks;

		private float dt;

		private const float TIME_TO_DESTROY = 1f;

		private SpriteRenderer spriteRenderer;

		public void Awake()
		{
			if (base.GetComponent<SpriteRenderer>())
			{
				spriteRenderer = base.GetComponent<SpriteRenderer>();
				// Integer Random.Range excludes its maximum, so each index of cracks can be
				// picked.
				spriteRenderer.sprite = cracks[UnityEngine.Random.Range(0, this.cracks.Length)];
			}
		}

		private void Update()
		{
			this.dt += Time.deltaTime;
			if (this.dt > 1f)
			{
				// Destroys once alpha is near zero; at 2 per second, full alpha fades in about
				// half a second.
				if (this.spriteRenderer.color.a <= 0.01f + Time.deltaTime)
				{
					UnityEngine.Object.Destroy(base.gameObject);
				}
				else
				{
					this.spriteRenderer.color = this.spriteRenderer.color - new Color(0f, 0f, 0f, Time.deltaTime * 2f);
				}
			}
		}
	}
}
