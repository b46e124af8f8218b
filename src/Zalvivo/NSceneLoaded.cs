/*
 * Message carrying a SceneName and an array of root GameObjects, null until assigned.
 */
using UnityEngine;
using Zalvivo.Helpers;

namespace Zalvivo {
    /// <summary>
    /// NSceneLoaded message.
    /// </summary>
    public class NSceneLoaded : SollaVik.Message {

        public SceneName sceneName;
        public GameObject[] sceneRoots;
    }
}
