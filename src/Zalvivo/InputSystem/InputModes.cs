/*
 * Routes Unity pointer and drag events through a stack of input modes. InputModes registers itself
 * as a singleton in Awake. Init must then be called with the camera: it reads the raycaster,
 * resolves the layer indices and builds the mode lists, starting with the default and camera modes
 * active. An event whose raycast hit the UI layer is dropped; any other event is offered to the
 * active modes from newest to oldest until one returns false. Add and Remove move modes between
 * the inactive and active lists, and the newest active mode sets the raycaster's event mask.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using System.Collections.Generic;

using SollaVik;
using Zalvivo.Data;

namespace Zalvivo.InputSystem {

    // Our own version of an Input Event System with modes.
    public class InputMode {
        /// <summary>
        /// InputModes finds a mode by this value and takes the first match in a list.
        /// </summary>
        public GameContext Context { get; protected set; }
        
        public virtual void SwitchTo (PhysicsRaycaster raycaster) {}
        /// <summary>
        /// Each handler returns true to pass the event to the next older active mode and false to
        /// stop it there; these base versions stop it.
        /// </summary>
        public virtual bool OnPointerDown (PointerEventData data) { return false; }
        public virtual bool OnPointerUp (PointerEventData data) { return false; }
        public virtual bool OnPointerClick (PointerEventData data) { return false; }
        public virtual bool OnPointerExit (PointerEventData data) { return false; }
        public virtual bool OnBeginDrag (PointerEventData data) { return false; }
        public virtual bool OnDrag (PointerEventData data) { return false; }
        public virtual bool OnEndDrag (PointerEventData data) { return false; }
        public virtual bool OnScroll(PointerEventData data) { return false; }
        public virtual bool OnDrop (PointerEventData data) { return false; }

        protected bool CurrentGameObjectIsSelected (PointerEventData data) {
            return (data.pointerCurrentRaycast.gameObject == EventSystem.current.currentSelectedGameObject);
        }
    }

    public class InputModes : MonoBehaviour, IDragHandler, IPointerUpHandler, IBeginDragHandler,
        IPointerDownHandler, IPointerClickHandler, IScrollHandler, IDropHandler, IPointerExitHandler, IEndDragHandler {
        public static InputModes Instance { get {return self;} }
        /// <summary>
        /// Assigned in Awake; Instance and IgnoreClick read it, so both work only after this
        /// component has awoken.
        /// </summary>
        static InputModes self;
        
        [HideInInspector]
        public bool ignoreClick = false;
        public bool autoSelectGameObjects = false;
        
        /// <summary>
        /// These hold layer indices from NameToLayer, not bit masks. Callers shift 1 by them to
        /// build masks and compare them directly with GameObject.layer.
        /// </summary>
        public LayerMask uiMask { get; private set; }
        public LayerMask groundMask { get; private set; }
        public LayerMask entitiesMask { get; private set; }
        public LayerMask cablesMask { get; private set; }
        public LayerMask defaultMask { get; private set; }
        public LayerMask buildMask { get; private set; }
        PhysicsRaycaster raycaster;

        public static bool IgnoreClick { get { return self.ignoreClick; } }
        public RaycastHit CurrentRaycastHit { get { return raycaster.CurrentRaycastHit; } }

        /// <summary>
        /// modes holds the inactive modes and activeModes the active ones in the order they were
        /// added. Add and Remove move a mode from one list to the other.
        /// </summary>
        List<InputMode> modes;
        List<InputMode> activeModes;
        Camera _camera;
        ModuleRefs modules;

        public Camera Camera { get { return _camera; } }
        public ModuleRefs Modules { get { return modules; } }
        public List<InputMode> ActiveModes { get { return activeModes; } }
        
        public void Init (Camera cam) {
            _camera = cam;
            raycaster = _camera.GetComponent<PhysicsRaycaster> ();
            uiMask = LayerMask.NameToLayer ("UI");
            groundMask = LayerMask.NameToLayer ("Ground");
            entitiesMask = LayerMask.NameToLayer ("Entities");
            cablesMask = LayerMask.NameToLayer ("Cables");
            defaultMask = LayerMask.NameToLayer ("Default");
            buildMask = LayerMask.NameToLayer ("Build");

            // Adding the camera mode after the default mode puts it higher in the stack, so it
            // sees each event before the default mode.
            modes = new List<InputMode> (3) {
                new DefaultInputMode (),
                new CameraInputMode ()};
            activeModes = new List<InputMode> (3);
            Add (GameContext.DEFAULT);
            Add (GameContext.CAMERA_CONTROL);

            Messenger.AddListener<NLevelManagerSetupComplete> (OnLevelManagerSetupComplete);
        }
        
        void Awake () {
            self = this;
        }

        void OnLevelManagerSetupComplete (NLevelManagerSetupComplete msg) {
            this.modules = msg.modules;
        }
        
        public void Add (GameContext context) {
            int index = GetMode (modes, context);
            // Does nothing if the context is not among the inactive modes, including when it is
            // already active.
            if (index < 0) return;
            
            InputMode mode = modes [index];
            modes.RemoveAt (index);
            
            activeModes.Add (mode);
            mode.SwitchTo (raycaster);
        }

        public void Remove (GameContext context) {
            int index = GetMode (activeModes, context);
            if (index < 0) return;
            
            InputMode mode = activeModes [index];
            activeModes.RemoveAt (index);
            
            modes.Add (mode);
            // Restores the raycaster mask of whichever mode is now newest.
            activeModes [activeModes.Count-1].SwitchTo (raycaster);
        }

        public void OnPointerDown (PointerEventData data) {
            ProcessInput (data, (im)=>{return im.OnPointerDown;});
        }
        
        public void OnPointerUp (PointerEventData data) {
            ProcessInput (data, (im)=>{return im.OnPointerUp;});
        }
        
        public void OnPointerClick (PointerEventData data) {
            ProcessInput (data, (im)=>{return im.OnPointerClick;});
        }

        public void OnPointerExit (PointerEventData data) {
            ProcessInput (data, (im)=>{return im.OnPointerExit;});
        }

        public void OnBeginDrag (PointerEventData data) {
            ProcessInput (data, (im)=>{return im.OnBeginDrag;});
        }

        public void OnDrag (PointerEventData data) {
            ProcessInput (data, (im)=>{return im.OnDrag;});
        }

        public void OnEndDrag (PointerEventData data) {
            ProcessInput (data, (im)=>{return im.OnEndDrag;});
        }

        public void OnDrop (PointerEventData data) {
            ProcessInput (data, (im)=>{return im.OnDrop;});
        }
        
        public void OnScroll (PointerEventData data) {
            ProcessInput (data, (im)=>{return im.OnScroll;});
        }
        
        /// <summary>
        /// fn selects the matching handler of a mode, such as im.OnDrag, as a predicate. Suppose
        /// the default and camera modes are active and a build mode was added later. A press goes
        /// to the build mode first, which returns false, so the camera and default modes never see
        /// it.
        /// </summary>
        void ProcessInput (PointerEventData data, Func<InputMode, Predicate<PointerEventData>> fn) {
            if (HitUI (data)) {
                return;
            }
            for (int i=activeModes.Count-1; i>=0; i--) {               
                if (!fn.Invoke (activeModes [i]) (data)) {
                    return;
                }
            }
        }

        int GetMode (List<InputMode> list, GameContext context) {
            for (int i=0; i<list.Count; i++) {
                if (list[i].Context == context) return i;
            }
            return -1;
        }

        bool HitUI (PointerEventData data) {
            if (data.pointerCurrentRaycast.gameObject == null) {
                return false;
            }
            // Compares the hit object's layer index with the UI layer index; a raycast with no hit
            // object does not count as UI.
            return (data.pointerCurrentRaycast.gameObject.layer == uiMask);
        }
    }
}
