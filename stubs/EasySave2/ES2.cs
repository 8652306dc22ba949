// Stand-in for Easy Save 2's static ES2 class: tagged entries kept in files under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// Paths look like "GameData?tag=SaveVersion" or "SaveData/run/GameData?tag=RealSaveName": a file (relative
/// to Application.persistentDataPath unless rooted) and a tag inside it. Other query parameters (encrypt,
/// password, ...) are accepted and ignored. A path with no tag names the whole file, or a folder.
/// </summary>
public static class ES2
{
    public static void Save<T>(T param, string path) => Put(path, typeof(T), param);
    public static void Save<T>(T[] param, string path) => Put(path, typeof(T[]), param);
    public static void Save<T>(List<T> param, string path) => Put(path, typeof(List<T>), param);
    public static void Save<TKey, TValue>(Dictionary<TKey, TValue> param, string path) => Put(path, typeof(Dictionary<TKey, TValue>), param);

    public static T Load<T>(string path) => (T)Get(path, typeof(T));
    public static T[] LoadArray<T>(string path) => (T[])Get(path, typeof(T[]));
    public static List<T> LoadList<T>(string path) => (List<T>)Get(path, typeof(List<T>));
    public static Dictionary<TKey, TValue> LoadDictionary<TKey, TValue>(string path) => (Dictionary<TKey, TValue>)Get(path, typeof(Dictionary<TKey, TValue>));

    /// <summary>Every entry of the file; an absent file gives an empty set.</summary>
    public static ES2Data LoadAll(string path)
    {
        ES2Path p = ES2Path.Parse(path);
        return new ES2Data(ES2Store.Entries(p.File) ?? new List<KeyValuePair<string, byte[]>>());
    }

    /// <summary>With a tag: the file holds that tag. Without: the file, or a folder, exists.</summary>
    public static bool Exists(string path)
    {
        ES2Path p = ES2Path.Parse(path);
        if (p.Tag != null) return ES2Store.Find(p.File, p.Tag) != null;
        return File.Exists(p.File) || Directory.Exists(p.File);
    }

    /// <summary>With a tag: removes that entry only. Without: removes the file, or the folder and all in it.</summary>
    public static void Delete(string path)
    {
        ES2Path p = ES2Path.Parse(path);
        if (p.Tag != null) ES2Store.Remove(p.File, p.Tag);
        else if (File.Exists(p.File)) ES2Store.DeleteFile(p.File);
        else if (Directory.Exists(p.File)) { ES2Store.Forget(p.File); Directory.Delete(p.File, true); }
    }

    /// <summary>Names (not paths) of the folders inside the given folder, in ordinal order.</summary>
    public static string[] GetFolders(string path)
    {
        ES2Path p = ES2Path.Parse(path);
        if (!Directory.Exists(p.File)) return Array.Empty<string>();
        string[] names = Directory.GetDirectories(p.File).Select(Path.GetFileName).ToArray();
        Array.Sort(names, StringComparer.Ordinal);
        return names;
    }

    /// <summary>The tags of the file in the order they were first saved; none if the file is absent.</summary>
    public static string[] GetTags(string path)
    {
        var entries = ES2Store.Entries(ES2Path.Parse(path).File);
        return entries == null ? Array.Empty<string>() : entries.Select(e => e.Key).ToArray();
    }

    /// <summary>Gives an entry a new tag in the same file; an entry already under the new tag is replaced.</summary>
    public static void Rename(string path, string newPath)
    {
        ES2Path from = ES2Path.Parse(path), to = ES2Path.Parse(newPath);
        if (from.Tag == null || to.Tag == null || from.File != to.File)
            throw new ArgumentException("ES2.Rename: both paths must name a tag in the same file");
        ES2Store.Rename(from.File, from.Tag, to.Tag);
    }

