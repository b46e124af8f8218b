/*
 * Runs a power plant. It binds a ProducerDefinition to a Current circuit element, passes
 * production changes to the messenger, and reports power and frequency for its circuit. Placed
 * records the production at placement and gathers the window renderers. After that, Update
 * switches all windows lit or dark together, but only on frames where production differs from the
 * recorded value. Start loads both window materials, and wire points and line slots use four slots
 * ordered north, east, south, west.
 */
using UnityEngine;
using System.Collections.Generic;
using Zalvivo.Interfaces;
using Zalvivo.Data;
using Zalvivo.Managers;
using Zalvivo.Sim.Elements;

namespace Zalvivo.Behaviours.Entities {
    [AddComponentMenu("Zalvivo/Entities/Power plant")]
    public class ProducerBehaviour : FullInspector.BaseBehavior, ICircuitEntityBehaviour, IGameEntityBehaviour, IProducer
    {

        #region ICircuitEntityBehaviour

        private Current currentSource;
        private ProducerDefinition _data = null;
        private Material _lightsOnMaterial;
        private Material _lightsOffMaterial;
        public bool _hasWindows;
        /// <summary>
        /// Holds the production that was last acted on by AdjustNumberOfLights. Comparing against
        /// it limits material swaps to frames where production has changed.
        /// </summary>
        public float _producerTension;
        private List<Renderer> _windowList = new List<Renderer>();
        /// <summary>
        /// One message object is reused by every dispatch. OnEnable binds its entity and
        /// NotifyProductionChanged refreshes its values.
        /// </summary>
        private NProductionChanged productionChanged = new NProductionChanged();

        [UnityEngine.HideInInspector]
        public ModuleRefs Modules { get; set; }

        IGameEntityDefinition IGameEntityBehaviour.Data { get { return Data; } }

		[FullInspector.ShowInInspector]
        public Zalvivo.Data.ProducerDefinition Data {
            get { return _data; }
            set {
                // Unhooks the previous definition before subscribing the new one, so only the
                // current definition triggers notifications. It also records this behaviour as
                // owner.
                if (_data != null) _data.OnProductionChanged -= NotifyProductionChanged;
                _data = value;
                _data.Owner = this;
                _data.OnProductionChanged += NotifyProductionChanged;
            }
        }

        private Transform _notificationAnchor = null;
        public Transform NotificationAnchor {
            get {
                if (_notificationAnchor == null) _notificationAnchor = transform.Find("IconPoint");
                return _notificationAnchor;
            }
        }

        public NotificationWindow Notification { get; set; }

        [UnityEngine.HideInInspector]
        public ValueTension ProductionTension { get; set; }

        public bool isConnected { get; set; }
        public bool isDisrupted { get; set; }

        ICircuitEntityDefinition ICircuitEntityBehaviour.Data { get { return Data; } }

        [FullInspector.ShowInInspector]
        CircuitElement ICircuitEntityBehaviour.CircuitElement { get { return CircuitElement; } }

        public Current CircuitElement { get { return currentSource; } set { currentSource = value; } }

        public List<ICircuitEntityBehaviour> Connections { get { return _connections; } }
        private List<ICircuitEntityBehaviour> _connections = new List<ICircuitEntityBehaviour>(4);

        /// <summary>
        /// A producer has several line slots, so this accessor only logs an error and returns null.
        /// Use Lines instead.
        /// </summary>
        public LineData Line { get { D.Err("Producers can only have more than one line use 'Lines' instead."); return null; } set { D.Err("Producers can only have more than one line use 'Lines' instead."); } }
        [SerializeField]
        private List<LineData> _lines = null;

        public List<LineData> Lines {
            get {
                // Created lazily with four null slots, one per compass direction.
                if (_lines == null)
                {
                    _lines = new List<LineData>();
                    for (var i = 0; i < 4; i++) _lines.Add(null);
                }
                return _lines;
            }
            set {
                _lines = value;
            }
        }

        public PowerVizItem vizItem { get; set; }

        private Transform _wireHolder = null;
        public Transform WireHolder {
            get {
                if (_wireHolder == null) _wireHolder = transform.Find("Powerlines");
                return _wireHolder;
            }
        }

