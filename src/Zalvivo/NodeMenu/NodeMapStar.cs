/*
 * Spawns the impact particle prefab at the star, offset by -2 on z, when its flight ends.
 */
using UnityEngine;

namespace Zalvivo.NodeMenu
{
    public class NodeMapStar : MonoBehaviour
    {
        public GameObject particleImpact;

        public void OnAnimDone()
        {
            Instantiate(particleImpact, transform.position + new Vector3(0, 0, -2), Quaternion.identity);
        }
    }
}
