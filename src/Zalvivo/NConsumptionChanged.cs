/*
 * Message carrying a consumer and its consumption. The getter casts directly, so a consumer that
 * is not an IGameEntityBehaviour throws InvalidCastException, while a null consumer yields null.
 */
using UnityEngine;
using Zalvivo;
using Zalvivo.Data;
using Zalvivo.Interfaces;

namespace Zalvivo {
    /// <summary>
    /// NConsumptionChanged message.
    /// </summary>
    public class NConsumptionChanged : SollaVik.Message , IEntityMessage {

        public IConsumer entity;
        public float consumption;

        #region IEnitityMessage
        IGameEntityBehaviour IEntityMessage.entity {
            get {
                return (IGameEntityBehaviour)entity;
            }
        }
        #endregion
    }
}
