// Stand-in for the engine's asset types (TextAsset, AudioClip, Shader, Material, Texture2D) and plain
// stand-ins for the renderer's components (Renderer, Projector, Camera) and the audio player (AudioSource).
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] m_bytes;

        public TextAsset(string name, byte[] bytes)
        {
            this.name = name;
            m_bytes = bytes;
        }

        public byte[] bytes
        {
            get { return m_bytes; }
        }

        public string text
        {
            get { return WWW.DecodeText(m_bytes); }
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        /// <summary>A clip whose length is read from a WAV file's header (byte rate and data size).</summary>
        public static AudioClip FromWav(string name, byte[] wav)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            int pos = 12, byteRate = 0;
            while (pos + 8 <= wav.Length)
            {
                string id = Encoding.ASCII.GetString(wav, pos, 4);
                int size = BitConverter.ToInt32(wav, pos + 4);
                if (id == "fmt ") byteRate = BitConverter.ToInt32(wav, pos + 16);
                if (id == "data")
                {
                    clip.length = byteRate > 0 ? (float)size / byteRate : 0f;
                    break;
                }
                pos += 8 + size + (size & 1);
            }
            return clip;
        }
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> s_loaded = new Dictionary<string, Shader>();

        public Shader(string name)
        {
            this.name = name;
        }

        /// <summary>A shader of a loaded bundle, by name; null when none is loaded.</summary>
        public static Shader Find(string name)
        {
            Shader s;
            return s_loaded.TryGetValue(name, out s) && s ? s : null;
        }

        internal static void Loaded(Shader shader)
        {
            s_loaded[shader.name] = shader;
        }

        internal static void Unloaded(Shader shader)
        {
            Shader s;
            if (s_loaded.TryGetValue(shader.name, out s) && ReferenceEquals(s, shader)) s_loaded.Remove(shader.name);
        }
    }

    public class Material : Object
    {
        public Shader shader;

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader == null ? "Material" : shader.name;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
        }
    }

    public class Texture : Object
    {
        public int width;
        public int height;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Renderer : Component
    {
        private Material[] m_shared = new Material[0];
        private Material[] m_instances;

        public bool enabled = true;

        public Material[] sharedMaterials
        {
            get { return m_shared; }
            set
            {
                m_shared = value ?? new Material[0];
                m_instances = null;
            }
        }

        /// <summary>This renderer's own copies of its shared materials, made on first use.</summary>
        public Material[] materials
        {
            get
            {
                if (m_instances == null) m_instances = Array.ConvertAll(m_shared, m => m == null ? null : new Material(m));
                return m_instances;
            }
            set { m_instances = value; }
        }

        public Material sharedMaterial
        {
            get { return m_shared.Length > 0 ? m_shared[0] : null; }
            set { sharedMaterials = new[] { value }; }
        }

        public Material material
        {
            get { return materials.Length > 0 ? materials[0] : null; }
            set { materials = new[] { value }; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Projector : Behaviour
    {
        public Material material;
    }

    public class Camera : Behaviour
    {
    }

    /// <summary>Plays a clip in simulated time: it stops being played once the clip's length has passed, unless it loops.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool mute;
        private bool m_playing;
        private bool m_paused;
        private float m_played;
        private float m_since;

        public bool isPlaying
        {
            get { return m_playing && !m_paused && (loop || clip == null || Position() < clip.length); }
        }

        public float time
        {
            get { return Position(); }
        }

        private float Position()
        {
            return m_played + (m_paused || !m_playing ? 0f : (Time.time - m_since) * Math.Abs(pitch));
        }

        public void Play()
        {
            if (m_paused)
            {
                m_since = Time.time;
                m_paused = false;
                return;
            }
            m_playing = true;
            m_played = 0f;
            m_since = Time.time;
        }

        public void Stop()
        {
            m_playing = m_paused = false;
            m_played = 0f;
        }

        public void Pause()
        {
            if (!m_playing || m_paused) return;
            m_played = Position();
            m_paused = true;
        }

        public void UnPause()
        {
            if (m_paused) Play();
        }
    }
}
