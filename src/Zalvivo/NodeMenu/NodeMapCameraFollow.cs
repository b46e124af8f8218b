/*
 * While stars fly to an opening gate, focuses the map camera's FocusBounds on the gate and locks
 * map input; on NNodeStarAnimDone it focuses back on the flight's start and unlocks input.
 */
using SollaVik;
using Zalvivo.Utils;
using UnityEngine;

namespace Zalvivo.NodeMenu
{
    [RequireComponent(typeof(NodeMap))]
    public class NodeMapCameraFollow : MonoBehaviour
    {
        private FocusBounds focus;
        private Vector3 returnTo;
        private NodeMap nodeMap;

        private void Awake()
        {
            nodeMap = GetComponent<NodeMap>();
            focus = nodeMap.GetCamera().GetComponent<FocusBounds>();
            Messenger.AddListener<NNodeStarAnimDone>(OnAnimDone);
        }

        public void OnGateOpened(StarAnim anim)
        {
            // Kept until the done message so that focus can return to where the stars set off
            // from.
            returnTo = anim.fromPos;
            focus.FocusOn(anim.toPos);
            nodeMap.LockInput();
        }

        public void OnAnimDone(NNodeStarAnimDone msg)
        {
            focus.FocusOn(returnTo);
            nodeMap.UnlockInput();
        }
    }
}
