// A plain stand-in for Unity's engine: animation, sound, sprites, saved settings, UI and scenes.
// Nothing is drawn or heard; each keeps the state that the scripts read.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        public float length;
    }

    public class Animator : Behaviour
    {
        /// <summary>The current state's length in seconds, a placeholder that the host sets.</summary>
        public float stateLength;
        internal readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) => bools[name] = value;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { length = stateLength };
    }

    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;

        // Nothing is heard here.
        public void Play()
        {
        }
    }

    /// <summary>A blank placeholder picture with a name.</summary>
    public class Sprite : Object
    {
        public Sprite(string name) => this.name = name;
    }

    public static class PlayerPrefs
    {
        // Nothing here sets a key, so every key reads as never set.
        public static int GetInt(string key) => 0;
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text;
    }

    public class Image : Component
    {
        public Sprite sprite;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>What the host builds for each scene name.</summary>
        public static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();

        // Loaded at the end of the frame: the running scene's objects go and the builder makes the new ones.
        public static void LoadSceneAsync(string sceneName) => Engine.sceneToLoad = sceneName;
    }
}
