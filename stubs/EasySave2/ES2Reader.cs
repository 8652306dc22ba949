// Stand-in for Easy Save 2's ES2Reader: reads values by position, in the order ES2Writer wrote them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public class ES2Reader
{
    readonly BinaryReader br;
    /// <summary>The underlying stream reader, for serializers that read raw values.</summary>
    public BinaryReader reader => br;

    internal ES2Reader(byte[] data) { br = new BinaryReader(new MemoryStream(data, false), Encoding.UTF8); }

    /// <summary>
    /// Reads only the next value in stream order; this stub has no overload taking a tag, which
    /// Easy Save 2's reader offers to find a value by its tag.
    /// </summary>
    public T Read<T>() => (T)ReadValue(typeof(T));
    public T[] ReadArray<T>() => (T[])ReadValue(typeof(T[]));
    public T[,] Read2DArray<T>() => (T[,])ReadValue(typeof(T[,]));
    public List<T> ReadList<T>() => (List<T>)ReadValue(typeof(List<T>));
    public Dictionary<TKey, TValue> ReadDictionary<TKey, TValue>() => (Dictionary<TKey, TValue>)ReadValue(typeof(Dictionary<TKey, TValue>));

    internal object ReadValue(Type t)
    {
        if (t == typeof(bool)) return br.ReadBoolean();
        if (t == typeof(int)) return br.ReadInt32();
        if (t == typeof(float)) return br.ReadSingle();
        if (t == typeof(string)) return br.ReadBoolean() ? br.ReadString() : null;
        if (t.IsEnum) return Enum.ToObject(t, br.ReadInt64());
        if (t == typeof(byte)) return br.ReadByte();
        if (t == typeof(sbyte)) return br.ReadSByte();
        if (t == typeof(short)) return br.ReadInt16();
        if (t == typeof(ushort)) return br.ReadUInt16();
        if (t == typeof(uint)) return br.ReadUInt32();
        if (t == typeof(long)) return br.ReadInt64();
        if (t == typeof(ulong)) return br.ReadUInt64();
        if (t == typeof(double)) return br.ReadDouble();
        if (t == typeof(decimal)) return br.ReadDecimal();
        if (t == typeof(char)) return br.ReadChar();
        if (t == typeof(Vector2)) return new Vector2(F(), F());
        if (t == typeof(Vector3)) return new Vector3(F(), F(), F());
        if (t == typeof(Vector4)) return new Vector4(F(), F(), F(), F());
        if (t == typeof(Quaternion)) return new Quaternion(F(), F(), F(), F());
        if (t == typeof(Color)) return new Color(F(), F(), F(), F());
        if (t == typeof(Color32)) return new Color32(br.ReadByte(), br.ReadByte(), br.ReadByte(), br.ReadByte());
        if (t == typeof(Rect)) return new Rect(F(), F(), F(), F());
        if (t == typeof(Bounds)) { var c = (Vector3)ReadValue(typeof(Vector3)); return new Bounds(c, (Vector3)ReadValue(typeof(Vector3))); }
        if (t == typeof(byte[])) return br.ReadBoolean() ? br.ReadBytes(br.ReadInt32()) : null;
        if (t.IsArray && t.GetArrayRank() == 1)
        {
            if (!br.ReadBoolean()) return null;
            Type e = t.GetElementType();
            var a = Array.CreateInstance(e, br.ReadInt32());
            for (int i = 0; i < a.Length; i++) a.SetValue(ReadValue(e), i);
            return a;
        }
        if (t.IsArray && t.GetArrayRank() == 2)
        {
            if (!br.ReadBoolean()) return null;
            Type e = t.GetElementType();
            int n0 = br.ReadInt32(), n1 = br.ReadInt32();
            var a = Array.CreateInstance(e, n0, n1);
            for (int i = 0; i < n0; i++) for (int j = 0; j < n1; j++) a.SetValue(ReadValue(e), i, j);
            return a;
        }
        if (t.IsGenericType && ES2Writer.IsSequence(t.GetGenericTypeDefinition()))
        {
            if (!br.ReadBoolean()) return null;
            Type e = t.GetGenericArguments()[0];
            var items = Array.CreateInstance(e, br.ReadInt32());
            for (int i = 0; i < items.Length; i++) items.SetValue(ReadValue(e), i);
            // A stack enumerates top first; built from the reversed items it keeps the same top.
            if (t.GetGenericTypeDefinition() == typeof(Stack<>)) Array.Reverse(items);
            return Activator.CreateInstance(t, new object[] { items });
        }
        if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
        {
            if (!br.ReadBoolean()) return null;
            Type[] kv = t.GetGenericArguments();
            var d = (IDictionary)Activator.CreateInstance(t);
            int n = br.ReadInt32();
            for (int i = 0; i < n; i++) { object k = ReadValue(kv[0]); d[k] = ReadValue(kv[1]); }
            return d;
        }
        if (typeof(Texture2D).IsAssignableFrom(t))
        {
            if (!br.ReadBoolean()) return null;
            return ES2TextureCodec.Decode(br.ReadBytes(br.ReadInt32()));
        }
        ES2Type es2 = ES2TypeRegistry.Get(t);
        if (es2 == null) throw new NotSupportedException("ES2: no ES2Type handles " + t.FullName);
        if (!t.IsValueType && !br.ReadBoolean()) return null;
        if (es2.type == t) return es2.Read(this);
        // Only a base class has a serializer: make the requested type and let the base fill it in.
        object obj = Activator.CreateInstance(t);
        es2.Read(this, obj);
        return obj;
    }

    float F() => br.ReadSingle();
}
