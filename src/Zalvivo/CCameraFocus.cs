/*
 * Message carrying a focus entity, a position with a flag for whether it is in world space, and a
 * zoom value; the explicit IEntityMessage getter returns the same entity.
 */
using UnityEngine;
using Zalvivo.Interfaces;

namespace Zalvivo {
    public class CCameraFocus : SollaVik.Message , IEntityMessage {

        public IGameEntityBehaviour entity;
        public bool positionIsWorldSpace;
        public Vector3 position;
        public float zoom;

        #region IEntityMessage
        IGameEntityBehaviour IEntityMessage.entity {
            get {
                return entity;
            }
        }
        #endregion
    }
}
