/*
 * Cable entity that wraps a list of Resistor elements and reports mean current, voltage
 * difference, power and resistance across them, alongside its CableDefinition, connections, line
 * data and lazily found child transforms. Awake creates the resistor list and OnDisable clears it
 * and resets isReady, so the list is empty until other code fills it; the interface's
 * CircuitElement reads resistors[0] and needs at least one entry. Assigning Data makes this cable
 * the definition's Owner.
 */
using System.Collections.Generic;
using UnityEngine;
using FullInspector;
using Zalvivo.Data;
using Zalvivo.Managers;
using System;
using Zalvivo.Sim.Elements;
using Zalvivo.Interfaces;
using SollaVik;

namespace Zalvivo.Behaviours.Entities
{
    public class CableBehaviour : BaseBehavior, ICircuitEntityBehaviour
    {
        /// <summary>
        /// Replaced with an empty list in Awake, so anything assigned earlier is discarded.
        /// </summary>
        public List<Resistor> resistors;
        private CableDefinition _data;

        public System.Action<CableBehaviour> OnDrawWires;

        bool _isReady = false;

        UnityEngine.Transform _notificationAnchor;

        UnityEngine.Transform _wireHolder;
        List<UnityEngine.Transform> _wirePoints;

        /// <summary>
        /// Circuit entities joined to this cable; CanDelete counts the cables among them.
        /// </summary>
        List<ICircuitEntityBehaviour> _connections = new List<ICircuitEntityBehaviour>(4);
        List<UnityEngine.GameObject> _wires = new List<UnityEngine.GameObject>();



        /// <summary>
        /// Both explicit interface Data members return the same typed CableDefinition.
        /// </summary>
        IGameEntityDefinition IGameEntityBehaviour.Data
        {
            get { return Data; }
        }

        ICircuitEntityDefinition ICircuitEntityBehaviour.Data
        {
            get { return Data; }
        }

        [UnityEngine.HideInInspector]
        CircuitElement ICircuitEntityBehaviour.CircuitElement
        {
            // Throws if resistors is empty, as it is after Awake or OnDisable until refilled.
            get { return resistors[0]; }
        }

        public bool isReady
        {
            get { return _isReady; }
            set { _isReady = value; }
        }

        protected override void Awake()
        {
            base.Awake();
            resistors = new List<Resistor>(4);
        }

        void Start()
        {

        }

        public void Placed()
        {
        }

        bool IsResistor(CircuitElement ce)
        {
            return ce.type == ElementType.RESISTOR;
        }

        public void OnDisable()
        {
            // Re-enabling does not restore the resistors; they stay empty until added again.
            _isReady = false;
            resistors.Clear();
        }

        void SetResistanceFor(Resistor resistor, float resistance)
        {
            if (resistor != null)
                resistor.Resistance = resistance;
        }

        [ShowInInspector]
        public float Current
        {
            get
            {
                // Mean CurrentAbs over non-null resistors; nulls count toward neither sum nor
                // count. Example: [2, null, 4] gives 6 / 2 = 3; an empty or all-null list gives 0.
                float sum = 0;
                float count = 0;
                for (int i = 0, l = resistors.Count; i < l; i++)
                {
                    Resistor r = resistors[i];
                    if (r != null)
                    {
                        sum += r.CurrentAbs;
                        count++;
                    }
                }

                return (count == 0) ? 0 : (sum / count);
            }
        }

        public float Vd
        {
            get
            {
                // Same averaging as Current, over VoltageDiffAbs.
                float sum = 0;
                float count = 0;
                for (int i = 0, l = resistors.Count; i < l; i++)
                {
                    Resistor r = resistors[i];
                    if (r != null)
                    {
                        sum += r.VoltageDiffAbs;
                        count++;
                    }
                }

                return (count == 0) ? 0 : (sum / count);
            }
        }

        [ShowInInspector]
        public float Power
        {
            get
            {
                // A mean, not a total: resistors with power 10 and 20 report 15.
                float sum = 0;
                float count = 0;
                for (int i = 0, l = resistors.Count; i < l; i++)
                {
                    Resistor r = resistors[i];
                    if (r != null)
                    {
                        sum += r.Power;
                        count++;
                    }
                }

                return (count == 0) ? 0 : (sum / count);
            }
        }

