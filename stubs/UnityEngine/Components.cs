// Stand-in for Unity's built-in components and assets (UnityEngine): Camera, renderers, Animator, particles, audio, text, events, attributes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        /// <summary>
        /// Unity's Camera.main takes an enabled camera tagged "MainCamera", but this stub ignores
        /// the tag.
        /// </summary>
        public static Camera main => Engine.ActiveComponents().OfType<Camera>().FirstOrDefault(c => c.enabled);

        /// <summary>Orthographic: the view is 2 x orthographicSize high and as wide as the screen's aspect.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            // The camera's rotation is ignored here, unlike Unity.
            var d = position - transform.position;
            float halfWidth = orthographicSize * Screen.width / Screen.height;
            return new Vector3((d.x / halfWidth + 1) * Screen.width / 2, (d.y / orthographicSize + 1) * Screen.height / 2, d.z);
        }
    }

    public class Material : Object
    {
        public Color color = Color.white;
    }

    public class Renderer : Component
    {
        [NonSerialized] private Material _material;
        /// <summary>A material of this renderer's own.</summary>
        public Material material => _material ??= new Material();
    }

    public struct Bounds
    {
        public Vector3 center, size;
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
        /// <summary>Host side: the sprite's size in world units at scale 1.</summary>
        public Vector2 spriteSize = Vector2.one;

        public Bounds bounds
        {
            get
            {
                var scale = transform.lossyScale;
                // Unity's bounds enclose the rotated sprite, but this stub ignores rotation.
                return new Bounds { center = transform.position, size = new Vector3(spriteSize.x * Mathf.Abs(scale.x), spriteSize.y * Mathf.Abs(scale.y), 0) };
            }
        }
    }

    public class Animator : Behaviour
    {
        [NonSerialized] private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        [NonSerialized] private string state;

        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && (bool)v;
        public float GetFloat(string name) => parameters.TryGetValue(name, out var v) ? (float)v : 0;
        public void Play(string stateName) => state = stateName;
        /// <summary>Host side: the state that Play last started.</summary>
        public string currentState => state;
    }

    public class ParticleSystem : Component
    {
        [NonSerialized] private bool playing;
        public bool isPlaying => playing;
        public void Play() => playing = true;
        public void Stop() => playing = false;
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public float time;
        [NonSerialized] public bool isPlaying;
        /// <summary>
        /// Here isPlaying stays true once Play is called. In Unity it is read-only and turns false
        /// when the clip ends.
        /// </summary>
        public void Play() => isPlaying = true;
    }

    public class TextMesh : Component
    {
        public string text;
        public Color color = Color.white;
    }

    public class Texture : Object
    {
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type type;
        public RequireComponent(Type type) { this.type = type; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke()
        {
            foreach (var call in listeners.ToList()) call();
        }
    }
}
