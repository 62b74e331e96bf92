// Stand-in for UnityEngine.SceneManagement and UnityEngine.Playables, and the namespaces that the
// scripts only name in usings, each empty but for a placeholder (UnityEngine.Serialization, Lean.Transition, Lean.Transition.Method).
// Scenes are names: loading one destroys the objects that DontDestroyOnLoad did not keep.
using UnityEngine;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        private static string activeScene = "";

        public static void LoadScene(string sceneName)
        {
            activeScene = sceneName;
            Engine.UnloadScene();
        }

        public static Scene GetActiveScene()
        {
            return new Scene { name = activeScene };
        }

        internal static void Reset()
        {
            activeScene = "";
        }
    }
}

namespace UnityEngine.Playables
{
    public enum PlayState
    {
        Paused,
        Playing
    }

    public class PlayableAsset : Object
    {
    }

    /// <summary>
    /// Plays nothing: keeps the asset it was given and whether it plays.
    /// </summary>
    public class PlayableDirector : Behaviour
    {
        public PlayableAsset playableAsset;

        public PlayState state { get; private set; }

        public void Play()
        {
            state = PlayState.Playing;
        }

        public void Play(PlayableAsset asset)
        {
            playableAsset = asset;
            Play();
        }

        public void Pause()
        {
            state = PlayState.Paused;
        }

        public void Resume()
        {
            state = PlayState.Playing;
        }
    }
}

namespace UnityEngine.Serialization
{
    // A C# namespace exists only with a type in it.
    internal static class Placeholder
    {
    }
}

namespace Lean.Transition
{
    // A C# namespace exists only with a type in it.
    internal static class Placeholder
    {
    }
}

namespace Lean.Transition.Method
{
    // A C# namespace exists only with a type in it.
    internal static class Placeholder
    {
    }
}
