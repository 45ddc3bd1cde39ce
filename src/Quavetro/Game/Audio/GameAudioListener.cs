/*
 * Adds an AudioListener to this object and moves it each frame to the scene camera's x and y, with
 * z forced to 0. The listener therefore hears sounds from the camera's point in the z = 0 plane.
 */
using UnityEngine;
using Engine;
using Quavetro.Game.Entities;

namespace Quavetro.Game.Audio
{
    //========================================================
    // GameAudioListener :
    //========================================================

    public class GameAudioListener : MonoBehaviour
    {
        private SceneCamera mSceneCamera = null;
        
        private void Awake()
        {
            // If no SceneCamera is resolved, the listener stays where it was placed.
            mSceneCamera = DContainer.Resolve<SceneCamera>();
            UpdatePosition();
            gameObject.AddComponent<AudioListener>();
        }
        
        private void Update()
        {
            UpdatePosition();
        }

        private void UpdatePosition()
        {
            if (mSceneCamera != null)
            {
                Vector3 pos = mSceneCamera.transform.position;
                pos.z = 0.0f;
                
                transform.position = pos;
            }
        }
    }
}
