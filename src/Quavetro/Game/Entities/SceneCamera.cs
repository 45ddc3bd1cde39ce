/*
 * Drives the main 2D scene camera: it eases horizontally toward the actor manager's camera target,
 * keeps its orthographic size from a stored height, and keeps a world-space active area around the
 * view. It also turns the pointer position into hover, enter/leave and left/right press callbacks
 * on InteractiveElement components found under the cursor. hoverObject, leftObject and rightObject
 * hold that pointer state between ListenerHoverClickable calls, and ResetState closes any hover or
 * press still open. Awake must run before any member that reads mCamera.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using Engine;
using Quavetro.Game;
using Quavetro.Game.Base;
using Engine.Input;
using Engine.Attributes;
using Engine.EventSystems;
using Engine.Carrier;
using Quavetro.Game.Actors;
using Quavetro.Game.Storages;

namespace Quavetro.Game.Entities
{
    [RequireComponent(typeof(Camera))]
    public partial class SceneCamera : MonoBehaviour
    {
        [HideInInspector]
        public bool showComponents = true;
        [HideInInspector]
        public bool isReload = false;
        [HideInInspector]
        public bool isUpdatePosition = true;

        [FieldName("Lerp Speed")]
        [SerializeField]
        protected float mLerpSpeed = 0.04f;
        [FieldName("Min Distance")]
        [SerializeField]
        protected float mMinDistance = 2.0f;

        private bool uniform = true;
        private float defaultHeight = 15.36f;
        /// <summary>
        /// Height in hundredths of a world unit: the default 15.36 reads as 1536, and setting 1536
        /// stores 15.36. The new height reaches the camera only when SetUniform runs.
        /// </summary>
        public float screenHeight
        {
            get { return defaultHeight * 100.0f; }
            set { defaultHeight = value / 100.0f; }
        }
        protected Camera mCamera;
        protected GameObject hoverObject;
        protected GameObject leftObject;
        protected GameObject rightObject;

        /// <summary>
        /// World units added to the left, right and bottom edges of the active area.
        /// </summary>
        public const float ActiveAreaDelta = 10.0f;
        private Rect mActiveArea;
        private Rect mCameraPixelRect;
        public LayerMask mask;

        private bool autoSetUniform;
        private EngineInputModule mInputModule;
        private Manager mCarrierManager;

        public SceneCamera()
        {
            // If no Manager resolves, mCarrierManager stays null and left presses are never
            // delivered to hovered objects.
            DContainer.TryResolve<Manager>(out mCarrierManager);
        }

        public bool IsOverEmpty
        {
            get
            {
                return hoverObject == null;
            }
        }

        public Vector2 MousePos
        {
            get
            {
                return mCamera.ScreenToWorldPoint(UnityEngine.Input.mousePosition);
            }
        }

        public Rect ActiveArea
        {
            get
            {
                return mActiveArea;
            }
        }

        public Camera Camera
        {
            get
            {
                return mCamera;
            }
        }

        private void Awake()
        {
            mCamera = GetComponent<Camera>();
            // The same layer mask limits both what the camera renders and which colliders
            // GetHoverObject can hit.
            var mask = UnityEngine.LayerMask.GetMask(
                "Game", "Dungeon", "IgnoreCollision", "Mobs", "Clamp", "Buildings", "door");
            this.mask = (LayerMask)mask;
            mCamera.cullingMask = mask;
            // Tagging as MainCamera lets Camera.main return this camera.
            this.tag = "MainCamera";

            if (uniform)
            {
                SetUniform();
            }
        }

        private void Update()
        {
            if (isUpdatePosition)
                UpdatePositions();

            // The active area is recomputed only when the viewport rectangle or the camera's 2D
            // position has changed since the last recompute.
            if (mCamera != null && transform != null && (
                mCameraPixelRect != mCamera.pixelRect || (Vector2)transform.position != mCameraPosition))
            {
                mCameraPixelRect = mCamera.pixelRect;
                mCameraPosition = transform.position;
                UpdateActiveArea();
            }
        }

        private void LateUpdate()
        {
            // autoSetUniform starts false, so after Awake the size is reapplied here only once it
            // is turned on.
            if (autoSetUniform && uniform)
            {
                SetUniform();
            }
        }

        public void SetOffsetY(float offset)
        {
            transform.position = new Vector3(transform.position.x, transform.position.y + offset, transform.position.z);
        }

        public bool IsPointerOverUiObject()
        {
            // The input module is looked up lazily and cached once found; with no EventSystem, or
            // a module of another type, the pointer counts as not over UI.
            if (mInputModule == null)
            {
                mInputModule = EventSystem.current != null
                    ? EventSystem.current.currentInputModule as EngineInputModule
                    : null;

                if (mInputModule == null)
                    return false;
            }

            var theObject = mInputModule.HoveredGameObject;
            if (theObject == null)
                return false;

            // MARKER: Dirty hack to ignore to "DropPanel" object
            if (theObject.name == "DropPanel")
                return false;

            return true;
        }

        private GameObject GetHoverObject()
        {
            if (!Kernel.CursorManager.Visibility)
                return null;

            if (IsPointerOverUiObject())
                return null;

            GameObject retVal = null;
            var mousePos = (Vector2)mCamera.ScreenToWorldPoint(UnityEngine.Input.mousePosition);
            // Picks a collider under the cursor on the mask's layers, with depth limited to
            // -150..150.
            var collider = Physics2D.OverlapPoint(mousePos, mask, -150.0f, 150.0f);

            if (collider != null && collider.transform != null)
                retVal = collider.gameObject;

            // Objects without an InteractiveElement are treated as no hover at all.
            return GetIteractiveElement(retVal) != null ? retVal : null;
        }

        public InteractiveElement GetIteractiveElement(GameObject theObject)
        {
            return theObject != null ? theObject.GetComponent<InteractiveElement>() : null;
        }

        public void ResetState()
        {
            if (hoverObject != null)
            {
                GetIteractiveElement(hoverObject).OnPointerLeave();
                hoverObject = null;
            }

            if (leftObject != null)
            {
                GetIteractiveElement(leftObject).OnPressUp();
                leftObject = null;
            }

            if (rightObject != null)
            {
                GetIteractiveElement(rightObject).OnPressUpR();
                rightObject = null;
            }
        }

        public bool ListenerHoverClickable()
        {
            GameObject newHoverObject = GetHoverObject();

            // On a change, the old object gets OnPointerLeave before the new one gets
            // OnPointerEnter.
            if (hoverObject != newHoverObject)
            {
                if (hoverObject != null)
                {
                    // Clear marking all objects as 'Leave'
                    GetIteractiveElement(hoverObject).OnPointerLeave();
                }

                hoverObject = newHoverObject;
                if (hoverObject != null)
                {
                    // Mark interactive object as 'Interact'
                    GetIteractiveElement(hoverObject).OnPointerEnter();
                }
            }

            //LeftPressed
            if (Kernel.InputModule.GetButtonDown(RewiredActions.Mouse0) && mCarrierManager != null && mCarrierManager.Inactive )
            {
                // A left press is captured only while the carrier manager is inactive; the release
                // then goes to the pressed object even if the cursor has moved off it.
                leftObject = hoverObject;
                if (leftObject != null)
                {
                    GetIteractiveElement(leftObject).OnPressDown();
                }
            }
            if (Kernel.InputModule.GetButtonUp(RewiredActions.Mouse0) && leftObject != null)
            {
                GetIteractiveElement(leftObject).OnPressUp();
                leftObject = null;
            }

            //RightPressed 
            if (Kernel.InputModule.GetButtonDown(RewiredActions.Mouse1))
            {
                // Right presses have no carrier check and, like left ones, are released on the
                // object that was pressed.
                rightObject = hoverObject;
                if (rightObject != null)
                {
                    GetIteractiveElement(rightObject).OnPressDownR();
                }
            }
            if (Kernel.InputModule.GetButtonUp(RewiredActions.Mouse1) && rightObject != null)
            {
                GetIteractiveElement(rightObject).OnPressUpR();
                rightObject = null;
            }

            return hoverObject != null;
        }

        protected virtual void UpdatePositions()
        {
            if (Kernel.GameSession == null || Kernel.GameSession.Actors == null)
                return;

            var pos = transform.position;

            IActorManager mgIm = Kernel.GameSession.Actors;

            Vector3 toPos = mgIm.cameraTarget;
            // Only the horizontal gap matters: under mMinDistance (2 by default) the camera holds
            // its x, and beyond 20 units it lerps four times faster.
            float distance = Mathf.Abs(toPos.x - pos.x);
            float speed = mLerpSpeed;

            if (distance < mMinDistance)
            {
                toPos.x = pos.x;
            }

            if (distance > 20.0f)
            {
                speed *= 4;
            }

            if( Locations.IsDungeon( Kernel.SceneLoader.location ) && !Kernel.SceneLoader.IsBusy )
            {
                // In a dungeon that is not loading, y snaps to 3.7 above the target; elsewhere y
                // and z keep their current values.
                pos.y = toPos.y + 3.7f;
            }

            toPos.y = pos.y;
            toPos.z = pos.z;

            // Unscaled time keeps the camera following while the game is paused. With speed 0.04
            // and a 0.02 s frame, t is 0.0008, so a 10 unit gap shrinks by 0.008.
            pos = Vector3.Lerp(pos, toPos, speed * Time.unscaledDeltaTime);
            transform.position = pos;
        }

        private void SetUniform()
        {

            // The orthographic size is half the view height, so the default 15.36 gives 7.68.
            var toOrtho = defaultHeight / 2.0f;
            if (toOrtho != mCamera.orthographicSize)
            {
                mCamera.orthographicSize = toOrtho;
            }
        }

        public void UpdateActiveArea()
        {
            // Setting min and then max spans the view's corners in world space, and only the top
            // edge is left unwidened afterwards. A view from (0,0) to (20,15.36) becomes x
            // -10..30, y -10..15.36.
            mActiveArea.min = mCamera.ScreenToWorldPoint(Vector2.zero);
            mActiveArea.max = mCamera.ScreenToWorldPoint(new Vector2(mCamera.pixelWidth, mCamera.pixelHeight));
            mActiveArea.xMin -= SceneCamera.ActiveAreaDelta;
            mActiveArea.xMax += SceneCamera.ActiveAreaDelta;
            mActiveArea.yMin -= SceneCamera.ActiveAreaDelta;
        }

        public bool InActiveArea(Vector2 thePosition)
        {
            return mActiveArea.Contains(thePosition);
        }
    }
}
