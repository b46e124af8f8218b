/*
 * Asks the constructor module to create an entity of the configured EntityType at the configured
 * tile. It is the type-based counterpart of BuildEntityDefinitionEvent.
 */
using Zalvivo.Data;
using Zalvivo.Events;
using Zalvivo.Managers;
using FullSerializer;
using SollaVik;
using Zalvivo.Sim;

namespace Assets.Scripts.EventSystem.Events
{
    [fsObject(MemberSerialization = fsMemberSerialization.OptIn)]
    public class BuildEntityTypeEvent : EventBase
    {
        [UnityEngine.SerializeField]
        public Point tile;
        [UnityEngine.SerializeField]
        public EntityType type;
        public override void Activate()
        {
            this.modules.constructor.CreateEntity(this.type, this.tile);
        }
    }
}
