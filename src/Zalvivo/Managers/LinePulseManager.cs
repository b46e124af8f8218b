using System.Collections.Generic;
using SollaVik;
using Zalvivo.Behaviours.Entities;
using Zalvivo.Interfaces;

namespace Zalvivo.Managers
{
    /// <summary>
    /// Keeps one pulse walking each line that starts at a producer, while its cables carry
    /// current: from the producer across every cable to the far end, one leg per PowerVizItem.
    /// </summary>
    public class LinePulseManager
    {
        private ModuleRefs modules;
        private List<PulseData> pool = new List<PulseData>();
        private HashSet<LineData> pulsing = new HashSet<LineData>();
        private List<IProducer> producers = new List<IProducer>();

        /// <summary>
        /// Built while LevelManager is still building its modules, so only the level is read here.
        /// </summary>
        public LinePulseManager(ModuleRefs modules)
        {
            this.modules = modules;
            modules.level.OnUpdate += Update;
        }

        private void Update()
        {
            producers.Clear();
            modules.entities.GetEntities(ref producers);
            foreach (IProducer producer in producers)
            {
                foreach (LineData line in producer.Lines)
                {
                    if (line == null || pulsing.Contains(line) || line.segments.First == null || line.segments.First.Value != producer)
                        continue;

                    LinkedListNode<ICircuitEntityBehaviour> first = line.segments.First;
                    CableBehaviour cable = first.Next == null ? null : first.Next.Value as CableBehaviour;
                    if (!CarriesPulse(cable))
                        continue;

                    PulseData data = Spawn(line);
                    data.currentNode = first;
                    data.currentCable = cable;
                    cable.vizItem.SetupPulseGO(data, producer);
                    cable.vizItem.AnimatePulseFromStart(data, NextLeg);
                }
            }
        }

        /// <summary>
        /// Runs when a leg ends: the pulse goes on into the next cable, or into the far end, or
        /// is despawned when the line has changed under it.
        /// </summary>
        private void NextLeg(PulseData data)
        {
            if (data.line == null)
                return;

            LinkedListNode<ICircuitEntityBehaviour> next = data.currentNode.Next;
            if (next == null)
            {
                DespawnPulse(data);
                return;
            }

            CableBehaviour cable = next.Value as CableBehaviour;
            if (cable != null)
            {
                if (!CarriesPulse(cable) || next.Next == null)
                {
                    DespawnPulse(data);
                    return;
                }
                data.currentNode = next;
                data.currentCable = cable;
                cable.vizItem.AnimatePulse(data, NextLeg);
            }
            else if (next.Value.vizItem != null)
            {
                data.currentNode = next;
                next.Value.vizItem.AnimatePulseToEnd(data, DespawnPulse);
            }
            else
            {
                DespawnPulse(data);
            }
        }

        private bool CarriesPulse(CableBehaviour cable)
        {
            return cable != null && cable.vizItem != null && cable.isConnected && !cable.isDisrupted && cable.Current > 0.01f;
        }

        private PulseData Spawn(LineData line)
        {
            PulseData data;
            if (pool.Count > 0)
            {
                data = pool[pool.Count - 1];
                pool.RemoveAt(pool.Count - 1);
            }
            else
            {
                data = new PulseData();
                data.pulseGO = GOAssembler.Create().SetName("Pulse").SetParent(modules.level.root, true).gameObject;
            }
            data.line = line;
            data.pulseGO.SetActive(true);
            pulsing.Add(line);
            return data;
        }

        /// <summary>
        /// Returns the pulse to the pool. A pulse already returned is left alone.
        /// </summary>
        public void DespawnPulse(PulseData data)
        {
            if (data == null || data.line == null)
                return;

            pulsing.Remove(data.line);
            data.line = null;
            data.currentNode = null;
            data.currentCable = null;
            data.pulseGO.SetActive(false);
            pool.Add(data);
        }
    }
}
