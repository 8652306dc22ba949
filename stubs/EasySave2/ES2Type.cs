// Stand-in for Easy Save 2's ES2Type (the base of the game's ES2UserType_* serializers) and the lookup that finds them by the type each one handles.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

/// <summary>Writes and reads one type's fields back to back. Subclasses pass the handled type to the constructor.</summary>
public abstract class ES2Type
{
    public Type type;

    protected ES2Type(Type type) { this.type = type; }

    public abstract void Write(object obj, ES2Writer writer);
    public abstract object Read(ES2Reader reader);

    /// <summary>Reads into an existing object; a serializer that lacks it cannot fill one in place.</summary>
    public virtual void Read(ES2Reader reader, object c)
    {
        throw new NotSupportedException("ES2: " + GetType().Name + " cannot read into an existing " + (type == null ? "object" : type.Name));
    }
}

/// <summary>Finds every ES2Type subclass in the loaded assemblies and keys it by its handled type.</summary>
static class ES2TypeRegistry
{
    static readonly object s_Lock = new object();
    static Dictionary<Type, ES2Type> s_ByType;
    static int s_AssemblyCount;

    static void Scan()
    {
        var map = new Dictionary<Type, ES2Type>();
        Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
        var found = new List<Type>();
        foreach (Assembly asm in assemblies)
        {
            if (asm.IsDynamic) continue;
            Type[] types;
            try { types = asm.GetTypes(); }
            catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
            foreach (Type t in types)
                if (!t.IsAbstract && !t.ContainsGenericParameters && typeof(ES2Type).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
                    found.Add(t);
        }
        // The same handled type may appear twice; the first by full name wins, so the choice does not depend on load order.
        foreach (Type t in found.OrderBy(t => t.FullName, StringComparer.Ordinal))
        {
            ES2Type es2;
            try { es2 = (ES2Type)Activator.CreateInstance(t); }
            catch (Exception) { continue; }
            if (es2.type != null && !map.ContainsKey(es2.type)) map[es2.type] = es2;
        }
        s_ByType = map;
        s_AssemblyCount = assemblies.Length;
    }

    /// <summary>The serializer for t, else the one for its nearest base class; null if none.</summary>
    public static ES2Type Get(Type t)
    {
        lock (s_Lock)
        {
            if (s_ByType == null) Scan();
            ES2Type es2 = Find(t);
            if (es2 == null && AppDomain.CurrentDomain.GetAssemblies().Length != s_AssemblyCount)
            {
                Scan();
                es2 = Find(t);
            }
            return es2;
        }
    }

    static ES2Type Find(Type t)
    {
        for (Type b = t; b != null && b != typeof(object); b = b.BaseType)
            if (s_ByType.TryGetValue(b, out ES2Type es2)) return es2;
        return null;
    }
}

namespace ES2Types { }
