/*
 * Message carrying a DefaultData instance; the field is null until assigned.
 */
using UnityEngine;
using Zalvivo.Data;

namespace Zalvivo {
    /// <summary>
    /// NDefualtDataLoaded message.
    /// </summary>
    public class NDefaultDataLoaded : SollaVik.Message {

        public DefaultData data;


    }
}
