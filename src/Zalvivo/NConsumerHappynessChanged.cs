/*
 * Message carrying a consumer and a float value. The IEntityMessage getter uses an as cast, so a
 * consumer that is not an IGameEntityBehaviour yields null instead of throwing.
 */
using UnityEngine;
using Zalvivo;
using Zalvivo.Data;
using Zalvivo.Interfaces;

namespace Zalvivo {
    /// <summary>
    /// NConsumerHappynessChanged message.
    /// </summary>
    public class NConsumerHappynessChanged : SollaVik.Message , IEntityMessage {

        public IConsumer entity;
        public float value;

        #region IEnitityMessage
        IGameEntityBehaviour IEntityMessage.entity {
            get {
                return entity as IGameEntityBehaviour;
            }
        }
        #endregion
    }
}
