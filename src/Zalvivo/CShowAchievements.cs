using UnityEngine;
using Zalvivo;

namespace Zalvivo {
    /// <summary>
    /// Show achievements message.
    /// </summary>
    public class CShowAchievements : SollaVik.Message {
    }
}
