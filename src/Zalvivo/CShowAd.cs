using UnityEngine;
using Zalvivo;

namespace Zalvivo {
    /// <summary>
    /// Show ad message.
    /// </summary>
    public class CShowAd : SollaVik.Message {

        /// <summary>
        /// Message to dispatch once the ad is done, held as a follow-up.
        /// </summary>
        public SollaVik.Message nextMessage;
    }
}
