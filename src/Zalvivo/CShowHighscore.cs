using UnityEngine;
using Zalvivo;

namespace Zalvivo {
    /// <summary>
    /// Show highscore message.
    /// </summary>
    public class CShowHighscore : SollaVik.Message {
    }
}
