/*
 * Sets up a scene when it wakes and then drives parallax scrolling every frame. The constructor
 * takes the scene loader and scene camera from Engine.DContainer, and every use checks them for
 * null. Awake puts the road collider on the wall layer, places the camera once and reports the
 * scene body as loaded. LateUpdate then shifts each background layer from the camera's x position.
 */
using Quavetro.Game.Entities;
using Quavetro.Game.Players;
using Quavetro.Game.Utils;
using UnityEngine;

namespace Quavetro.Game.Balancer.Scenes
{
    public class SceneSettings : MonoBehaviour
    {
        public bool showGamePerson = false;
        public bool showPoints = false;
        public bool randomStartPosition;

        public Player player; 

        public Transform[] startPlayerPosition = new Transform[0];
        public int numberStartPosition;
        public string[] ruleName = new string[0];
        public int[] ruleResult = new int[0];

        public Transform[] layers = new Transform[0];
        public float[] speedLayer = new float[0];

        public bool isParalax;
        public bool showParalax;
        public bool isStrongWind;
        public bool isSmall;

        private bool isSetCamera;

        public Collider2D roadCollider;

        private readonly SceneLoader mSceneLoader;
        private readonly SceneCamera mSceneCamera;

        public SceneSettings()
        {
            Engine.DContainer.TryResolve(out mSceneLoader);

            Engine.DContainer.TryResolve(out mSceneCamera);
        }

        private void Awake()
        {
            if (roadCollider != null)
            {
                roadCollider.gameObject.layer = (int)LayerType.Wall;
            }

            SetCamera();

            // StartCoroutine runs the body up to its first yield at once, so SceneBodyLoaded is
            // called before Awake returns.
            StartCoroutine(WaitSceneLoad());
        }

        private System.Collections.IEnumerator WaitSceneLoad()
        {
            if (mSceneLoader != null)
            {
                mSceneLoader.SceneBodyLoaded();
            }
            yield break;
        }

        private void LateUpdate()
        {
            // LateUpdate runs after every Update, so layers follow the camera position as it
            // stands for this frame.
            if (mSceneCamera != null && mSceneCamera.GetComponent<Camera>())
            {
                RunParalaxLayers();
            }
        }

        /// <summary>
        /// The body runs only once, because isSetCamera latches true and later calls just return
        /// it. The camera follows the game person only when showGamePerson is set, and it is parked
        /// at z -100. The result is false only while no scene camera was resolved.
        /// </summary>
        public bool SetCamera()
        {
            if (!isSetCamera && mSceneCamera != null)
            {
                mSceneCamera.isUpdatePosition = false;
                if (!showGamePerson)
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

            var vIndex = GetPlayerPositionIndex();
            // Both bounds are checked because the index can be negative. On failure the position
            // stays Vector2.zero.
            if (vIndex >= 0 && vIndex < startPlayerPosition.Length)
            {
                thePosition = startPlayerPosition[vIndex].position;
                return true;
            }

            return false;
        }

        public int GetPlayerPositionIndex()
        {
            return -1;
        }

        private void RunParalaxLayers()
        {
            if (layers.Length > 0 && mSceneCamera != null)
            {
                for (int i = 0; i < layers.Length; i++)
                {
                    Transform vLayer = layers[i];
                    if (vLayer == null)
                    {
                        continue;
                    }

                    var vLayerPosition = vLayer.position;
                    // Each layer's x becomes the camera's x times the layer's factor, and y and z
                    // are kept: a camera at x 20 with factor 0.25 puts the layer at x 5.
                    // speedLayer is indexed in step with layers, so it needs at least as many
                    // entries.
                    var x = mSceneCamera.transform.position.x * speedLayer[i];
                    layers[i].position = new Vector3(x, vLayerPosition.y, vLayerPosition.z);
                }
            }
        }
    }
}
