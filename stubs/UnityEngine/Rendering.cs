// Stands in for Unity's engine API (UnityEngine): renderers, meshes, materials, textures and sprites (no drawing).
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat { ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, DXT1 = 10 }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        byte[] image; // the encoded image it was loaded from

        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }

        internal void Resize(int w, int h) { width = w; height = h; image = null; }

        // takes the size from a PNG header; other data is no image
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
            width = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(16));
            height = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(20));
            image = data;
            return true;
        }

        // the loaded PNG, else a transparent PNG of this size
        public byte[] EncodeToPNG()
        {
            if (image != null) return image;
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true))
                for (int y = 0; y < height; y++) z.Write(new byte[1 + width * 4]);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var ihdr = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(ihdr, width);
            BinaryPrimitives.WriteInt32BigEndian(ihdr.AsSpan(4), height);
            ihdr[8] = 8; ihdr[9] = 6;
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            var b = new byte[data.Length + 12];
            BinaryPrimitives.WriteInt32BigEndian(b, data.Length);
            for (int i = 0; i < 4; i++) b[4 + i] = (byte)type[i];
            data.CopyTo(b, 8);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < b.Length - 4; i++)
            {
                crc ^= b[i];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            BinaryPrimitives.WriteUInt32BigEndian(b.AsSpan(b.Length - 4), ~crc);
            s.Write(b);
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect => rect;
        public Vector2 pivot { get; private set; }
        float pixelsPerUnit;
        public Bounds bounds => new Bounds(new Vector3(rect.width / 2f - pivot.x, rect.height / 2f - pivot.y) / pixelsPerUnit, new Vector3(rect.width, rect.height) / pixelsPerUnit);

        // pivot is given normalised, held in pixels (as Unity's Sprite.pivot)
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite { texture = texture, rect = rect, pivot = Vector2.Scale(pivot, rect.size), pixelsPerUnit = pixelsPerUnit, name = texture?.name };
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public Material(Material source)
        {
            if (source == null) return;
            color = source.color;
            name = source.name;
            floats = new Dictionary<string, float>(source.floats);
        }
        public Color color { get; set; } = Color.white;
        /// <summary>
        /// Any property name other than _Color is ignored in this stub, unlike Unity, which sets
        /// the named colour on the material's shader.
        /// </summary>
        public void SetColor(string propertyName, Color value) { if (propertyName == "_Color") color = value; }
        public void SetFloat(string propertyName, float value) => floats[propertyName] = value;
    }

    public class Mesh : Object
    {
        public Color[] colors { get; set; } = new Color[0];
    }

    public struct BoneWeight { }

    public class MeshFilter : Component
    {
        Mesh meshHeld;
        public Mesh mesh { get => meshHeld ??= new Mesh(); set => meshHeld = value; }
    }

    public class Renderer : Component
    {
        Material instance;
        public Material sharedMaterial { get; set; }
        // as Unity: the first use of .material gives this renderer its own copy
        public Material material
        {
            get
            {
                if (instance == null || instance != sharedMaterial)
                    sharedMaterial = instance = sharedMaterial == null ? new Material((Material)null) : new Material(sharedMaterial);
                return instance;
            }
            set => sharedMaterial = instance = value;
        }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }
    public class SpriteRenderer : Renderer { }
    public class TextMesh : Component { }
}
