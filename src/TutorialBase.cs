/*
 * Lifecycle base for tutorials. When enabled it waits for NLevelLoaded, stores the level's modules
 * and calls Begin. Disabling the component, or an NLevelBeforeUnloading message, unsubscribes and
 * calls End, and the message also destroys the component.
 */
using Zalvivo;
using UnityEngine;

public abstract class TutorialBase : MonoBehaviour
{
    SollaVik.Messenger.MessageDelegate<NLevelLoaded> levelLoadedHandler;

    protected ModuleRefs modules;

    void OnEnable() {
        // Kept in a field so OnDisable can remove the exact same delegate.
        levelLoadedHandler = (msg) => {
            modules = msg.levelManager.Modules;
            Begin();
        };
        SollaVik.Messenger.AddListener<NLevelLoaded>(levelLoadedHandler);

        SollaVik.Messenger.AddListener<NLevelBeforeUnloading>(OnUnloadLevel);
    }

    void OnDisable()
    {
        SollaVik.Messenger.RemoveListener<NLevelLoaded>(levelLoadedHandler);
        SollaVik.Messenger.RemoveListener<NLevelBeforeUnloading>(OnUnloadLevel);
        End();
    }

    void OnUnloadLevel(NLevelBeforeUnloading msg)
    {
        OnDisable();
        SollaVik.Messenger.RemoveListener<NLevelBeforeUnloading>(OnUnloadLevel);
        Destroy(this);
    }

    protected abstract void Begin();
    protected abstract void End();
}
