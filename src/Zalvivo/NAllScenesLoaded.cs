/*
 * Message carrying a list of Unity Scene values; the list starts null until assigned.
 */
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace Zalvivo {
    /// <summary>
    /// NAllScenesLoaded message.
    /// </summary>
    public class NAllScenesLoaded : SollaVik.Message {

        public List<Scene> scenes;
    }
}
