// Stands in for Unity's engine API (UnityEngine): Resources.Load and TextAsset, reading Resources/ beside the binaries.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset(byte[] bytes) { this.bytes = bytes; }
        public byte[] bytes { get; }
        public string text => System.Text.Encoding.UTF8.GetString(bytes);
        public override string ToString() => text;
    }

    public static class Resources
    {
        public static Object Load(string path) => Load<TextAsset>(path);

        // only text assets are held: a Resources/<path>.* file
        public static T Load<T>(string path) where T : Object
        {
            if (!typeof(T).IsAssignableFrom(typeof(TextAsset))) return null;
            var full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            var dir = Path.GetDirectoryName(full);
            var file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(full) + ".*").OrderBy(f => f).FirstOrDefault() : null;
            return file == null ? null : (T)(Object)new TextAsset(File.ReadAllBytes(file)) { name = path };
        }
    }
}
