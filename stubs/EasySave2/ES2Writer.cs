// Stand-in for Easy Save 2's ES2Writer: values written back to back with no names, to be read back by position.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// Writes values in this stand-in's own binary layout. Reference values (strings, collections, user types,
/// textures) carry a one-byte "present" flag first, so null reads back as null.
/// </summary>
public class ES2Writer
{
    readonly MemoryStream stream = new MemoryStream();
    readonly BinaryWriter bw;

    internal ES2Writer() { bw = new BinaryWriter(stream, Encoding.UTF8, true); }

    internal byte[] ToBytes() { bw.Flush(); return stream.ToArray(); }

    public void Write<T>(T param) => WriteValue(typeof(T), param);
    public void Write<T>(T[] param) => WriteValue(typeof(T[]), param);
    public void Write<T>(List<T> param) => WriteValue(typeof(List<T>), param);
    public void Write<TKey, TValue>(Dictionary<TKey, TValue> param) => WriteValue(typeof(Dictionary<TKey, TValue>), param);

    internal void WriteValue(Type t, object v)
    {
        if (t == typeof(bool)) bw.Write((bool)v);
        else if (t == typeof(int)) bw.Write((int)v);
        else if (t == typeof(float)) bw.Write((float)v);
        else if (t == typeof(string)) { if (Present(v)) bw.Write((string)v); }
        else if (t.IsEnum) bw.Write(Convert.ToInt64(v));
        else if (t == typeof(byte)) bw.Write((byte)v);
        else if (t == typeof(sbyte)) bw.Write((sbyte)v);
        else if (t == typeof(short)) bw.Write((short)v);
        else if (t == typeof(ushort)) bw.Write((ushort)v);
        else if (t == typeof(uint)) bw.Write((uint)v);
        else if (t == typeof(long)) bw.Write((long)v);
        else if (t == typeof(ulong)) bw.Write((ulong)v);
        else if (t == typeof(double)) bw.Write((double)v);
        else if (t == typeof(decimal)) bw.Write((decimal)v);
        else if (t == typeof(char)) bw.Write((char)v);
        else if (t == typeof(Vector2)) { var a = (Vector2)v; bw.Write(a.x); bw.Write(a.y); }
        else if (t == typeof(Vector3)) { var a = (Vector3)v; bw.Write(a.x); bw.Write(a.y); bw.Write(a.z); }
        else if (t == typeof(Vector4)) { var a = (Vector4)v; bw.Write(a.x); bw.Write(a.y); bw.Write(a.z); bw.Write(a.w); }
        else if (t == typeof(Quaternion)) { var a = (Quaternion)v; bw.Write(a.x); bw.Write(a.y); bw.Write(a.z); bw.Write(a.w); }
        else if (t == typeof(Color)) { var a = (Color)v; bw.Write(a.r); bw.Write(a.g); bw.Write(a.b); bw.Write(a.a); }
        else if (t == typeof(Color32)) { var a = (Color32)v; bw.Write(a.r); bw.Write(a.g); bw.Write(a.b); bw.Write(a.a); }
        else if (t == typeof(Rect)) { var a = (Rect)v; bw.Write(a.x); bw.Write(a.y); bw.Write(a.width); bw.Write(a.height); }
        else if (t == typeof(Bounds)) { var a = (Bounds)v; WriteValue(typeof(Vector3), a.center); WriteValue(typeof(Vector3), a.size); }
        else if (t == typeof(byte[])) { if (Present(v)) { var a = (byte[])v; bw.Write(a.Length); bw.Write(a); } }
        else if (t.IsArray && t.GetArrayRank() == 1)
        {
            if (!Present(v)) return;
            var a = (Array)v;
            Type e = t.GetElementType();
            bw.Write(a.Length);
            for (int i = 0; i < a.Length; i++) WriteValue(e, a.GetValue(i));
        }
        else if (t.IsArray && t.GetArrayRank() == 2)
        {
            if (!Present(v)) return;
            var a = (Array)v;
            Type e = t.GetElementType();
            bw.Write(a.GetLength(0)); bw.Write(a.GetLength(1));
            for (int i = 0; i < a.GetLength(0); i++) for (int j = 0; j < a.GetLength(1); j++) WriteValue(e, a.GetValue(i, j));
        }
        else if (t.IsGenericType && IsSequence(t.GetGenericTypeDefinition()))
        {
            if (!Present(v)) return;
            Type e = t.GetGenericArguments()[0];
            var items = new List<object>();
            foreach (object o in (IEnumerable)v) items.Add(o);
            bw.Write(items.Count);
            foreach (object o in items) WriteValue(e, o);
        }
        else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
        {
            if (!Present(v)) return;
            Type[] kv = t.GetGenericArguments();
            var d = (IDictionary)v;
            bw.Write(d.Count);
            foreach (DictionaryEntry pair in d) { WriteValue(kv[0], pair.Key); WriteValue(kv[1], pair.Value); }
        }
        else if (typeof(Texture2D).IsAssignableFrom(t))
        {
            if (!Present(v)) return;
            byte[] image = ES2TextureCodec.Encode((Texture2D)v);
            bw.Write(image.Length);
            bw.Write(image);
        }
        else
        {
            ES2Type es2 = ES2TypeRegistry.Get(t);
            if (es2 == null) throw new NotSupportedException("ES2: no ES2Type handles " + t.FullName);
            if (!t.IsValueType && !Present(v)) return;
            es2.Write(v, this);
        }
    }

    /// <summary>List, HashSet, Queue and Stack share one layout: count, then the items in enumeration order.</summary>
    internal static bool IsSequence(Type def) => def == typeof(List<>) || def == typeof(HashSet<>) || def == typeof(Queue<>) || def == typeof(Stack<>);

    bool Present(object v)
    {
        bool present = !(v == null || v is UnityEngine.Object o && o == null);
        bw.Write(present);
        return present;
    }
}