    static void Put(string path, Type t, object value)
    {
        ES2Path p = ES2Path.Parse(path);
        var w = new ES2Writer();
        w.WriteValue(t, value);
        if (p.Tag != null) ES2Store.Set(p.File, p.Tag, w.ToBytes());
        else ES2Store.Replace(p.File, "", w.ToBytes());
    }

    static object Get(string path, Type t)
    {
        ES2Path p = ES2Path.Parse(path);
        byte[] data;
        if (p.Tag != null) data = ES2Store.Find(p.File, p.Tag);
        else
        {
            // A file saved without a tag holds one entry; read that.
            var entries = ES2Store.Entries(p.File);
            data = entries == null || entries.Count == 0 ? null : (entries.FirstOrDefault(e => e.Key == "").Value ?? entries[0].Value);
        }
        if (data == null)
            throw new FileNotFoundException(p.Tag != null ? "ES2: no tag \"" + p.Tag + "\" in " + p.File : "ES2: no file " + p.File, p.File);
        return new ES2Reader(data).ReadValue(t);
    }
}

/// <summary>A parsed ES2 path: the full file (or folder) path and the tag, null when none was given.</summary>
struct ES2Path
{
    public string File;
    public string Tag;

    public static ES2Path Parse(string path)
    {
        if (path == null) throw new ArgumentNullException(nameof(path));
        string file = path, tag = null;
        int q = path.IndexOf('?');
        if (q >= 0)
        {
            file = path.Substring(0, q);
            // Parameters are split at '&' only where a "name=" follows, so a tag may itself hold '&'.
            string query = path.Substring(q + 1);
            var parts = new List<string>();
            foreach (string piece in query.Split('&'))
            {
                if (parts.Count > 0 && !LooksLikeParameter(piece)) parts[parts.Count - 1] += "&" + piece;
                else parts.Add(piece);
            }
            foreach (string part in parts)
                if (part.StartsWith("tag=", StringComparison.Ordinal)) tag = part.Substring(4);
        }
        file = file.TrimEnd('/', '\\');
        if (!Path.IsPathRooted(file)) file = Path.Combine(Application.persistentDataPath, file);
        return new ES2Path { File = Path.GetFullPath(file), Tag = tag };
    }

    static bool LooksLikeParameter(string piece)
    {
        int eq = piece.IndexOf('=');
        return eq > 0 && piece.Take(eq).All(char.IsLetterOrDigit);
    }
}

/// <summary>
/// The files themselves: "ES2S", a version byte, the entry count, then per entry the tag, the byte length
/// and the bytes an ES2Writer made. Parsed files are kept while their size and write time stay the same.
/// </summary>
static class ES2Store
{
    const string Magic = "ES2S";
    const byte Version = 1;

    sealed class Cached
    {
        public DateTime Stamp;
        public long Length;
        public List<KeyValuePair<string, byte[]>> Entries;
    }

    static readonly object s_Lock = new object();
    static readonly Dictionary<string, Cached> s_Cache = new Dictionary<string, Cached>();

    /// <summary>A copy of the file's entries in order, or null when there is no such file.</summary>
    public static List<KeyValuePair<string, byte[]>> Entries(string file)
    {
        lock (s_Lock) { var entries = Load(file); return entries == null ? null : new List<KeyValuePair<string, byte[]>>(entries); }
    }

    public static byte[] Find(string file, string tag)
    {
        lock (s_Lock)
        {
            var entries = Load(file);
            if (entries == null) return null;
            int i = IndexOf(entries, tag);
            return i < 0 ? null : entries[i].Value;
        }
    }

    public static void Set(string file, string tag, byte[] data)
    {
        lock (s_Lock)
        {
            var entries = new List<KeyValuePair<string, byte[]>>(Load(file) ?? new List<KeyValuePair<string, byte[]>>());
            int i = IndexOf(entries, tag);
            if (i < 0) entries.Add(new KeyValuePair<string, byte[]>(tag, data));
            else entries[i] = new KeyValuePair<string, byte[]>(tag, data);
            Store(file, entries);
        }
    }

