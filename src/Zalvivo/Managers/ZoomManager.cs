/*
 * Tracks the camera zoom level and, in DETAIL zoom, which consumer entity lies nearest the
 * camera's focus point, broadcasting changes through Messenger. The constructor only subscribes to
 * NSetupComplete; that handler takes the touch camera's transforms, fills the zoom threshold
 * table, subscribes to zoom and position changes and dispatches the starting level. Each zoom
 * change stores the raw zoom, dispatches NZoomLevelChange when the level differs, re-picks the
 * focused entity and moves the audio listener; each camera move only re-picks. Both event objects
 * are reused across dispatches, so listeners receive the same instance each time.
 */
using UnityEngine;
using System.Collections.Generic;
using SollaVik;
using Zalvivo.Data;
using Zalvivo.Interfaces;

namespace Zalvivo.Managers {

    public class ZoomManager {

        /// <summary>
        /// Centre of the entity search sphere; null until OnSetupComplete runs.
        /// </summary>
        private Transform focusPoint;
        /// <summary>
        /// Parent of the audio listener, moved along the line from camera to anchor by
        /// PositionAudioListener.
        /// </summary>
        private Transform audioListener;
        /// <summary>
        /// Parent of the touch camera; the end of the audio listener interpolation reached at zoom
        /// 1.
        /// </summary>
        private Transform anchor;
        private Transform camera;

        /// <summary>
        /// Set and cleared together with focusedCollider in GetFocusedEntity; the collider is what
        /// change detection compares.
        /// </summary>
        private IGameEntityBehaviour focusedEntity;
        private Collider focusedCollider;

        /// <summary>
        /// Last raw zoom from NCameraZoomChange, read by PositionAudioListener,
        /// findCurrentZoomLevel and GetZoomValue(NONE).
        /// </summary>
        private float zoom;
        private float focusSphereRadius = 0.55f;
        /// <summary>
        /// Subtracted from the current focus's distance so a newcomer must be more than 0.2 closer
        /// to take over, which keeps focus from flipping between near-equal entities.
        /// </summary>
        private float focusedDistanceSubtraction = 0.2f;
        /// <summary>
        /// Starts at OVERVIEW, which is the level OnSetupComplete dispatches first.
        /// </summary>
        private CameraZoomLevel zoomLevel = CameraZoomLevel.OVERVIEW;

        /// <summary>
        /// Level thresholds filled in OnSetupComplete; the lookups below depend on entries being in
        /// ascending order.
        /// </summary>
        private List<KeyValuePair<CameraZoomLevel, float>> zoomLevelValues = new List<KeyValuePair<CameraZoomLevel, float>>();

        // ============================================================================================================
        // EVENTS
        // ============================================================================================================

        private NFocusedEntityChanged entityFocusChangeEvent = new NFocusedEntityChanged();
        /// <summary>
        /// Reused for every level change; its zoomLevel is overwritten before each Dispatch, as is
        /// the entity of the focus event above.
        /// </summary>
        private NZoomLevelChange zoomLevelChangeEvent = new NZoomLevelChange();


        // ============================================================================================================
        // GETTERS
        // ============================================================================================================

        public IGameEntityBehaviour FocusedEntity {
            get { return focusedEntity; }
        }

        public CameraZoomLevel ZoomLevel {
            get { return zoomLevel; }
        }

        // ============================================================================================================
        // SETUP
        // ============================================================================================================

        public ZoomManager() {

            // Until setup completes this is the only subscription, so zoom and move messages
            // arriving earlier are not handled here while the transforms are still null.
            Messenger.AddListener<NSetupComplete>(OnSetupComplete);
        }

