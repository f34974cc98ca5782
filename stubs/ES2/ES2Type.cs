// Stand-in for Easy Save 2's ES2Type (how one type is written and read), ES2Writer, ES2Reader and
// ES2TypeManager (the registry that the scene's ES2Init fills).
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Every write and read goes through ES2TypeManager.Get, which looks up the ES2Type registered for
/// the exact type; all enums share the one for Enum. Lists and dictionaries store an int count
/// before their items.
/// </summary>
public class ES2Type
{
    public Type type;
    public byte key;

    public ES2Type(Type type) { this.type = type; }

    public virtual void Write(object data, ES2Writer writer) { throw new NotSupportedException("ES2 stand-in does not store " + type.Name); }
    public virtual object Read(ES2Reader reader) { throw new NotSupportedException("ES2 stand-in does not store " + type.Name); }
}

public static class ES2TypeManager
{
    public static Dictionary<Type, ES2Type> types;

    internal static ES2Type Get(Type t)
    {
        ES2Type es2Type;
        if (types != null && types.TryGetValue(t.IsEnum ? typeof(Enum) : t, out es2Type)) return es2Type;
        throw new NotSupportedException("ES2: no ES2Type for " + t);
    }
}

public sealed class ES2Writer
{
    public readonly BinaryWriter writer;

    public ES2Writer(BinaryWriter writer) { this.writer = writer; }

    public void Write<T>(T param) { ES2TypeManager.Get(typeof(T)).Write(param, this); }

    public void Write<T>(List<T> param)
    {
        writer.Write(param.Count);
        foreach (var item in param) Write(item);
    }

    public void Write<TKey, TValue>(Dictionary<TKey, TValue> param)
    {
        writer.Write(param.Count);
        foreach (var pair in param) { Write(pair.Key); Write(pair.Value); }
    }
}

public sealed class ES2Reader
{
    public readonly BinaryReader reader;

    public ES2Reader(BinaryReader reader) { this.reader = reader; }

    public T Read<T>()
    {
        var value = ES2TypeManager.Get(typeof(T)).Read(this);
        return typeof(T).IsEnum ? (T)Enum.ToObject(typeof(T), value) : (T)value;
    }

    public List<T> ReadList<T>()
    {
        var list = new List<T>();
        for (int n = reader.ReadInt32(); n > 0; n--) list.Add(Read<T>());
        return list;
    }

    public Dictionary<TKey, TValue> ReadDictionary<TKey, TValue>()
    {
        var dict = new Dictionary<TKey, TValue>();
        for (int n = reader.ReadInt32(); n > 0; n--) dict.Add(Read<TKey>(), Read<TValue>());
        return dict;
    }
}
