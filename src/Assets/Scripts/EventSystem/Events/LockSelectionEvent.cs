/*
 * Dispatches a CLimitEntitySelect message. It carries either the entities found on the listed
 * tiles or, when unlockAll is set, a null list.
 */
using System.Collections.Generic;
using Zalvivo;
using Zalvivo.Data;
using Zalvivo.Events;
using Zalvivo.Managers;
using FullSerializer;
using FullInspector;
using SollaVik;
using Zalvivo.Interfaces;
using Zalvivo.Sim;

namespace Assets.Scripts.EventSystem.Events
{
    [fsObject(MemberSerialization = fsMemberSerialization.OptIn)]
    public class LockSelectionEvent : EventBase
    {
        [UnityEngine.SerializeField]
        public bool unlockAll;
        
        [UnityEngine.SerializeField, InspectorHideIf("unlockAll")]
        public List<Point> tiles;
        public override void Activate()
        {
            if (unlockAll)
            {
                // unlockAll sends null rather than an empty list. The tile list is then ignored
                // and hidden in the inspector.
                Messenger.Dispatch(new CLimitEntitySelect()
                {
                    entities = null
                });
                return;
            }
            var entities = new List<IGameEntityBehaviour>();
            foreach (var point in this.tiles)
            {
                IGameEntityBehaviour entity;
                this.modules.entities.GetEntityAt(point, out entity);
                // Tiles without an entity are skipped, so if none match, an empty list is
                // dispatched, which differs from the null sent by unlockAll.
                if (entity == null) continue;
                entities.Add(entity);
            }
            Messenger.Dispatch(new CLimitEntitySelect()
            {
                entities = entities
            });
        }
    }
}
