// Stand-in for Unity's rendering types (Renderer, SpriteRenderer, MeshRenderer, Material, Sprite, Texture,
// Texture2D, RenderTexture) plus Gradient and AnimationCurve. It is a stand-in: nothing is drawn;
// each object keeps the values set on it. Art is a blank placeholder (a 1x1 sprite, an empty texture).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
    }

    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1,
        Trilinear = 2,
    }

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1,
    }

    public class Shader : Object
    {
        /// <summary>
        /// A new shader carrying the name is returned for any name in this stub, unlike Unity,
        /// which returns null when no shader of that name exists.
        /// </summary>
        public static Shader Find(string name)
        {
            return new Shader { name = name };
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> _properties = new Dictionary<string, object>();

        public Material()
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            if (source == null)
            {
                return;
            }
            name = source.name;
            shader = source.shader;
            color = source.color;
            mainTexture = source.mainTexture;
            mainTextureOffset = source.mainTextureOffset;
            mainTextureScale = source.mainTextureScale;
            foreach (var entry in source._properties)
            {
                _properties[entry.Key] = entry.Value;
            }
        }

        public Shader shader { get; set; }
        /// <summary>
        /// This color is a field of its own in this stub, so SetColor("_Color", ...) does not
        /// change it; in Unity, material.color reads and writes the shader's main color property.
        /// </summary>
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
        public Vector2 mainTextureOffset { get; set; } = Vector2.zero;
        public Vector2 mainTextureScale { get; set; } = new Vector2(1f, 1f);
        public int renderQueue { get; set; } = 2000;

        public void SetColor(string propertyName, Color value) { _properties[propertyName] = value; }
        public Color GetColor(string propertyName) { return _properties.TryGetValue(propertyName, out object v) && v is Color c ? c : Color.white; }
        public void SetFloat(string propertyName, float value) { _properties[propertyName] = value; }
        public float GetFloat(string propertyName) { return _properties.TryGetValue(propertyName, out object v) && v is float f ? f : 0f; }
        public void SetTexture(string propertyName, Texture value) { _properties[propertyName] = value; }
        public Texture GetTexture(string propertyName) { return _properties.TryGetValue(propertyName, out object v) ? v as Texture : null; }
        /// <summary>
        /// Only names given to SetColor, SetFloat or SetTexture count here; Unity asks the
        /// material's shader whether it declares the property.
        /// </summary>
        public bool HasProperty(string propertyName) { return _properties.ContainsKey(propertyName); }
    }

    /// <summary>Base of the renderers: enabled flag, sorting, and a material created on first use.</summary>
    public class Renderer : Component
    {
        private Material _sharedMaterial;
        private Material _material;

        public bool enabled { get; set; } = true;
        public bool isVisible { get { return enabled && gameObject != null && gameObject.activeInHierarchy; } }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }

        /// <summary>The shared material; a blank one is made on first read when none was assigned.</summary>
        public Material sharedMaterial
        {
            get { return _sharedMaterial ?? (_sharedMaterial = new Material { name = "Default-Material" }); }
            set { _sharedMaterial = value; }
        }

        /// <summary>This renderer's own copy of the shared material, made on first read.</summary>
        public Material material
        {
            get { return _material ?? (_material = new Material(sharedMaterial)); }
            set { _material = value; }
        }

        /// <summary>
        /// Only one material is kept in this stub: the getter returns a one-element array, and the
        /// setter keeps only the first entry. Unity keeps one material per submesh.
        /// </summary>
        public Material[] sharedMaterials
        {
            get { return new[] { sharedMaterial }; }
            set { sharedMaterial = value != null && value.Length > 0 ? value[0] : null; }
        }

        public Material[] materials
        {
            get { return new[] { material }; }
            set { material = value != null && value.Length > 0 ? value[0] : null; }
        }

        /// <summary>World box: the transform position with the lossy scale as size, unless a subclass knows better.</summary>
        public virtual Bounds bounds
        {
            // In Unity, a mesh renderer's bounds come from its mesh in world space. This stub uses
            // only the transform's position and lossy scale.
            get { return new Bounds(transform.position, transform.lossyScale); }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }

        /// <summary>The sprite's box scaled by the transform, centred on it; empty without a sprite.</summary>
        public override Bounds bounds
        {
            get
            {
                if (sprite == null)
                {
                    return new Bounds(transform.position, Vector3.zero);
                }
                Bounds local = sprite.bounds;
                Vector3 scale = transform.lossyScale;
                Vector3 c = local.center, s = local.size;
                return new Bounds(
                    transform.position + new Vector3(c.x * scale.x, c.y * scale.y, c.z * scale.z),
                    new Vector3(Math.Abs(s.x * scale.x), Math.Abs(s.y * scale.y), Math.Abs(s.z * scale.z)));
            }
        }
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] _positions = new Vector3[0];

        public int positionCount
        {
            get { return _positions.Length; }
            set { Array.Resize(ref _positions, Math.Max(0, value)); }
        }

        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public bool useWorldSpace { get; set; } = true;

        public void SetPosition(int index, Vector3 position) { _positions[index] = position; }
        public Vector3 GetPosition(int index) { return _positions[index]; }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
    }

    /// <summary>A texture with a size and raw bytes; LoadImage reads the size of a PNG and keeps the bytes.</summary>
    public sealed class Texture2D : Texture
    {
        private byte[] _encoded;

        public Texture2D() : this(1, 1)
        {
        }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            format = textureFormat;
        }

        public TextureFormat format { get; private set; }

        /// <summary>Takes the image's size from a PNG header (other data keeps the size); false for no data.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                return false;
            }
            _encoded = (byte[])data.Clone();
            if (TryReadPngSize(data, out int w, out int h))
            {
                width = w;
                height = h;
            }
            return true;
        }

        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            return LoadImage(data);
        }

        /// <summary>
        /// This stub returns the bytes last given to LoadImage, or an empty array if none were
        /// given. Unity encodes the texture's current pixels as PNG.
        /// </summary>
        public byte[] EncodeToPNG()
        {
            return _encoded != null ? (byte[])_encoded.Clone() : new byte[0];
        }

        public void Resize(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// This does nothing in this stub; in Unity, Apply uploads changed pixels to the GPU.
        /// </summary>
        public void Apply()
        {
        }

        internal static bool TryReadPngSize(byte[] data, out int width, out int height)
        {
            width = 0;
            height = 0;
            byte[] signature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
            if (data == null || data.Length < 24)
            {
                return false;
            }
            for (int i = 0; i < signature.Length; i++)
            {
                if (data[i] != signature[i])
                {
                    return false;
                }
            }
            width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            return width > 0 && height > 0;
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
        }

        public int depth { get; set; }

        /// <summary>
        /// Reports success without allocating anything in this stub; in Unity, Create makes the GPU
        /// resource.
        /// </summary>
        public bool Create()
        {
            return true;
        }

        public void Release()
        {
        }
    }

    /// <summary>
    /// A sprite: a texture region and pivot. Its bounds are the rect in units (pixelsPerUnit 100) around the
    /// pivot. A sprite made without arguments is a 1x1-unit placeholder.
    /// </summary>
    public sealed class Sprite : Object
    {
        public Sprite()
        {
            rect = new Rect(0f, 0f, 100f, 100f);
            pivot = new Vector2(50f, 50f);
            pixelsPerUnit = 100f;
        }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect { get { return rect; } }
        /// <summary>Pivot in pixels from the rect's bottom-left corner.</summary>
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        public Bounds bounds
        {
            get
            {
                float ppu = pixelsPerUnit > 0f ? pixelsPerUnit : 100f;
                Vector3 size = new Vector3(rect.width / ppu, rect.height / ppu, 0f);
                Vector3 center = new Vector3((rect.width * 0.5f - pivot.x) / ppu, (rect.height * 0.5f - pivot.y) / ppu, 0f);
                return new Bounds(center, size);
            }
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return Create(texture, rect, pivot, 100f);
        }

        /// <summary>pivot is normalised (0.5, 0.5 is the centre), as the engine takes it.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite
            {
                name = texture != null ? texture.name : string.Empty,
                texture = texture,
                rect = rect,
                pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                pixelsPerUnit = pixelsPerUnit,
            };
        }
    }

    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }

    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    [Serializable]
    public class Gradient
    {
        public GradientColorKey[] colorKeys { get; set; } = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        public GradientAlphaKey[] alphaKeys { get; set; } = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }
    }

    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    /// <summary>A curve of keyframes, evaluated linearly between them.</summary>
    [Serializable]
    public class AnimationCurve
    {
        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys ?? new Keyframe[0];
        }

        public Keyframe[] keys { get; set; }
        public int length { get { return keys.Length; } }

        /// <summary>
        /// Keys are joined by straight lines in this stub, and key tangents are ignored. Unity
        /// follows each key's tangents, so curved keys evaluate differently between keys. Before
        /// the first key and after the last, the end key's value is held.
        /// </summary>
        public float Evaluate(float time)
        {
            if (keys.Length == 0)
            {
                return 0f;
            }
            if (time <= keys[0].time)
            {
                return keys[0].value;
            }
            for (int i = 1; i < keys.Length; i++)
            {
                if (time <= keys[i].time)
                {
                    Keyframe a = keys[i - 1], b = keys[i];
                    float span = b.time - a.time;
                    return span <= 0f ? b.value : a.value + (b.value - a.value) * (time - a.time) / span;
                }
            }
            return keys[keys.Length - 1].value;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        }
    }
}
