/*
 * Runs an entity that switches between producing and consuming power, storing its settings in a
 * SwedenDefinition. ProdConsValue packs both percentages into one signed number, and writing it
 * changes the entity's Type flags and dispatches a mode-change message. The Data setter links the
 * definition back to this behaviour and relays its consumption changes as messages. OnEnable must
 * run before anything reads the lists, wire points or reused message objects. OnDisable drops the
 * circuit elements and clears the mode flag.
 */
using FullInspector;
using SollaVik;
using Zalvivo.Data;
using Zalvivo.Interfaces;
using Zalvivo.Managers;
using Zalvivo.Sim.Elements;
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

namespace Zalvivo.Behaviours.Entities
{
    [AddComponentMenu("Zalvivo/Entities/Sweden")]
    public class SwedenBehaviour : BaseBehavior, ICircuitEntityBehaviour
	{
        /// <summary>
        /// Message objects are created once in OnEnable and reused for every dispatch, so notifying
        /// before OnEnable would hit null.
        /// </summary>
        private NConsumptionChanged consumptionChanged;
        private NProductionChanged productionChanged;
        
        IGameEntityDefinition IGameEntityBehaviour.Data { get { return Data; } }
        ICircuitEntityDefinition ICircuitEntityBehaviour.Data { get { return Data; } }

        [HideInInspector]
        CircuitElement ICircuitEntityBehaviour.CircuitElement
        {
            // Returns null here; the circuit elements are held in CircuitElmCons and
            // CircuitElmProd instead.
            get { return null; }
        }

        [ShowInInspector]
        public float ProdConsValue
        {
            get { var prod = _data.ProductionPercentage;
                  var cons = _data.ConsumptionPercentage;

                  // Production reads as positive and consumption as negative, with production
                  // taking precedence if both are set, e.g. prod 0, cons 30 gives -30.
                  return prod > 0 ? prod : cons > 0 ? cons * -1 : 0; }
            set {
                // The sign picks the field: 40 sets prod 40 and cons 0, and -25 sets prod 0 and
                // cons 25. A value of 0 clears both but leaves Type unchanged and dispatches
                // nothing.
                _data.ProductionPercentage = value > 0 ? value : 0;
                _data.ConsumptionPercentage = value < 0 ? value * -1 : 0;

                if (value > 0)
                {
                    // Set entity to prod mode
                    Data.Type = EntityType.PRODUCER | EntityType.SWEDEN;
                    // Notify anyone wanting to know about mode change
                    Messenger.Dispatch(new CToggleSwedenMode() { entity = this, producerEnabled = true });
                }
                if (value < 0)
                {
                    // Set entity to cons mode
                    Data.Type = EntityType.CONSUMER | EntityType.SWEDEN;
                    // Notify anyone wanting to know about mode change
                    Messenger.Dispatch(new CToggleSwedenMode() { entity = this, producerEnabled = false });
                }
            }
        }

        [HideInInspector] public ModuleRefs Modules { get; set; }

        [ShowInInspector]
        public SwedenDefinition Data
        {
            get { return _data; }
            set
            {
                // Unsubscribes the previous definition so it stops notifying this behaviour; the
                // new value must not be null because Owner is set on it directly.
                if (_data != null) { _data.OnConsumptionChanged -= NotifyConsumptionChanged; }
                _data = value;
                _data.Owner = this;
                _data.OnConsumptionChanged += NotifyConsumptionChanged;
            }
        }
        [InspectorDisabled, HideInInspector] public float ActualConsumption
        {
            // Caps the measured current at the definition's Consumption, e.g. current 12 and
            // Consumption 10 give 10; an entity that is off reports 0.
            get { return Data.On ? Mathf.Min(CircuitElmCons.CurrentAbs, Data.Consumption) : 0.0f; }
        }

        private SwedenDefinition _data;

        public ResistorPower CircuitElmCons { get; set; }
        public Current CircuitElmProd { get; set; }

