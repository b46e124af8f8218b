/*
 * Starts asynchronous scene loads by SceneName and reports each one as it completes. LoadAsync
 * maps the enum to a scene name and queues the operation. Update polls the queue each frame. For
 * every finished load it dispatches a shared NSceneLoaded message with the scene's root objects.
 * Once no loads remain, it dispatches NAllScenesLoaded listing every scene finished since the
 * previous one.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;

using SollaVik;

namespace Zalvivo.Helpers
{
    /// <summary>
    /// Scene loader.
    /// </summary>
    public class SceneLoader : MonoBehaviour
    {
        Dictionary<SceneName, string> sceneNames;
        List<LoadOperation> loaders;
        int numLoaders;

        /// <summary>
        /// Both message objects are reused, so their fields are overwritten on the next completion.
        /// </summary>
        NSceneLoaded mSceneLoaded;
        NAllScenesLoaded mAllScenesLoaded;

        class LoadOperation
        {
            public AsyncOperation operation;
            public SceneName name;
        }

        void Awake()
        {
            sceneNames = new Dictionary<SceneName, string>();
            sceneNames.Add(SceneName.UI, "UI");
            sceneNames.Add(SceneName.AUDIO, "Audio");
            sceneNames.Add(SceneName.NODE_MAP, "NodeMap");
            sceneNames.Add(SceneName.GAME, "Game");

            loaders = new List<LoadOperation>();
            numLoaders = 0;

            mSceneLoaded = new NSceneLoaded();
            mAllScenesLoaded = new NAllScenesLoaded() 
            {
                scenes = new List<Scene>()
            };
        }

        /// <summary>
        /// Loads the scenes async.
        /// </summary>
        /// <returns>The async.</returns>
        /// <param name="name">Name.</param>
        /// <param name="mode">Mode.</param>
        public SceneLoader LoadAsync(SceneName name, LoadSceneMode mode = LoadSceneMode.Additive)
        {
            // Names missing from the map are ignored with no error and no message.
            if(!sceneNames.ContainsKey(name)) 
            {
                return this; // return self to continue chaining.
            }

            LoadOperation op = new LoadOperation()
            {
                name = name,
                operation = SceneManager.LoadSceneAsync(sceneNames[name], mode)
            };
                    
            loaders.Add(op);
            // numLoaders tracks loaders.Count, and Update iterates by it.
            numLoaders ++;

            return this;
        }

        void Update()
        {
            // Iterating backwards lets RemoveAt run without skipping the next entry.
            for(int i = numLoaders - 1; i >= 0; i --) 
            {
                if(loaders[i].operation.isDone) 
                {
                    numLoaders --;

                    SceneName sName = loaders[i].name;
                    loaders.RemoveAt(i);

                    Scene scene = SceneManager.GetSceneByName(sceneNames[sName]);
                    // The all-scenes message gathers the scenes of the current batch; a new list
                    // starts after each batch is sent.
                    mAllScenesLoaded.scenes.Add(scene);

                    mSceneLoaded.sceneName = sName;
                    mSceneLoaded.sceneRoots = scene.GetRootGameObjects();

                    Messenger.Dispatch(mSceneLoaded);

                    // A batch ends whenever the pending count reaches zero, so loads started after
                    // that form a new batch.
                    if(numLoaders == 0) 
                    {
                        Messenger.Dispatch(mAllScenesLoaded);
                        mAllScenesLoaded.scenes = new List<Scene>();
                    }
                }
            }
        }
    }
}
