/*
 * Holds the map's gates in order, fills them from the saved total star count once setup completes,
 * and keeps a cursor over them for the next gate.
 */
using SollaVik;
using Zalvivo.Managers;
using UnityEngine;

namespace Zalvivo.NodeMenu
{
    public class NodeMapGates : MonoBehaviour
    {
        [SerializeField]
        private NodeGateBehaviour[] gates;

        private int curGate;

        private SaveDataManager saveData;

        private void Awake()
        {
            curGate = 0;
            Messenger.AddListener<NSetupComplete>(OnSetupComplete);
        }

        private void OnSetupComplete(NSetupComplete setup)
        {
            saveData = setup.modules.saveData;
            int numStars = saveData.GetTotalStars();
            int offset = 0;

            // Stars fill the gates in order, each up to what it requires: 7 stars over gates
            // needing 3, 3 and 5 give 3, 3 and 1.
            for (int i = 0; i < gates.Length; i++)
            {
                if (numStars > offset)
                {
                    NodeGateBehaviour node = gates[i];
                    int starsTaken = Mathf.Clamp(numStars - offset, 0, node.GetRequiredStars());
                    node.AddStars(starsTaken);
                    offset += starsTaken;
                }
            }
        }

        public void UpdateCurGate()
        {
            curGate++;

            // Past the last gate the cursor becomes -1 and GetNextGate returns false; one more
            // call brings it back to 0.
            if (curGate >= gates.Length)
            {
                curGate = -1;
            }
        }

        public bool GetNextGate(out NodeGateBehaviour gate)
        {
            if (curGate < 0)
            {
                gate = null;
                return false;
            }
            gate = gates[curGate];
            return true;
        }
    }
}
