/*
 * Runs a transformer entity whose circuit presence is a list of resistors, with the first one
 * exposed as its circuit element. Awake builds the line slots, the wire list and the N/E/S/W
 * wire-point table once, and OnDisable only empties the resistor list.
 */
using System.Collections.Generic;
using FullInspector;
using SollaVik;
using UnityEngine;
using Zalvivo.Data;
using Zalvivo.Interfaces;
using Zalvivo.Managers;
using Zalvivo.Sim.Elements;

namespace Zalvivo.Behaviours.Entities
{
    public class TransformerBehaviour : BaseBehavior, ICircuitEntityBehaviour
	{
	    private TransformerDefinition _data;
        public List<Resistor> resistors;
        
        private List<ICircuitEntityBehaviour> _connections = new List<ICircuitEntityBehaviour>(4);

        /// <summary>
        /// Throws if the resistors list is empty, as it is after Awake and after OnDisable.
        /// </summary>
        [HideInInspector] CircuitElement ICircuitEntityBehaviour.CircuitElement { get { return resistors[0]; } }
        [ShowInInspector] public TransformerDefinition Data { get { return _data; } 
            set
            {
                // Only sets the Owner back-reference, and no events are subscribed; a null value
                // throws.
                _data = value;
                _data.Owner = this;
            }
        }
        ICircuitEntityDefinition ICircuitEntityBehaviour.Data { get { return Data; } }
        IGameEntityDefinition IGameEntityBehaviour.Data { get { return Data; } }

        protected override void Awake ()
        {
            base.Awake ();
            
            // Created in Awake rather than OnEnable, so re-enabling reuses the lists; OnDisable
            // clears the resistors but does not reallocate them.
            resistors = new List<Resistor>(4);
            
            NotificationAnchor = transform.Find ("IconPoint");

            Wires = new List<GameObject>();

            Lines = new List<LineData>(4);
            // Pre-filled with four nulls so that direction slots can be assigned by index.
            for (int i = 0; i < 4; i++) Lines.Add(null);

            WirePoints = new List<Transform>(4);

            for (int i = 0; i < 4; i++) WirePoints.Add (null);

            WireHolder = transform.Find ("Powerlines");

            // Assigns points by child name, N=0, E=1, S=2, W=3; unmatched names are skipped and
            // missing points stay null.
            for (int i = 0; i < WireHolder.childCount; i++)
            {
                var child = WireHolder.GetChild (i);
                switch (child.name)
                {
                    case "Powerline_point_N": WirePoints [0] = child; break;
                    case "Powerline_point_E": WirePoints [1] = child; break;
                    case "Powerline_point_S": WirePoints [2] = child; break;
                    case "Powerline_point_W": WirePoints [3] = child; break;
                }
            }
        }
        
        public void Placed ()
		{
        }
        
        public void OnDisable ()
        {
            resistors.Clear();
        }
        
        [HideInInspector] public ModuleRefs Modules { get; set; }
        [HideInInspector] public DummyGround Ground { get; set; }
        public NotificationWindow Notification { get; set; }
        public bool isConnected { get; set; }
        public bool isDisrupted { get; set; }
        public LineData Line { get; set; }
        public PowerVizItem vizItem { get; set; }
        
        public List<ICircuitEntityBehaviour> Connections { get { return _connections; } }
        public List<LineData> Lines { get; set; }
        public Transform WireHolder { get; private set; }
        public Transform NotificationAnchor { get; private set; }
        public List<Transform> WirePoints { get; private set; }
        public List<GameObject> Wires { get; set; }
    }
}
