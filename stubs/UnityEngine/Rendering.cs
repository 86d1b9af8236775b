// Stand-in for the Unity engine: rendering data with no drawing. Renderers, meshes,
// materials, particle systems and cameras hold their values; a camera projects between
// screen and world by a perspective projection; textures read a blank frame and encode
// a real PNG file.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        /// <summary>
        /// Any name gives a shader, made on the first request and cached after that, where Unity
        /// returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            if (!shaders.TryGetValue(name, out var shader)) shaders[name] = shader = new Shader { name = name };
            return shader;
        }
    }

    public class Material : Object
    {
        Dictionary<string, Color> colors = new Dictionary<string, Color>();
        Dictionary<string, float> floats = new Dictionary<string, float>();

        public Shader shader;

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
            floats = new Dictionary<string, float>(source.floats);
        }

        public Color color
        {
            get => GetColor("_Color");
            set => SetColor("_Color", value);
        }

        public void SetColor(string name, Color value) => colors[name] = value;
        public Color GetColor(string name) => colors.TryGetValue(name, out var value) ? value : Color.clear;
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out var value) ? value : 0f;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
        /// <summary>
        /// This value stays as it was set, because assigning vertices or triangles here never
        /// recomputes it, where Unity recalculates the bounds when triangles are assigned.
        /// </summary>
        public Bounds bounds;

        public int vertexCount => vertices.Length;

        public void SetVertices(List<Vector3> inVertices) => vertices = inVertices.ToArray();
        /// <summary>
        /// The submesh index is ignored and the list replaces all triangles, where Unity sets only
        /// that submesh's indices.
        /// </summary>
        public void SetTriangles(List<int> inTriangles, int submesh) => triangles = inTriangles.ToArray();

        /// <summary>
        /// Does nothing, so normals are never computed, unlike Unity.
        /// </summary>
        public void RecalculateNormals()
        {
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;

        /// <summary>
        /// Gives the shared mesh itself, where Unity's getter hands back a copy of a shared mesh
        /// the first time it is read.
        /// </summary>
        public Mesh mesh
        {
            get => sharedMesh;
            set => sharedMesh = value;
        }
    }

    public class Renderer : Component
    {
        public Material[] sharedMaterials = new Material[0];
        public bool enabled = true;
        public int sortingOrder;
        public string sortingLayerName = "Default";

        public Material sharedMaterial
        {
            get => sharedMaterials.Length > 0 ? sharedMaterials[0] : null;
            set => sharedMaterials = new[] { value };
        }

        // The box the renderer covers: its mesh's size (a unit box without one) placed by the transform.
        public Bounds bounds
        {
            // Rotation and the mesh bounds' center are ignored, so the box is axis-aligned around
            // the transform position, where Unity fits a world-space box around the rotated mesh
            // bounds.
            get
            {
                var filter = GetComponent<MeshFilter>();
                Vector3 meshSize = filter != null && filter.sharedMesh != null ? filter.sharedMesh.bounds.size : Vector3.one;
                Vector3 size = Vector3.Scale(meshSize, transform.lossyScale);
                return new Bounds(transform.position, new Vector3(Mathf.Abs(size.x), Mathf.Abs(size.y), Mathf.Abs(size.z)));
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class ParticleSystem : Component
    {
        public struct Burst
        {
            public float time;
            public short minCount;
            public short maxCount;
        }

        public struct MinMaxCurve
        {
            public float constant;
            public float constantMin;
            public float constantMax;
        }

        public struct MainModule
        {
            internal ParticleSystem system;

            public float duration
            {
                get => system.duration;
                set => system.duration = value;
            }
        }

        public struct EmissionModule
        {
            internal ParticleSystem system;

            public void SetBursts(Burst[] bursts) => system.bursts = (Burst[])bursts.Clone();
        }

        public struct VelocityOverLifetimeModule
        {
            internal ParticleSystem system;

            public MinMaxCurve x
            {
                get => system.velocityX;
                set => system.velocityX = value;
            }
        }

        public float duration = 1f;
        public Burst[] bursts = new Burst[0];
        public MinMaxCurve velocityX;
        [NonSerialized] bool playing;
        [NonSerialized] int emitted;

        public MainModule main => new MainModule { system = this };
        public EmissionModule emission => new EmissionModule { system = this };
        public VelocityOverLifetimeModule velocityOverLifetime => new VelocityOverLifetimeModule { system = this };

        public bool isPlaying => playing;

        /// <summary>
        /// Each call adds every burst's maxCount at once, and the count never falls over time. Only
        /// Clear resets it, so IsAlive stays true after Stop until then, unlike Unity, where
        /// particles die at the end of their lifetime.
        /// </summary>
        public void Play()
        {
            playing = true;
            foreach (var burst in bursts) emitted += burst.maxCount;
        }

        public void Stop() => playing = false;
        public bool IsAlive() => playing || emitted > 0;
        public void Clear() => emitted = 0;
        public void Emit(int count) => emitted += count;
    }

    public enum TransparencySortMode
    {
        Default,
        Perspective,
        Orthographic,
        CustomAxis
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public int cullingMask = -1;
        public int eventMask = -1;
        public RenderTexture targetTexture;
        public TransparencySortMode transparencySortMode;
        public Vector3 transparencySortAxis = Vector3.forward;

        public static Camera main
        {
            get
            {
                foreach (var camera in Engine.Active<Camera>())
                {
                    if (camera.enabled && camera.CompareTag("MainCamera")) return camera;
                }
                return null;
            }
        }

        /// <summary>
        /// This is always the screen ratio, even with a targetTexture set, where Unity uses the
        /// camera's own pixel size.
        /// </summary>
        public float aspect => (float)Screen.width / Screen.height;

        /// <summary>
        /// Draws nothing, where Unity renders the camera.
        /// </summary>
        public void Render()
        {
        }

        float FocalScale => Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 view = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float depth = view.z != 0f ? view.z : 1e-5f;
            float x = view.x / (depth * FocalScale * aspect);
            float y = view.y / (depth * FocalScale);
            return new Vector3((x + 1f) * 0.5f * Screen.width, (y + 1f) * 0.5f * Screen.height, view.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float x = (position.x / Screen.width * 2f - 1f) * position.z * FocalScale * aspect;
            float y = (position.y / Screen.height * 2f - 1f) * position.z * FocalScale;
            return transform.position + transform.rotation * new Vector3(x, y, position.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 far = ScreenToWorldPoint(new Vector3(position.x, position.y, 1f));
            return new Ray(transform.position, far - transform.position);
        }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public enum RenderTextureFormat
    {
        ARGB32,
        Default
    }

    public enum TextureFormat
    {
        RGB24,
        ARGB32,
        RGBA32
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Texture2D : Texture
    {
        readonly int channels;
        byte[] pixels;

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
            channels = format == TextureFormat.RGB24 ? 3 : 4;
            pixels = new byte[width * height * channels];
        }

        // Nothing is drawn, so the frame read back is blank.
        public void ReadPixels(Rect source, int destX, int destY) => Array.Clear(pixels, 0, pixels.Length);

        public void Apply(bool updateMipmaps)
        {
        }

        public byte[] EncodeToPNG() => Png.Encode(width, height, channels, pixels);
    }

    static class Png
    {
        static readonly uint[] table = new uint[256];

        static Png()
        {
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                table[n] = c;
            }
        }

        internal static byte[] Encode(int width, int height, int channels, byte[] pixels)
        {
            var output = new MemoryStream();
            output.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new MemoryStream();
            WriteInt(header, width);
            WriteInt(header, height);
            header.Write(new byte[] { 8, (byte)(channels == 3 ? 2 : 6), 0, 0, 0 });
            Chunk(output, "IHDR", header.ToArray());
            var data = new MemoryStream();
            using (var zlib = new ZLibStream(data, CompressionLevel.Fastest, true))
            {
                int stride = width * channels;
                for (int row = 0; row < height; row++)
                {
                    zlib.WriteByte(0);
                    zlib.Write(pixels, row * stride, stride);
                }
            }
            Chunk(output, "IDAT", data.ToArray());
            Chunk(output, "IEND", new byte[0]);
            return output.ToArray();
        }

        static void WriteInt(Stream stream, int value)
        {
            stream.Write(new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value });
        }

        static void Chunk(Stream stream, string type, byte[] data)
        {
            WriteInt(stream, data.Length);
            var body = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++) body[i] = (byte)type[i];
            Array.Copy(data, 0, body, 4, data.Length);
            stream.Write(body);
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in body) crc = table[(crc ^ b) & 0xFF] ^ (crc >> 8);
            WriteInt(stream, (int)(crc ^ 0xFFFFFFFFu));
        }

        internal static void Write(string path, int width, int height)
        {
            File.WriteAllBytes(path, Encode(width, height, 3, new byte[width * height * 3]));
        }
    }

    public class TextMesh : Component
    {
        string textValue = string.Empty;

        public Color color = Color.white;

        public string text
        {
            get => textValue;
            set
            {
                if (textValue == value) return;
                textValue = value;
                UI.Text.Show(this, value);
            }
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawSphere(Vector3 center, float radius)
        {
        }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }
    }
}
