/*
 * Breaks whatever circuit entity sits on the configured tile by tagging it BROKEN and dispatching
 * a QRepairRequest with the repair duration. An empty tile makes activation a no-op.
 */
using Zalvivo;
using Zalvivo.Data;
using Zalvivo.Events;
using FullSerializer;
using SollaVik;

namespace Assets.Scripts.EventSystem.Events
{
    [fsObject(MemberSerialization = fsMemberSerialization.OptIn)]
    public class BreakDownEvent: EventBase

    {
        [UnityEngine.SerializeField]
        public Zalvivo.Sim.Point tile;
        [UnityEngine.SerializeField]
        public float duration = 5f;
        public override void Activate()
        {
            Zalvivo.Interfaces.ICircuitEntityBehaviour tileEntity;
            this.modules.entities.GetEntityAt(this.tile, out tileEntity);
            if (tileEntity == null)
                return;
            tileEntity.Data.Tags = TagsUtil.AddTag(tileEntity.Data.Tags, EntityTags.BROKEN);
            // The tag is written before the dispatch, so anything handling the request sees the
            // entity already tagged.
            Messenger.Dispatch(new QRepairRequest() {
                entity = tileEntity,
                duration = duration
            });
        }
    }
}
