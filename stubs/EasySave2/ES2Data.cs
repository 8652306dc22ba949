// Stand-in for Easy Save 2's ES2Data: every tagged entry of one file, as ES2.LoadAll returns it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

public class ES2Data
{
    readonly List<string> order = new List<string>();
    readonly Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>();

    internal ES2Data(List<KeyValuePair<string, byte[]>> fileEntries)
    {
        foreach (var e in fileEntries) Put(e.Key, e.Value);
    }

    public string[] GetTags() => order.ToArray();
    public bool TagExists(string tag) => entries.ContainsKey(tag);

    public T Load<T>(string tag) => (T)Read(tag, typeof(T));
    public T[] LoadArray<T>(string tag) => (T[])Read(tag, typeof(T[]));

    /// <summary>Adds or replaces an entry here only (the file is not touched).</summary>
    public void Add<T>(string tag, T value)
    {
        var w = new ES2Writer();
        w.WriteValue(typeof(T), value);
        Put(tag, w.ToBytes());
    }

    void Put(string tag, byte[] data)
    {
        if (!entries.ContainsKey(tag)) order.Add(tag);
        entries[tag] = data;
    }

    object Read(string tag, Type t)
    {
        if (!entries.TryGetValue(tag, out byte[] data)) throw new KeyNotFoundException("ES2Data: no tag \"" + tag + "\"");
        return new ES2Reader(data).ReadValue(t);
    }
}
