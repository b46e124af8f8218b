/*
 * Message carrying a GameObject owner; it does not implement IEntityMessage.
 */
using UnityEngine;
using Zalvivo.Data;
using Zalvivo.Interfaces;

namespace Zalvivo {
    public class NFlashingWarning : SollaVik.Message  {

        public GameObject owner;

    }
}
