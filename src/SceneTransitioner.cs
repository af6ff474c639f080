using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityAsync;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BeastBreaker
{
    // Moves the game from one scene to the next. A scene is built by the builder registered for its
    // id, which returns the scene's root objects; once their Start has run, every
    // ISceneDataReceiver in the scene gets the scene data. A scene without a builder is outside
    // this build: the transition is only recorded and the current scene stays as it is.
    public class SceneTransitioner
    {
        public class SceneTransitionMetadata
        {
            // True when the scene is entered from a save that was just loaded.
            public bool justLoadedSave;
        }

        public readonly Dictionary<SceneID, Func<SceneData, GameObject[]>> sceneBuilders = new Dictionary<SceneID, Func<SceneData, GameObject[]>>();

        // The scene last transitioned to, and the data handed to it.
        public SceneID? currentScene { get; private set; }
        public SceneData currentSceneData { get; private set; }
        public bool isSceneSetUp { get; private set; }

        private readonly List<GameObject> sceneRoots = new List<GameObject>();

        public async Task TransitionToScene(SceneID scene, params object[] data)
        {
            SceneData sceneData = new SceneData(data);
            if (sceneData.GetData<SceneTransitionMetadata>() == null)
            {
                sceneData.AddData(new SceneTransitionMetadata());
            }
            currentScene = scene;
            currentSceneData = sceneData;
            isSceneSetUp = false;

            if (!sceneBuilders.TryGetValue(scene, out Func<SceneData, GameObject[]> builder))
            {
                Debug.Log($"Transition to scene {scene}, which is not part of this build");
                return;
            }
            Debug.Log($"Transition to scene {scene}");

            // The old scene goes first, and its objects are gone before the new scene wakes.
            if (sceneRoots.Count > 0)
            {
                foreach (GameObject root in sceneRoots)
                {
                    if (root != null)
                    {
                        Object.Destroy(root);
                    }
                }
                sceneRoots.Clear();
                await Await.NextUpdate();
            }

            sceneRoots.AddRange(builder(sceneData));

            // One frame, so that Start has run on the new scene's objects.
            await Await.NextUpdate();
            if (currentSceneData != sceneData)
            {
                return;
            }

            foreach (GameObject root in sceneRoots.ToArray())
            {
                if (root == null)
                {
                    continue;
                }
                foreach (ISceneDataReceiver receiver in root.GetComponentsInChildren<ISceneDataReceiver>(true))
                {
                    try
                    {
                        receiver.OnReceivedData(sceneData);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }

        public Task MarkSceneAsSetUp()
        {
            isSceneSetUp = true;
            Debug.Log($"Scene {currentScene} is set up");
            return Task.CompletedTask;
        }
    }
}
