// Stand-in for Easy Save 2's ES2 static class and ES2InvalidDataException. A save file
// "<Application.persistentDataPath>/<name>" holds entries by tag ("name?tag=x"; no tag is the tag "").
// Layout: int count, then per entry: string tag, int length, the value's bytes as ES2Writer wrote them.
// Saving without a tag replaces the whole file; saving with a tag replaces that entry only.
// Other path options (encryption) are not applied: data is stored as is.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Every call splits the identifier into a file path under persistentDataPath and a tag. Put
/// serializes the value through ES2Writer into one entry's bytes and rewrites the whole file, and
/// Get reads that entry back through ES2Reader. A damaged file, or an entry the reader can't parse,
/// comes out as ES2InvalidDataException.
/// </summary>
public class ES2InvalidDataException : Exception
{
    public ES2InvalidDataException(string message, Exception inner) : base(message, inner) { }
}

public static class ES2
{
    public static void Save<T>(T data, string identifier) { Put(identifier, w => w.Write(data)); }
    public static void Save<T>(List<T> data, string identifier) { Put(identifier, w => w.Write(data)); }
    public static void Save<TKey, TValue>(Dictionary<TKey, TValue> data, string identifier) { Put(identifier, w => w.Write(data)); }

    public static T Load<T>(string identifier) { return Get(identifier, r => r.Read<T>()); }
    public static List<T> LoadList<T>(string identifier) { return Get(identifier, r => r.ReadList<T>()); }
    public static Dictionary<TKey, TValue> LoadDictionary<TKey, TValue>(string identifier) { return Get(identifier, r => r.ReadDictionary<TKey, TValue>()); }

    public static bool Exists(string identifier)
    {
        string path, tag;
        Split(identifier, out path, out tag);
        return File.Exists(path) && (tag == "" || Entries(path).ContainsKey(tag));
    }

    public static void Delete(string identifier)
    {
        string path, tag;
        Split(identifier, out path, out tag);
        if (tag == "")
        {
            File.Delete(path);
        }
        else if (File.Exists(path))
        {
            var entries = Entries(path);
            entries.Remove(tag);
            WriteEntries(path, entries);
        }
    }

    static void Split(string identifier, out string path, out string tag)
    {
        int q = identifier.IndexOf('?');
        path = Path.Combine(Application.persistentDataPath, q < 0 ? identifier : identifier.Substring(0, q));
        tag = "";
        if (q >= 0)
            foreach (var part in identifier.Substring(q + 1).Split('&'))
                if (part.StartsWith("tag=")) tag = part.Substring(4);
    }

    static void Put(string identifier, Action<ES2Writer> write)
    {
        string path, tag;
        Split(identifier, out path, out tag);
        var stream = new MemoryStream();
        write(new ES2Writer(new BinaryWriter(stream)));
        var entries = tag != "" && File.Exists(path) ? Entries(path) : new Dictionary<string, byte[]>();
        entries[tag] = stream.ToArray();
        WriteEntries(path, entries);
    }

    static T Get<T>(string identifier, Func<ES2Reader, T> read)
    {
        string path, tag;
        Split(identifier, out path, out tag);
        var bytes = Entries(path)[tag];
        try
        {
            return read(new ES2Reader(new BinaryReader(new MemoryStream(bytes))));
        }
        catch (Exception e) when (e is IOException || e is InvalidCastException || e is ArgumentException)
        {
            throw new ES2InvalidDataException("ES2: data of " + identifier + " can't be read", e);
        }
    }

    static Dictionary<string, byte[]> Entries(string path)
    {
        var entries = new Dictionary<string, byte[]>();
        try
        {
            using (var r = new BinaryReader(File.OpenRead(path)))
                for (int n = r.ReadInt32(); n > 0; n--)
                {
                    string tag = r.ReadString();
                    entries[tag] = r.ReadBytes(r.ReadInt32());
                }
        }
        catch (Exception e) when (e is EndOfStreamException || e is ArgumentException)
        {
            throw new ES2InvalidDataException("ES2: file " + path + " is damaged", e);
        }
        return entries;
    }

    static void WriteEntries(string path, Dictionary<string, byte[]> entries)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        using (var w = new BinaryWriter(File.Create(path)))
        {
            w.Write(entries.Count);
            foreach (var e in entries)
            {
                w.Write(e.Key);
                w.Write(e.Value.Length);
                w.Write(e.Value);
            }
        }
    }
}