        [ShowInInspector]
        public float Resistance
        {
            get
            {
                // Unlike the other averages, this reads every entry with no null test, so all
                // entries must be non-null.
                float sum = 0;
                int count = 0;
                for (int i = 0, l = resistors.Count; i < l; i++)
                {
                    sum += resistors[i].Resistance;
                    count++;
                }

                return (count == 0) ? 0 : (sum / count);
            }
            private set
            {
                // Writes one value to every resistor; SetResistanceFor skips nulls.
                foreach (Resistor r in resistors)
                {
                    SetResistanceFor(r, value);
                }
            }
        }



        [HideInInspector]
        public ModuleRefs Modules { get; set; }

        [ShowInInspector]
        public CableDefinition Data
        {
            get { return _data;}
            set 
            {
                // value must be non-null, since Owner is set on it straight away.
                _data = value; 
                _data.Owner = this;
            }
        }

        public UnityEngine.Transform NotificationAnchor
        {
            get
            {
                // Transform.Find yields null when IconPoint is missing, so the lookup repeats each
                // access until found.
                if (_notificationAnchor == null)
                {
                    _notificationAnchor = transform.Find("IconPoint");
                }
                return _notificationAnchor;
            }
        }

        public NotificationWindow Notification { get; set; }


        [HideInInspector]
        public ValueTension LoadTension { get; set; }

        [ShowInInspector, InspectorDisabled]
        public float tension
        {
            get 
            {
                // Relies on an explicit conversion from ValueTension to float.
                return (float)LoadTension; 
            }
        }


        [HideInInspector]
        public DummyGround Ground { get; set; }

        public bool CanDelete()
        {
            // Deletable unless exactly two connections are cables. Example: one cable and one
            // producer gives 1, true; two cables gives false; three gives true.
            int count = 0;
            for (int i = 0, l = _connections.Count; i < l; i++)
            {
                ICircuitEntityBehaviour ce = _connections[i];

                if (ce is CableBehaviour)
                    count++;
            }

            return count != 2;
        }


        public List<ICircuitEntityBehaviour> Connections
        {
            get { return _connections; }
        }

        public bool isConnected
        {
            get; set;
        }

        public bool isDisrupted
        {
            get;
            set;
        }

        public LineData Line{get;set;}

        public List<LineData> Lines 
        {
            // Both accessors only log an error; the getter returns null, and a cable keeps its
            // single line in Line.
            set
            {
                D.Err("Cables can only have one line use 'Line' instead.");
            }
            get
            {
                D.Err("Cables can only have one line use 'Line' instead.");
                return null;
            }
        }

        public PowerVizItem vizItem { get; set; }


        public UnityEngine.Transform WireHolder
        {
            get
            {
                if(_wireHolder == null)
                {
                  // Looked up by child name Powerlines, retried each access while missing.
                  _wireHolder = transform.Find("Powerlines");
                }

                return _wireHolder;

            }
        }

        public List<UnityEngine.Transform> WirePoints
        {
            get 
            {
                // Built once: three slots, index 0 for the E point, 1 for M, 2 for W, filled by
                // child name. Unmatched children are ignored, missing points stay null, a repeated
                // name keeps the later child, and the list is never rebuilt. WireHolder must exist
                // or childCount throws.
                if(_wirePoints == null)
                {
                    _wirePoints = new List<UnityEngine.Transform>();
                    const int NUM_POINTS = 3;

                    for (int i = 0; i < NUM_POINTS; i++)
                        _wirePoints.Add(null);

                    for (int i = 0, l = WireHolder.childCount; i < l; i++)
                    {
                        UnityEngine.Transform t = WireHolder.GetChild(i);
                        switch(t.name)
                        {
                            case "Powerline_point_E":
                                _wirePoints[0] = t;
                                break;
                            case "Powerline_point_M":
                                _wirePoints[1] = t;
                                break;
                            case "Powerline_point_W":
                                _wirePoints[2] = t;
                                break;
                        }
                    }
                }

                return _wirePoints; 
            }
        }

        public List<UnityEngine.GameObject> Wires
        {
            get { return _wires; }
            // The setter replaces the list object, not its contents.
            set { _wires = value; }
        }

        private static Dictionary<string, int> mm;
    }
}