    public static void Replace(string file, string tag, byte[] data)
    {
        lock (s_Lock) Store(file, new List<KeyValuePair<string, byte[]>> { new KeyValuePair<string, byte[]>(tag, data) });
    }

    public static void Remove(string file, string tag)
    {
        lock (s_Lock)
        {
            var entries = Load(file);
            int i = entries == null ? -1 : IndexOf(entries, tag);
            if (i < 0) return;
            entries = new List<KeyValuePair<string, byte[]>>(entries);
            entries.RemoveAt(i);
            Store(file, entries);
        }
    }

    public static void Rename(string file, string tag, string newTag)
    {
        lock (s_Lock)
        {
            var entries = Load(file);
            int i = entries == null ? -1 : IndexOf(entries, tag);
            if (i < 0) throw new FileNotFoundException("ES2: no tag \"" + tag + "\" in " + file, file);
            if (tag == newTag) return;
            entries = new List<KeyValuePair<string, byte[]>>(entries);
            byte[] data = entries[i].Value;
            entries[i] = new KeyValuePair<string, byte[]>(newTag, data);
            int j = IndexOf(entries, newTag, i);
            if (j >= 0) entries.RemoveAt(j);
            Store(file, entries);
        }
    }

    public static void DeleteFile(string file)
    {
        lock (s_Lock) { s_Cache.Remove(file); File.Delete(file); }
    }

    /// <summary>Drops what is kept for every file under a folder about to be removed.</summary>
    public static void Forget(string folder)
    {
        lock (s_Lock)
        {
            string prefix = folder.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            foreach (string key in s_Cache.Keys.Where(k => k.StartsWith(prefix, StringComparison.Ordinal)).ToList()) s_Cache.Remove(key);
        }
    }

    static int IndexOf(List<KeyValuePair<string, byte[]>> entries, string tag, int skip = -1)
    {
        for (int i = 0; i < entries.Count; i++) if (i != skip && entries[i].Key == tag) return i;
        return -1;
    }

    /// <summary>The kept entries (callers copy before changing them), or null when there is no such file.</summary>
    static List<KeyValuePair<string, byte[]>> Load(string file)
    {
        var info = new FileInfo(file);
        if (!info.Exists) { s_Cache.Remove(file); return null; }
        if (s_Cache.TryGetValue(file, out Cached c) && c.Stamp == info.LastWriteTimeUtc && c.Length == info.Length)
            return c.Entries;
        var entries = new List<KeyValuePair<string, byte[]>>();
        using (var br = new BinaryReader(File.OpenRead(file), Encoding.UTF8))
        {
            if (info.Length == 0) { }
            else if (Encoding.ASCII.GetString(br.ReadBytes(4)) != Magic || br.ReadByte() != Version)
                throw new IOException("ES2: " + file + " was not written by this save stand-in");
            else
            {
                int n = br.ReadInt32();
                for (int i = 0; i < n; i++)
                {
                    string tag = br.ReadString();
                    entries.Add(new KeyValuePair<string, byte[]>(tag, br.ReadBytes(br.ReadInt32())));
                }
            }
        }
        s_Cache[file] = new Cached { Stamp = info.LastWriteTimeUtc, Length = info.Length, Entries = entries };
        return entries;
    }

    static void Store(string file, List<KeyValuePair<string, byte[]>> entries)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        var ms = new MemoryStream();
        using (var bw = new BinaryWriter(ms, Encoding.UTF8, true))
        {
            bw.Write(Encoding.ASCII.GetBytes(Magic));
            bw.Write(Version);
            bw.Write(entries.Count);
            foreach (var e in entries) { bw.Write(e.Key); bw.Write(e.Value.Length); bw.Write(e.Value); }
        }
        File.WriteAllBytes(file, ms.ToArray());
        var info = new FileInfo(file);
        s_Cache[file] = new Cached { Stamp = info.LastWriteTimeUtc, Length = info.Length, Entries = entries };
    }
}
