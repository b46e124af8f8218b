/*
 * Message bundling a NodeMap, NodeMapPools, a GameObject, NodeMapGates and a NodeStarAnim; all
 * fields start null.
 */
using UnityEngine;
using Zalvivo.NodeMenu;

namespace Zalvivo {
    /// <summary>
    /// NNodeMapLoaded message.
    /// </summary>
    public class NNodeMapLoaded : SollaVik.Message {

        public NodeMap nodeMap;
        public NodeMapPools pools;
        public GameObject go;
        public NodeMapGates gates;
        public NodeStarAnim anim;
    }
}
