/*
 * Drives a touch-controlled camera rig: drag and pinch events from the TouchInputController set a
 * clamped target position, and Update eases the anchor transform toward it each frame while
 * animating zoom between a start and an end value. Zoom is mapped to a 0..1 factor where 1 is the
 * closest zoom (camZoomMin), and the zoom manager of the loaded level turns that factor into named
 * zoom levels. Update does nothing until a level has loaded, because modules only arrives with
 * that message. When a drag stops, the averaged recent movement becomes a scroll velocity that
 * FixedUpdate decays. Position and zoom changes are broadcast through Messenger.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Zalvivo;
using Zalvivo.Data;
using Zalvivo.Interfaces;
using Zalvivo.Helpers;
using SollaVik;

namespace SyvoTra {
	/// <summary>
	/// Awake fetches the TouchInputController with GetComponent, and Start subscribes to its
	/// events, so the component must sit on the same GameObject.
	/// </summary>
	[RequireComponent(typeof(TouchInputController))]
	public class MobileTouchCamera : MonoBehaviourWrapped {
			
		#region variables as seen in Inspector

		/// <summary>
		/// Zoom limits are in orthographic-size units or field-of-view degrees, depending on the
		/// camera.
		/// </summary>
		[SerializeField] float camZoomMin = 4.0f;
		[SerializeField] float camZoomMax = 12.0f;
		/// <summary>
		/// A pinch may exceed the zoom limits by this margin; once no gesture is active, Update
		/// springs the zoom back inside them.
		/// </summary>
		[SerializeField] float camOverzoomMargin = 1.0f;
		
		/// <summary>
		/// Its radius, scaled by boundsZoomModifier, is the largest horizontal distance of the
		/// anchor from the origin of its parent's space.
		/// </summary>
		public Zalvivo.Helpers.CameraBounds bounds;

		/// <summary>
		/// This is the fraction of the remaining distance covered per second; at 60 fps, 5 × 1/60 ≈
		/// 0.083 of the gap is closed each frame.
		/// </summary>
		[SerializeField] float camFollowFactor = 5.0f;
		/// <summary>
		/// A zoom animation takes this many seconds to go from its start value to its end value.
		/// </summary>
		[SerializeField] float camZoomSpeed = 3.0f;
		/// <summary>
		/// This is the deceleration applied to the momentum velocity in FixedUpdate, in units per
		/// second squared.
		/// </summary>
		[SerializeField] float autoScrollDamp = 300.0f;

		/// <summary>
		/// While set, drag and pinch starts and clicks are ignored, drag updates clear the momentum
		/// history and pinch updates end the pinch. Level loading resets it.
		/// </summary>
		public bool LockedFromUserInput = false;

		public AudioListener audioListener;
		
		/// <summary>
		/// The reference plane that screen rays are intersected with when dragging and pinching.
		/// </summary>
		/// <value>The reference plane.</value>
		public Plane RefPlane = new Plane(new Vector3(0.0f, 1.0f, 0.0f), 0.0f);


		#endregion

		#region public properties

		public Camera Cam {get; private set;}

		public float CamZoomMin { set { camZoomMin = value; } }

		public float CamZoomMax { set { camZoomMax = value; } }

		public float CamOverzoomMargin { set { camOverzoomMargin = value; } }

		public bool IsPinching {get; private set;}
		
		public bool IsDragging { get; private set; }

		/// <summary>
		/// The camera is moved through this transform's localPosition, not through the camera's own
		/// transform. Awake falls back to the parent transform.
		/// </summary>
		public Transform anchor { get; private set; }

		/// <summary>
		/// If the camera is orthographic, it returns the orthographic size,
		/// otherwise it returns the field of view. It is used for zooming.
		/// If you want to set the zoom level, you may either set this property,
		/// or select the camera and modify the values in the editor. 
		/// </summary>
		/// <value>The camera zoom value.</value>
		public float CamZoom {
			get { return Cam.orthographic ? Cam.orthographicSize : Cam.fieldOfView; }
			// Every set dispatches a zoom event, so an animated zoom broadcasts once per frame.
			set {
				if( Cam.orthographic ) {
					Cam.orthographicSize = value;
				} else {
					Cam.fieldOfView = value;
				}
				DispatchZoomEvent();
			}
		}

		/// <summary>
		/// History of the latest camera move velocities, used to compute the drag momentum.
		/// </summary>
		/// <value>The recorded move velocities.</value>
		List<Vector3> DragCameraMoveVector {
			get;
			set;
		}

		#endregion

		#region protected properties

		/// <summary>
		/// This is the number of per-frame velocity samples kept for momentum; the oldest sample is
		/// dropped first.
		/// </summary>
		private const int momentumSamplesCount = 5;
		private const float zoomBackSpringFactor = 20.0f;
		private Vector3 dragStartCamPos = Vector3.zero;
		private Vector3 cameraScrollVelocity = Vector3.zero;
		private Vector3 pinchCenterStart = Vector3.zero;
		private float pinchStartCamZoomSize = 0.0f;
		private Vector3 pinchStartCamPos = Vector3.zero;
		private Vector3 pinchStartIntersectionCenter = Vector3.zero;
		/// <summary>
		/// This caps the momentum speed after a drag stops.
		/// </summary>
		private const float autoScrollVelocityMax = 60.0f;
		private Vector3 pinchFocusUpdatePos = Vector3.zero;

		private TouchInputController touchInputController;

		/// <summary>
		/// Holds the real time of the last drag stop, from which FixedUpdate ramps up the
		/// deceleration.
		/// </summary>
		private float timeRealDragStop;
		private bool isStarted;
		private float zoomLevelEnd;
		private float zoomLevelStart;
		/// <summary>
		/// A value of 0 means no zoom animation is running.
		/// </summary>
		private float zoomLevelTime;
		/// <summary>
		/// Set by OnDragSceneObject and cleared on finger up; while it is true, drags do not move
		/// the camera.
		/// </summary>
		bool isDraggingSceneObject = false;
		/// <summary>
		/// Holds the entity last focused by a double click; double-clicking it again zooms back
		/// out.
		/// </summary>
		IGameEntityBehaviour focusEntity;
		ModuleRefs modules;
		CameraZoomLevel curZoomLevel;
		NCameraZoomChange zoomEvent = new NCameraZoomChange();
		NCameraPositionChange positionEvent = new NCameraPositionChange();
		/// <summary>
		/// True during a drag at DETAIL zoom; Update then keeps focusPoint following the anchor.
		/// </summary>
		bool updateFocusPoint;
		bool active = false;
		Vector3 targetPositionClamped = Vector3.zero;
		/// <summary>
		/// Evaluates to (-1, 0, 1). It is added to focus targets for consumers and cables and
		/// subtracted when focusPoint is derived from the anchor.
		/// </summary>
		Vector3 focusPointOffset = (Vector3.left + Vector3.forward) / 2 * 2;

		public Transform focusPoint;
		#endregion

		public void Awake() {

			// Cam must be assigned before DispatchZoomEvent below, which reads CamZoom.
			Cam = GetComponentInChildren<Camera>();
			
			if( anchor == null ) {
				anchor = transform.parent;
			}

			touchInputController = GetComponent<TouchInputController>();

			dragStartCamPos = Vector3.zero;
			cameraScrollVelocity = Vector3.zero;
			timeRealDragStop = 0;
			pinchCenterStart = Vector3.zero;
			pinchStartCamZoomSize = 0;
			pinchStartCamPos = Vector3.zero;


			// The list must exist before Update or any drag handler adds samples to it.
			DragCameraMoveVector = new List<Vector3>();

			
			DispatchZoomEvent();
		}
		
		public void Start() {
				
			touchInputController.OnInputClick += InputControllerOnInputClick;
			touchInputController.OnDragStart += InputControllerOnDragStart;
			touchInputController.OnDragUpdate += InputControllerOnDragUpdate;
			touchInputController.OnDragStop += InputControllerOnDragStop;
			touchInputController.OnFingerDown += InputControllerOnFingerDown;
			touchInputController.OnFingerUp += InputControllerOnFingerUp;
			touchInputController.OnPinchStart += InputControllerOnPinchStart;
			touchInputController.OnPinchUpdate += InputControllerOnPinchUpdate;
			touchInputController.OnPinchStop += InputControllerOnPinchStop;
			Messenger.AddListener<NPointerDoubleClick>(OnDoubleClick);
			Messenger.AddListener<NLevelLoading>(OnLevelLoading);
			Messenger.AddListener<NLevelLoaded>(OnLevelLoaded);
			Messenger.AddListener<CZoomToCoord>(OnZoomToCoord);
			Messenger.AddListener<NLevelBeforeUnloading>(OnLevelBeforeUnloading);

			// OnDestroy only unsubscribes when Start has run, because the subscriptions were made
			// only then.
			isStarted = true;
		}
		
		public void OnDestroy() {

			if(isStarted) {
				touchInputController.OnInputClick -= InputControllerOnInputClick;
				touchInputController.OnDragStart -= InputControllerOnDragStart;
				touchInputController.OnDragUpdate -= InputControllerOnDragUpdate;
				touchInputController.OnDragStop -= InputControllerOnDragStop;
				touchInputController.OnFingerDown -= InputControllerOnFingerDown;
				touchInputController.OnFingerUp -= InputControllerOnFingerUp;
				touchInputController.OnPinchStart -= InputControllerOnPinchStart;
				touchInputController.OnPinchUpdate -= InputControllerOnPinchUpdate;
				touchInputController.OnPinchStop -= InputControllerOnPinchStop;
				Messenger.RemoveListener<NPointerDoubleClick>(OnDoubleClick);
				Messenger.RemoveListener<NLevelLoading>(OnLevelLoading);
				Messenger.RemoveListener<NLevelLoaded>(OnLevelLoaded);
				Messenger.RemoveListener<NLevelBeforeUnloading>(OnLevelBeforeUnloading);
				Messenger.RemoveListener<CZoomToCoord>(OnZoomToCoord);
			}
		}

		/// <summary>
		/// A position event is dispatched only when the position actually changes, and the same
		/// event object is reused each time.
		/// </summary>
		void SetPos(Vector3 pos){
			if(anchor.localPosition != pos){
				anchor.localPosition = pos;
				positionEvent.cameraPosition = pos;
				Messenger.Dispatch(positionEvent);
			}
		}
		Vector3 GetPos(){
			return anchor.localPosition;
		}

		void DispatchZoomEvent(){
			zoomEvent.cameraZoom = ZoomToFactor();
			zoomEvent.cameraZoomLevel = curZoomLevel;
			Messenger.Dispatch(zoomEvent);
		}

		/// <summary>
		/// For a range of 4..12 and CamZoom 6, the factor is 0.25 and the method returns 0.75.
		/// Overzoom is clamped, so it reads as 0 or 1.
		/// </summary>
		public float ZoomToFactor(){
			float factor = (CamZoom - camZoomMin) / (camZoomMax-camZoomMin);
			return 1 - Mathf.Clamp01(factor);
		}

		/// <summary>
		/// This is the inverse of ZoomToFactor: a factor of 0.2 becomes 1 - 0.2 = 0.8, giving 8 ×
		/// 0.8 + 4 = 10.4 for a range of 4..12.
		/// </summary>
		float FactorToZoom(float factor){
			factor = 1-Mathf.Clamp01(factor);
			return ((camZoomMax - camZoomMin) * factor) + camZoomMin;
			
		}

		/// <summary>
		/// Converts the grid coordinate into the anchor's parent space, shifts it for consumers and
		/// cables, then sets the clamped target and starts a zoom animation. modules must already
		/// be set by a level load.
		/// </summary>
		void OnZoomToCoord(CZoomToCoord msg){
			Vector3 pos = Vector3.zero;
			modules.level.Grid.ConvertRealCoordToWorldSpace(msg.coord.x, msg.coord.y, ref pos);
			pos -= anchor.parent.position;
			ICircuitEntityBehaviour entity;
			if(modules.entities.GetEntityAt(msg.coord, out entity)){
				if(entity.Data.Type.GetBaseType() == EntityType.CONSUMER || entity.Data.Type.GetBaseType() == EntityType.CABLE){
					pos = pos + focusPointOffset;
				}
			}
			SetTargetPosition(GetClampToBoundaries(pos));
			Zoom(FactorToZoom(modules.zoomManager.GetZoomValue(msg.zoomLevel)));
		}

		public void OnDoubleClick(NPointerDoubleClick msg){

			Vector3 worldPos = msg.pointerData.pointerCurrentRaycast.worldPosition;
			modules.level.Grid.SnapWorldSpaceToGrid(worldPos.x, worldPos.z, ref worldPos);
			worldPos -= anchor.parent.position;
			// The comparison relies on the enum order. Without an entity, the double click toggles
			// between DETAIL and OVERVIEW.
			CameraZoomLevel zoomLvl = curZoomLevel < CameraZoomLevel.DETAIL ? CameraZoomLevel.DETAIL : CameraZoomLevel.OVERVIEW;

			// focusPoint receives the snapped position before any consumer or cable offset is
			// applied.
			focusPoint.position = worldPos;
			if(msg.entity != null){
				// Double-clicking the same entity again zooms out and clears the focus; a
				// different entity is focused at DETAIL zoom.
				if(msg.entity == focusEntity){
					zoomLvl = CameraZoomLevel.OVERVIEW;
					focusEntity = null;
				} else {
					zoomLvl = CameraZoomLevel.DETAIL;
					focusEntity = msg.entity;
					if(msg.entity.Data.Type.GetBaseType() == EntityType.CONSUMER || msg.entity.Data.Type.GetBaseType() == EntityType.CABLE){
						worldPos = worldPos + focusPointOffset;
					}
				}
			}
			
			
			SetTargetPosition(GetClampToBoundaries(worldPos));
			
			Zoom(FactorToZoom(modules.zoomManager.GetZoomValue(zoomLvl)));
		}

		void OnLevelLoaded(NLevelLoaded msg){
			modules = msg.levelManager.Modules;
			targetPositionClamped = Vector3.zero;
			// Update stays idle until this point, since it needs modules.zoomManager.
			active = true;
		}

		void OnLevelBeforeUnloading(NLevelBeforeUnloading msg){
			active = false;
		}

		void OnLevelLoading(NLevelLoading msg){
			CamZoom = FactorToZoom(0.2f);
			// The zoom is set directly and Zoom then starts an animation whose start equals its
			// end, so Update finishes it at once without any visible zoom.
			Zoom(CamZoom);
			targetPositionClamped = Vector3.zero;
			// The position is reset immediately rather than eased through the target.
			SetPos(targetPositionClamped);
			LockedFromUserInput = false;
		}
		
		public Vector3 GetIntersectionPoint(Ray ray) {
			float enter;
			bool success = RefPlane.Raycast(ray, out enter);
			if (!success) {
				D.Err("Failed to compute intersection between camera ray and reference plane. Make sure the camera Axes are set up correctly.");
			}
			// When Raycast fails, an error is logged and a point is still returned from whatever
			// enter value Raycast produced.
			return ray.origin + ray.direction * enter;
		}

		/// <summary>
		/// For calling this method, make sure that the ray and the reference plane are not parallel to each other.
		/// This method does not even ensure that they are not parallel, so use with care.
		/// </summary>
		/// <returns>The intersection point unsafe.</returns>
		/// <param name="ray">Ray.</param>
		public Vector3 GetIntersectionPointUnsafe(Ray ray) {

			// The denominator reduces to Dot(normal, direction). The numerator takes Vector3.zero
			// as the point on the plane, so the solution lies on the plane through the origin with
			// RefPlane's normal.
			float denominator = Vector3.Dot (RefPlane.normal, (ray.origin + ray.direction) - ray.origin);
			float numerator = Vector3.Dot (RefPlane.normal, Vector3.zero - ray.origin);
			float lenRayDir = numerator / denominator;

			return ray.origin + ray.direction * lenRayDir;
		}

		void UpdatePosition(float deltaTime){ 
			Vector3 lastPos = GetPos();
			// Eases toward the target first; the velocity sample is previous minus current
			// position, which is the negative of the movement.
			SetPos(Vector3.Lerp( GetPos(), targetPositionClamped, Mathf.Clamp01(Time.deltaTime * camFollowFactor) ));

			DragCameraMoveVector.Add((lastPos-GetPos()) / Time.deltaTime);
			if(DragCameraMoveVector.Count > momentumSamplesCount){
				DragCameraMoveVector.RemoveAt(0);
			}

			// The Vector3-to-Vector2 conversion keeps x and y, and y holds the z component that
			// GetVelocityFromMoveHistory moved there. Negating the sampled velocity makes the
			// momentum continue in the direction of the drag.
			Vector2 moveVector = cameraScrollVelocity * deltaTime;
			moveVector = -moveVector;

			Vector3 pos = GetPos();
			pos.x += moveVector.x;
			pos.z += moveVector.y;

			SetPos(GetClampToBoundaries(pos));
		}

		void SetTargetPosition(Vector3 newPositionClamped){
			targetPositionClamped = newPositionClamped;
		}

		float boundsZoomModifier {
			// This ranges from boundsZoomScale at the farthest zoom to 1 at the closest; with 0.7
			// and a factor of 0.5 it gives 0.85.
			get { return boundsZoomScale + (ZoomToFactor() * (1.0f-boundsZoomScale)); }
		}
		public float boundsZoomScale = 0.7f;
		/// <summary>
		/// Clamps the horizontal distance from the origin while keeping the direction and y. With a
		/// radius of 10 and a modifier of 0.85, the point (10, 0, 0) becomes (8.5, 0, 0).
		/// </summary>
		public Vector3 GetClampToBoundaries(Vector3 newPosition){
			
			float x = newPosition.x;
			float z = newPosition.z;
			float magnitude = Mathf.Clamp(Mathf.Sqrt(x*x+z*z), 0, bounds.radius * boundsZoomModifier);
			float angle = Mathf.Atan2(z, x);
			newPosition.x = (Mathf.Cos(angle) * magnitude);
			newPosition.z = (Mathf.Sin(angle) * magnitude);
			return newPosition;
		}

		/// <summary>
		/// This only starts an animation from the current zoom; Update applies it over the
		/// following frames.
		/// </summary>
		void Zoom(float value){
			zoomLevelStart = CamZoom;
			zoomLevelEnd = value;
			zoomLevelTime = Time.time;
		}

		public void Update(){
			if(!active) return;
			if(zoomLevelTime != 0){
				float timeDelta = Time.time - zoomLevelTime;
				if(Mathf.Abs(CamZoom-zoomLevelEnd) > 0.001f){
					// Mathf.Lerp clamps t, so the zoom reaches its end after camZoomSpeed seconds;
					// the next frame then snaps it and stops the animation.
					CamZoom = Mathf.Lerp(zoomLevelStart, zoomLevelEnd, timeDelta / camZoomSpeed);
				} else {
					CamZoom = zoomLevelEnd;
					zoomLevelTime = 0;
				}
				// The zoom level is only recomputed while an animation runs.
				curZoomLevel = modules.zoomManager.GetZoomLevel(ZoomToFactor());
			}

			if(updateFocusPoint){
				focusPoint.position = anchor.position - focusPointOffset;
			}

			UpdatePosition(Time.deltaTime);
			
			if(!IsPinching && !IsDragging) {
				
				// zoom constraints
				float correction = 0.0f;
				// Overzoom left behind by a pinch shows up as zoomLevelEnd outside the limits.
				// With an end of 12.8 and a max of 12 at 60 fps, 0.8 × 20/60 ≈ 0.267 is removed,
				// giving a new end of about 12.53.
				if( zoomLevelEnd > camZoomMax ) {
					correction = zoomLevelEnd - camZoomMax;
				}
				else if( zoomLevelEnd < camZoomMin ) {
					correction = zoomLevelEnd - camZoomMin;
				}
				if( !Mathf.Approximately(correction, 0.0f) ) {
					
					// since this is called every update, only apply a part of the correction
					float corrPerFrame = Mathf.Lerp(0.0f, correction, zoomBackSpringFactor * Time.deltaTime );

					// never correct by more than the full correction
					if(Mathf.Abs(corrPerFrame) > Mathf.Abs(correction) ) {
						corrPerFrame = correction;
					}

					Zoom(zoomLevelEnd - corrPerFrame);
				}
			}


		}

		public void FixedUpdate(){
			// if we have a drag momentum that has not yet stopped completely
			if( cameraScrollVelocity.sqrMagnitude > float.Epsilon ) {
				
				// we don't slow down the drag immediately, instead we do it after a small delay
				// this way, any quick stops are not counted as an "up-swipe" first and then slowed down
				float timeDelta = Time.realtimeSinceStartup - timeRealDragStop;
				// The deceleration ramps from zero to full over 0.5 s of real time after the drag
				// stops.
				float dragStopFactor = Mathf.Clamp01(timeDelta * 2.0f);

				// decelerate
				Vector3 acceleration = dragStopFactor * cameraScrollVelocity.normalized * autoScrollDamp * Time.fixedDeltaTime;
				// Stopping fully when one step would overshoot prevents the velocity from
				// reversing direction.
				if( acceleration.sqrMagnitude >= cameraScrollVelocity.sqrMagnitude ) {
					// full stop
					cameraScrollVelocity = Vector3.zero;
				}
				else {
					cameraScrollVelocity = cameraScrollVelocity - acceleration;
				}
			}
		}

		void InputControllerOnFingerDown(Vector3 pos) {
			// Touching the screen cancels any remaining momentum.
			cameraScrollVelocity = Vector3.zero;
		}

		void InputControllerOnFingerUp(){
			isDraggingSceneObject = false;
		}

		/// <summary>
		/// Returns the ground-plane movement between the two screen points, so the camera moves by
		/// world distance rather than pixels.
		/// </summary>
		Vector3 GetDragVector( Vector3 dragPosStart, Vector3 dragPosCurrent ) {

			// to make the camera stop exactly under our finger tip, ideally we use a linear invers interpolation
			// on the ray intersection of the drag start and end coordinates
			Vector3 p0 = GetIntersectionPoint(Cam.ScreenPointToRay(dragPosStart));
			Vector3 p1 = GetIntersectionPoint(Cam.ScreenPointToRay(dragPosCurrent));

			return p1-p0;
		}


		Vector3 GetVelocityFromMoveHistory() {
			Vector3 vel = Vector3.zero;
			
			if( DragCameraMoveVector.Count > 0 ) {
				
				// calculate mean value for velocity
				for( int i = 0; i < DragCameraMoveVector.Count; ++i ) {
					vel = vel + DragCameraMoveVector[i];
				}
				// An empty history yields zero velocity.
				vel = vel / DragCameraMoveVector.Count;
			}

			// for further work the z part is moved to the y part,
			// as the scroll velocity is applied as a 2D vector
			vel.y = vel.z;
			vel.z = 0.0f;

			return vel;
		}

		void InputControllerOnDragStart( Vector3 dragPosStart ) {
			if(LockedFromUserInput)return;
			
			if(!isDraggingSceneObject){
				
				cameraScrollVelocity = Vector3.zero;
				// Later drag updates place the target relative to this start position.
				dragStartCamPos = GetPos();
				IsDragging = true;
				DragCameraMoveVector.Clear();
			}
		}

		void InputControllerOnDragUpdate( Vector3 dragPosStart, Vector3 dragPosCurrent, Vector3 correctionOffset ) {
			if(LockedFromUserInput){
				DragCameraMoveVector.Clear();
				return;
			}
			
			// Any drag update clears the double-click focus, even while a scene object is being
			// dragged.
			focusEntity = null;
			if(!isDraggingSceneObject){
				if(curZoomLevel == CameraZoomLevel.DETAIL){
					updateFocusPoint = true;
				}
				Vector3 dragDiff = GetDragVector(dragPosStart, dragPosCurrent + correctionOffset);

				// Subtracting the drag vector keeps the ground point under the finger following
				// the finger.
				SetTargetPosition(GetClampToBoundaries(dragStartCamPos - dragDiff));
			}
		}

		void InputControllerOnDragStop( Vector3 dragStopPos, Vector3 dragFinalMomentum ) {
			updateFocusPoint = false;
			if(!isDraggingSceneObject){
				// The momentum is taken from the recorded per-frame movement history.
				cameraScrollVelocity = GetVelocityFromMoveHistory();

				// clamp the speed to the max
				if( cameraScrollVelocity.sqrMagnitude >= autoScrollVelocityMax * autoScrollVelocityMax ) {
					cameraScrollVelocity = cameraScrollVelocity.normalized * autoScrollVelocityMax;
				}

				// stop previous decelleration cycle
				timeRealDragStop = Time.realtimeSinceStartup;
				
				IsDragging = false;
				
				DragCameraMoveVector.Clear();
			}
		}


		void InputControllerOnPinchStart( Vector3 pinchCenter, float pinchDistance ) {
			if(LockedFromUserInput)return;
			pinchCenterStart = pinchCenter;
			// The zoom and position at the start of the pinch are the base that every pinch update
			// scales and offsets from.
			pinchStartCamZoomSize = CamZoom;
			pinchStartCamPos = GetPos();
			pinchStartIntersectionCenter = GetIntersectionPoint(Cam.ScreenPointToRay(pinchCenter));
			pinchFocusUpdatePos = Vector3.zero;
			IsPinching = true;
		}

		void InputControllerOnPinchUpdate( Vector3 pinchCenter, float pinchDistance, float pinchStartDistance ) {

			if(LockedFromUserInput){
				InputControllerOnPinchStop();
				return;
			}

			// zoom 
			float newCamSize = pinchStartCamZoomSize * ( pinchStartDistance / Mathf.Max(pinchDistance, 0.0001f) );
			newCamSize = Mathf.Clamp(newCamSize,camZoomMin - camOverzoomMargin, camZoomMax + camOverzoomMargin);

			// focus zoom. we need to keep the center of the pinch on the same screen position, otherwise it will feel weird
			// calc for starting point
			float deltaSize = CamZoom - newCamSize;
			CamZoom = newCamSize;
			// Zoom with the same value as CamZoom keeps Update's animation holding this zoom.
			Zoom(newCamSize);
			Vector3 p0 = GetIntersectionPoint( Cam.ScreenPointToRay(pinchCenterStart) );
			Vector3 p1 = GetIntersectionPoint( Cam.ScreenPointToRay(pinchCenter) );
			Vector3 dA = p1 - p0; // a = drag vector

			Vector3 screenCenter = new Vector3(Screen.width * 0.5f, Screen.height * 0.5f);
			Vector3 p2 = GetIntersectionPoint( Cam.ScreenPointToRay(screenCenter) );
			Vector3 dC = pinchStartIntersectionCenter - p2; // c = center vector

			float dAC = 1 / CamZoom * -deltaSize; // z-distance factor
			// Each update accumulates the start-center-to-screen-center vector, scaled by the
			// relative size change. Zooming in thus pulls the target toward the pinch point, and
			// zooming out pushes it away.
			pinchFocusUpdatePos += dC * dAC;

			SetTargetPosition(GetClampToBoundaries(pinchStartCamPos - dA - pinchFocusUpdatePos));
		}

		void InputControllerOnPinchStop() {
			IsPinching = false;
			DragCameraMoveVector.Clear();
		}

		void InputControllerOnInputClick(Vector3 clickPosition, bool isDoubleClick) {
			if(LockedFromUserInput)return;
			Ray ray = Cam.ScreenPointToRay(clickPosition);
			// The 3D and 2D picks run independently; each is invoked only when its event is
			// assigned and its ray hits something.
			if(OnPickItem != null){
				RaycastHit hit;
				if(Physics.Raycast(ray, out hit)){
					OnPickItem.Invoke(hit);
				}
			}

			if(OnPickItem2D != null){
				RaycastHit2D hit = Physics2D.Raycast(ray.origin, ray.direction);
				if(hit){
					OnPickItem2D.Invoke(hit);  
				}   
			}
		}

		/// <summary>
		/// Called from outside when a drag moves a scene object; it suppresses camera dragging
		/// until the finger lifts.
		/// </summary>
		public void OnDragSceneObject(){
			isDraggingSceneObject = true;
		}

		[SerializeField] private UnityEventWithRaycastHit OnPickItem;
		[SerializeField] private UnityEventWithRaycastHit2D OnPickItem2D;
	}
}