        private Transform _audioHolder = null;
        public Transform AudioHolder {
            get {
                if (_audioHolder == null) _audioHolder = transform.Find("Audio");
                return _audioHolder;
            }
        }

        private List<Transform> _wirePoints = null;
        public List<Transform> WirePoints {
            get {
                // Filled once from the Powerlines children. The N, E, S and W points go to slots 0
                // to 3, other names are ignored, and absent points stay null. The Powerlines child
                // must exist.
                if (_wirePoints == null) {
                    _wirePoints = new List<Transform>();
                    for (var i = 0; i < 4; i++) _wirePoints.Add(null);
                    for (var i = 0; i < WireHolder.childCount; i++) {
                        Transform child = WireHolder.GetChild(i);
                        switch (child.name) {
                            case "Powerline_point_N" :
                                _wirePoints[0] = child;
                                break;
                            case "Powerline_point_E" :
                                _wirePoints[1] = child;
                                break;
                            case "Powerline_point_S" :
                                _wirePoints[2] = child;
                                break;
                            case "Powerline_point_W" :
                                _wirePoints[3] = child;
                                break;
                        }
                    }
                }
                return _wirePoints;
            }
        }

        private List<GameObject> _wires = new List<GameObject>();
        public List<GameObject> Wires { get{ return _wires; } set{ _wires = value; } }

        [UnityEngine.HideInInspector]
        [FullInspector.NotSerialized]
        public Zalvivo.Managers.DummyGround Ground { get; set; }

        #endregion

        public float Power{
            // Returns the element's power times 100, so 0.35 reads as 35. Returns 0 when no
            // current source is attached, as after OnDisable.
            get{ return currentSource == null? 0: currentSource.Power * 100; }
        }
        public float Hz {
            get {

                // When there is no circuit data or no consumers, an idle plant (percentage 0)
                // reports 100 and a running one reports HzMonitor.maxHz. When there are consumers,
                // an idle plant reports 0 and a running one reports the circuit's own Hz.
                float percentage = Data.ProductionPercentage;

                CircuitData cData = this.Modules.circuitMonitor.GetCircuit(this);
                if ( cData == null || cData.consumers == 0){

                    if (percentage == 0) return 100;
                    
                    return HzMonitor.maxHz;
                }
                else{

                    if (percentage == 0) return 0;
                    
                    return cData.Hz;
                }

            }
        }


        #region events

        private void NotifyProductionChanged(){

            // Copies both the percentage and the absolute production into the shared message
            // before sending it.
            productionChanged.percentage = _data.ProductionPercentage;
            productionChanged.production = _data.Production;

            SollaVik.Messenger.Dispatch( productionChanged );
        }

        #endregion

        #region unity lifecycle

        public void Placed(){

            // Seeding with the current production means placement itself causes no switch. Windows
            // keep whatever material they have until production first changes.
            _producerTension = _data.Production;

            Transform windows = transform.Find("Windows");
            if(windows != null )
            {
                _hasWindows = true;
                Renderer[] renderers = windows.gameObject.GetComponentsInChildren<Renderer>();
                foreach(Renderer _renderer in renderers)
                {
                    _windowList.Add( _renderer );
                }
            }
        }

        public void OnEnable(){

            productionChanged.entity = this;
        }

        public void OnDisable(){

            // Detaches the circuit element, so Power returns 0 until a new one is assigned.
            this.currentSource = null;
        }

        void Start(){

            this._lightsOnMaterial = ResourceManager.LoadMaterial("WindowsLit");
            this._lightsOffMaterial = ResourceManager.LoadMaterial("WindowsDark");
        }

        void Update(){

            if(_hasWindows)
            {
                AdjustNumberOfLights();
            }
        }
        
        private void AdjustNumberOfLights()
        {
            // For example, a plant placed at production 50 that drops to 0 darkens every window
            // once. Rising to 20 then lights them all again, and no swap runs on frames while
            // production holds.
            if( _producerTension != _data.Production )
            {
                _producerTension = _data.Production;
                
                if( _producerTension > 0f )
                {
                    foreach( Renderer _window in _windowList )
                    {
                        _window.material = this._lightsOnMaterial;
                    }
                }
                else
                {
                    foreach( Renderer _window in _windowList )
                    {
                        _window.material = this._lightsOffMaterial;
                    }
                }
            }
        }

        #endregion
    }

}
