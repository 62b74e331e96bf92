// Stand-in for the Unity engine's built-in components and assets (Camera, Renderer, MeshRenderer,
// SpriteRenderer, Sprite, Material, Collider, CharacterController, Animator, AnimationClip,
// AudioSource), written from the scripts' calls. Nothing is drawn or heard: each keeps the state
// that the scripts set, for the host to read.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>
        /// The first camera tagged "MainCamera" among the enabled ones, in the order they were enabled.
        /// </summary>
        public static Camera main
        {
            get
            {
                return Engine.SceneObjects().Where(go => go.activeInHierarchy && go.tag == "MainCamera")
                    .Select(go => go.GetComponent<Camera>()).Where(c => c != null && c.enabled)
                    .OrderBy(c => c.enabledOrder).FirstOrDefault();
            }
        }

        /// <summary>
        /// A plain projection: the point as seen from the camera's position.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return position - transform.position;
        }
    }

    public class Material : Object
    {
        [NonSerialized] private readonly HashSet<string> keywords = new HashSet<string>();
        [NonSerialized] private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            keywords.UnionWith(source.keywords);
            foreach (var pair in source.colors)
            {
                colors[pair.Key] = pair.Value;
            }
        }

        public void EnableKeyword(string keyword)
        {
            keywords.Add(keyword);
        }

        public void DisableKeyword(string keyword)
        {
            keywords.Remove(keyword);
        }

        public bool IsKeywordEnabled(string keyword)
        {
            return keywords.Contains(keyword);
        }

        public void SetColor(string propertyName, Color color)
        {
            colors[propertyName] = color;
        }

        public Color GetColor(string propertyName)
        {
            return colors.TryGetValue(propertyName, out Color color) ? color : default(Color);
        }
    }

    /// <summary>
    /// Each renderer holds its own copies of the materials it is given.
    /// </summary>
    public class Renderer : Component
    {
        private Material[] ownMaterials = new Material[0];

        public Material[] materials
        {
            get { return ownMaterials; }
            set { ownMaterials = value.Select(m => new Material(m)).ToArray(); }
        }

        public Material material
        {
            get
            {
                if (ownMaterials.Length == 0)
                {
                    ownMaterials = new[] { new Material() };
                }
                return ownMaterials[0];
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public class Collider : Component
    {
    }

    /// <summary>
    /// Move moves the transform; there are no collisions.
    /// </summary>
    public class CharacterController : Collider
    {
        public void Move(Vector3 motion)
        {
            transform.position += motion;
        }
    }

    public class AnimationClip : Object
    {
        public float length;
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip;
    }

    /// <summary>
    /// The host gives the clips (the states are named after them); the animator keeps its state,
    /// its parameters and the triggers set, in order. It has no current clip until it is first
    /// updated, by a frame or by Update.
    /// </summary>
    public class Animator : Behaviour
    {
        public AnimationClip[] clips = new AnimationClip[0];
        public float speed = 1f;

        [NonSerialized] public string state;
        [NonSerialized] private bool evaluated;
        [NonSerialized] public readonly List<string> triggers = new List<string>();
        [NonSerialized] private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public void Play(string stateName)
        {
            state = stateName;
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            state = stateName;
        }

        public void SetTrigger(string triggerName)
        {
            triggers.Add(triggerName);
        }

        public void SetBool(string parameterName, bool value)
        {
            parameters[parameterName] = value;
        }

        public bool GetBool(string parameterName)
        {
            return parameters.TryGetValue(parameterName, out object value) && (bool)value;
        }

        public void SetFloat(string parameterName, float value)
        {
            parameters[parameterName] = value;
        }

        public float GetFloat(string parameterName)
        {
            return parameters.TryGetValue(parameterName, out object value) ? (float)value : 0f;
        }

        public void Update(float deltaTime)
        {
            evaluated = true;
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            AnimationClip clip = clips.FirstOrDefault(c => c.name == state) ?? clips.FirstOrDefault();
            return clip == null || !evaluated ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo { clip = clip } };
        }
    }

    /// <summary>
    /// Plays until stopped.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }
}
