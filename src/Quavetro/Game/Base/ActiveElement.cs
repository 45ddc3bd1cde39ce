/*
 * Highlights an interactive object while the pointer is over it by switching its renderers to a
 * glow shader and pulsing that shader's _Light value each frame. The pointer callbacks, StartBurn
 * and StopBurn only set the isHover flag and install the glow shader. UpdateLight, driven from
 * Update, animates the value and restores the default shader once it has faded back to 1. Init and
 * InitSubRenderers can replace or add the renderers the effect applies to after Awake.
 */
using UnityEngine;

using Engine.Components;

using Quavetro.Game.Utils;

namespace Quavetro.Game.Base
{
	/// <summary>
	/// Объект способный автоматически определить присутствие курсора над ним
	/// </summary>

	public class ActiveElement : InteractiveElement
	{
		protected bool 		isHover = false;
		/// <summary>
		/// Set once the dungeon boost has been applied, so the doubling in Awake is not applied a
		/// second time.
		/// </summary>
		private bool 		isUpdateForce = false;
		
		public float 		lightStrong = 0.7f;     // интенсивность выделения
		public float 		lightSpeed = 1;			// скорость выделения
		/// <summary>
		/// Current _Light value; 1 is the normal level and the pulse climbs towards 1 +
		/// lightStrong.
		/// </summary>
		private float 		lightForce = 1f;
		/// <summary>
		/// Direction of the pulse: true while lightForce rises, false while it falls.
		/// </summary>
		private bool 		isFlash = true;

		[HideInInspector]
		public Shader 		defaultShader;
		public Shader 		burnShader;
		protected Renderer 	renderObj;
		/// <summary>
		/// World X position captured in Awake, before base.Awake runs.
		/// </summary>
		protected float 	dx;
		
		private Renderer[] 	subRenderers = new Renderer[0];
		
		protected override void Awake()
		{
			if (transform != null)
			{
				dx = transform.position.x;
			}
			
			base.Awake();

			if(GetComponent<Renderer>() != null)
			{
				renderObj = GetComponent<Renderer>();
			}

			if (burnShader == null)
			{
				burnShader = RM.BurnShader;
			}

			if(renderObj != null)
			{
				// The shader the material starts with is the one UpdateLight puts back after the
				// highlight fades.
				defaultShader = renderObj.material.shader;
			}

			// In dungeons objects outside the GUI layer are highlighted stronger
			if (Kernel.SceneLoader != null && Locations.IsDungeon(mSceneLoader.location) && !isUpdateForce && gameObject.layer != LayerMask.NameToLayer ("Gui"))
			{
				burnShader = RM.DungeonBurnShader;
				lightStrong *= 2f;
				lightSpeed *= 2f;
				isUpdateForce = true;
			}
		}
		
		#region INIT

		/// <summary>
		/// Use it only if it is necessary to set shader for object with Renderer....
		/// </summary>
		/// <param name="rend">Rend.</param>
		public void Init(Renderer rend)
		{
			renderObj = rend;

			if(renderObj != null)
			{
				defaultShader = renderObj.material.shader;
			}
		}

		public void InitSubRenderers(Renderer[] renderers)
		{
			subRenderers = renderers;
			// The first sub renderer supplies the default shader only when no main renderer has
			// set one already.
			if (defaultShader == null && subRenderers.Length > 0)
			{
				defaultShader = subRenderers[0].material.shader;
			}
		}
		#endregion
		
		// initial mouse pointer
		public override void OnPointerEnter()
		{
			base.OnPointerEnter();
			if (ActionEnable)
			{
				StartBurn();
			}
		}

		public void StartBurn()
		{
			isHover = true;
			// isHover is set even without a glow shader, so UpdateLight still writes _Light to
			// whatever shader is current.
			if (burnShader != null)
			{
				Run();
			}
		}

		public void StopBurn()
		{
			isHover = false;
		}
		
		public override void OnPressDown()
		{
			// Press and release both clear hover, so the highlight starts fading as soon as the
			// object is used.
			isHover = false;
			base.OnPressDown();
		}
		
		public override void OnPressUp()
		{
			isHover = false;
			base.OnPressUp();
		}
		
		// pointer off
		public override void OnPointerLeave()
		{
			base.OnPointerLeave();
			isHover = false;
		}

		// Появление или усиление
		protected void Run()
		{
			if (renderObj != null)
			{
				renderObj.material.shader = burnShader;
			}
			for (int i = 0; i < subRenderers.Length; i++)
			{
				if (subRenderers[i] != null)
				{
					subRenderers[i].material.shader = burnShader;
				}
			}
		}
		
		protected override void Update()
		{
			base.Update();
			UpdateLight();
		}

		// methods of light
		// brightness increase in the hover state
		protected virtual void UpdateLight()
		{
			if (isHover)
			{
				// Step per frame; for example, lightSpeed 1 and a 0.02 s frame give 0.01.
				float tempTime = Time.deltaTime * lightSpeed * 0.5f;

				// Each window is widened by one step so that a step cannot jump over it. With
				// lightStrong 0.7 and a step of 0.01, the value rises from 1.0 until it lands in
				// [1.7, 1.91). It then falls until it lands in [1.0, 1.03) and rises again.
				if(lightForce >= 1.0f && lightForce < 1.02f + tempTime)
				{
					isFlash = true;
				}

				if(lightForce >= 1.0f + lightStrong && lightForce < 1.0f + lightStrong + 0.2f + tempTime)
				{
					isFlash = false;
				}

				if(isFlash)
				{
					lightForce += tempTime;
				}
				else
				{
					lightForce -= tempTime;
				}

				if (renderObj != null)
				{
					renderObj.material.SetFloat("_Light", lightForce);
				}
				for (int i = 0; i < subRenderers.Length; i++)
				{
					if (subRenderers[i] != null)
					{
						subRenderers[i].material.SetFloat("_Light", lightForce);
					}
				}
			} 
			else if (lightForce >= 1.01f)
			{
				lightForce -= Time.deltaTime * lightSpeed * 0.5f; // Speed back to the normal light

				if (renderObj != null)
				{
					renderObj.material.SetFloat("_Light", lightForce);
				}
				for (int i = 0; i < subRenderers.Length; i++)
				{
					if (subRenderers[i] != null)
					{
						subRenderers[i].material.SetFloat("_Light", lightForce);
					}
				}
			}
			else
			{
				lightForce = 1f;

				// Comparing references means _Light and the shader are reset once, not rewritten
				// on every idle frame.
				if(renderObj != null && !object.ReferenceEquals(renderObj.material.shader, defaultShader))
				{
					renderObj.material.SetFloat("_Light", lightForce);
					renderObj.material.shader = defaultShader;
				}
				for (int i = 0; i < subRenderers.Length; i++)
				{
					if (subRenderers[i] != null && !object.ReferenceEquals(subRenderers[i].material.shader, defaultShader))
					{
						subRenderers[i].material.SetFloat("_Light", lightForce);
						subRenderers[i].material.shader = defaultShader;
					}
				}
			}
		}
	}
}
