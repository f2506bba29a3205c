// Stand-in for Unity's rendering and audio types: they hold the values the game sets; nothing is
// drawn or played.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        readonly HashSet<string> keywords = new HashSet<string>();
        readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        public Color color = Color.white;

        public Material(string name) => this.name = name;
        public void EnableKeyword(string keyword) => keywords.Add(keyword);
        public void DisableKeyword(string keyword) => keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => keywords.Contains(keyword);
        public void SetInt(string property, int value) => ints[property] = value;
    }

    public class Sprite : Object
    {
        public Sprite(string name) => this.name = name;
    }

    public class AudioClip : Object
    {
        /// <summary>
        /// Every clip lasts one second here; Unity gives the clip's real length in seconds.
        /// </summary>
        public float length = 1;
        public AudioClip(string name) => this.name = name;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material[] sharedMaterials = new Material[0];
        public Rendering.ShadowCastingMode shadowCastingMode = Rendering.ShadowCastingMode.On;
        /// <summary>The size of the mesh, which the host sets; bounds follow the transform.</summary>
        public Vector3 size = Vector3.one;
        public Bounds bounds => new Bounds(transform.position, Vector3.Scale(size, transform.localScale));
    }

    public class MeshRenderer : Renderer { }

    public class TrailRenderer : Renderer
    {
        public bool emitting;
    }

    public class ParticleSystem : Component
    {
        public float rate;
        public bool isPlaying;
        public EmissionModule emission => new EmissionModule(this);
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;

        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) => this.system = system;
            public MinMaxCurve rateOverTime { get => new MinMaxCurve(system.rate); set => system.rate = value.constant; }
        }

        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float constant) => this.constant = constant;
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }
    }

    public class Animation : Behaviour
    {
        public bool Play() => true;
    }

    public class Camera : Behaviour
    {
        public float farClipPlane = 1000;
        /// <summary>
        /// The first camera on an active object is returned here; Unity returns the first enabled
        /// camera tagged MainCamera.
        /// </summary>
        public static Camera main => FindObjectOfType<Camera>();
        /// <summary>
        /// The screen point is ignored, and the ray runs along the camera's forward axis; Unity
        /// casts the ray through the given pixel.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position) => new Ray(transform.position, transform.forward);
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1, volume = 1;
        public bool isPlaying, paused;
        public void Play() { isPlaying = true; paused = false; }
        public void Stop() { isPlaying = false; paused = false; }
        public void Pause() => paused = true;
        public void UnPause() => paused = false;
    }

    public static class AudioListener
    {
        public static bool pause;
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On }
}
