/*
 * Breaks the one live cable that scores highest for load. Each non-cable entity is visited in
 * turn, and its switched-on neighbouring cables are collected and their currents summed. Each of
 * those cables is scored as a base cost (1000 next to a producer, 500 otherwise), halved unless
 * the cable is over capacity, plus its own current. The top cable gets the BROKEN tag and a
 * QRepairRequest with the configured duration. A consumer fed by exactly one cable cuts this short
 * and has that cable broken at once.
 */
using System;
using System.Collections.Generic;
using Zalvivo;
using Zalvivo.Data;
using Zalvivo.Events;
using Zalvivo.Behaviours.Entities;
using FullSerializer;
using SollaVik;
using Zalvivo.Interfaces;

namespace Assets.Scripts.EventSystem.Events
{
    [fsObject(MemberSerialization = fsMemberSerialization.OptIn)]
    public class AdvancedBreakDownEvent : EventBase
    {
        [UnityEngine.SerializeField]
        public float duration = 5f;

        public override void Activate()
        {
            IGameEntityBehaviour entity;
            //get all entities, sort out all cables
            var entities = new List<ICircuitEntityBehaviour>();
            this.modules.entities.GetEntities(ref entities);
            // Walks backwards so that RemoveAt does not shift indices still to be visited. Only
            // cables are removed, leaving the entities whose surroundings get scored.
            for (int i = entities.Count - 1; i >=0 ; i--)
            {
                if (entities[i] is CableBehaviour)
                {
                    entities.RemoveAt(i);
                }
            }

            var cablesToBreak = new List<KeyValuePair<CableBehaviour, float>>();

            foreach (var ent in entities)
            {
                var neighbours = new List<ICircuitEntityBehaviour>(4);
                this.modules.entities.GetNeighbours<ICircuitEntityBehaviour>(ent.Data.Coord, ref neighbours);

                var attachedCables = new List<CableBehaviour>(4);
                int cableCount = 0;
                float cablePower = 0;

                foreach (var neighbour in neighbours)
                {
                    var neighbourCable = neighbour as CableBehaviour;
                    // Only neighbours that are cables and switched on count. Their currents feed
                    // both the power sum and each cable's score.
                    if (neighbourCable != null && neighbour.Data.On)
                    {
                        attachedCables.Add(neighbourCable);
                        cablePower += neighbourCable.Current;
                        cableCount++;
                    }
                }

                //if there is one cable, and the entity is a consumer, cablePower == 0 so we just break that one
                if (cableCount == 1 && ent is IConsumer)
                {
                    // Breaks this cable and returns from Activate, so later entities are never
                    // scored and cablesToBreak is discarded, even if it already holds higher
                    // scores.
                    entity = attachedCables[0];
                    entity.Data.Tags = TagsUtil.AddTag(entity.Data.Tags, EntityTags.BROKEN);
                    Messenger.Dispatch(new QRepairRequest()
                    {
                        entity = entity,
                        duration = duration
                    });
                    return;
                }

                var baseCost = ent is IProducer ? 1000 : 500;

                foreach (var cable in attachedCables)
                {
                    if (cableCount <= 1)
                    {
                        cablesToBreak.Add(new KeyValuePair<CableBehaviour, float>(cable, baseCost + cable.Current));
                    }
                    else
                    {
                        // Compares capacity with the total current spread over the other cables.
                        // Example: currents 10, 20 and 30 give 60 / 2 = 30. Next to a producer, a
                        // cable carrying 10 with maxCapacity 25 scores 1000 + 10, and with
                        // maxCapacity 40 it scores 500 + 10.
                        var maxPowerExceeded = cable.Data.maxCapacity < (cablePower / (cableCount - 1));
                        var baseFactor = maxPowerExceeded ? 1f : 0.5f;
                        cablesToBreak.Add(new KeyValuePair<CableBehaviour, float>(cable, baseCost * baseFactor + cable.Current));
                    }
                }
                
            }

            //sort dictionary by value => break worst cable
            cablesToBreak.Sort((pair1, pair2) => Math.Sign(pair2.Value - pair1.Value));

            // No visited entity had a live cable beside it, so nothing breaks.
            if (cablesToBreak.Count < 1)
            {
                return;
            }

            // The sort above orders scores from highest to lowest, so index 0 is the cable picked.
            // A cable next to several entities may be listed more than once.
            entity = cablesToBreak[0].Key;
            entity.Data.Tags = TagsUtil.AddTag(entity.Data.Tags, EntityTags.BROKEN);
            Messenger.Dispatch(new QRepairRequest()
            {
                entity = entity,
                duration = duration
            });
        }
    }
}
