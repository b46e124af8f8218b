/*
 * Keeps the mesh hidden from Start until a level-loaded message arrives. It hides the mesh again
 * when the unload-level message is dispatched.
 */
using UnityEngine;
using SollaVik;

using Zalvivo;

public class HideInLevelMenu : MonoBehaviour
{
    MeshRenderer meshRenderer;

    void Start()
    {
        meshRenderer = GetComponent<MeshRenderer>();
        Messenger.AddListener<NLevelLoaded>(OnLevelLoaded);
        Messenger.AddListener<CUnloadLevel>(OnLevelUnloaded);
        meshRenderer.enabled = false;
    }

    private void OnLevelLoaded(NLevelLoaded msg)
    {
        meshRenderer.enabled = true;
    }

    private void OnLevelUnloaded(CUnloadLevel msg)
    {
        meshRenderer.enabled = false;
    }
}
