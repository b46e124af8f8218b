/*
 * Turns game entities into elements of the simulated electrical circuit and keeps them in step as
 * entities are placed, removed, switched on or off, overloaded, or as levels load and unload, all
 * driven by handlers registered on Messenger. Each handler changes the circuit through
 * PlaceEntity, RemoveEntity or the PowerOn/PowerOff helpers, which add or remove wire resistors,
 * grounds, current sources and power resistors. It then dispatches the shared circuitChanged
 * notice and calls EvaluateCircuits, which gives dummy sources or grounds to groups that lack a
 * producer or a consumer. Four flags carry state between nested dispatches and decide when
 * LineManager is called and whether evaluation runs. The grounds list records every ground made
 * here so that grounds can be found again by position.
 */
using SollaVik;
using Zalvivo.Data;
using Zalvivo.Interfaces;
using Zalvivo.Sim;
using Zalvivo.Sim.Elements;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zalvivo.Managers
{
    public class WireManager
    {
        ModuleRefs modules;
        Circuit circuit;
        /// <summary>
        /// Every Ground created through AddGround is recorded here, so RemoveGround(entity, offset)
        /// can find grounds by their position rather than by reference.
        /// </summary>
        List<Ground> grounds;
        /// <summary>
        /// A single notice instance, dispatched after every circuit change.
        /// </summary>
        NCircuitChanged circuitChanged;

        LineManager lineMng;
        ConnectionManager connMng;

        /// <summary>
        /// Set between NLevelBeforeLoading and NLevelLoaded, and passed to
        /// LineManager.ConnectEntity when an entity is placed during a load.
        /// </summary>
        bool _isLoading;
        /// <summary>
        /// Set on unload and cleared only by the next NLevelBeforeLoading. While set,
        /// EvaluateCircuits returns at once, and RemoveEntity and OnOverloadedEntity skip their
        /// LineManager calls.
        /// </summary>
        bool _isUnloading;

        /// <summary>
        /// True while OnPlacedEntity places and powers an entity. PlaceEntity then skips its own
        /// LineManager.ConnectEntity call, because OnPlacedEntity makes that call itself at the
        /// end.
        /// </summary>
        bool _isOnPlacedTriggered;
        /// <summary>
        /// True only around the turn-off dispatch in OnRemovedEntity, so a RemoveEntity reached
        /// from PowerOff does not disconnect lines. The later RemoveEntity call with isRemoved true
        /// does that instead.
        /// </summary>
        bool _isOnRemovedTriggered;

        public WireManager(ModuleRefs modules)
        {
            this.modules = modules;
            circuit = this.modules.simulator.Circuit;
            grounds = new List<Ground>(20);

            // Scratch lists for EvaluateCircuits, reused across calls and cleared for each circuit
            // group.
            looseEnds = new List<ICircuitEntityBehaviour>(100);
            dummyCurrents = new List<ICircuitEntityBehaviour>(100);

            Messenger.AddListener<NRemovedEntity>(OnRemovedEntity);
            Messenger.AddListener<NPlacedEntity>(OnPlacedEntity);
            Messenger.AddListener<NCableReady>(OnCableReady);
            Messenger.AddListener<NMastAnimationComplete>(OnMastAnimationComplete);
            Messenger.AddListener<NLevelBeforeLoading>(OnLevelBeforeLoading);
            Messenger.AddListener<NLevelLoaded>(OnLevelLoaded);
            Messenger.AddListener<NLevelUnloading>(OnLevelUnload);
            Messenger.AddListener<NTurnOnOffEntity>(OnTurnOnOffEntity);
            Messenger.AddListener<CConnectEntity>(OnConnectEntity);
            Messenger.AddListener<NOverloadedEntity>(OnOverloadedEntity);
            Messenger.AddListener<CToggleSwedenMode>(OnSwedenToggleMode);

            // The LineManager is created here and stored in modules, so other code that reads
            // modules.lineManager gets this instance. connectionManager, by contrast, must already
            // be set in modules.
            lineMng = modules.lineManager = new LineManager(modules);
            connMng = modules.connectionManager;
            circuitChanged = new NCircuitChanged();
        }

        void OnLevelBeforeLoading(NLevelBeforeLoading msg)
        {
            _isUnloading = false;
            _isLoading = true;
        }

        void OnLevelLoaded(NLevelLoaded msg)
        {
            _isLoading = false;
            // Connections are checked once, after the whole level has loaded, instead of for each
            // entity while it is placed.
            lineMng.CheckConnections();
        }

        void OnLevelUnload(NLevelUnloading msg)
        {
            // The flag is set before anything is removed, so nested handlers skip evaluation and
            // line updates while the circuit is taken down.
            _isUnloading = true;
            var entities = new List<ICircuitEntityBehaviour>();
            modules.entities.GetEntities(ref entities);
            foreach (var entity in entities)
            {
                lineMng.Unload(entity);
            }

            // Every simulator element is removed in one call after the line data has been
            // unloaded.
            modules.simulator.Circuit.RemoveAllElements();

            Messenger.Dispatch(circuitChanged);
        }

        void OnPlacedEntity(NPlacedEntity msg)
        {
            // Entities that are not circuit entities are ignored.
            var circuitEntity = msg.entity as ICircuitEntityBehaviour;
            if (circuitEntity == null)
                return;

            _isOnPlacedTriggered = true;

            // Wires to the neighbours are added first, so the turn-on handler below finds the
            // entity already linked into the circuit.
            PlaceEntity(circuitEntity);

            if (circuitEntity.Data.On)
            {
                // Goes through the same turn-on handler as a manual switch, which adds the
                // entity's ground and its source or load and then evaluates the circuits itself.
                Messenger.Dispatch(new NTurnOnOffEntity { entity = circuitEntity, status = true });
            }

            Messenger.Dispatch(circuitChanged);
            EvaluateCircuits();

            _isOnPlacedTriggered = false;

            // This is the only LineManager connect for a placement. It passes true for a placement
            // and the current load state.
            lineMng.ConnectEntity(circuitEntity, true, _isLoading);
        }

        void OnCableReady(NCableReady msg)
        {
            // Forwards to the cable's draw callback only if one is set.
            if (msg.cable.OnDrawWires != null)
                msg.cable.OnDrawWires(msg.cable);
        }

        void OnMastAnimationComplete(NMastAnimationComplete msg)
        { }

        void OnRemovedEntity(NRemovedEntity msg)
        {
            if (!IsCircuitEntity(msg.entity))
                return;

            // If the entity is on, it is switched off first so its ground, source or load and any
            // dummy are taken out. Only then is it removed from the circuit with isRemoved true,
            // which also clears its connection data.
            var circuitEntity = msg.entity as ICircuitEntityBehaviour;
            _isOnRemovedTriggered = true;
            if (circuitEntity.Data.On)
            {
                NTurnOnOffEntity turnOffMsg = new NTurnOnOffEntity();
                turnOffMsg.entity = circuitEntity;
                turnOffMsg.status = false;
                Messenger.Dispatch(turnOffMsg);
            }
            _isOnRemovedTriggered = false;
            RemoveEntity(circuitEntity, true);
            Messenger.Dispatch(circuitChanged);
            EvaluateCircuits();
        }

        void OnConnectEntity(CConnectEntity msg)
        {
            // Adds wires to the neighbours only. It does not power the entity or call
            // LineManager's placement path with the placement flag.
            PlaceEntity(msg.entity);
            Messenger.Dispatch(circuitChanged);
            EvaluateCircuits();
        }

        void OnTurnOnOffEntity(NTurnOnOffEntity msg)
        {
            if (msg.status)
            {
                PowerOn(msg.entity);
            }
            else
            {
                PowerOff(msg.entity);
            }
            Messenger.Dispatch(circuitChanged);
            EvaluateCircuits();
        }

        List<ICircuitEntityBehaviour> looseEnds;
        List<ICircuitEntityBehaviour> dummyCurrents;
        /// <summary>
        /// Sorts each group from circuitMonitor into three cases. If a group has both producers and
        /// consumers, every dummy in it is removed. If it has neither, one dummy goes on the first
        /// member if it has none. If it has only one kind, a dummy goes on each non-cable member
        /// that has none. For example, a producer joined only by cables takes the non-consumer
        /// branch of AddDummySource and gets a ground at its own coordinate. A lone consumer gets a
        /// current source and a ground, both one step to the right.
        /// </summary>
        void EvaluateCircuits()
        {
            if (_isUnloading)
                return;

            CircuitCollection circuits = modules.circuitMonitor.GetCircuits();
            foreach (CircuitData circuit in circuits)
            {
                bool hasProducers = false;
                bool hasConsumers = false;

                looseEnds.Clear();
                dummyCurrents.Clear();

                foreach (ICircuitEntityBehaviour c in circuit)
                {
                    // Any member whose base type is not CABLE counts as a loose end, including
                    // transformers and both Sweden modes.
                    if (c.Data.Type.GetBaseType() != EntityType.CABLE)
                    {
                        looseEnds.Add(c);
                    }

                    // Members that already hold a dummy are collected so that they can be cleared
                    // once the group is complete.
                    if (c.Ground != null)
                    {
                        dummyCurrents.Add(c);
                    }

                    // HasTag tests the full type, so a Sweden entity in producer or consumer mode
                    // counts towards that side.
                    hasProducers |= c.Data.Type.HasTag(EntityType.PRODUCER);
                    hasConsumers |= c.Data.Type.HasTag(EntityType.CONSUMER);
                }

                if (hasProducers && hasConsumers)
                {
                    foreach (ICircuitEntityBehaviour entity in dummyCurrents)
                    {
                        RemoveDummySource(entity);
                    }
                }
                else if (!hasProducers && !hasConsumers)
                {
                    //dead, add dummy somewhere
                    if (circuit[0].Ground == null)
                        circuit[0].Ground = AddDummySource(circuit[0]);
                }
                else
                {
                    foreach (ICircuitEntityBehaviour c in looseEnds)
                    {
                        if (c.Ground == null)
                            c.Ground = AddDummySource(c);
                    }
                }
            }
        }

        void PowerOn(ICircuitEntityBehaviour entity)
        {
            // Broken entities are never powered on. Power-off has no such check.
            if (TagsUtil.HasTag(entity.Data.Tags, EntityTags.BROKEN))
                return;

            // Only these base types react; any other base type does nothing. Sweden entities match
            // through their combined type values.
            switch (entity.Data.Type.GetBaseType())
            {
                case EntityType.CONSUMER:
                    PowerOnConsumer(entity as IConsumer);
                    break;

                case EntityType.PRODUCER:
                    PowerOnProducer(entity as IProducer);
                    break;

                case EntityType.CABLE:
                    PowerOnCable(entity as Behaviours.Entities.CableBehaviour);
                    break;

                case EntityType.TRANSFORMER:
                    PowerOnTransformer(entity as Behaviours.Entities.TransformerBehaviour);
                    break;

                case EntityType.PRODUCER | EntityType.SWEDEN:
                    PowerOnSwedenProd(entity as Behaviours.Entities.SwedenBehaviour);
                    break;

                case EntityType.CONSUMER | EntityType.SWEDEN:
                    PowerOnSwedenCons(entity as Behaviours.Entities.SwedenBehaviour);
                    break;
            }
        }

        void PowerOff(ICircuitEntityBehaviour entity)
        {
            switch (entity.Data.Type.GetBaseType())
            {
                case EntityType.CONSUMER:
                    PowerOffConsumer(entity as IConsumer);
                    break;

                case EntityType.PRODUCER:
                    PowerOffProducer(entity as IProducer);
                    break;

                case EntityType.CABLE:
                    PowerOffCable(entity as Behaviours.Entities.CableBehaviour);
                    break;

                case EntityType.TRANSFORMER:
                    PowerOffTransformer(entity as Behaviours.Entities.TransformerBehaviour);
                    break;

                // Every Sweden type value is handled the same way on power-off, including a plain
                // SWEDEN with no mode.
                case EntityType.SWEDEN:
                case EntityType.SWEDEN | EntityType.PRODUCER:
                case EntityType.SWEDEN | EntityType.CONSUMER:
                    PowerOffSweden(entity as Behaviours.Entities.SwedenBehaviour);
                    break;
            }
        }

        void OnSwedenToggleMode(CToggleSwedenMode msg)
        {
            // Each setup method returns early if the entity is already in that mode, so toggling
            // to the current mode changes nothing. The notice and evaluation still run.
            if (msg.producerEnabled)
                PowerOnSwedenProd(msg.entity);
            if (!msg.producerEnabled)
                PowerOnSwedenCons(msg.entity);
            Messenger.Dispatch(circuitChanged);
            EvaluateCircuits();
        }

        /// <summary>
        /// Swaps a Sweden entity into producer mode. The old ground at VirtualCoord+one and any
        /// dummy are removed, a fresh ground is added, the consumer resistor is removed, and a
        /// current source is placed.
        /// </summary>
        void PowerOnSwedenProd(Behaviours.Entities.SwedenBehaviour sweden)
        {
            if (sweden.CircuitElmProd != null)
                return;
            Point coord = sweden.Data.VirtualCoord;

            RemoveGround(sweden, Point.one);
            RemoveDummySource(sweden);
            AddGround(sweden, Point.one, Point.one);
            RemoveCircuitElement<ResistorPower>(sweden.CircuitElmCons);
            sweden.CircuitElmCons = null;
            sweden.CircuitElmProd = AddCircuitElement<Current>(coord, Point.one, sweden);
        }

        /// <summary>
        /// Mirror of PowerOnSwedenProd. It swaps in a power resistor, given the same nominal
        /// voltage as an ordinary consumer.
        /// </summary>
        void PowerOnSwedenCons(Behaviours.Entities.SwedenBehaviour sweden)
        {
            if (sweden.CircuitElmCons != null)
                return;
            Point coord = sweden.Data.VirtualCoord;

            RemoveGround(sweden, Point.one);
            RemoveDummySource(sweden);
            AddGround(sweden, Point.one, Point.one);
            RemoveCircuitElement<Current>(sweden.CircuitElmProd);
            sweden.CircuitElmProd = null;
            sweden.CircuitElmCons = AddCircuitElement<ResistorPower>(coord, Point.one, sweden);
            sweden.CircuitElmCons.NominalVoltage = 0.1f;
        }

        /// <summary>
        /// RemoveEntity takes out every element at the entity's coordinate, the mode element among
        /// them, so only the references need clearing afterwards. The ground is removed by position
        /// first, so it also leaves the grounds list.
        /// </summary>
        void PowerOffSweden(Behaviours.Entities.SwedenBehaviour sweden)
        {
            RemoveGround(sweden, Point.one);
            RemoveEntity(sweden);

            sweden.CircuitElmProd = null;
            sweden.CircuitElmCons = null;
        }

        /// <summary>
        /// Drops any dummy and then adds the wires to the neighbours again. PowerOffTransformer
        /// removes them through RemoveEntity.
        /// </summary>
        void PowerOnTransformer(Behaviours.Entities.TransformerBehaviour transformer)
        {
            RemoveDummySource(transformer);
            PlaceEntity(transformer);
        }

        void PowerOffTransformer(Behaviours.Entities.TransformerBehaviour transformer)
        {
            RemoveEntity(transformer);
        }

        /// <summary>
        /// Same pattern as the transformer: power-on adds the neighbour wires back, and power-off
        /// removes all of the cable's elements and links.
        /// </summary>
        void PowerOnCable(Behaviours.Entities.CableBehaviour cable)
        {
            RemoveDummySource(cable);
            PlaceEntity(cable);
        }

        void PowerOffCable(Behaviours.Entities.CableBehaviour cable)
        {
            RemoveEntity(cable);
        }

        /// <summary>
        /// Adds a ground at VirtualCoord+one facing one and a current source at the entity's
        /// coordinate, then resets the production tension.
        /// </summary>
        void PowerOnProducer(IProducer producer)
        {
            var circuitEntity = producer as ICircuitEntityBehaviour;

            AddGround(circuitEntity, Point.one, Point.one);
            producer.CircuitElement = AddCircuitElement<Current>(producer.Data.VirtualCoord, Point.one, circuitEntity);
            producer.ProductionTension.Reset();
        }

        /// <summary>
        /// Undoes PowerOnProducer. The ground is found by its position, any dummy is dropped, and
        /// the current source is removed.
        /// </summary>
        void PowerOffProducer(IProducer producer)
        {
            var circuitEntity = producer as ICircuitEntityBehaviour;
            RemoveGround(circuitEntity, Point.one);
            RemoveDummySource(circuitEntity);
            RemoveCircuitElement<Current>(producer.CircuitElement);
            producer.CircuitElement = null;
        }

        /// <summary>
        /// Like a producer, but the load is a power resistor with a nominal voltage of 0.1.
        /// </summary>
        void PowerOnConsumer(IConsumer consumer)
        {
            var circuitEntity = consumer as ICircuitEntityBehaviour;
            AddGround(circuitEntity, Point.one, Point.one);

            consumer.CircuitElement = AddCircuitElement<ResistorPower>(consumer.Data.VirtualCoord, Point.one, circuitEntity);
            consumer.CircuitElement.NominalVoltage = 0.1f;
        }

        void PowerOffConsumer(IConsumer consumer)
        {
            var circuitEntity = consumer as ICircuitEntityBehaviour;
            RemoveGround(circuitEntity, Point.one);
            RemoveDummySource(circuitEntity);
            RemoveCircuitElement<ResistorPower>(consumer.CircuitElement);
            consumer.CircuitElement = null;
        }

        /// <summary>
        /// Only cables react. One wire is cut between the cable and a chosen neighbour: the first
        /// connection that is not a cable or, if every connection is a cable, the last one in the
        /// list. For example, with [cableA, consumer, cableB] the consumer is chosen, and with
        /// [cableA, cableB] cableB is chosen.
        /// </summary>
        void OnOverloadedEntity(NOverloadedEntity msg)
        {
            if (!msg.entity.Data.Type.HasTag(EntityType.CABLE))
                return;

            var cable = msg.entity as Behaviours.Entities.CableBehaviour;

            if (!_isUnloading)
                lineMng.SaveTempDataForDelete(cable);

            ICircuitEntityBehaviour neighbour = null;
            foreach (var c in cable.Connections)
            {
                if (!(c is Behaviours.Entities.CableBehaviour))
                {
                    neighbour = c;
                    break;
                }

                neighbour = c;
            }

            // A cable with no connections keeps its circuit unchanged.
            if (neighbour == null)
                return;

            //remove wire going from 'cable' and 'neighbour'
            // Only the single wire between the cable and the chosen neighbour is removed; the
            // cable's other links stay in place.
            CircuitElement wire = circuit.GetElement(cable.Data.VirtualCoord.x, cable.Data.VirtualCoord.y, neighbour.Data.VirtualCoord.x, neighbour.Data.VirtualCoord.y);
            circuit.RemoveElement(wire);
            // Unlinks the pair and, if the neighbour is a cable, drops the removed wire from its
            // resistor list.
            DisconnectNeighbour(neighbour, cable, new List<CircuitElement>() { wire });

            if (wire is Resistor)
            {
                // The overloaded cable's own resistor list is updated here, because
                // DisconnectNeighbour only touches the neighbour's list.
                cable.resistors.Remove(wire as Resistor);
            }

            //disconnect neighbours
            Point dir = neighbour.Data.Coord - cable.Data.Coord;

            // Each entity has four connection slots, and Point.zero marks an empty one. Only the
            // first slot that matches is cleared. For example, a cable at (3,2) with a neighbour
            // at (4,2) gives dir (1,0): the cable's (1,0) slot and the neighbour's (-1,0) slot
            // become zero.
            for (int i = 0; i < 4; ++i)
            {
                if (cable.Data.Connections[i] == dir)
                {
                    cable.Data.Connections[i] = Point.zero;
                    break;
                }
            }

            for (int i = 0; i < 4; ++i)
            {
                if (neighbour.Data.Connections[i] == -dir)
                {
                    neighbour.Data.Connections[i] = Point.zero;
                    break;
                }
            }

            Messenger.Dispatch(circuitChanged);
            EvaluateCircuits();

            if (!_isUnloading)
                lineMng.DisconnectEntity(cable, false);
        }

        Ground AddGround(ICircuitEntityBehaviour entity, Point offset, Point dir)
        {
            // The ground sits at VirtualCoord plus offset, and that position is what
            // RemoveGround(entity, offset) later matches.
            var ground = AddCircuitElement<Ground>(entity.Data.VirtualCoord + offset, dir, entity);
            grounds.Add(ground);
            return ground;
        }

        void RemoveGround(Ground ground)
        {
            modules.simulator.Circuit.RemoveElement(ground);
            grounds.Remove(ground);
        }

        /// <summary>
        /// Removes every tracked ground whose position equals VirtualCoord plus offset. The loop
        /// runs backwards so that RemoveAt does not skip the next entry.
        /// </summary>
        void RemoveGround(ICircuitEntityBehaviour entity, Point offset)
        {
            var pos = entity.Data.VirtualCoord + offset;
            for (int i = grounds.Count - 1; i >= 0; i--)
            {
                Ground ground = grounds[i];
                if (ground.XFromUnMult == pos.x && ground.YFromUnMult == pos.y)
                {
                    modules.simulator.Circuit.RemoveElement(ground);
                    grounds.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Returns the dummy; callers store it in entity.Ground. A consumer gets a current source
        /// one step right, directed left, with a ground at that same cell. Any other entity gets
        /// only a ground at its own coordinate, directed right.
        /// </summary>
        DummyGround AddDummySource(ICircuitEntityBehaviour circuitEntity)
        {
            //dummy for consumers
            Messenger.Dispatch(new NEntityDisconnectedFromCircuit { entity = circuitEntity });
            var isConsumer = circuitEntity.Data.Type.HasTag(EntityType.CONSUMER);
            if (isConsumer)
            {
                return new DummyGround
                {
                    source = AddCircuitElement<Current>(circuitEntity.Data.VirtualCoord + Point.right, Point.left, circuitEntity),
                    ground = AddGround(circuitEntity, Point.right, Point.one)
                };
            }
            else
            {
                return new DummyGround
                {
                    source = null,
                    ground = AddGround(circuitEntity, Point.zero, Point.right)
                };
            }
        }

        void RemoveDummySource(ICircuitEntityBehaviour circuitEntity)
        {
            // Does nothing if the entity has no dummy, so callers may call it freely.
            if (circuitEntity.Ground == null)
                return;

            // The connected notice is sent only when a dummy actually existed.
            Messenger.Dispatch(new NEntityConnectedToCircuit { entity = circuitEntity });

            if (circuitEntity.Ground.source != null)
                RemoveCircuitElement<Current>(circuitEntity.Ground.source);

            RemoveGround(circuitEntity.Ground.ground);
            circuitEntity.Ground = null;
        }

        /// <summary>
        /// Removes the entity's elements at its virtual coordinate, then unlinks it from each
        /// neighbour reached through its non-zero connection slots. The slots are offsets from the
        /// grid Coord, not from VirtualCoord. The slots themselves are left unchanged, so
        /// PlaceEntity can link the same neighbours again later.
        /// </summary>
        void RemoveEntity(ICircuitEntityBehaviour circuitEntity, bool isRemoved = false)
        {
            lineMng.SaveTempDataForDelete(circuitEntity);

            //remove us
            List<CircuitElement> elements = circuit.GetElements(circuitEntity.Data.VirtualCoord);
            foreach (var element in elements)
            {
                circuit.RemoveElement(element);
            }

            //remove neighbour connections
            List<ICircuitEntityBehaviour> neighbours = new List<ICircuitEntityBehaviour>(4);
            foreach (var conn in circuitEntity.Data.Connections)
            {
                if (conn == Point.zero)
                {
                    continue;
                }

                ICircuitEntityBehaviour neighbour;
                if (modules.entities.GetEntityAt(circuitEntity.Data.Coord + conn, out neighbour))
                {
                    neighbours.Add(neighbour);
                }
            }
            foreach (var neighbour in neighbours)
            {
                DisconnectNeighbour(neighbour, circuitEntity, elements);
            }

            // NEntityDisconnected is sent only when at least one neighbour was found.
            if (neighbours.Count > 0)
            {
                Messenger.Dispatch(new NEntityDisconnected
                {
                    entity = circuitEntity,
                    neighbours = neighbours
                });
            }

            // Resistors removed with the entity are also dropped from its own list. Only cables
            // and transformers keep such lists.
            switch (circuitEntity.Data.Type.GetBaseType())
            {
                case EntityType.CABLE:
                    {
                        var cable = circuitEntity as Behaviours.Entities.CableBehaviour;
                        Resistor resistor;
                        foreach (var element in elements)
                        {
                            resistor = element as Resistor;
                            if (resistor == null)
                                continue;

                            cable.resistors.Remove(resistor);
                        }
                    }
                    break;
                case EntityType.TRANSFORMER:
                    {
                        var transformer = circuitEntity as Behaviours.Entities.TransformerBehaviour;
                        Resistor resistor;
                        foreach (var element in elements)
                        {
                            resistor = element as Resistor;
                            if (resistor == null)
                                continue;

                            transformer.resistors.Remove(resistor);
                        }
                    }
                    break;
            }

            elements.Clear();
            elements = null;

            // ConnectionManager data is cleared only when the entity is leaving the level, not
            // when it is merely powered off.
            if (isRemoved)
                connMng.ClearConnections(circuitEntity);

            if (!_isUnloading && !_isOnRemovedTriggered)
                lineMng.DisconnectEntity(circuitEntity, isRemoved);
        }

        /// <summary>
        /// Links the entity to each neighbour found through its non-zero connection slots. An empty
        /// slot, or one with no circuit entity at that cell, is skipped.
        /// </summary>
        void PlaceEntity(ICircuitEntityBehaviour circuitEntity)
        {
            //place neighbour connections
            List<ICircuitEntityBehaviour> neighbours = new List<ICircuitEntityBehaviour>(4);
            foreach (var conn in circuitEntity.Data.Connections)
            {
                if (conn == Point.zero)
                {
                    continue;
                }

                ICircuitEntityBehaviour neighbour;
                if (modules.entities.GetEntityAt<ICircuitEntityBehaviour>(circuitEntity.Data.Coord + conn, out neighbour))
                {
                    neighbours.Add(neighbour);
                }
            }

            foreach (var neighbour in neighbours)
            {
                ConnectNeighbour(neighbour, circuitEntity);
            }

            if (neighbours.Count > 0)
            {
                Messenger.Dispatch(new NEntityConnected
                {
                    entity = circuitEntity,
                    neighbours = neighbours
                });
            }

            // Skipped during OnPlacedEntity, which makes its own ConnectEntity call with different
            // arguments.
            if (!_isOnPlacedTriggered)
                lineMng.ConnectEntity(circuitEntity, false, false);
        }

        void ConnectNeighbour(ICircuitEntityBehaviour neighbour, ICircuitEntityBehaviour entity)
        {
            // AddWire returns null if a wire already exists from the neighbour to the entity. The
            // link lists are still updated, without duplicates.
            Resistor resistor = AddWire(neighbour.Data.VirtualCoord, entity.Data.VirtualCoord, entity);

            if (!entity.Connections.Contains(neighbour))
                entity.Connections.Add(neighbour);
            if (!neighbour.Connections.Contains(entity))
                neighbour.Connections.Add(entity);

            // Only a newly created wire is recorded on both ends, so an existing wire never enters
            // a resistor list twice.
            if (resistor == null)
                return;

            AddResistor(entity, resistor);
            AddResistor(neighbour, resistor);
        }

        /// <summary>
        /// Only cables and transformers track their wire resistors; for other types this does
        /// nothing.
        /// </summary>
        void AddResistor(ICircuitEntityBehaviour entity, Resistor resistor)
        {
            switch (entity.Data.Type.GetBaseType())
            {
                case EntityType.CABLE:
                    (entity as Behaviours.Entities.CableBehaviour).resistors.Add(resistor);
                    break;
                case EntityType.TRANSFORMER:
                    (entity as Behaviours.Entities.TransformerBehaviour).resistors.Add(resistor);
                    break;
            }
        }

        /// <summary>
        /// Unlinks the two entities both ways. If the neighbour is a cable, each Resistor among the
        /// given elements is removed from its list, and other element types are skipped.
        /// </summary>
        void DisconnectNeighbour(ICircuitEntityBehaviour neighbour, ICircuitEntityBehaviour entity, List<CircuitElement> elements)
        {
            if (entity.Connections.Contains(neighbour))
                entity.Connections.Remove(neighbour);
            if (neighbour.Connections.Contains(entity))
                neighbour.Connections.Remove(entity);

            Behaviours.Entities.CableBehaviour cable = neighbour as Behaviours.Entities.CableBehaviour;

            Resistor resistor;
            foreach (var element in elements)
            {
                resistor = element as Resistor;
                if (cable == null)
                    continue;

                if (resistor == null)
                    continue;

                cable.resistors.Remove(resistor);
            }
        }

        Resistor AddWire(Point a, Point b, ICircuitEntityBehaviour owner)
        {
            // Checks only for a wire from a to b before adding one, with owner recorded on the new
            // element.
            return circuit.Exists(a.x, a.y, b.x, b.y) ? null : circuit.AddElement<Resistor>(a, b, owner);
        }

        bool IsCircuitEntity(IGameEntityBehaviour entity)
        {
            return entity as ICircuitEntityBehaviour != null;
        }

        void RemoveCircuitElement<T>(object element) where T : CircuitElement
        {
            // The element is cast with as, so an element that is not a T reaches RemoveElement as
            // null.
            modules.simulator.Circuit.RemoveElement(element as T);
        }

        void RemoveCircuitElements<T>(object[] elements) where T : CircuitElement
        {
            foreach (var e in elements)
            {
                modules.simulator.Circuit.RemoveElement(e as CircuitElement);
            }
        }

        /// <summary>
        /// The element is anchored at coord, with the dir components passed after the two zeros.
        /// </summary>
        T AddCircuitElement<T>(Point coord, Point dir, ICircuitEntityBehaviour owner) where T : CircuitElement
        {
            return modules.simulator.Circuit.AddElement<T>(coord, 0, 0, dir.x, dir.y, owner);
        }

        /// <summary>
        /// Counts the non-empty slots, leaving out those whose neighbour exists but is off. A slot
        /// with no entity at its cell still counts. For example, with slots [(1,0), (0,1), zero,
        /// zero], an off entity at +(1,0) and nothing at +(0,1), the result is 1.
        /// </summary>
        int CountConnections(ICircuitEntityBehaviour entity)
        {
            int count = 0;
            foreach (var conn in entity.Data.Connections)
            {
                if (conn == Point.zero)
                    continue;

                ICircuitEntityBehaviour neighbour;
                var found = modules.entities.GetEntityAt(entity.Data.Coord + conn, out neighbour);
                if (found && !neighbour.Data.On)
                    continue;

                count++;
            }

            return count;
        }
    }
}
