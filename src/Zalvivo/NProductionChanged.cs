/*
 * Message carrying a producer with its production and a percentage; the getter casts directly, so
 * a producer that is not an IGameEntityBehaviour throws InvalidCastException, and a null one
 * yields null.
 */
using UnityEngine;
using Zalvivo;
using Zalvivo.Data;
using Zalvivo.Interfaces;

namespace Zalvivo {
    /// <summary>
    /// NProduntionChanged message.
    /// </summary>
    public class NProductionChanged : SollaVik.Message , IEntityMessage {

        public IProducer entity;
        public float production;
        public float percentage;

        #region IEnitityMessage
        IGameEntityBehaviour IEntityMessage.entity {
            get {
                return (IGameEntityBehaviour)entity;
            }
        }
        #endregion
    }
}
