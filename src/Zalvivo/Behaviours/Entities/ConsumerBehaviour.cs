/*
 * Runs a building that draws power. It binds a ConsumerDefinition to a ResistorPower circuit
 * element and passes the definition's consumption changes to the messenger. Each frame it lights a
 * share of its window renderers that matches how much of its demand the circuit delivers. Placed
 * must run to gather the window renderers, and Start must run to load both window materials,
 * before Update has anything to switch. Wire points and line slots use four fixed slots in the
 * order north, east, south, west.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Zalvivo.Interfaces;
using Zalvivo.Managers;
using Zalvivo.Data;
using Zalvivo.Sim.Elements;

namespace Zalvivo.Behaviours.Entities {
	[AddComponentMenu("Zalvivo/Entities/Consumer")]
	public class ConsumerBehaviour : FullInspector.BaseBehavior, ICircuitEntityBehaviour, IConsumer, IGameEntityBehaviour {
		
		private ResistorPower resistor;
		private Material _lightsOnMaterial;
		private Material _lightsOffMaterial;
        private bool _hasWindows = false;

        /// <summary>
        /// One message object is reused for every dispatch. NotifyConsumptionChanged overwrites its
        /// consumption, and OnEnable sets its entity.
        /// </summary>
        private NConsumptionChanged consumptionChanged = new NConsumptionChanged();
        
        /// <summary>
        /// Each renderer in _windowList is also held in one of the two lists below, so the lit
        /// count plus the dark count equals its count.
        /// </summary>
        private List<Renderer> _windowList = new List<Renderer>();
        private List<Renderer> _windowsLitList = new List<Renderer>();    
		private List<Renderer> _windowsDarkList = new List<Renderer>(); 
		
		#region IConsumer

		public ConsumerBehaviour() : base() {
			
		}
		
		IGameEntityDefinition IGameEntityBehaviour.Data { get { return Data; } }

		ICircuitEntityDefinition ICircuitEntityBehaviour.Data { get { return Data; } }

		[FullInspector.ShowInInspector]
		CircuitElement ICircuitEntityBehaviour.CircuitElement { get { return CircuitElement; } }
		
		/// <summary>
		/// Runs through the subscription made in the Data setter, and copies the current
		/// consumption into the shared message before sending it.
		/// </summary>
		void NotifyConsumptionChanged(){

			consumptionChanged.consumption = _data.Consumption;

            SollaVik.Messenger.Dispatch( consumptionChanged );
		}
		
		[UnityEngine.HideInInspector]
		public ModuleRefs Modules { get; set; }

		private ConsumerDefinition _data = null;
        [FullInspector.ShowInInspector]
        public ConsumerDefinition Data {
			get { return _data; } 
			set {
				// The old definition is unhooked first, so a replaced definition no longer fires
				// this notification. The new one gets this behaviour as owner.
				if (_data != null) _data.OnConsumptionChanged -= NotifyConsumptionChanged;
	            _data = value;
	            _data.Owner = this;
	            _data.OnConsumptionChanged += NotifyConsumptionChanged;
			} 
		}
        
        [UnityEngine.HideInInspector]
		public ValueTension ConsumptionTension { get; set; }

        [FullInspector.ShowInInspector]
        [FullInspector.InspectorDisabled]
        public float ActualConsumption{
			// Delivered consumption is capped at demand. With the definition on and a consumption
			// of 10, a current of 12 gives 10 and a current of 4 gives 4. When the definition is
			// off it gives 0.
			get { return (Data.On)? Mathf.Min(this.resistor.CurrentAbs, Data.Consumption): 0; }
		}

		public ResistorPower CircuitElement { get{ return resistor; } set{ resistor = value; } }

		public List<ICircuitEntityBehaviour> Connections { get{ return _connections; } }
		private List<ICircuitEntityBehaviour> _connections = new List<ICircuitEntityBehaviour>(4);
		public bool isConnected { get; set; }
		public bool isDisrupted { get; set; }

		/// <summary>
		/// A consumer has several line slots, so this single-line accessor only logs an error and
		/// yields null. Use Lines instead.
		/// </summary>
		public LineData Line { get { D.Err("Consumers can only have more than one line use 'Lines' instead."); return null; } set { D.Err("Consumers can only have more than one line use 'Lines' instead."); } }
		[SerializeField]
		private List<LineData> _lines = null;

		public List<LineData> Lines {
			get {
				// Created on first read with four null slots, one per direction, so callers can
				// index 0 to 3 at once.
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

		private List<GameObject> _wires = new List<GameObject>();
		
		private Transform _wireHolder = null;
		public Transform WireHolder {
			get {
				if (_wireHolder == null) _wireHolder = transform.Find("Powerlines");
				return _wireHolder;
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
				// Built once. Children of Powerlines named N, E, S and W fill slots 0 to 3, other
				// names are ignored, and missing points stay null. The Powerlines child must exist
				// when this is first read.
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
		public List<GameObject> Wires { get{ return _wires; } set{ _wires = value; } }

		private void OnEnable(){

			// A fresh tension value is made on each enable, and the reused message is bound to
			// this entity before any dispatch.
			ConsumptionTension = new ValueTension();
			consumptionChanged.entity = this;
		}
	
		public void OnDisable(){

			this.resistor = null;
		}

		void Start(){

			this._lightsOnMaterial = ResourceManager.LoadMaterial("WindowsLit");
			this._lightsOffMaterial = ResourceManager.LoadMaterial("WindowsDark");
		}
		
		public void Placed(){

			// Every renderer under the Windows child starts in the dark list, with its material
			// left unchanged. Without a Windows child, Update skips the light logic.
			Transform windowsTransform = transform.Find("Windows");
			GameObject windows = windowsTransform != null ? windowsTransform.gameObject : null;
			if(windows != null)
			{
				_hasWindows = true;
                Renderer[] renderers = windows.GetComponentsInChildren<Renderer>();
                foreach(Renderer _renderer in renderers)
                {
                    _windowList.Add( _renderer );
                    _windowsDarkList.Add( _renderer );
                }
            }
            else
            {
                D.Log("No window object found in consumer: "+gameObject.name+". Skipping.");
            }
        }
        
        [UnityEngine.HideInInspector]
		public Zalvivo.Managers.DummyGround Ground { get; set; }
        
		void Update(){

            if(_hasWindows)
            {     
	            AdjustNumberOfLights();
            }
		}
	  
		private void	AdjustNumberOfLights(){
            
			// Takes the delivered share of demand (demand less the tension) and scales it to a
			// whole number of windows. For example, actual 6, consumption 10 and tension 0 give
			// 0.6, and with 5 windows floor(3.0) gives 3 to light.
			float percentage = this.ActualConsumption / (this.Data.Consumption - this.ConsumptionTension);
			float numberOfLights = Mathf.Floor(percentage*_windowList.Count);

            // With 1 lit and 3 wanted, two windows turn on and one ON message goes out for each.
            // The second bound ends the loop once all windows are lit, even when the share exceeds
            // 1.
            if (_windowsLitList.Count < numberOfLights)
            {
                while  (_windowsLitList.Count < numberOfLights && _windowsLitList.Count < _windowList.Count)
                {
                    TurnOnLight();

                    SollaVik.Messenger.Dispatch( 

                        new NHouseWindowUpdated(){

                            entity = this,
                            percentage = percentage,
                            status = GenericStatus.ON

                        }
                    );
                }
            }
            else if (_windowsLitList.Count > numberOfLights )
            {
                while  (_windowsLitList.Count > numberOfLights && _windowsLitList.Count > 0 )
                {
                    TurnOffLight();
                    
                    SollaVik.Messenger.Dispatch( 
                    
                        new NHouseWindowUpdated(){

                            entity = this,
                            percentage = percentage,
                            status = GenericStatus.OFF
                        }
                    );
                }
            }
        }
        
        /// <summary>
        /// Dims the window that has been lit longest. Lit windows are taken from the front and
        /// added at the back, so switching is first in, first out.
        /// </summary>
        private void TurnOffLight()
        {
            if (_windowsLitList.Count>0)
            {
                Renderer _window = null;
                _window = _windowsLitList[0];
                _window.sharedMaterial = _lightsOffMaterial;
                _windowsDarkList.Add(_window);
                _windowsLitList.RemoveRange(0,1);
            }
        }
        /// <summary>
        /// Lights the window that has been dark longest, moving it from the front of the dark list
        /// to the back of the lit list.
        /// </summary>
        private void TurnOnLight()
        {
            if(_windowsDarkList.Count>0)
            {
                Renderer _window = null;
                _window = _windowsDarkList[0];
                _window.sharedMaterial = _lightsOnMaterial;
                _windowsLitList.Add(_window);
                _windowsDarkList.RemoveRange(0,1);
            }
        }

		#endregion
		
	}
	
}