        private void OnSetupComplete(NSetupComplete msg) {

            // set references
            audioListener = msg.modules.mobileTouchCamera.audioListener.transform.parent;
            // The camera's parent serves as anchor; a missing anchor or listener is logged as an
            // error but setup carries on.
            anchor = msg.modules.mobileTouchCamera.transform.parent;
            camera = msg.modules.mobileTouchCamera.transform;
            focusPoint = msg.modules.mobileTouchCamera.focusPoint;

            if (anchor == null)
                D.Err("Missing anchor transform");
            if (audioListener == null)
                D.Err("Missing audiolistener");

            // Set zoom level values
            zoomLevelValues.Add(new KeyValuePair<CameraZoomLevel, float>(CameraZoomLevel.OVERVIEW, 0f));
            // Thresholds are OVERVIEW from 0, NORMAL from 0.4 and DETAIL from 0.8, added in
            // ascending order.
            zoomLevelValues.Add(new KeyValuePair<CameraZoomLevel, float>(CameraZoomLevel.NORMAL, 0.4f));
            zoomLevelValues.Add(new KeyValuePair<CameraZoomLevel, float>(CameraZoomLevel.DETAIL, 0.8f));

            // add listeners
            Messenger.AddListener<NCameraZoomChange>(OnCameraZoomed);
            // Subscribed only after the transforms are assigned, so the handlers can use them.
            Messenger.AddListener<NCameraPositionChange>(OnCameraMoved);

            // dispatch inital zoom level
            zoomLevelChangeEvent.zoomLevel = zoomLevel;
            // Announces the initial OVERVIEW level so listeners start in sync before any zoom
            // message.
            Messenger.Dispatch(zoomLevelChangeEvent);
        }

        // ============================================================================================================
        // FUNCTIONS
        // ============================================================================================================

        private void GetFocusedEntity() {

            // get the entity closest to the focus point if we are in detail mode
            if (zoomLevel == CameraZoomLevel.DETAIL) {

                // Candidate for the new focus; stays null when no collider qualifies.
                Collider newMatch = null;

                // find nearby entities
                Collider[] overlap = Physics.OverlapSphere(focusPoint.position, focusSphereRadius, 1 << LayerMask.NameToLayer("Entities"), QueryTriggerInteraction.Ignore);

                // The sphere query covers the Entities layer only and ignores trigger colliders;
                // an empty result leaves newMatch null.
                if (overlap.Length > 0) {

                    Collider smallest = null;
                    float smallestDist = Mathf.Infinity;

                    foreach (Collider col in overlap) {

                        // make sure the entity is a consumer
                        IGameEntityBehaviour entity = col.GetComponent<IGameEntityBehaviour>();
                        // Skips colliders without an IGameEntityBehaviour and entities whose base
                        // type is not CONSUMER.
                        if (entity == null || entity.Data.Type.GetBaseType() != EntityType.CONSUMER) continue;

                        //select the first match as the one till smaller one is found
                        if (smallest == null)
                            smallest = col;

                        // find closest
                        float dist = Vector3.Distance(focusPoint.position, col.bounds.center);
                        // Example: the current focus at distance 0.30 counts as 0.10, so a
                        // newcomer at 0.15 loses and one at 0.05 wins.
                        if (col == focusedCollider) dist -= focusedDistanceSubtraction; // add a little distance to ensure new entities are not accidentally picked
                        if (dist < smallestDist) {
                            smallest = col;
                            smallestDist = dist;
                        }
                    }

                    // smallest is null only when every overlapping collider was filtered out.
                    if (smallest != null) newMatch = smallest;

                } else {

                    newMatch = null;
                }

                // check if new match
                if (newMatch != focusedCollider) {

                    // if new target found, send event
                    if (newMatch != null) {

                        // A dispatch happens only when the collider differs, so repeated calls
                        // with the same nearest consumer send nothing.
                        focusedCollider = newMatch;
                        // The entity is looked up from the winning collider and written to both
                        // the field and the reused event.
                        entityFocusChangeEvent.entity = focusedEntity = focusedCollider.GetComponent<IGameEntityBehaviour>();
                    } else {

                        focusedCollider = null;
                        entityFocusChangeEvent.entity = focusedEntity = null;
                    }

                    // Fires both when focus is gained and when it is lost; on loss the event's
                    // entity is null.
                    Messenger.Dispatch(entityFocusChangeEvent);
                }

            } else {

                // Outside DETAIL any focus is dropped with a single dispatch, and only if
                // something was focused.
                if (focusedEntity != null) {
                    focusedCollider = null;
                    entityFocusChangeEvent.entity = focusedEntity = null;
                    Messenger.Dispatch(entityFocusChangeEvent);
                }

            }
        }