        /// <summary>
        /// Scales the element's power by 100, and needs CircuitElmProd to be set, which OnDisable
        /// clears.
        /// </summary>
        public float Power { get { return CircuitElmProd.Power * 100.0f; } }
        public float Hz
        {
            get
            {
                var production = _data.ProductionPercentage;
                
                var circuit = Modules.circuitMonitor.GetCircuit(this);
                
                // With no circuit or no consumers, a non-producing entity reports 100 and a
                // producer reports HzMonitor.maxHz; otherwise a non-producer reports 0 and a
                // producer reports the circuit's Hz.
                if (circuit == null || circuit.consumers == 0) return production == 0.0f ? 100 : HzMonitor.maxHz;
                else return production == 0.0f ? 0.0f : circuit.Hz;
            }
        }
        
        public List<ICircuitEntityBehaviour> Connections { get; private set; }
        [HideInInspector] public Transform NotificationAnchor { get; private set; }
        [HideInInspector] public NotificationWindow Notification { get; set; }
        [HideInInspector] public DummyGround Ground { get; set; }
        public bool isConnected { get; set; }
        public bool isDisrupted { get; set; }
        /// <summary>
        /// The single-line accessor only logs an error, and the getter returns null; callers must
        /// use Lines.
        /// </summary>
        [HideInInspector] public LineData Line { get { D.Err("Use 'Lines' instead."); return null; } set { D.Err("Use 'Lines' instead."); } }
        [SerializeField, HideInInspector] public List<LineData> Lines { get; set; }
        [HideInInspector] public PowerVizItem vizItem { get; set; }
        [HideInInspector] public Transform WireHolder { get; private set; }
        [HideInInspector] public List<Transform> WirePoints { get; private set; }
        [HideInInspector] public List<GameObject> Wires { get; set; }

        private void NotifyConsumptionChanged()
        {
            // The same message instance is updated and then dispatched on every change.
            consumptionChanged.consumption = _data.Consumption;
            Messenger.Dispatch(consumptionChanged);
        }
        private void NotifyProductionChanged()
        {
            productionChanged.percentage = _data.ProductionPercentage;
            productionChanged.production = _data.Production;
            Messenger.Dispatch(productionChanged);
        }

        void OnEnable ()
        {
            consumptionChanged = new NConsumptionChanged();
            productionChanged = new NProductionChanged();
            
            Connections = new List<ICircuitEntityBehaviour>(4);

            NotificationAnchor = transform.Find("IconPoint");

            Lines = new List<LineData>(4);

            // Four null slots are added up front so that direction indices 0 to 3 can be assigned
            // directly.
            for (int i = 0; i < 4; i++) Lines.Add(null);

            WireHolder = transform.Find("Powerlines");
            WirePoints = new List<Transform>(4);
            
            for (int i = 0; i < 4; i++) WirePoints.Add(null);
            
            // Child names map to indices N=0, E=1, S=2, W=3; other children are ignored, and a
            // missing point stays null. A "Powerlines" child is required, or WireHolder is null
            // here.
            for (int i = 0; i < WireHolder.childCount; i++)
            {
                var child = WireHolder.GetChild(i);
                switch (child.name)
                {
                    case "Powerline_point_N":
                        WirePoints[0] = child;
                        break;
                    case "Powerline_point_E":
                        WirePoints[1] = child;
                        break;
                    case "Powerline_point_S":
                        WirePoints[2] = child;
                        break;
                    case "Powerline_point_W":
                        WirePoints[3] = child;
                        break;
                }
            }

            Wires = new List<GameObject>(12);
        }
        
        public void OnDisable ()
        {
            // Resetting Type to plain SWEDEN drops the producer or consumer flag; Power and
            // ActualConsumption cannot be read until the elements are assigned again.
            CircuitElmCons = null;
            CircuitElmProd = null;
            
            Data.Type = EntityType.SWEDEN;
        }
        
        public void Placed ()
        {
        }
    }
}
