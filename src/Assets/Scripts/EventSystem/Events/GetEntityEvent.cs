/*
 * Picks one stage entity and forwards it to a chained message event. Activate refills a reused
 * list from the entity module and drops entities whose type fails the filter. It then chooses
 * either the one nearest the camera focus point or a random one, writes it into a single reused
 * message and activates evt with it.
 */
using FullInspector;
using FullSerializer;
using SollaVik;
using Zalvivo;
using Zalvivo.Data;
using Zalvivo.Events;
using Zalvivo.Interfaces;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.EventSystem.Events
{
    [fsObject(MemberSerialization = fsMemberSerialization.OptIn)]
    public class GetEntityEvent : EventBase, IEventConnector
    {
		public enum SelectionMode
		{
            CLOSEST_TO_CAMERA,
            RANDOM
		}

        [SerializeField]
        public SelectionMode mode;
        [SerializeField]
        public EntityType filter;
        [SerializeField]
        public MessageEventBase evt { get; set; }

        /// <summary>
        /// Created once in Init and reused, so each Activate overwrites the entity of the same
        /// message object.
        /// </summary>
        NEntityMessage msg;

        List<IGameEntityBehaviour> stageEntities;

        TimeLineEntry entry;

        public override void Init(ModuleRefs modules, TimeLineEntry entry = null)
        {
            this.entry = entry;
            base.Init(modules, entry);
            if (evt != null) evt.Init(modules, entry);

            msg = new NEntityMessage();
            stageEntities = new List<IGameEntityBehaviour>(20);
        }

        public override void Activate()
        {
            stageEntities.Clear();
            modules.entities.GetEntities(ref stageEntities);

            // Walks backwards so RemoveAt does not shift entries that are still to be checked.
            for(int i = stageEntities.Count - 1; i >= 0; i--)
            {
                var entityType = stageEntities[i].Data.Type;
                bool matches = true;
                // A filter part equal to 0 accepts any entity; otherwise HasTag must pass for that
                // part. All three parts (base, production, size) must pass.
                matches &= EntityTypeHelper.GetBaseType(filter) == 0 || EntityTypeHelper.HasTag(EntityTypeHelper.GetBaseType(filter), EntityTypeHelper.GetBaseType(entityType));
                matches &= EntityTypeHelper.GetProductionType(filter) == 0 || EntityTypeHelper.HasTag(EntityTypeHelper.GetProductionType(filter), EntityTypeHelper.GetProductionType(entityType));
                matches &= EntityTypeHelper.GetSizeType(filter) == 0 || EntityTypeHelper.HasTag(EntityTypeHelper.GetSizeType(filter), EntityTypeHelper.GetSizeType(entityType));
                if(!matches)
                {
                    stageEntities.RemoveAt(i);
                }
            }

            IGameEntityBehaviour selection = null;
            switch (mode)
            {
                case SelectionMode.CLOSEST_TO_CAMERA:
                    Vector3 cameraPos = modules.mobileTouchCamera.focusPoint.position;
                    float dist = float.PositiveInfinity;
                    foreach (var curEntity in stageEntities)
                    {
                        // Squared distance gives the same ordering as distance without a square
                        // root; on a tie the earlier entity is kept because the test is strict.
                        float curDist = (curEntity.GetGameObject().transform.position - cameraPos).sqrMagnitude;
                        if (curDist < dist)
                        {
                            selection = curEntity;
                            dist = curDist;
                        }
                    }
                    break;
                case SelectionMode.RANDOM:
                    if (stageEntities.Count > 0)
                    {
                        // Each entity is equally likely: with 4 entities, an index from 0 to 3.
                        int idx = UnityEngine.Random.Range(0, stageEntities.Count);
                        selection = stageEntities[idx];
                    }
                    break;
            }
            // If no entity matched, both modes leave selection null, and evt still receives the
            // message with a null entity.
            msg.entity = selection;

            if (evt != null)
                evt.Activate(msg);
        }
    }
}