        /// <summary>
        /// The level is updated before GetFocusedEntity runs, so zooming out of DETAIL clears the
        /// focus in the same call.
        /// </summary>
        private void OnCameraZoomed(NCameraZoomChange msg) {

            zoom = msg.cameraZoom;

            // dispatch zoom level change
            if (zoomLevel != msg.cameraZoomLevel) {

                zoomLevel = msg.cameraZoomLevel;
                zoomLevelChangeEvent.zoomLevel = zoomLevel;
                Messenger.Dispatch(zoomLevelChangeEvent);
            }

            GetFocusedEntity();

            // position audio listener
            PositionAudioListener();
        }

        /// <summary>
        /// Places the listener on the camera-to-anchor line by zoom fraction: zoom 0 puts it at the
        /// camera, 0.4 is 40% toward the anchor, 1 at the anchor; Lerp clamps values outside 0..1.
        /// </summary>
        private void PositionAudioListener() {
            audioListener.position = Vector3.Lerp(camera.position, anchor.position, zoom);
        }

        /// <summary>
        /// A move does not change zoom, so only the focus is re-evaluated.
        /// </summary>
        private void OnCameraMoved(NCameraPositionChange msg) {

            GetFocusedEntity();
        }

        /// <summary>
        /// Maps the stored zoom to the highest level whose threshold it has reached; below the
        /// first threshold gives the first level, above the last gives the last. Example: 0.5
        /// passes OVERVIEW 0 and NORMAL 0.4, breaks at DETAIL 0.8 and yields NORMAL. Needs the
        /// table filled by setup, since the first index access throws ArgumentOutOfRangeException
        /// on an empty list.
        /// </summary>
        private CameraZoomLevel findCurrentZoomLevel() {

            if (zoom < zoomLevelValues[0].Value) {
                return zoomLevelValues[0].Key;
            } else if (zoom > zoomLevelValues[zoomLevelValues.Count - 1].Value) {
                return zoomLevelValues[zoomLevelValues.Count - 1].Key;
            } else {

                // NONE marks that no entry has been taken yet; the first entry is then taken, so a
                // non-empty table never yields NONE.
                CameraZoomLevel levelResult = CameraZoomLevel.NONE;

                foreach (KeyValuePair<CameraZoomLevel, float> level in zoomLevelValues) {

                    if (levelResult == CameraZoomLevel.NONE)
                        levelResult = level.Key;

                    if (zoom < level.Value) {
                        break;
                    }

                    levelResult = level.Key;
                }

                return levelResult;
            }
        }

        /// <summary>
        /// Returns a level's threshold, or the current raw zoom for NONE; a level not in the table,
        /// or any level before setup, gives 0. The parameter hides the zoomLevel field, so the
        /// comparisons use the argument. Example: NORMAL gives 0.4.
        /// </summary>
        public float GetZoomValue(CameraZoomLevel zoomLevel) {

            if (zoomLevel == CameraZoomLevel.NONE) return zoom;

            foreach (KeyValuePair<CameraZoomLevel, float> value in zoomLevelValues) {
                if (value.Key == zoomLevel)
                    return value.Value;
            }

            return 0f;
        }

        /// <summary>
        /// Scans every threshold and keeps the last one the factor reaches, with 0.001 tolerance:
        /// 0.3995 counts as NORMAL, 0.39 stays OVERVIEW, 0.85 gives DETAIL. Negative factors, or
        /// any call before setup, return OVERVIEW.
        /// </summary>
        public CameraZoomLevel GetZoomLevel(float zoomFactor) {

            CameraZoomLevel zoomLevel = CameraZoomLevel.OVERVIEW;

            foreach (KeyValuePair<CameraZoomLevel, float> value in zoomLevelValues) {

                if (zoomFactor + 0.001f >= value.Value) zoomLevel = value.Key;
            }

            return zoomLevel;
        }
    }
}
