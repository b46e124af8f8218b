/*
 * Asks the constructor module to create an entity from a full entity definition at the configured
 * tile. BuildEntityTypeEvent does the same from an EntityType value.
 */
using Zalvivo.Data;
using Zalvivo.Events;
using Zalvivo.Managers;
using FullSerializer;
using SollaVik;
using Zalvivo.Interfaces;
using Zalvivo.Sim;

namespace Assets.Scripts.EventSystem.Events
{
    [fsObject(MemberSerialization = fsMemberSerialization.OptIn)]
    public class BuildEntityDefinitionEvent : EventBase
    {
        [UnityEngine.SerializeField]
        public Point tile;
        [UnityEngine.SerializeField]
        public IGameEntityDefinition definition;
        public override void Activate()
        {
            this.modules.constructor.CreateEntity(definition, this.tile);
        }
    }
}
