/*
 * Acts as a left or right boundary for the scene camera, driven by the visibility of its own
 * renderer. When the boundary becomes visible, it clears SceneCamera.isUpdatePosition and snaps
 * the camera so the boundary sits at the matching screen edge. When the boundary becomes
 * invisible, it sets the flag again. Update also sets the flag once the actor's camera target
 * moves back past the camera center.
 */
using UnityEngine;
using Engine;
using Quavetro.Game.Actors;

namespace Quavetro.Game.Entities
{
    public class CameraClamp : MonoBehaviour
    {
        public enum ClampType
        {
            LEFT    = 0,
            RIGHT   = 1
        }

        public ClampType typeClamp;

        private SceneCamera mSceneCamera;
        private Quavetro.Game.Actors.IActorManager mActor;
        private bool isInitialize = false;

        private void Awake()
        {
            mSceneCamera = DContainer.Resolve<SceneCamera>();
            mActor = DContainer.Resolve<IActorManager>();
        }

        private void OnDestroy()
        {
            mSceneCamera = null;
            mActor = null;
        }

        private void Update()
        {
            // SceneSettings.SetCamera runs once, on the first frame that settings exist, and the
            // clamp checks below wait for it.
            if (!isInitialize && Kernel.GameSystem.SceneSettings != null)
            {
                Kernel.GameSystem.SceneSettings.SetCamera();
                isInitialize = true;
            }

            if(mActor != null && mSceneCamera != null && !mSceneCamera.isUpdatePosition && isInitialize)
            {

                // A left clamp sets isUpdatePosition again when the target lies right of the
                // camera center and the camera sits at or left of x 0. The right clamp mirrors
                // this, using camera x above 0.
                if(typeClamp == ClampType.LEFT)
                {
                    if(mActor.cameraTarget.x > mSceneCamera.transform.position.x)
                    {
                        if(mSceneCamera.transform.position.x <= 0)
                        {
                            mSceneCamera.isUpdatePosition = true;
                        }
                    }
                }
                else
                {
                    if(mActor.cameraTarget.x < mSceneCamera.transform.position.x)
                    {
                        if(mSceneCamera.transform.position.x > 0)
                        {
                            mSceneCamera.isUpdatePosition = true;
                        }
                    }
                }
            }
                
        }

        private void OnBecameInvisible()
        {
            if (mSceneCamera != null)
            {
                mSceneCamera.isUpdatePosition = true;
            }
        }


        private void OnBecameVisible()
        {
            if (mSceneCamera != null)
            {
                mSceneCamera.isUpdatePosition = false;
                SetCameraPos();
            }
        }

        private void SetCameraPos()
        {
            if (mSceneCamera == null)
            {
                return;
            }

            // World positions of the screen corners (0,0) and (width,height) give the visible
            // width. Example: a 10-unit-wide view and a left clamp at x -20 put the camera at -20
            // + 5 - 0.01 = -15.01, leaving the clamp 0.01 units inside the view.
            var aLeft = mSceneCamera.GetComponent<Camera>().ScreenToWorldPoint(Vector2.zero);
            var aRight = mSceneCamera.GetComponent<Camera>().ScreenToWorldPoint(new Vector2(Screen.width, Screen.height));
            var aPosition = mSceneCamera.transform.position;

            if (typeClamp == ClampType.LEFT)
            {

                aPosition.x = this.transform.position.x + ((aRight.x - aLeft.x) / 2) - 0.01f;
                  
            }
            else
            {
                aPosition.x = this.transform.position.x - ((aRight.x - aLeft.x) / 2) + 0.01f;
                   
            }

            mSceneCamera.transform.position = aPosition;
        }

    }
}
