// Stand-in for Easy Save 2's built-in ES2_* types that ES2Init registers. Primitives and Unity value
// types are stored field by field; Unity objects (meshes, textures, components) are not stored by
// this stand-in (ES2Type's Write/Read refuse them).
using System;
using System.IO;
using UnityEngine;

public class ES2ValueType<T> : ES2Type
{
    readonly Action<BinaryWriter, T> _write;
    readonly Func<BinaryReader, T> _read;

    public ES2ValueType(Action<BinaryWriter, T> write, Func<BinaryReader, T> read) : base(typeof(T))
    {
        _write = write;
        _read = read;
    }

    public override void Write(object data, ES2Writer writer) { _write(writer.writer, (T)data); }
    public override object Read(ES2Reader reader) { return _read(reader.reader); }
}

public sealed class ES2_bool : ES2ValueType<bool> { public ES2_bool() : base((w, v) => w.Write(v), r => r.ReadBoolean()) { } }
public sealed class ES2_byte : ES2ValueType<byte> { public ES2_byte() : base((w, v) => w.Write(v), r => r.ReadByte()) { } }
public sealed class ES2_sbyte : ES2ValueType<sbyte> { public ES2_sbyte() : base((w, v) => w.Write(v), r => r.ReadSByte()) { } }
public sealed class ES2_char : ES2ValueType<char> { public ES2_char() : base((w, v) => w.Write(v), r => r.ReadChar()) { } }
public sealed class ES2_decimal : ES2ValueType<decimal> { public ES2_decimal() : base((w, v) => w.Write(v), r => r.ReadDecimal()) { } }
public sealed class ES2_double : ES2ValueType<double> { public ES2_double() : base((w, v) => w.Write(v), r => r.ReadDouble()) { } }
public sealed class ES2_float : ES2ValueType<float> { public ES2_float() : base((w, v) => w.Write(v), r => r.ReadSingle()) { } }
public sealed class ES2_int : ES2ValueType<int> { public ES2_int() : base((w, v) => w.Write(v), r => r.ReadInt32()) { } }
public sealed class ES2_uint : ES2ValueType<uint> { public ES2_uint() : base((w, v) => w.Write(v), r => r.ReadUInt32()) { } }
public sealed class ES2_long : ES2ValueType<long> { public ES2_long() : base((w, v) => w.Write(v), r => r.ReadInt64()) { } }
public sealed class ES2_ulong : ES2ValueType<ulong> { public ES2_ulong() : base((w, v) => w.Write(v), r => r.ReadUInt64()) { } }
public sealed class ES2_short : ES2ValueType<short> { public ES2_short() : base((w, v) => w.Write(v), r => r.ReadInt16()) { } }
public sealed class ES2_ushort : ES2ValueType<ushort> { public ES2_ushort() : base((w, v) => w.Write(v), r => r.ReadUInt16()) { } }
public sealed class ES2_string : ES2ValueType<string> { public ES2_string() : base((w, v) => w.Write(v), r => r.ReadString()) { } }

// Any enum, stored as its number; ES2Reader.Read turns it back into the enum asked for.
public sealed class ES2_Enum : ES2Type
{
    public ES2_Enum() : base(typeof(Enum)) { }
    public override void Write(object data, ES2Writer writer) { writer.writer.Write(Convert.ToInt64(data)); }
    public override object Read(ES2Reader reader) { return reader.reader.ReadInt64(); }
}

public sealed class ES2_Vector2 : ES2ValueType<Vector2>
{
    public ES2_Vector2() : base((w, v) => { w.Write(v.x); w.Write(v.y); }, r => new Vector2(r.ReadSingle(), r.ReadSingle())) { }
}
public sealed class ES2_Vector3 : ES2ValueType<Vector3>
{
    public ES2_Vector3() : base((w, v) => { w.Write(v.x); w.Write(v.y); w.Write(v.z); },
        r => new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle())) { }
}
public sealed class ES2_Vector4 : ES2ValueType<Vector4>
{
    public ES2_Vector4() : base((w, v) => { w.Write(v.x); w.Write(v.y); w.Write(v.z); w.Write(v.w); },
        r => new Vector4(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle())) { }
}
public sealed class ES2_Quaternion : ES2ValueType<Quaternion>
{
    public ES2_Quaternion() : base((w, v) => { w.Write(v.x); w.Write(v.y); w.Write(v.z); w.Write(v.w); },
        r => new Quaternion(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle())) { }
}
public sealed class ES2_Color : ES2ValueType<Color>
{
    public ES2_Color() : base((w, v) => { w.Write(v.r); w.Write(v.g); w.Write(v.b); w.Write(v.a); },
        r => new Color(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle())) { }
}
public sealed class ES2_Color32 : ES2ValueType<Color32>
{
    public ES2_Color32() : base((w, v) => { w.Write(v.r); w.Write(v.g); w.Write(v.b); w.Write(v.a); },
        r => new Color32(r.ReadByte(), r.ReadByte(), r.ReadByte(), r.ReadByte())) { }
}
public sealed class ES2_Rect : ES2ValueType<Rect>
{
    public ES2_Rect() : base((w, v) => { w.Write(v.x); w.Write(v.y); w.Write(v.width); w.Write(v.height); },
        r => new Rect(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle())) { }
}
public sealed class ES2_Bounds : ES2ValueType<Bounds>
{
    public ES2_Bounds() : base((w, v) => { foreach (var f in new[] { v.center.x, v.center.y, v.center.z, v.size.x, v.size.y, v.size.z }) w.Write(f); },
        r => new Bounds(new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle()), new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle()))) { }
}

/// <summary>
/// Easy Save 2 saves Matrix4x4 and BoneWeight, but these two value types override neither Write nor
/// Read, so saving or loading one throws NotSupportedException, as the Unity objects below do.
/// </summary>
public sealed class ES2_Matrix4x4 : ES2Type { public ES2_Matrix4x4() : base(typeof(Matrix4x4)) { } }
public sealed class ES2_BoneWeight : ES2Type { public ES2_BoneWeight() : base(typeof(BoneWeight)) { } }
public sealed class ES2_Texture2D : ES2Type { public ES2_Texture2D() : base(typeof(Texture2D)) { } }
public sealed class ES2_Mesh : ES2Type { public ES2_Mesh() : base(typeof(Mesh)) { } }
public sealed class ES2_Material : ES2Type { public ES2_Material() : base(typeof(Material)) { } }
public sealed class ES2_Transform : ES2Type { public ES2_Transform() : base(typeof(Transform)) { } }
public sealed class ES2_BoxCollider : ES2Type { public ES2_BoxCollider() : base(typeof(BoxCollider)) { } }
public sealed class ES2_CapsuleCollider : ES2Type { public ES2_CapsuleCollider() : base(typeof(CapsuleCollider)) { } }
public sealed class ES2_SphereCollider : ES2Type { public ES2_SphereCollider() : base(typeof(SphereCollider)) { } }
public sealed class ES2_MeshCollider : ES2Type { public ES2_MeshCollider() : base(typeof(MeshCollider)) { } }
public sealed class ES2_SkinnedMeshRenderer : ES2Type { public ES2_SkinnedMeshRenderer() : base(typeof(SkinnedMeshRenderer)) { } }
