// Stand-in for the Unity engine's rendering, animation and audio components (Animator,
// AudioSource, AudioClip, AudioLowPassFilter, Camera, Material, Renderer, MeshRenderer,
// CanvasGroup). Not Unity's code: plain data holders; nothing is drawn or heard.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly Dictionary<int, float> layerWeights = new Dictionary<int, float>();
        public float speed = 1;
        string lastTrigger;

        /// <summary>
        /// Parameters are only recorded and never read back, so no animation state changes, unlike
        /// Unity, where they drive the controller.
        /// </summary>
        public void SetBool(string name, bool value) => bools[name] = value;
        public void SetTrigger(string name) => lastTrigger = name;
        public void SetLayerWeight(int layerIndex, float weight) => layerWeights[layerIndex] = weight;
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1;
        public float volume = 1;
        public float minDistance = 1;
        public float maxDistance = 500;
        public bool loop;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true once Play is called and never turns false when a non-looping clip
        /// would end, as it does in Unity.
        /// </summary>
        public void Play() => isPlaying = true;
    }

    public class AudioLowPassFilter : Behaviour
    {
        public float cutoffFrequency = 5000;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public float farClipPlane = 1000;
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
        public Material(string name) { this.name = name; }
        public void SetColor(string property, Color color) => colors[property] = color;
        public Color GetColor(string property) => colors.TryGetValue(property, out Color c) ? c : Color.black;
        public void SetTextureOffset(string property, Vector2 offset) => offsets[property] = offset;
        public Vector2 GetTextureOffset(string property) => offsets.TryGetValue(property, out Vector2 o) ? o : Vector2.zero;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
    }

    public class MeshRenderer : Renderer { }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
    }
}
