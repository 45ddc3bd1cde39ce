/*
 * Holds per-scene settings set in the inspector and applies them when the scene loads. Awake
 * registers the component as the kernel's scene settings, positions the camera once, and tells the
 * scene loader the scene body has loaded. TryGetPlayerPosition resolves the player's start point
 * through the ruleName and ruleResult lookup, with a random point between the first two positions
 * as fallback. LateUpdate scrolls parallax layers with the camera's x position.
 */
using System.Collections;
using Quavetro.Game.Players;
using Quavetro.Game.Entities;
using Quavetro.Game.Base;
using Engine;
using UnityEngine;

namespace Quavetro.Game.Scenes
{
	public partial class SceneSettings : MonoBehaviour
	{
		public bool showGamePerson;
		public bool showPoints;
		public bool randomStartPosition;
		public Player player;
		public int numberStartPosition;
		
		public bool isParalax;
		public bool showParalax;
		
		/// <summary>
		/// ruleName and ruleResult are parallel arrays. A name that matches the player's start
		/// anchor or the previous location selects the startPlayerPosition index stored at the same
		/// slot of ruleResult.
		/// </summary>
		public string[] ruleName;
		public int[] ruleResult;

		/// <summary>
		/// layers and speedLayer are parallel, and speedLayer needs at least as many entries as
		/// layers.
		/// </summary>
		public Transform[] layers;
		public float[] speedLayer;

		public bool isStrongWind;
		public bool isSmall;

		bool isSetCamera;

		public Collider2D roadCollider;

		private readonly SceneLoader mSceneLoader;
		private readonly SceneCamera mSceneCamera;

		public SceneSettings():base ()
		{
			// Empty arrays keep Length checks valid until serialized inspector values replace
			// them.
			startPlayerPosition = new Vector2[0];
			ruleName = new string[0];
			ruleResult = new int[0];
			layers = new Transform [0];
			speedLayer = new float [0];
			
			DContainer.TryResolve(out mSceneLoader);
			DContainer.TryResolve(out mSceneCamera);
		}
		private void Awake ()
		{
			if (roadCollider != null)
			{
				roadCollider.gameObject.layer = 19;
			}

			Kernel.GameSystem.SceneSettings = this;
			SetCamera();
			// StartCoroutine runs the coroutine up to its first yield at once, so SceneBodyLoaded
			// is called during this Awake.
			StartCoroutine(WaitSceneLoad());
		}
		private IEnumerator WaitSceneLoad()
		{
			if (mSceneLoader != null)
			{
				mSceneLoader.SceneBodyLoaded();
			}
			yield break;
		}

		/// <summary>
		/// Runs after all Update calls of the frame, so the layers follow the camera position set
		/// in that frame.
		/// </summary>
		private void LateUpdate()
		{
			if (mSceneCamera != null && mSceneCamera.GetComponent<Camera>())
			{
				RunParalaxLayers();
			}
		}
		/// <summary>
		/// Runs its body only once per component. Camera following is turned on only when
		/// showGamePerson is set, and the camera is placed at z = -100. It returns false when no
		/// camera was resolved.
		/// </summary>
		public bool SetCamera()
		{
			if(isSetCamera == false && mSceneCamera != null)
			{
				mSceneCamera.isUpdatePosition = false;
				if (showGamePerson == false)
				{
					mSceneCamera.isUpdatePosition = false;
				}
				else
				{
					mSceneCamera.isUpdatePosition = true;
				}
				mSceneCamera.transform.position = new Vector3(0, 0, -100);
				isSetCamera = true;
			}
			return isSetCamera;
		}
		public bool TryGetPlayerPosition(out Vector2 thePosition)
		{
			thePosition = Vector2.zero;
			
			int aPositionIndex = GetPlayerPositionIndex();
			// A rule index outside the array falls through to the random choice rather than
			// throwing.
			if (aPositionIndex >= 0 && aPositionIndex < startPlayerPosition.Length)
			{
				thePosition = startPlayerPosition[aPositionIndex];
				return true;
			}
			else if (randomStartPosition && Kernel.GameSession.Actors.Player.StartAnchor != Player.LocationAnchor.Save 
				&& startPlayerPosition.Length >= 2)
			{
				// For example, with positions (0,0) and (10,0) and a random value of 0.3, the
				// start point is (3,0).
				thePosition = Vector2.Lerp(startPlayerPosition[0], startPlayerPosition[1], UnityEngine.Random.Range(0.0f, 1.0f));
				return true;
			}
			
			return false;
		}
		/// <summary>
		/// A Save anchor returns -1 without any lookup. Otherwise the anchor name is matched first
		/// and the previous location's name second, both ignoring case. The first matching slot
		/// wins, so a duplicate name later in ruleName is never reached.
		/// </summary>
		public int GetPlayerPositionIndex()
		{
			if (Kernel.GameSession.Actors.Player.StartAnchor == Player.LocationAnchor.Save)
				return -1;

			string aMatchString = Kernel.GameSession.Actors.Player.StartAnchor.ToString();
			for (int i = 0; i < ruleName.Length; i ++)
			{
				if (ruleName[i].Equals(aMatchString, System.StringComparison.OrdinalIgnoreCase))
				{
					return ruleResult[i];
				}
			}

			string aPrevLocationName = Locations.GetName(Kernel.SceneLoader.prevLocation);
			for (int i = 0; i < ruleName.Length; i ++)
			{
				if (ruleName[i].Equals(aPrevLocationName, System.StringComparison.OrdinalIgnoreCase))
				{
					return ruleResult[i];
				}
			}
			
			return -1;
		}
		private void RunParalaxLayers ()
		{
			if (layers.Length > 0 && mSceneCamera != null)
			{
				for (int i = 0; i < layers.Length; i ++)
				{
					Transform layer = layers[i];
					if (layer == null)
						continue;

					Vector3 curPos = layer.position;
					// For example, camera x 10 with speed 0.5 puts the layer at x 5. Speed 1 keeps
					// the layer fixed on screen, and 0 pins it at world x 0. The y and z values
					// are kept.
					float x = mSceneCamera.transform.position.x * speedLayer[i];
					layers[i].position = new Vector3(x, curPos.y, curPos.z);
				}
			}
		}
	}

}
