using DG.Tweening;
using Zalvivo.Behaviours.Entities;
using Zalvivo.Data;
using Zalvivo.Interfaces;
using Zalvivo.Sim;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zalvivo.Managers
{
    /// <summary>
    /// Manager handling wires and entities belonging to the same circuit.
    /// </summary>
    public class LineManager
    {
        public const float WIRE_WIDTH_SMALL = 0.02f;
        public const float WIRE_WIDTH_MEDIUM = 0.03f;
        public const float WIRE_WIDTH_LARGE = 0.04f;
        public static int LINE_ID_COUNTER = -1;
        private const int MAX_LINES = 4;
        private const string WIRE_PREFIX = "Wire_";
        private ModuleRefs _modules;
        /// <summary>
        /// Last mesh Y rotation seen per cable; CheckForWireAdjustements compares against it to
        /// tell whether wires must be rebuilt or only rotated.
        /// </summary>
        private Dictionary<CableBehaviour, float> _cableRotation = new Dictionary<CableBehaviour, float>();
        /// <summary>
        /// Mesh Y rotation when the cable was first drawn. Rotation-only updates set each wire
        /// holder's Y to current rotation minus this value, e.g. start 90 and now 180 gives 90.
        /// </summary>
        private Dictionary<CableBehaviour, float> _cableStartRotation = new Dictionary<CableBehaviour, float>();
        /// <summary>
        /// Neighbours captured by SaveTempDataForDelete before a delete. RemoveWires drops the ones
        /// still adjacent and destroys the wires of the rest, then clears the list.
        /// </summary>
        private List<ICircuitEntityBehaviour> _tempOldNeighbours = new List<ICircuitEntityBehaviour>();
        /// <summary>
        /// Cables FindLineSource has walked since its first call, so a ring of cables is walked once.
        /// </summary>
        private HashSet<ICircuitEntityBehaviour> _foundCables = new HashSet<ICircuitEntityBehaviour>();
        /// <summary>
        /// Per-entity scratch state for CheckConnections. Entries are reset, not removed, on each
        /// pass, so entities that no longer exist keep stale entries.
        /// </summary>
        private Dictionary<ICircuitEntityBehaviour, ConnectionData> _connectionData = new Dictionary<ICircuitEntityBehaviour, ConnectionData>();

        /// <summary>
        /// Traversal state for one entity during CheckConnections: whether a producer or consumer
        /// walk reached it, and which of its four lines have been visited.
        /// </summary>
        private class ConnectionData
        {
            public bool hasProducer;
            public bool hasConsumer;
            public List<bool> linesChecked;

            public ConnectionData(bool hasProd, bool hasCons)
            {
                this.hasProducer = hasProd;
                this.hasConsumer = hasCons;
                // Exactly MAX_LINES entries, one per direction (0 forward, 1 right, 2 back, 3
                // left), matching the indices from GetLineIndex.
                this.linesChecked = new List<bool>
                {
                    false,
                    false,
                    false,
                    false
                };
            }

            /// <summary>
            /// Clears reachability and visited lines at the start of each CheckConnections pass.
            /// </summary>
            public void Reset()
            {
                this.hasProducer = false;
                this.hasConsumer = false;
                this.ResetLinesChecked();
            }

            /// <summary>
            /// Clears only the visited flags, so the producer and consumer results survive between
            /// traversal phases.
            /// </summary>
            public void ResetLinesChecked()
            {
                for (int i = 0; i < MAX_LINES; i++)
                {
                    this.linesChecked[i] = false;
                }
            }
        }

        public LineManager(ModuleRefs modules)
        {
            this._modules = modules;
            // This constructor creates the pulse manager and writes it into the shared module
            // refs, so that field is replaced each time a LineManager is built.
            this._modules.linePulseManager = new LinePulseManager(this._modules);
        }

        /// <summary>
        /// Try and create a connection between the given circuitEntity and a line with the given lineIndex.
        /// </summary>
        /// <param name="circuitEntity">Entity to connect to Line.</param>
        /// <param name="isPlaced">True if entity is being placed in the world.</param>
        /// <param name="isLoading">True if the entity is being loaded.</param>
        public void ConnectEntity(ICircuitEntityBehaviour circuitEntity, bool isPlaced, bool isLoading = false)
        {
            // Stay null when no source is found, which selects the lone-cable branch below.
            ICircuitEntityBehaviour source = null;
            ICircuitEntityBehaviour sourceNeighbour = null;
            int lineIndex = -1;

            CableBehaviour cable = circuitEntity as CableBehaviour;
            if (cable == null)
            {
                // This entity is not a line, we need to look at all lines of this entity and create the connections.
                int lineCount = circuitEntity.Lines.Count;
                for (int i = 0; i < lineCount; i++)
                {
                    // Directions that already hold a line are skipped, so placing a node next to
                    // existing lines never replaces them.
                    if (circuitEntity.Lines[i] == null)
                    {
                        // No source has been found for this line entry, look for one from the neighbours.
                        ICircuitEntityBehaviour lineSource = this.GetNeighbourEntity(circuitEntity, i);
                        if (lineSource != null)
                        {
                            // Found a source, create a new line_connection and assign the relevant lines in the connection entities.
                            source = circuitEntity;
                            sourceNeighbour = lineSource;

                            lineIndex = i;

                            // Called once per new direction, so a node with several free
                            // neighbours makes several independent lines.
                            this.CreateLine(circuitEntity, isPlaced, source, lineIndex, sourceNeighbour);
                        }
                    }
                }
            }
            else
            {
                // This entity is a line, we need to find the source and then create the line connection.
                this.FindLineSource(cable, null, ref source, ref sourceNeighbour, ref lineIndex);

                this.CreateLine(circuitEntity, isPlaced, source, lineIndex, sourceNeighbour);
            }

            // Special case for when a line is alone, ie not finding a source and we need to draw its own wires.
            if (source == null && cable != null)
            {
                LineData line = circuitEntity.Line;
                if (line == null)
                {
                    line = new LineData();
                    circuitEntity.Line = line;
                }

                this.ConnectLineSegments(circuitEntity, null, line);
                this.EnableDrawWires(isPlaced, cable);
            }

            // While loading, the status pass is skipped, presumably to run once after all entities
            // exist; callers must then run CheckConnections themselves.
            if (!isLoading)
            {
                this.CheckConnections();
            }
        }

        /// <summary>
        /// Try and remove the connections between the given circuitEntity and the source.
        /// </summary>
        /// <param name="circuitEntity">Entity to change from Line.</param>
        /// <param name="isRemoved">True if entity is being removed and not just being disrupted.</param>
        public void DisconnectEntity(ICircuitEntityBehaviour circuitEntity, bool isRemoved)
        {
            LineData line = null;

            // Wires are removed before any line data changes; RemoveWires reads the neighbour grid
            // and the saved temp neighbours.
            this.RemoveWires(circuitEntity, isRemoved);

            if (circuitEntity is CableBehaviour)
            {
                if (circuitEntity.Line != null && circuitEntity.Line.segments.Count > 0)
                {
                    CableBehaviour cable = circuitEntity as CableBehaviour;
                    line = circuitEntity.Line;
                    if (line != null)
                    {
                        // Switched-off state is applied to cables on the old line before the
                        // segment list is split apart.
                        this.CheckForLineDistruption(line.segments);

                        // Fix line after removing entity
                        LinkedListNode<ICircuitEntityBehaviour> lineNode = line.segments.First;
                        while (lineNode != null)
                        {
                            if (lineNode.Value == circuitEntity)
                            {
                                List<LinkedListNode<ICircuitEntityBehaviour>> neighbourNodes = new List<LinkedListNode<ICircuitEntityBehaviour>>();

                                // Only the two list neighbours of the removed cable are fixed.
                                // Either one may be null when the cable was at an end of the
                                // segment list.
                                neighbourNodes.Add(lineNode.Previous);
                                neighbourNodes.Add(lineNode.Next);

                                int nodeCount = neighbourNodes.Count;
                                for (int i = 0; i < nodeCount; i++)
                                {
                                    LinkedListNode<ICircuitEntityBehaviour> neighbourNode = neighbourNodes[i];
                                    if (neighbourNode != null)
                                    {
                                        ICircuitEntityBehaviour neighbour = neighbourNode.Value;
                                        if (!EntityTypeHelper.HasTag(neighbour.Data.Type, EntityType.CABLE))
                                        {
                                            // This child is not a Cable, so it has to have a LineData
                                            int lineIndex = this.GetLineIndex(neighbour, circuitEntity);
                                            neighbour.Lines[lineIndex] = null;
                                        }
                                        else
                                        {
                                            // A cable neighbour gets a fresh LineData and is
                                            // reconnected in loading mode, rebuilding its side of
                                            // the split line without a status pass.
                                            neighbour.Line = new LineData();
                                            this.ConnectEntity(neighbour, false, true);
                                        }
                                    }
                                }

                                break;
                            }

                            lineNode = lineNode.Next;
                        }

                        if (isRemoved)
                        {
                            circuitEntity.isDisrupted = false;
                            circuitEntity.isConnected = false;
                            circuitEntity.Line = new LineData();
                        }
                        else
                        {
                            circuitEntity.Line = new LineData();
                            // The disrupted cable is reconnected without loading the grid status;
                            // the status pass for the whole grid runs once at the end of this
                            // method.
                            this.ConnectEntity(circuitEntity, false, true);

                            circuitEntity.isDisrupted = true;

                            // Check if the cable is still connected to the same line as one of the neighbours after being disconnected
                            int neighbourCount = cable.Connections.Count;
                            for (int n = 0; n < neighbourCount; n++)
                            {
                                ICircuitEntityBehaviour neighbour = cable.Connections[n];
                                if (neighbour is CableBehaviour)
                                {
                                    // Assumes every cable connection has a non-null Line at this
                                    // point.
                                    lineNode = neighbour.Line.segments.First;
                                    while (lineNode != null)
                                    {
                                        if (lineNode.Value == circuitEntity)
                                        {
                                            circuitEntity.Line = neighbour.Line;
                                            break;
                                        }

                                        lineNode = lineNode.Next;
                                    } // lineNode
                                }
                            }
                        }
                    } // if line != null
                }
            }
            else
            {
                int lineCount = circuitEntity.Lines.Count;
                for (int i = 0; i < lineCount; i++)
                {
                    line = circuitEntity.Lines[i];
                    if (line == null)
                    {
                        continue;
                    }

                    // The lists are cleared in place because other entities on the line may still
                    // reference the same LineData; clearing empties it for all of them.
                    line.producers.Clear();
                    line.consumers.Clear();
                    line.segments.Clear();

                    circuitEntity.Lines[i] = null;
                }

                circuitEntity.isDisrupted = false;

                // Only consumers lose isConnected here; other node types keep theirs until
                // CheckConnections recomputes it.
                if (EntityTypeHelper.HasTag(circuitEntity.Data.Type, EntityType.CONSUMER))
                {
                    circuitEntity.isConnected = false;
                }
            }

            // Always runs, including when the entity was a cable with no line, so statuses stay in
            // step after every disconnect.
            this.CheckConnections();
        }

        /// <summary>
        /// Check the isDisrupted and isConnected status for all entities in the world and updates them if needed.
        /// </summary>
        public void CheckConnections()
        {
            // Get list of all circuit entities
            List<ICircuitEntityBehaviour> entityList = new List<ICircuitEntityBehaviour>();
            List<ICircuitEntityBehaviour> nodeList = new List<ICircuitEntityBehaviour>();
            _modules.entities.GetEntities<ICircuitEntityBehaviour>(ref entityList);

            int count = entityList.Count;
            for (int i = 0; i < count; i++)
            {
                ICircuitEntityBehaviour entity = entityList[i];

                if (this._connectionData.ContainsKey(entity))
                {
                    this._connectionData[entity].Reset();
                }
                else
                {
                    // Entities seen for the first time get an entry here. Every later
                    // _connectionData lookup by indexer relies on this, since it throws for a
                    // missing key.
                    this._connectionData.Add(entity, new ConnectionData(false, false));
                }

                // Filter only non-cable entities
                if (!EntityTypeHelper.HasTag(entity.Data.Type, EntityType.CABLE))
                {
                    nodeList.Add(entity);
                }
            }

            List<ProducerBehaviour> prodList = new List<ProducerBehaviour>();
            _modules.entities.GetEntities<ProducerBehaviour>(ref prodList);

            count = prodList.Count;
            for (int i = 0; i < count; i++)
            {
                ProducerBehaviour producer = prodList[i];
                this.CheckProducerConnections(producer);
            }

            count = nodeList.Count;
            for (int i = 0; i < count; i++)
            {
                ICircuitEntityBehaviour node = nodeList[i];
                // Without this, the consumer flood would treat every line the producer flood
                // visited as already checked and stop at once.
                this._connectionData[node].ResetLinesChecked();
            }

            List<ConsumerBehaviour> consumerList = new List<ConsumerBehaviour>();
            _modules.entities.GetEntities<ConsumerBehaviour>(ref consumerList);

            count = consumerList.Count;
            for (int i = 0; i < count; i++)
            {
                ConsumerBehaviour consumer = consumerList[i];
                this.CheckConsumerConnections(consumer);
            }

            count = nodeList.Count;
            for (int i = 0; i < count; i++)
            {
                ICircuitEntityBehaviour node = nodeList[i];
                _connectionData[node].ResetLinesChecked();
            }

            count = nodeList.Count;
            for (int i = 0; i < count; i++)
            {
                ICircuitEntityBehaviour circuitEntity = nodeList[i];
                this.SetConnectionStatus(circuitEntity);
            }
        }

        /// <summary>
        /// Check the isDisrupted status of the given circuitEntity.
        /// </summary>
        /// <param name="circuitEntity">Entity to check.</param>
        public void CheckForLineDistruption(ICircuitEntityBehaviour circuitEntity)
        {
            if (circuitEntity.isConnected)
            {
                List<LinkedList<ICircuitEntityBehaviour>> segmentList = new List<LinkedList<ICircuitEntityBehaviour>>();

                if (!EntityTypeHelper.HasTag(circuitEntity.Data.Type, EntityType.CABLE))
                {
                    for (int l = 0; l < MAX_LINES; l++)
                    {
                        LineData line = circuitEntity.Lines[l];
                        if (line != null)
                        {
                            segmentList.Add(line.segments);
                        }
                    }
                }
                else
                {
                    // Assumes a cable entity has a non-null Line here.
                    segmentList.Add(circuitEntity.Line.segments);
                }

                // Check disruptions for each found line.
                int lineCount = segmentList.Count;
                for (int l = 0; l < lineCount; l++)
                {
                    LinkedList<ICircuitEntityBehaviour> segments = segmentList[l];

                    bool disrupted = false;
                    LinkedListNode<ICircuitEntityBehaviour> lineNode = segments.First;
                    while (lineNode != null)
                    {
                        // Check whether any cable on the line is switched off.
                        CableBehaviour cable = lineNode.Value as CableBehaviour;
                        // One switched-off cable disrupts the whole line, not only the cables past
                        // it.
                        if (cable != null && !lineNode.Value.Data.On)
                        {
                            disrupted = true;
                            break;
                        }

                        lineNode = lineNode.Next;
                    }

                    lineNode = segments.First;
                    while (lineNode != null)
                    {
                        if (EntityTypeHelper.HasTag(lineNode.Value.Data.Type, EntityType.CABLE))
                        {
                            lineNode.Value.isDisrupted = disrupted;
                        }

                        lineNode = lineNode.Next;
                    }
                }
            }
        }

        /// <summary>
        /// Save temp data for entity and its neighbours to be used when deleting circuitEntities.
        /// </summary>
        /// <param name="source">Entity to collect temp data for.</param>
        public void SaveTempDataForDelete(ICircuitEntityBehaviour source)
        {
            this._tempOldNeighbours.Clear();

            // A cable with no line has no wires to tidy, so the list stays empty.
            if (source is CableBehaviour && source.Line == null)
            {
                return;
            }
            
            // The list is replaced by a new instance rather than filled, which is fine because
            // RemoveWires keeps only a reference to the field.
            this._tempOldNeighbours = this.GetNeighbours(source);
        }

        /// <summary>
        /// Clear all wires and redraw the given circuitEntities.
        /// </summary>
        public void RedrawWires(List<ICircuitEntityBehaviour> entities)
        {
            int count = entities.Count;
            for (int i = 0; i < count; i++)
            {
                ICircuitEntityBehaviour entity = entities[i];
                CableBehaviour cable = entity as CableBehaviour;
                // Only cables that have already been drawn once have a recorded rotation to
                // compare against.
                if (cable != null && this._cableRotation.ContainsKey(cable))
                {
                    Transform mesh = cable.transform.Find("Mesh");
                    this.CheckForWireAdjustements(cable, mesh);
                }
            }
        }

        /// <summary>
        /// Entity is unloaded and should only remove it's lines.
        /// </summary>
        /// <param name="circuitEntity"></param>
        public void Unload(ICircuitEntityBehaviour circuitEntity)
        {
            CableBehaviour cable = circuitEntity as CableBehaviour;
            if (cable != null)
            {
                LineData line = circuitEntity.Line;
                if (line != null)
                {
                    line.producers.Clear();
                    line.consumers.Clear();
                    line.segments.Clear();

                    circuitEntity.Line = null;
                }

                circuitEntity.isConnected = false;
                circuitEntity.isDisrupted = false;

                // Delete all wires.
                int wireCount = cable.WireHolder.childCount;
                // Children are walked backwards because DestroyImmediate detaches them at once and
                // would shift later indices.
                for (int i = wireCount - 1; i >= 0; i--)
                {
                    Transform wire = cable.WireHolder.GetChild(i);
                    if (wire.name.Contains(WIRE_PREFIX))
                    {
                        // Kills the drop tween of the wire being destroyed.
                        wire.DOKill();
                        cable.Wires.Remove(wire.gameObject);
                        UnityEngine.Object.DestroyImmediate(wire.gameObject);
                    }
                }

                if (this._cableRotation.ContainsKey(cable))
                {
                    this._cableRotation.Remove(cable);
                    this._cableStartRotation.Remove(cable);
                }
            }
            else if(!EntityTypeHelper.HasTag(circuitEntity.Data.Type, EntityType.CABLE))
            {
                for (int l = 0; l < MAX_LINES; l++)
                {
                    LineData line = circuitEntity.Lines[l];
                    if (line != null)
                    {
                        line.producers.Clear();
                        line.consumers.Clear();
                        line.segments.Clear();

                        circuitEntity.Lines[l] = null;
                        // Only cleared when a line existed; an entity with no lines keeps its
                        // disrupted flag.
                        circuitEntity.isDisrupted = false;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the index of the source's line that the coord of the wireEntity is pointing at.
        /// </summary>
        /// <returns>The line index.</returns>
        /// <param name="source">Source entity to look a index in it.</param>
        /// <param name="targetCable">Wire entity to find index of.</param>
        public int GetLineIndex(ICircuitEntityBehaviour source, ICircuitEntityBehaviour targetCable)
        {
            Vector3 cardinals = targetCable.GetGameObject().transform.position - source.GetGameObject().transform.position;
            if (cardinals.z == 1) return 0; // Forward.
            if (cardinals.x == 1) return 1; // Right.
            if (cardinals.z == -1) return 2; // Back.
            if (cardinals.x == -1) return 3; // Left.
            return -1;
        }

        /// <summary>
        /// Creates the line between the source and its neighbour.
        /// </summary>
        /// <param name="circuitEntity">Circuit entity.</param>
        /// <param name="isPlaced">If set to <c>true</c> is placed.</param>
        /// <param name="source">Source.</param>
        /// <param name="lineIndex">Line index.</param>
        /// <param name="sourceNeighbour">Source neighbour.</param>
        private void CreateLine(ICircuitEntityBehaviour circuitEntity, bool isPlaced, ICircuitEntityBehaviour source, int lineIndex, ICircuitEntityBehaviour sourceNeighbour)
        {
            if (source == null)
            {
                return;
            }

            LineData line = this.CreateNewLineData(source, lineIndex);
            this.AddProducerToLineData(source, line);
            this.AddConsumerToLineData(source, line);

            // The neighbour is also registered on the line because it may itself be a producer or
            // consumer when two nodes touch directly.
            this.AddProducerToLineData(sourceNeighbour, line);
            this.AddConsumerToLineData(sourceNeighbour, line);

            // Source goes first so the walk below appends cables and the far endpoint after it,
            // giving source…far end order.
            line.segments.AddFirst(source);

            // All lines created connect to a source.
            // Find the other end of the line and connect upto the source.
            this.ConnectLineSegments(sourceNeighbour, source, line);

            // Only when exactly one producer exists is the order reversed so that it starts from
            // that producer; with zero or two or more producers the source-first order is kept.
            // For example, source consumer C, cables A and B, then producer P gives C,A,B,P, which
            // becomes P,B,A,C.
            if (line.producers.Count == 1 && line.segments.First.Value != line.producers[0])
            {
                // Sort the segment list so that it starts with the first producer in the line.
                LinkedList<ICircuitEntityBehaviour> segments = new LinkedList<ICircuitEntityBehaviour>();
                LinkedListNode<ICircuitEntityBehaviour> lineNode = line.segments.Last;
                while (lineNode != null)
                {
                    segments.AddLast(lineNode.Value);
                    lineNode = lineNode.Previous;
                }

                // The reversal builds a new list. Entities that were given this LineData still see
                // it because they hold the LineData, not the list.
                line.segments = segments;
            }

            // Only has an effect when sourceNeighbour is already marked connected, so a freshly
            // placed cable keeps its disrupted flag until CheckConnections.
            this.CheckForLineDistruption(sourceNeighbour);

            // Draw wires.
            CableBehaviour cableBehaviour = circuitEntity as CableBehaviour;
            if (cableBehaviour != null)
            {
                // Wires are drawn for whichever side is a cable; a node-to-node line draws nothing
                // here.
                this.EnableDrawWires(isPlaced, cableBehaviour);
            }
            else
            {
                cableBehaviour = sourceNeighbour as CableBehaviour;
                if (cableBehaviour != null)
                {
                    this.EnableDrawWires(isPlaced, cableBehaviour);
                }
            }
        }

        /// <summary>
        /// Depth-first walk from a producer. Every non-cable node reachable through lines gets
        /// hasProducer. Each line of each node is entered at most once because of linesChecked.
        /// </summary>
        private void CheckProducerConnections(ICircuitEntityBehaviour source)
        {
            ConnectionData data = this._connectionData[source];
            data.hasProducer = true;


            List<LineData> lines = source.Lines;
            int lineCount = lines.Count;
            for (int l = 0; l < lineCount; l++)
            {
                // The flag is set before the line is followed, so cycles through the same node end
                // on the way back.
                if (data.linesChecked[l])
                {
                    continue;
                }

                data.linesChecked[l] = true;

                LineData line = lines[l];
                if (line == null)
                {
                    continue;
                }

                // A one-segment line has no other end to reach.
                if (line.segments.Count <= 1)
                {
                    continue;
                }

                // The far end is whichever endpoint is not this node. Lines are stored with a node
                // at one or both ends.
                ICircuitEntityBehaviour neighbour = line.segments.Last.Value;

                bool isNeighbourLast = true;
                if (neighbour == source)
                {
                    isNeighbourLast = false;
                    neighbour = line.segments.First.Value;
                }

                // A line that ends in a cable leads to no further node.
                if (EntityTypeHelper.HasTag(neighbour.Data.Type, EntityType.CABLE))
                {
                    continue;
                }

                // Neighbour is not a cable and will not have a Line member, we need to find out which line is the correct one pointing to this neighbour.
                ICircuitEntityBehaviour prevEntity = line.segments.Last.Previous.Value;
                if (!isNeighbourLast)
                {
                    prevEntity = line.segments.First.Next.Value;
                }

                int lineIndex = this.GetLineIndex(neighbour, prevEntity);
                // GetLineIndex's -1 is a signal to stop this walk for any node not lined up on the
                // grid.
                if (lineIndex == -1)
                {
                    continue;
                }

                // The computed index is not used; the whole neighbour is walked, and its own
                // linesChecked stops repeat visits.
                this.CheckProducerConnections(neighbour);
            }
        }

        /// <summary>
        /// Same walk as the producer one, but marks hasConsumer. It stops at producers, marking
        /// them without going past them.
        /// </summary>
        private void CheckConsumerConnections(ICircuitEntityBehaviour source)
        {
            ConnectionData data = this._connectionData[source];
            data.hasConsumer = true;


            List<LineData> lines = source.Lines;
            int lineCount = lines.Count;
            for (int l = 0; l < lineCount; l++)
            {
                if (data.linesChecked[l])
                {
                    continue;
                }

                data.linesChecked[l] = true;

                LineData line = lines[l];
                if (line == null)
                {
                    continue;
                }

                if (line.segments.Count <= 1)
                {
                    continue;
                }

                ICircuitEntityBehaviour neighbour = line.segments.Last.Value;

                bool isNeighbourLast = true;
                if (neighbour == source)
                {
                    isNeighbourLast = false;
                    neighbour = line.segments.First.Value;
                }

                if (EntityTypeHelper.HasTag(neighbour.Data.Type, EntityType.CABLE))
                {
                    continue;
                }

                // A producer is marked as serving a consumer, but the walk does not continue
                // through it, so consumers do not link through generators.
                if (EntityTypeHelper.HasTag(neighbour.Data.Type, EntityType.PRODUCER))
                {
                    this._connectionData[neighbour].hasConsumer = true;
                    continue;
                }

                // Neighbour is not a cable and will not have a Line member, we need to find out which line is the correct one pointing to this neighbour.
                ICircuitEntityBehaviour prevEntity = line.segments.Last.Previous.Value;
                if (!isNeighbourLast)
                {
                    prevEntity = line.segments.First.Next.Value;
                }

                int lineIndex = this.GetLineIndex(neighbour, prevEntity);
                if (lineIndex == -1)
                {
                    continue;
                }

                // Unlike the producer walk, the line of the neighbour that faces back is checked
                // before going into it.
                if (this._connectionData[neighbour].linesChecked[lineIndex])
                {
                    continue;
                }

                this.CheckConsumerConnections(neighbour);
            }
        }

        /// <summary>
        /// Sets isConnected on a node and isConnected and isDisrupted on the cables of each line it
        /// starts from. A line counts as connected when both ends were reached by both floods, or
        /// when it holds two or more producers.
        /// </summary>
        private void SetConnectionStatus(ICircuitEntityBehaviour source)
        {
            ConnectionData data = this._connectionData[source];

            bool isConnected = false;
            List<LineData> lines = source.Lines;
            int lineCount = lines.Count;
            for (int l = 0; l < lineCount; l++)
            {
                // linesChecked was cleared after the consumer walk, so each line of each node is
                // judged once. A line shared by two nodes is judged only by whichever is visited
                // first.
                if (data.linesChecked[l])
                {
                    continue;
                }

                data.linesChecked[l] = true;

                LineData line = lines[l];
                if (line == null)
                {
                    continue;
                }

                if (line.segments.Count <= 1)
                {
                    continue;
                }

                ICircuitEntityBehaviour neighbour = line.segments.Last.Value;
                if (neighbour == source)
                {
                    neighbour = line.segments.First.Value;
                }

                // Indexer lookup; the far endpoint must have been listed by GetEntities during
                // this pass or this throws.
                ConnectionData neighbourData = this._connectionData[neighbour];

                bool isLineConnected = false;
                if (data.hasConsumer && data.hasProducer && neighbourData.hasConsumer && neighbourData.hasProducer)
                {
                    isConnected = true;
                    isLineConnected = true;
                }
                else if (line.producers.Count >= 2)
                {
                    isLineConnected = true;
                    isConnected = true;
                }

                bool isDisrupted = false;
                LinkedListNode<ICircuitEntityBehaviour> lineNode = line.segments.First;
                while (lineNode != null)
                {
                    // Check for switched off cables and update the cables' isConnected value on the line.
                    ICircuitEntityBehaviour segmentEntity = lineNode.Value;
                    // Producers are skipped because they carry no isConnected or isDisrupted state
                    // here.
                    if (!EntityTypeHelper.HasTag(segmentEntity.Data.Type, EntityType.PRODUCER)) // Skip producer entities, since they don't have a isConnected and isDisrupted switch.
                    {
                        if (EntityTypeHelper.HasTag(segmentEntity.Data.Type, EntityType.CABLE) && !lineNode.Value.Data.On)
                        {
                            // The walk goes on past the switched-off cable, so the cables after it
                            // get this pass's isConnected value too.
                            isDisrupted = true;
                        }
                        else if (EntityTypeHelper.HasTag(segmentEntity.Data.Type, EntityType.CABLE))
                        {
                            segmentEntity.isConnected = isLineConnected;
                        }
                    }

                    lineNode = lineNode.Next;
                }

                lineNode = line.segments.First;
                while (lineNode != null)
                {
                    if (EntityTypeHelper.HasTag(lineNode.Value.Data.Type, EntityType.CABLE))
                    {
                        lineNode.Value.isDisrupted = isDisrupted;
                    }

                    lineNode = lineNode.Next;
                }
            }

            // Later lines override nothing: any one connected line makes the node connected.
            source.isConnected = isConnected;
        }

        /// <summary>
        /// Listen for when a cable is ready to draw wires.
        /// </summary>
        /// <param name="isPlaced">If set to <c>true</c> is placed.</param>
        /// <param name="cable">Cable.</param>
        private void EnableDrawWires(bool isPlaced, CableBehaviour cable)
        {
            if (isPlaced && !cable.isReady)
            {
                cable.OnDrawWires += this.DrawWires;
            }
            else
            {
                this.DrawWires(cable);
            }
        }

        /// <summary>
        /// Super call from 'Draw Wires' Event, from this.EnableDrawWires(). Used to bridge variable assignment for this instance of cable.
        /// </summary>
        /// <param name="cable">In cable.</param>
        private void DrawWires(CableBehaviour cable)
        {
            // Unsubscribes first so this handler runs once per subscription, even when called
            // directly.
            cable.OnDrawWires -= this.DrawWires;

            Transform sourceMesh = cable.transform.Find("Mesh");

            // An existing rotation record means the cable was drawn before. Rotation changes since
            // then are resolved before new wires are added.
            if (this._cableRotation.ContainsKey(cable))
            {
                this.CheckForWireAdjustements(cable, sourceMesh);
            }

            // The first time a cable is drawn, its current rotation becomes both the comparison
            // value and the base for later wire rotations.
            if (!this._cableRotation.ContainsKey(cable))
            {
                this._cableRotation.Add(cable, sourceMesh.localEulerAngles.y);
                this._cableStartRotation.Add(cable, sourceMesh.localEulerAngles.y);
            }

            int count = cable.Connections.Count;
            for (int i = 0; i < count; i++)
            {
                ICircuitEntityBehaviour target = cable.Connections[i];
                CableBehaviour targetCable = target as CableBehaviour;
                if (targetCable != null)
                {
                    // Cables that are not ready are skipped. They draw their own shared wire later
                    // when their event fires, and the duplicate check in the overload prevents
                    // doubles.
                    if (!targetCable.isReady)
                    {
                        continue;
                    }

                    Transform mesh = targetCable.transform.Find("Mesh");
                    if (this._cableRotation.ContainsKey(targetCable))
                    {
                        this.CheckForWireAdjustements(targetCable, mesh);
                    }
                    else
                    {
                        this._cableRotation.Add(targetCable, mesh.localEulerAngles.y);
                        this._cableStartRotation.Add(targetCable, mesh.localEulerAngles.y);
                    }

                    this.DrawWires(sourceMesh, cable, target);
                }
                else if (!EntityTypeHelper.HasTag(target.Data.Type, EntityType.CABLE))
                {
                    this.DrawWires(sourceMesh, cable, target);
                }
            }
        }

        /// <summary>
        /// Draws the wires for the given source and target. Also sets up wire holder and check dependencies and pass them in correctly.
        /// </summary>
        /// <param name="sourceMesh">Source mesh.</param>
        /// <param name="source">Source.</param>
        /// <param name="target">Target.</param>
        /// <param name="isRedraw">If set to <c>true</c> is redraw.</param>
        private void DrawWires(Transform sourceMesh, ICircuitEntityBehaviour source, ICircuitEntityBehaviour target, bool isRedraw = false)
        {
            Transform mesh = null;
            Vector3 targetScale = Vector3.one;

            if (this.SearchForWire(source, target.GetGameObject().name) != null)
            {
                return;
            }

            if (this.SearchForWire(target, source.GetGameObject().name) != null)
            {
                return;
            }

            Vector3 sourceScale = sourceMesh.localScale;
            // Both meshes are set to unit scale while point positions are read and restored
            // afterwards, so scaled meshes do not move the wire ends.
            sourceMesh.localScale = Vector3.one;
            if (target is CableBehaviour)
            {
                mesh = target.GetGameObject().transform.Find("Mesh");
                targetScale = mesh.localScale;
                mesh.localScale = Vector3.one;
            }

            GameObject holder = this.CreateNewGameObjectChild(source.WireHolder, WIRE_PREFIX + target.GetGameObject().name);
            GameObject p1 = this.CreateNewGameObjectChild(holder.transform, "Wire_0");
            GameObject p2 = this.CreateNewGameObjectChild(holder.transform, "Wire_1");
            GameObject p3 = this.CreateNewGameObjectChild(holder.transform, "Wire_2");
        
            List<Transform> sourcePoints = new List<Transform>();
            List<Transform> targetPoints = new List<Transform>();

            if (!EntityTypeHelper.HasTag(source.Data.Type, EntityType.CABLE))
            {
                // A node has one wire point per direction. Its side repeats that point three times
                // so all three strands meet there.
                int index = this.GetCardinalDirectionIndex(source, target);

                sourcePoints.Add(source.WirePoints[index]);
                sourcePoints.Add(source.WirePoints[index]);
                sourcePoints.Add(source.WirePoints[index]);
                // This keeps a reference to the target's own WirePoints list. If the target is
                // also not a cable, the Adds below add to that live list.
                targetPoints = target.WirePoints;
            }

            if (!EntityTypeHelper.HasTag(target.Data.Type, EntityType.CABLE))
            {
                int index = this.GetCardinalDirectionIndex(target, source);

                targetPoints.Add(target.WirePoints[index]);
                targetPoints.Add(target.WirePoints[index]);
                targetPoints.Add(target.WirePoints[index]);
                sourcePoints = source.WirePoints;
            }

            bool areWirePointsSorted = true;

            if (source is CableBehaviour && target is CableBehaviour)
            {
                // Sort the wiring when 2 cables are connected to each other.
                areWirePointsSorted = this.SortWirePoints(source.WirePoints, target.WirePoints, ref sourcePoints, ref targetPoints);
            }

            if (areWirePointsSorted)
            {
                // Cable size is found by matching the type's hash code with the PowerVizItem size
                // constants. Anything else counts as a non-cable, shown as -1 with width MaxValue.
                int sourceHashCode = source.Data.Type.GetHashCode();
                float sourceCableWidth = float.MaxValue;
                if (sourceHashCode == PowerVizItem.CABLE_SMALL_TYPE 
                    || sourceHashCode == PowerVizItem.CABLE_MEDIUM_TYPE 
                    || sourceHashCode == PowerVizItem.CABLE_LARGE_TYPE)
                {
                    sourceCableWidth =
                        sourceHashCode == PowerVizItem.CABLE_SMALL_TYPE ? WIRE_WIDTH_SMALL :
                        sourceHashCode == PowerVizItem.CABLE_MEDIUM_TYPE ? WIRE_WIDTH_MEDIUM :
                        sourceHashCode == PowerVizItem.CABLE_LARGE_TYPE ? WIRE_WIDTH_LARGE : float.MaxValue;
                }
                else
                {
                    sourceHashCode = -1;
                }

                int targetHashCode = target.Data.Type.GetHashCode();
                float targetCableWidth = float.MaxValue;
                if (targetHashCode == PowerVizItem.CABLE_SMALL_TYPE
                    || targetHashCode == PowerVizItem.CABLE_MEDIUM_TYPE
                    || targetHashCode == PowerVizItem.CABLE_LARGE_TYPE)
                {
                    targetCableWidth =
                        targetHashCode == PowerVizItem.CABLE_SMALL_TYPE ? WIRE_WIDTH_SMALL :
                        targetHashCode == PowerVizItem.CABLE_MEDIUM_TYPE ? WIRE_WIDTH_MEDIUM :
                        targetHashCode == PowerVizItem.CABLE_LARGE_TYPE ? WIRE_WIDTH_LARGE : float.MaxValue;
                }
                else
                {
                    targetHashCode = -1;
                }

                // The thinner width wins; thinnerHashCode holds its type and otherHashCode the
                // other one. For example, small 0.02 meets large 0.04: width 0.02, thinnerHashCode
                // small, otherHashCode large.
                float width = sourceCableWidth;
                int thinnerHashCode = sourceHashCode;
                int otherHashCode = targetHashCode;

                if (targetCableWidth < sourceCableWidth)
                {
                    width = targetCableWidth;
                    thinnerHashCode = targetHashCode;
                    otherHashCode = sourceHashCode;
                }

                List<GameObject> wireList = new List<GameObject>() {p1,p2,p3};

                // Strand choice: small draws the middle one, medium the outer two, large all
                // three. Mixed pairs only drop the middle when the thinner side is small with
                // medium or medium with large; pairs not listed draw all three.
                if((sourceHashCode == PowerVizItem.CABLE_SMALL_TYPE && targetHashCode == PowerVizItem.CABLE_SMALL_TYPE)
                    || (thinnerHashCode == PowerVizItem.CABLE_SMALL_TYPE && otherHashCode == -1)) // Small connect to non-cable
                {
                    wireList[0] = null;
                    wireList[2] = null;
                }
                else if((sourceHashCode == PowerVizItem.CABLE_MEDIUM_TYPE && targetHashCode == PowerVizItem.CABLE_MEDIUM_TYPE)
                    || (thinnerHashCode == PowerVizItem.CABLE_MEDIUM_TYPE && otherHashCode == -1)) // Medium connect to non-cable
                {
                    wireList[1] = null;
                }
                else if((sourceHashCode == PowerVizItem.CABLE_LARGE_TYPE && targetHashCode == PowerVizItem.CABLE_LARGE_TYPE)
                    || (thinnerHashCode == PowerVizItem.CABLE_LARGE_TYPE && otherHashCode == -1)) // Large connect to non-cable
                {
                    // All three wires are drawn.
                }
                else if (thinnerHashCode == PowerVizItem.CABLE_SMALL_TYPE && otherHashCode == PowerVizItem.CABLE_MEDIUM_TYPE)
                {
                    wireList[1] = null;
                }
                else if (thinnerHashCode == PowerVizItem.CABLE_MEDIUM_TYPE && otherHashCode == PowerVizItem.CABLE_LARGE_TYPE)
                {
                    wireList[1] = null;
                }


                int count = wireList.Count;
                for (int i = 0; i < count; i++)
                {
                    GameObject wire = wireList[i];
                    if (wire == null)
                    {
                        continue;
                    }

                    // Strand i goes from sourcePoints[i] to targetPoints[i], so both lists need at
                    // least three entries in matching order.
                    Transform sourcePoint = sourcePoints[i];
                    Transform targetPoint = targetPoints[i];

                    Vector3 point1 = sourcePoint.position;
                    Vector3 point2 = targetPoint.position;

                    // Sag of -0.1 with 2 as passed to CurveUtil.DrawSpline.
                    CurveUtil.DrawSpline(wire, point1, point2, -0.1f, 2, width);
                }
            }

            sourceMesh.localScale = sourceScale;
            // The holder is recorded even when sorting failed and no strands were drawn, so the
            // pair is not tried again.
            source.Wires.Add(holder);

            if (target is CableBehaviour)
            {
                mesh.localScale = targetScale;
            }


            // New wires start hidden 0.05 above and drop into place with a bounce. Redraws appear
            // at once with no animation.
            if (!isRedraw)
            {
                holder.SetActive(false);
                holder.transform.localPosition = new Vector3(0, 0.05f, 0);
                holder.transform.DOKill();
                holder.transform
                    .DOLocalMoveY(0, 0.5f)
                    .SetEase(Ease.OutBounce)
                    .SetDelay(0.05f)
                    .OnStart(
                        () => 
                        {
                            this.OnWireDropStart(holder.transform);
                        });
            }
        }

        /// <summary>
        /// Shows the holder only once its drop tween begins, after the 0.05 delay, so it does not
        /// appear at the raised position first.
        /// </summary>
        private void OnWireDropStart(Transform holder)
        {
            holder.gameObject.SetActive(true);
        }

        /// <summary>
        /// Sorts out the wire points for cables when they connect to each other.
        /// This is done by checking the direction the 2 connecting cables are facing and assigning the wire connection points in a mirrored matter.
        /// When the 2 cables are laying end to end the sag points jumps from up to down at the middle point, so the points is re-assigned to fit the sag.
        /// </summary>
        /// <returns><c>true</c>, if wire points was sorted, <c>false</c> otherwise.</returns>
        /// <param name="sourceWirePoints">Source wire points.</param>
        /// <param name="targetWirePoints">Target wire points.</param>
        /// <param name="sortedSourcePoints">Sorted source points.</param>
        /// <param name="sortedTargetPoints">Sorted target points.</param>
        private bool SortWirePoints(List<Transform> sourceWirePoints, List<Transform> targetWirePoints, ref List<Transform> sortedSourcePoints, ref List<Transform> sortedTargetPoints)
        {
            Vector3 rot1a = (sourceWirePoints[1].position - sourceWirePoints[0].position).normalized;
            Vector3 rot1b = (sourceWirePoints[1].position - sourceWirePoints[2].position).normalized;

            Vector3 rot2a = (targetWirePoints[1].position - targetWirePoints[0].position).normalized;
            Vector3 rot2b = (targetWirePoints[1].position - targetWirePoints[2].position).normalized;

            // Exact equality with 1 means axis-aligned; a tiny float error sends a straight cable
            // to the angled or fallback branch.
            if (Mathf.Abs(rot1a.x) == 1 || Mathf.Abs(rot2a.x) == 1) // X is Forward
            {
                if (rot1a.x > rot1b.x) // Positive facing
                {
                    sortedSourcePoints.Add(sourceWirePoints[0]);
                    sortedSourcePoints.Add(sourceWirePoints[1]);
                    sortedSourcePoints.Add(sourceWirePoints[2]);
                }
                else
                {
                    sortedSourcePoints.Add(sourceWirePoints[2]);
                    sortedSourcePoints.Add(sourceWirePoints[1]);
                    sortedSourcePoints.Add(sourceWirePoints[0]);
                }

                if (rot2a.x > rot2b.x) // Positive facing
                {
                    sortedTargetPoints.Add(targetWirePoints[0]);
                    sortedTargetPoints.Add(targetWirePoints[1]);
                    sortedTargetPoints.Add(targetWirePoints[2]);
                }
                else
                {
                    sortedTargetPoints.Add(targetWirePoints[2]);
                    sortedTargetPoints.Add(targetWirePoints[1]);
                    sortedTargetPoints.Add(targetWirePoints[0]);
                }

                return true;
            }
            else if (Mathf.Abs(rot1a.z) == 1 || Mathf.Abs(rot2a.z) == 1) // Z is Forward
            {
                if (rot1a.z > rot1b.z) // Positive facing
                {
                    sortedSourcePoints.Add(sourceWirePoints[0]);
                    sortedSourcePoints.Add(sourceWirePoints[1]);
                    sortedSourcePoints.Add(sourceWirePoints[2]);
                }
                else
                {
                    sortedSourcePoints.Add(sourceWirePoints[2]);
                    sortedSourcePoints.Add(sourceWirePoints[1]);
                    sortedSourcePoints.Add(sourceWirePoints[0]);
                }

                if (rot2a.z > rot2b.z) // Positive facing
                {
                    sortedTargetPoints.Add(targetWirePoints[0]);
                    sortedTargetPoints.Add(targetWirePoints[1]);
                    sortedTargetPoints.Add(targetWirePoints[2]);
                }
                else
                {
                    sortedTargetPoints.Add(targetWirePoints[2]);
                    sortedTargetPoints.Add(targetWirePoints[1]);
                    sortedTargetPoints.Add(targetWirePoints[0]);
                }

                return true;
            }
            else if (Mathf.Abs(rot1a.z) < 1f && Mathf.Abs(rot1a.z) > 0f && Mathf.Abs(rot2a.z) < 1f && Mathf.Abs(rot2a.z) > 0f)
            {
                // Angled cables.
                Vector3 sourceFirstPos = sourceWirePoints[0].position;
                Vector3 sourceLastPos = sourceWirePoints[2].position;

                Vector3 targetFirstPos = targetWirePoints[0].position;

                // Rounding to 0.1 allows small position error when matching ends.
                if (Math.Round(sourceFirstPos.x, 1) == Math.Round(targetFirstPos.x, 1) || Math.Round(sourceFirstPos.z, 1) == Math.Round(targetFirstPos.z, 1))
                {
                    // Assigning replaces the caller's lists with the cables' own WirePoints lists,
                    // not copies.
                    sortedSourcePoints = sourceWirePoints;
                    sortedTargetPoints = targetWirePoints;
                }
                else if (Math.Round(sourceLastPos.x, 1) == Math.Round(targetFirstPos.x, 1) || Math.Round(sourceLastPos.z, 1) == Math.Round(targetFirstPos.z, 1))
                {
                    sortedSourcePoints.Add(sourceWirePoints[2]);
                    sortedSourcePoints.Add(sourceWirePoints[1]);
                    sortedSourcePoints.Add(sourceWirePoints[0]);

                    sortedTargetPoints = targetWirePoints;
                }
                else
                {
                    D.Log("WTF - THIS SHOULDN'T HAPPEN");

                    sortedSourcePoints = sourceWirePoints;
                    sortedTargetPoints = targetWirePoints;

                    return false;
                }

                return true;
            }

            // Fallback keeps the original order, for example vertical offsets or mixed
            // orientations.
            sortedSourcePoints = sourceWirePoints;
            sortedTargetPoints = targetWirePoints;

            return true;
        }

        /// <summary>
        /// Creates a new child with the given parent and name.
        /// </summary>
        /// <returns>The new game object child.</returns>
        /// <param name="parent">Parent.</param>
        /// <param name="name">Name.</param>
        private GameObject CreateNewGameObjectChild(Transform parent, string name)
        {
            GameObject gameObject = new GameObject()
            {
                name = name,
                transform =
                {
                    parent = parent,
                    localPosition = Vector3.zero,
                    localEulerAngles = Vector3.zero,
                    localScale = Vector3.one
                }
            };

            return gameObject;
        }

        /// <summary>
        /// Get the index (0-3) of the source entity's connection point dependent from the targetCable.
        /// </summary>
        /// <returns>The cardinal direction index.</returns>
        /// <param name="source">Source entity.</param>
        /// <param name="targetCable">Cable entity.</param>
        private int GetCardinalDirectionIndex(ICircuitEntityBehaviour source, ICircuitEntityBehaviour targetCable)
        {
            int index = -1;
            int connectionCount = source.Data.Connections.Length;
            for (int i = 0; i < connectionCount; i++)
            {
                Point pos = source.Data.Connections[i];
                // A zero offset would point at the entity itself, so it is skipped.
                if (pos == Point.zero)
                {
                    continue;
                }

                ICircuitEntityBehaviour entity;
                if (this._modules.entities.GetEntityAt<ICircuitEntityBehaviour>(source.Data.Coord + pos, out entity) && entity == targetCable)
                {
                    // Entity found.
                    if (pos.y == 1) // Forward
                    {
                        index = 0;
                    }
                    else if (pos.x == 1) // Right
                    {
                        index = 1;
                    }
                    else if (pos.y == -1) // Back
                    {
                        index = 2;
                    }
                    else if (pos.x == -1) // Left
                    {
                        index = 3;
                    }
                }
            }

            return index;
        }

		/// <summary>
		/// Checks the cable's rotation for change, which could have occured when placing this cable in-between other cables.
		/// Will update the cables wires according to the rotational change.
		/// </summary>
		/// <param name="cable">In cable.</param>
		/// <param name="mesh">In mesh.</param>
		private void CheckForWireAdjustements(CableBehaviour cable, Transform mesh)
        {
            // Exact float compare; any tiny change goes on to the fraction test.
            if (mesh.localEulerAngles.y == this._cableRotation[cable])
            {
                return;
            }

            # region Wire Adjustements Test
            // Checks if the cable has changed their rotation. A rotation that will force a wire recalculation.
            // Find the 90* rotation state
            float modA = (float)Math.Round((mesh.localEulerAngles.y / 90) % 1, 1);
            float modB = (float)Math.Round((this._cableRotation[cable] / 90) % 1, 1);

            float dif = Mathf.Abs(modA - modB);
            if (dif > 0) // If there's a difference in the 90* rotation state, update the wires.
            {
                int connectionCount = cable.Connections.Count;
                for (int i = 0; i < connectionCount; i++)
                {
                    ICircuitEntityBehaviour target = cable.Connections[i];
                    if (target == cable)
                    {
                        continue;
                    }

                    GameObject wire = this.SearchForWire(cable, target.GetGameObject().name);
                    if (wire != null)
                    {
                        // Remove wire dependency for 'cableBehaviour' and the 'target' entity.
                        wire.transform.DOKill();
                        cable.Wires.Remove(wire);
                        UnityEngine.Object.DestroyImmediate(wire);

                        this.DrawWires(mesh, cable, target, true);
                    }

                    // cable.name here is the component's object name, the same name the holder was
                    // built from.
                    wire = this.SearchForWire(target, cable.name);
                    if (wire != null)
                    {
                        Transform targetMesh = target.GetGameObject().transform.Find("Mesh");

                        // Remove wire dependency for 'cableBehaviour' and the 'target' entity.
                        wire.transform.DOKill();
                        target.Wires.Remove(wire);
                        UnityEngine.Object.DestroyImmediate(wire);

                        this.DrawWires(targetMesh, target, cable, true);
                    }
                }
            }
            else
            {
                // Update all wire rotations to match the cable's current rotation.
                int wireCount = cable.WireHolder.childCount;
                for (int i = wireCount - 1; i >= 0; i--)
                {
                    Transform wire = cable.WireHolder.GetChild(i);
                    if (wire.name.Contains(WIRE_PREFIX))
                    {
                        Vector3 rot = wire.transform.localEulerAngles;
                        // Holder rotation is relative to the first-drawn rotation, since the
                        // spline points were laid out then.
                        rot.y = mesh.localEulerAngles.y - this._cableStartRotation[cable];

                        wire.transform.localEulerAngles = rot;
                    }
                }
            }

            // Stored even after a redraw so the next call compares against the new state.
            this._cableRotation[cable] = mesh.localEulerAngles.y;
            # endregion
        }

        /// <summary>
        /// Searchs the given source (which should be a parent) for wires and tries to find a match for nameStr.
        /// </summary>
        /// <returns>The for wire.</returns>
        /// <param name="source">Source.</param>
        /// <param name="nameStr">Name.</param>
        private GameObject SearchForWire(ICircuitEntityBehaviour source, string nameStr)
        {
            nameStr = WIRE_PREFIX + nameStr;

            int wireCount = source.Wires.Count;
            for (int i = 0; i < wireCount; i++)
            {
                GameObject wire = source.Wires[i];
                if (wire == null)
                {
                    continue;
                }

                if (wire.name == nameStr)
                {
                    return wire;
                }
            }

            return null;
        }

        /// <summary>
        /// Removes the wires dependency for the wireHolder, found within the source and removes all wires connected to the source.
        /// </summary>
        /// <param name="source">Source.</param>
        private void RemoveWires(ICircuitEntityBehaviour source, bool isRemoved)
        {
            // Save all current Neighbours
            List<ICircuitEntityBehaviour> neighbourList = this.GetNeighbours(source);

            int neighbourCount = neighbourList.Count;
            for (int i = 0; i < neighbourCount; i++)
            {
                ICircuitEntityBehaviour neighbour = neighbourList[i];
                // When only disrupted, still-adjacent neighbours are kept; when removed, every
                // saved neighbour loses its wire.
                if (!isRemoved && this._tempOldNeighbours.Contains(neighbour))
                {
                    // This wire is a current neighbour, remove it from temp neighbours to avoid it being deleted.
                    this._tempOldNeighbours.Remove(neighbour);
                }
            }

            CableBehaviour cable = source as CableBehaviour;
            if (cable != null && isRemoved)
            {
                // Remove wires dependency for the wireHolder, found within the cable and removes all wires connected to the cable.
                if (this._cableRotation.ContainsKey(cable))
                {
                    this._cableRotation.Remove(cable);
                    this._cableStartRotation.Remove(cable);
                }

                int wireCount = cable.WireHolder.childCount;
                for (int i = wireCount - 1; i >= 0; i--)
                {
                    Transform wire = cable.WireHolder.GetChild(i);
                    if (wire.name.Contains(WIRE_PREFIX))
                    {
                        wire.DOKill();
                        cable.Wires.Remove(wire.gameObject);
                        UnityEngine.Object.DestroyImmediate(wire.gameObject);
                    }
                }
            }

            int oldNeighbourCount = this._tempOldNeighbours.Count;
            for (int i = oldNeighbourCount - 1; i >= 0; i--)
            {
                ICircuitEntityBehaviour neighbour = this._tempOldNeighbours[i];
                GameObject wire = null;

                if (neighbour is CableBehaviour)
                {
                    wire = this.SearchForWire(neighbour, source.GetGameObject().name);
                }
                else
                {
                    // A node neighbour never owns the wire, because only cables draw, so the wire
                    // is looked for under the entity being removed.
                    wire = this.SearchForWire(source, neighbour.GetGameObject().name);
                }

                // We only remove the parent holder, since this will remove all children aswell.
                if (wire != null)
                {
                    wire.transform.DOKill();
                    // Removal is tried from the neighbour's list even when the wire was found in
                    // source's list, so in that case source keeps a destroyed reference, which
                    // SearchForWire then skips as null.
                    neighbour.Wires.Remove(wire);
                    UnityEngine.Object.DestroyImmediate(wire.gameObject);
                }
            }

            this._tempOldNeighbours.Clear();
        }

        /// <summary>
        /// Gets all neighbours of the given circuitEntity.
        /// </summary>
        /// <returns>The neighbours.</returns>
        /// <param name="circuitEntity">Circuit entity.</param>
        private List<ICircuitEntityBehaviour> GetNeighbours(ICircuitEntityBehaviour circuitEntity)
        {
            List<ICircuitEntityBehaviour> neighbours = new List<ICircuitEntityBehaviour>(MAX_LINES);

            int length = circuitEntity.Data.Connections.Length;
            for (int i = 0; i < length; i++)
            {
                Point pos = circuitEntity.Data.Connections[i];
                if (pos == Point.zero)
                {
                    continue;
                }

                ICircuitEntityBehaviour entity;
                if (this._modules.entities.GetEntityAt<ICircuitEntityBehaviour>(circuitEntity.Data.Coord + pos, out entity))
                {
                    neighbours.Add(entity);
                }
            }

            return neighbours;
        }

        /// <summary>
        /// Check if there is a cable &amp; that it is not 'On' in the given segments.
        /// This will determain if the line is disrupted by a cable being 'Off'
        /// </summary>
        /// <returns><c>true</c>, if line distruption was checked, <c>false</c> otherwise.</returns>
        /// <param name="segments">Segments.</param>
        private bool CheckForLineDistruption(LinkedList<ICircuitEntityBehaviour> segments)
        {
            bool isDisrupted = false;

            LinkedListNode<ICircuitEntityBehaviour> lineNode = segments.First;
            while (lineNode != null)
            {
                // Check whether any cable on the line is switched off.
                CableBehaviour cable = lineNode.Value as CableBehaviour;
                if (cable != null && !lineNode.Value.Data.On)
                {
                    isDisrupted = true;
                    break;
                }

                lineNode = lineNode.Next;
            }

            lineNode = segments.First;
            while (lineNode != null)
            {
                if (EntityTypeHelper.HasTag(lineNode.Value.Data.Type, EntityType.CABLE))
                {
                    lineNode.Value.isDisrupted = isDisrupted;
                }

                lineNode = lineNode.Next;
            }

            return isDisrupted;
        }

        /// <summary>
        /// Saves the line data for the given circuitEntity and its linked entities.
        /// This will connect entities to each other, and setup entities to belong to one 'corrent' line.
        /// Main use is when placing a new entity, old lines will be overridden and cleared in a 'Find &amp; Axe' matter.
        /// </summary>
        /// <param name="entity">Entity to save linedata for.</param>
        /// <param name="prevEntity">Entity's previous neighbour.</param>
        /// <param name="lineData">Line data.</param>
        private void ConnectLineSegments(ICircuitEntityBehaviour entity, ICircuitEntityBehaviour prevEntity, LineData lineData)
        {
            lineData.segments.AddLast(entity);

            bool cableCheck = false;
            if (entity is CableBehaviour)
            {
                cableCheck = true;

                entity.Line = lineData;
            }
            else
            {
                // For a non-cable, prevEntity must be exactly one unit away; a null prevEntity
                // throws.
                int lineIndex = this.GetLineIndex(entity, prevEntity);

                entity.Lines[lineIndex] = lineData;
            }

            if (!cableCheck)
            {
                return;
            }

            List<ICircuitEntityBehaviour> neighbours = this.GetNeighbours(entity);

            int neighbourCount = neighbours.Count;
            for (int i = 0; i < neighbourCount; i++)
            {
                ICircuitEntityBehaviour neighbour = neighbours[i];
                // The previous entity is skipped here, and a cable already on this line below, so a
                // ring of cables is walked once.
                if (neighbour == prevEntity)
                {
                    continue;
                }

                if (!EntityTypeHelper.HasTag(neighbour.Data.Type, EntityType.CABLE))
                {
                    lineData.segments.AddLast(neighbour);
                    this.AddProducerToLineData(neighbour, lineData);
                    this.AddConsumerToLineData(neighbour, lineData);

                    int neighbourLineIndex = this.GetLineIndex(neighbour, entity);
                    // A node reached that is also the line's first segment has closed a loop back
                    // to the source. It gets its own reversed copy of the segments instead of the
                    // shared line.
                    if (lineData.segments.First.Value == neighbour)
                    {
                        LineData tempLineData = this.CreateNewLineData(neighbour, neighbourLineIndex);
                        neighbour.Lines[neighbourLineIndex] = tempLineData;

                        tempLineData.segments.Clear();
                        LinkedList<ICircuitEntityBehaviour> reversedSegments = new LinkedList<ICircuitEntityBehaviour>();
                        LinkedListNode<ICircuitEntityBehaviour> segmentNode = lineData.segments.Last;
                        while (segmentNode != null)
                        {
                            reversedSegments.AddLast(segmentNode.Value);
                            segmentNode = segmentNode.Previous;
                        }
                        tempLineData.segments = reversedSegments;
                    }
                    else
                    {
                        // The end node shares the same LineData instance, so later changes through
                        // either end are seen by both.
                        neighbour.Lines[neighbourLineIndex] = lineData;
                    }

                    continue;
                }

                if (neighbour.Line == lineData)
                {
                    continue;
                }

                this.ConnectLineSegments(neighbour, entity, lineData);
            }
        }

        /// <summary>
        /// Assigns the given consumer or tranformer to the given lineData.
        /// </summary>
        /// <param name="consumer">Consumer transformer to assign to line.</param>
        /// <param name="lineData">Line data.</param>
        private void AddConsumerToLineData(ICircuitEntityBehaviour consumer, LineData lineData)
        {
            // Null and duplicate inputs are ignored; transformers count as consumers.
            if (consumer == null)
            {
                return;
            }

            if (!EntityTypeHelper.HasTag(consumer.Data.Type, EntityType.CONSUMER) &&
                !EntityTypeHelper.HasTag(consumer.Data.Type, EntityType.TRANSFORMER) )
            {
                return;
            }

            if (lineData.consumers.Contains(consumer))
            {
                return;
            }

            lineData.consumers.Add(consumer);
        }

        /// <summary>
        /// Assigns the given producer with the given lineData.
        /// </summary>
        /// <param name="producer">Producer.</param>
        /// <param name="lineData">Line data.</param>
        private void AddProducerToLineData(ICircuitEntityBehaviour producer, LineData lineData)
        {
            // Null, non-producer and duplicate inputs are ignored.
            if (producer == null)
            {
                return;
            }

            if (!EntityTypeHelper.HasTag(producer.Data.Type, EntityType.PRODUCER))
            {
                return;
            }

            if (lineData.producers.Contains(producer))
            {
                return;
            }

            lineData.producers.Add(producer);
        }

        /// <summary>
        /// Creates a new line data variable to be saved within the line data arrays of the given source, and with the given lineIndex.
        /// </summary>
        /// <returns>The new line data.</returns>
        /// <param name="source">Source.</param>
        /// <param name="lineIndex">Line index.</param>
        private LineData CreateNewLineData(ICircuitEntityBehaviour source, int lineIndex)
        {
            LineData lineData = new LineData();

            this.AddProducerToLineData(source, lineData);
            this.AddConsumerToLineData(source, lineData);

            source.Lines[lineIndex] = lineData;

            return lineData;
        }

        /// <summary>
        /// Go through all circuitEntities entities to find which circuitEntity is the source of the cable chain.
        /// </summary>
        /// <param name="entity">Circuit entity to look for source in neighbours of.</param>
        /// <param name="prevEntity">Previous circuit that was explored..</param>
        /// <param name="source">Found source entity.</param>
        private void FindLineSource(ICircuitEntityBehaviour entity, ICircuitEntityBehaviour prevEntity, ref ICircuitEntityBehaviour source, ref ICircuitEntityBehaviour sourceNeighbour, ref int lineIndex)
        {
            if (prevEntity == null)
            {
                this._foundCables.Clear();
            }

            if (!this._foundCables.Add(entity))
            {
                return;
            }

            List<ICircuitEntityBehaviour> neighbours = this.GetNeighbours(entity);

            int neighbourCount = neighbours.Count;
            for (int i = 0; i < neighbourCount; i++)
            {
                ICircuitEntityBehaviour neighbour = neighbours[i];

                if (neighbour == prevEntity)
                {
                    continue;
                }

                if (!EntityTypeHelper.HasTag(neighbour.Data.Type, EntityType.CABLE))
                {
                    source = neighbour;
                    sourceNeighbour = entity;
                    lineIndex = this.GetLineIndex(source, entity);
                    return;
                }
                else
                {
                    this.FindLineSource(neighbour, entity, ref source, ref sourceNeighbour, ref lineIndex);
                }
            }
        }

        /// <summary>
        /// Gets the neighbour entity of the given source, with the given lineIndex.
        /// </summary>
        /// <returns>Neighbour entity.</returns>
        /// <param name="source">Source.</param>
        /// <param name="lineIndex">Line index.</param>
        private ICircuitEntityBehaviour GetNeighbourEntity(ICircuitEntityBehaviour source, int lineIndex)
        {
            int connectionCount = source.Data.Connections.Length;
            for (int i = 0; i < connectionCount; i++)
            {
                Point pos = source.Data.Connections[i];
                if (pos == Point.zero)
                {
                    continue;
                }

                bool lineIndexFound = false;
                lineIndexFound |= lineIndex == 0 && pos.y == 1; // Forward
                lineIndexFound |= lineIndex == 1 && pos.x == 1; // Right
                lineIndexFound |= lineIndex == 2 && pos.y == -1; // Back
                lineIndexFound |= lineIndex == 3 && pos.x == -1; // Left

                if (lineIndexFound)
                {
                    ICircuitEntityBehaviour entity;
                    if (this._modules.entities.GetEntityAt<ICircuitEntityBehaviour>(source.Data.Coord + pos, out entity))
                    {
                        return entity;
                    }

                    return null;
                }
            }

            return null;
        }
    }
}
