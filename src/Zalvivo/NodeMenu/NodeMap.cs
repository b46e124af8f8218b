/*
 * Drives the node map camera. Pan deltas move it sideways with inertia inside bounds, and clicks
 * are raycast through the camera's PhysicsRaycaster and delivered as pointer clicks to the object
 * hit. On Start it announces itself, along with its sibling pool, gate and star-animation
 * components, through NNodeMapLoaded. Each frame Update moves the camera, decays leftover motion
 * and reports the camera's place across the bounds as 0 to 1 through onCamPos. Locking input
 * ignores new clicks and pans, while any motion already under way still plays out.
 */
using DG.Tweening;
using SollaVik;
using Zalvivo.InputSystem;
using Zalvivo.Utils;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Zalvivo.NodeMenu
{
    public class NodeMap : MonoBehaviour
    {
        /// <summary>
        /// Share of the remaining pan delta removed each frame after release: 0.5 halves 40 pixels
        /// to 20, then to 10.
        /// </summary>
        [SerializeField, Range(0f, 1f)]
        private float falloff = .5f;

        [SerializeField]
        private Camera cam;
        [SerializeField]
        private TransformBounds camBounds;

        [SerializeField]
        private CamPosEvent onCamPos;

        /// <summary>
        /// Delegate handed to ExecuteEvents.Execute so that an object hit by the raycast receives
        /// OnPointerClick.
        /// </summary>
        public static ExecuteEvents.EventFunction<IPointerClickHandler> pointerClick {
            get {
                return ExecutePointerClick;
            }
        }

        private RaycastResult[] results;

        private Vector2 dtScreen;
        private Vector3 dtWorld;
        private float centerX, centerY;
        private bool inputLocked;
        private bool isPanning;

        private PhysicsRaycaster raycaster;

        private void Awake()
        {
            isPanning = false;
            inputLocked = false;
            dtScreen = Vector2.zero;
            dtWorld = Vector3.zero;
            raycaster = cam.GetComponent<PhysicsRaycaster>();
            // With the limit at 1 the results array has a single slot, so a click reaches at most
            // one hit.
            raycaster.SetRaycastLimit(1);
            results = new RaycastResult[raycaster.raycastLimit];
            // Update reads the centre again from the camera each frame.
            centerX = Screen.width * .5f;
            centerY = Screen.height * .5f;
        }

        private void Start()
        {
            Messenger.Dispatch(new NNodeMapLoaded {
                nodeMap = this,
                go = gameObject,
                pools = GetComponent<NodeMapPools>(),
                gates = GetComponent<NodeMapGates>(),
                anim = GetComponent<NodeStarAnim>()
            });
        }

        private void Update()
        {
            if (isPanning)
            {
                // camBounds receives the delta only on frames that have a pan.
                camBounds.OnPointerMove(dtScreen);
            }
            // Outside the bounds with no pan, the delta is dropped at once instead of decaying.
            if (!isPanning && camBounds.isOutsideBounds)
            {
                dtScreen = Vector2.zero;
            }
            // Converts the screen-space x delta to world units by projecting an offset from the
            // centre of the camera's view (a target texture, resolution or orientation change
            // moves it) and subtracting the camera position.
            centerX = cam.pixelWidth * .5f;
            centerY = cam.pixelHeight * .5f;
            dtWorld = ToWorldPos(new Vector2(dtScreen.x + centerX, centerY)) - cam.transform.position;
            // Subtracting moves the camera against the drag; only the x part of the screen delta
            // is used.
            cam.transform.localPosition -= dtWorld;
            if (!isPanning && !camBounds.isOutsideBounds)
            {
                dtScreen = Vector2.Lerp(dtScreen, Vector2.zero, falloff);
            }
            // Cleared every frame; OnPan sets it again for each frame the drag goes on.
            isPanning = false;

            // Half the view width. The camera centre can range over the bounds minus this margin
            // on each side: for bounds centred at 0 with x extent 20, aspect 1.5 and size 5, the
            // margin is 7.5, the range is -12.5 to 12.5, and x 0 reports 0.5.
            float xOffset = cam.aspect * cam.orthographicSize;
            Bounds bounds = camBounds.GetBounds();
            float minX = bounds.center.x - bounds.extents.x + xOffset;
            float maxX = bounds.center.x + bounds.extents.x - xOffset;
            onCamPos.Invoke(Mathf.Clamp01((cam.transform.localPosition.x - minX) / (maxX - minX)));
        }

        public void ResetCamera()
        {
            // Raises the camera by a full view height, which AnimateCamera then tweens back to
            // local y 0.
            cam.transform.localPosition += new Vector3(0, cam.orthographicSize * 2, 0);
        }

        public void AnimateCamera()
        {
            // DOTween move to local y 0 over 1 second, after a 3-second delay, with sine easing.
            cam.transform.DOLocalMoveY(0, 1).SetDelay(3).SetEase(Ease.InOutSine);
        }

        public void CameraOn()
        {
            // Depth 10 renders after cameras of lower depth; CameraOff both lowers the depth and
            // disables the camera.
            cam.depth = 10;
            cam.enabled = true;
        }

        public void CameraOff()
        {
            cam.depth = -10;
            cam.enabled = false;
        }

        public void LockInput()
        {
            inputLocked = true;
        }

        public void UnlockInput()
        {
            inputLocked = false;
        }

        public Camera GetCamera()
        {
            return cam;
        }

        public NodeMap SetRenderTexture(RenderTexture rt)
        {
            cam.targetTexture = rt;
            return this;
        }

        public NodeMap SetCameraAspectRatio(float aspectRatio)
        {
            // ResetAspect drops any earlier custom aspect before the requested one is set.
            cam.ResetAspect();
            cam.aspect = aspectRatio;
            return this;
        }

        public void OnClick(PointerEventData data)
        {
            if (inputLocked)
            {
                return;
            }

            data.Use();
            Raycast(data, pointerClick);
        }

        public void OnPan(Vector2 dt)
        {
            if (inputLocked)
            {
                return;
            }

            isPanning = true;
            dtScreen = dt;
        }

        private void Raycast<T>(PointerEventData data, ExecuteEvents.EventFunction<T> pointerEvent) where T : IEventSystemHandler
        {
            // Only the hitCount entries returned by this call are visited.
            int hitCount = raycaster.Raycast(data, this.results);
            for (int i = 0; i < hitCount; i++)
            {
                ExecuteEvents.Execute(this.results[i].gameObject, data, pointerEvent);
            }
        }

        private Vector3 ToWorldPos(Vector2 screenPos)
        {
            return cam.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, 0));
        }

        public static void ExecutePointerClick(IPointerClickHandler handler, BaseEventData data)
        {
            // ValidateEventData casts the generic event data back to PointerEventData for the
            // handler.
            handler.OnPointerClick(ExecuteEvents.ValidateEventData<PointerEventData>(data));
        }
    }
}
