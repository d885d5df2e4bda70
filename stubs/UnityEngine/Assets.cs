// Stand-in for the Unity engine (headless): textures, sprites, audio and animation as blank
// placeholders that keep their state, and the other asset types the scripts name.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    /// <summary>
    /// Asset and media types that keep state but draw, sound and load nothing, unlike Unity: pixels
    /// stay blank unless set, audio only records clip names, animation only shows or hides objects,
    /// and bundles give no assets.
    /// </summary>
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum TextureFormat { Alpha8 = 1, ARGB32 = 5, RGB24 = 3, RGBA32 = 4 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
        public int anisoLevel { get; set; }
    }

    public class Texture2D : Texture
    {
        Color[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }

        /// <summary>
        /// format and mipmap are ignored here, whereas Unity allocates storage in the requested
        /// format.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            Resize(width, height);
        }

        void Resize(int w, int h)
        {
            base.width = Math.Max(1, w);
            base.height = Math.Max(1, h);
            pixels = new Color[base.width * base.height];
        }

        public Color[] GetPixels() { return (Color[])pixels.Clone(); }
        public void SetPixels(Color[] colors) { Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length)); }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    if (x + i < width && y + j < height) pixels[(y + j) * width + x + i] = colors[j * blockWidth + i];
        }

        /// <summary>
        /// Both bodies are empty here; in Unity, ReadPixels copies from the active render target
        /// and Apply uploads changes to the GPU.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }

        /// <summary>Reads the size from a PNG or JPEG header; the picture itself stays blank.</summary>
        public bool LoadImage(byte[] data) { return LoadImage(data, false); }

        /// <summary>
        /// markNonReadable is ignored here; in Unity, passing true drops the CPU copy after
        /// loading.
        /// </summary>
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (data == null || data.Length < 24) return false;
            if (data[0] == 0x89 && data[1] == (byte)'P')
            {
                Resize((data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19], (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23]);
                return true;
            }
            if (data[0] == 0xFF && data[1] == 0xD8)
            {
                for (int i = 2; i + 8 < data.Length;)
                {
                    if (data[i] != 0xFF) { i++; continue; }
                    byte marker = data[i + 1];
                    int len = (data[i + 2] << 8) | data[i + 3];
                    if (marker >= 0xC0 && marker <= 0xC2)
                    {
                        Resize((data[i + 7] << 8) | data[i + 8], (data[i + 5] << 8) | data[i + 6]);
                        return true;
                    }
                    i += 2 + len;
                }
                Resize(2, 2);
                return true;
            }
            return false;
        }

        public byte[] EncodeToPNG()
        {
            MemoryStream raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++)
                {
                    Color32 c = pixels[y * width + x];
                    raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b); raw.WriteByte(c.a);
                }
            }
            MemoryStream z = new MemoryStream();
            using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Fastest, true)) raw.WriteTo(zs);
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            byte[] ihdr = new byte[13];
            WriteInt(ihdr, 0, width);
            WriteInt(ihdr, 4, height);
            ihdr[8] = 8;
            ihdr[9] = 6;
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        /// <summary>The stand-in encodes JPEG requests as PNG too; both load back the same.</summary>
        public byte[] EncodeToJPG() { return EncodeToPNG(); }
        public byte[] EncodeToJPG(int quality) { return EncodeToPNG(); }

        static void WriteInt(byte[] b, int at, int v)
        {
            b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] head = new byte[8];
            WriteInt(head, 0, data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= i < 8 ? head[i] : data[i - 8];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            byte[] c = new byte[4];
            WriteInt(c, 0, (int)~crc);
            s.Write(c, 0, 4);
        }
    }

    public class RenderTexture : Texture { }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        /// <summary>Art the project does not hold: the player prints its name.</summary>
        internal bool placeholder;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            Sprite s = new Sprite();
            s.texture = texture;
            s.rect = rect;
            s.pivot = pivot;
            s.name = texture != null ? texture.name : "Sprite";
            return s;
        }

        /// <summary>A blank placeholder for art the project does not hold.</summary>
        public static Sprite Blank(string name)
        {
            Texture2D tex = new Texture2D(2, 2);
            tex.name = name;
            Sprite s = Create(tex, new Rect(0, 0, 2, 2), new Vector2(0.5f, 0.5f));
            s.name = name;
            s.placeholder = true;
            return s;
        }
    }

    public class Material : Object { }
    public class Shader : Object { }
    public class Mesh : Object { }

    public class AudioClip : Object
    {
        float m_Length = 1f;
        public float length { get { return m_Length; } }

        public static AudioClip Blank(string name, float length)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.m_Length = length;
            return clip;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool playOnAwake = true;
        public float volume = 1f;
        public bool mute;
        float startedAt = -1;

        /// <summary>Every clip that started playing, in order (what a listener would have heard).</summary>
        public readonly List<string> Played = new List<string>();

        public bool isPlaying
        {
            get { return startedAt >= 0 && clip != null && (loop || Time.time - startedAt < clip.length); }
        }

        public void Play()
        {
            startedAt = Time.time;
            if (clip != null) Played.Add(clip.name);
        }

        public void Stop() { startedAt = -1; }
        /// <summary>
        /// Pause acts as Stop here and clears the start time, whereas Unity keeps the playback
        /// position.
        /// </summary>
        public void Pause() { startedAt = -1; }
        public void PlayOneShot(AudioClip c) { if (c != null) Played.Add(c.name); }

        void Awake()
        {
            if (playOnAwake && clip != null) Play();
        }
    }

    public class AudioListener : Behaviour { }

    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
    public enum WrapMode { Once = 1, Loop = 2, Default = 0 }

    /// <summary>
    /// A clip. What it does is stated in its plainest form: when played it shows (active) or hides
    /// the object at path below its Animation's ("" is that object itself); a clip with no path,
    /// as code makes one, changes nothing.
    /// </summary>
    public class AnimationClip : Object
    {
        public float length = 1f;
        public string path;
        public bool active;
    }

    public class AnimationState
    {
        public float speed = 1f;
        public float time;
        public string name;
    }

    /// <summary>
    /// Records which clip plays; nothing moves, but a clip that shows or hides an object does so
    /// when it plays. A clip lasts `length` seconds; `endMessage`, when set, is the clip's end
    /// event, sent to the object when it ends. A prefab lists its clips in `animations`.
    /// </summary>
    public class Animation : Behaviour
    {
        public AnimationClip clip;
        [SerializeField] private AnimationClip[] m_Animations = new AnimationClip[0];
        public bool playAutomatically = true;
        public WrapMode wrapMode;
        public float length = 1f;
        public string endMessage;
        public string Playing { get; private set; }
        readonly Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
        float endsAt = -1f;

        public AnimationClip GetClip(string name)
        {
            AnimationClip c;
            if (clips.TryGetValue(name, out c)) return c;
            if (clip != null && clip.name == name) return clip;
            return Array.Find(m_Animations, a => a != null && a.name == name);
        }

        public void AddClip(AnimationClip c, string name) { clips[name] = c; }
        public bool Play() { return Play(clip != null ? clip.name : string.Empty); }
        public bool Play(PlayMode mode) { return Play(); }
        public bool Play(string name, PlayMode mode) { return Play(name); }

        /// <summary>
        /// Returns true even when no clip matches, and ignores PlayMode; Unity returns false when
        /// nothing can play.
        /// </summary>
        public bool Play(string name)
        {
            Playing = name;
            endsAt = Time.time + length;
            AnimationClip c = GetClip(name);
            Transform target = c == null || c.path == null ? null : c.path.Length == 0 ? transform : transform.Find(c.path);
            if (target != null) target.gameObject.SetActive(c.active);
            return true;
        }

        public void Stop() { Playing = null; endsAt = -1f; }
        public bool isPlaying { get { return Playing != null; } }

        /// <summary>
        /// Unity plays the default clip whenever playAutomatically is set; here that also needs
        /// endMessage to be set.
        /// </summary>
        void OnEnable()
        {
            if (playAutomatically && endMessage != null) Play();
        }

        void Update()
        {
            if (endsAt < 0 || Time.time < endsAt) return;
            endsAt = -1f;
            if (!string.IsNullOrEmpty(endMessage)) gameObject.SendMessage(endMessage, SendMessageOptions.DontRequireReceiver);
        }
    }

    public class Animator : Behaviour
    {
        public readonly List<string> Triggers = new List<string>();
        public void SetTrigger(string name) { Triggers.Add(name); }
        public void SetBool(string name, bool value) { }
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Takes the first Camera whatever its tag, where Unity wants the MainCamera tag; both
        /// conversions return the point unprojected.
        /// </summary>
        public static Camera main { get { return Object.FindObjectOfType<Camera>(); } }
        public Vector3 ScreenToWorldPoint(Vector3 p) { return p; }
        public Vector3 WorldToScreenPoint(Vector3 p) { return p; }
    }

    public class Collider2D : Behaviour
    {
        public Rect bounds = new Rect(-50, -50, 100, 100);
        /// <summary>
        /// Tests a fixed local rectangle rather than the collider's real shape as Unity does.
        /// </summary>
        public bool OverlapPoint(Vector2 point)
        {
            Vector2 local = transform.InverseTransformPoint(point);
            return bounds.Contains(local);
        }
    }

    public class Renderer : Component
    {
        public Material material;
        public bool enabled = true;
    }

    public class AssetBundle : Object
    {
        /// <summary>
        /// Only checks that the file exists; LoadAsset always gives null here, while Unity reads
        /// the bundle's assets.
        /// </summary>
        public static AssetBundle LoadFromFile(string path)
        {
            return File.Exists(path) ? new AssetBundle() : null;
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return null;
        }

        public void Unload(bool unloadAllLoadedObjects) { }
    }

    public class AssetBundleManifest : Object
    {
        public string[] GetAllDependencies(string assetBundleName) { return new string[0]; }
    }
}
