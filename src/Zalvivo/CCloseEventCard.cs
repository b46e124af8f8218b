/*
 * Field-less message, so receivers react to its type alone with no payload.
 */
using UnityEngine;
using Zalvivo;

namespace Zalvivo {
    public class CCloseEventCard : SollaVik.Message {
    }
}
