// Stand-in for Unity's Localization and Addressables packages (UnityEngine.Localization, UnityEngine.AddressableAssets, UnityEngine.ResourceManagement): locales and string tables held in memory (the host fills them through GetTable(...).AddEntry), looked up as the package does, with its "No translation found" answer for a missing entry.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    /// <summary>An operation that is already over when it is handed out; Completed runs at once for a late subscriber.</summary>
    public struct AsyncOperationHandle<TObject>
    {
        sealed class Op { public TObject result; public AsyncOperationStatus status; public Exception error; }
        readonly Op m_Op;
        internal AsyncOperationHandle(TObject result, AsyncOperationStatus status = AsyncOperationStatus.Succeeded, Exception error = null)
        { m_Op = new Op { result = result, status = status, error = error }; }
        public TObject Result => m_Op != null ? m_Op.result : default;
        public AsyncOperationStatus Status => m_Op != null ? m_Op.status : AsyncOperationStatus.None;
        public bool IsValid() => m_Op != null;
        public TObject WaitForCompletion() => Result;
        public event Action<AsyncOperationHandle<TObject>> Completed { add { if (m_Op != null) value(this); } remove { } }
    }
}

namespace UnityEngine.ResourceManagement.ResourceLocations
{
    public interface IResourceLocation
    {
        string InternalId { get; }
        string PrimaryKey { get; }
        Type ResourceType { get; }
    }
    internal sealed class ResourceLocation : IResourceLocation
    {
        public string InternalId { get; set; }
        public string PrimaryKey { get; set; }
        public Type ResourceType { get; set; }
    }
}

namespace UnityEngine.AddressableAssets.ResourceLocators { }

namespace UnityEngine.AddressableAssets
{
    /// <summary>The addressable content here is the localization string tables: a label "Locale-{code}" lists that locale's tables ("{table}_{code}").</summary>
    public static class Addressables
    {
        public static AsyncOperationHandle<IList<IResourceLocation>> LoadResourceLocationsAsync(object key, Type type = null)
        {
            var list = new List<IResourceLocation>();
            if (key is string label && label.StartsWith("Locale-"))
            {
                string code = label.Substring("Locale-".Length);
                foreach (var t in LocalizationSettings.StringDatabase.TablesOf(code))
                    list.Add(new ResourceLocation { PrimaryKey = t.TableCollectionName + "_" + code, InternalId = t.TableCollectionName + "_" + code, ResourceType = typeof(StringTable) });
            }
            return new AsyncOperationHandle<IList<IResourceLocation>>(list);
        }
    }
}

namespace UnityEngine.Localization
{
    public struct LocaleIdentifier : IEquatable<LocaleIdentifier>
    {
        public LocaleIdentifier(string code) { Code = code ?? ""; }
        public string Code { get; }
        public CultureInfo CultureInfo { get { try { return CultureInfo.GetCultureInfo(Code); } catch (CultureNotFoundException) { return null; } } }
        public bool Equals(LocaleIdentifier other) => Code == other.Code;
        public override bool Equals(object obj) => obj is LocaleIdentifier o && Equals(o);
        public override int GetHashCode() => (Code ?? "").GetHashCode();
        public override string ToString() => Code;
    }

    public class Locale : ScriptableObject
    {
        string m_LocaleName;
        public LocaleIdentifier Identifier { get; set; }
        public string LocaleName { get => m_LocaleName ?? Identifier.CultureInfo?.EnglishName ?? Identifier.Code; set => m_LocaleName = value; }
        public static Locale CreateLocale(string code)
        {
            var l = CreateInstance<Locale>();
            l.Identifier = new LocaleIdentifier(code);
            l.name = l.LocaleName + " (" + code + ")";
            return l;
        }
        public override string ToString() => LocaleName;
    }
}

namespace UnityEngine.Localization.Components { }

namespace UnityEngine.Localization.Tables
{
    public class StringTableEntry
    {
        public string Key { get; internal set; }
        public string Value { get; set; }
        public string GetLocalizedString() => Value;
    }

    public class StringTable : ScriptableObject
    {
        readonly Dictionary<string, StringTableEntry> m_Entries = new Dictionary<string, StringTableEntry>();
        public string TableCollectionName { get; internal set; }
        public LocaleIdentifier LocaleIdentifier { get; internal set; }
        public StringTableEntry AddEntry(string key, string localized)
        {
            if (!m_Entries.TryGetValue(key, out var e)) m_Entries[key] = e = new StringTableEntry { Key = key };
            e.Value = localized;
            return e;
        }
        public StringTableEntry GetEntry(string key) => m_Entries.TryGetValue(key, out var e) ? e : null;
        public ICollection<StringTableEntry> Values => m_Entries.Values;
    }
}

namespace UnityEngine.Localization.Settings
{
    public interface ILocalesProvider
    {
        List<Locale> Locales { get; }
        Locale GetLocale(LocaleIdentifier id);
        void AddLocale(Locale locale);
    }
    public class LocalesProvider : ILocalesProvider
    {
        public List<Locale> Locales { get; } = new List<Locale>();
        public Locale GetLocale(LocaleIdentifier id) => Locales.FirstOrDefault(l => l.Identifier.Code == id.Code);
        public void AddLocale(Locale locale) { if (GetLocale(locale.Identifier) == null) Locales.Add(locale); }
    }

    public class LocalizedStringDatabase
    {
        readonly Dictionary<(string table, string code), StringTable> m_Tables = new Dictionary<(string, string), StringTable>();
        public string NoTranslationFoundMessage { get; set; } = "No translation found for '{key}' in {table.TableCollectionName}";

        /// <summary>The table of that name for the locale (the selected one when none is given), made empty on first use.</summary>
        public StringTable GetTable(string tableReference, Locale locale = null)
        {
            locale = locale ?? LocalizationSettings.SelectedLocale;
            string code = locale != null ? locale.Identifier.Code : "";
            if (!m_Tables.TryGetValue((tableReference, code), out var t))
            {
                t = ScriptableObject.CreateInstance<StringTable>();
                t.TableCollectionName = tableReference; t.LocaleIdentifier = new LocaleIdentifier(code); t.name = tableReference + "_" + code;
                m_Tables[(tableReference, code)] = t;
            }
            return t;
        }
        internal IEnumerable<StringTable> TablesOf(string code) => m_Tables.Where(kv => kv.Key.code == code).Select(kv => kv.Value).ToArray();

        public string GetLocalizedString(string tableReference, string tableEntryReference, Locale locale = null)
        {
            locale = locale ?? LocalizationSettings.SelectedLocale;
            string code = locale != null ? locale.Identifier.Code : "";
            if (m_Tables.TryGetValue((tableReference, code), out var t))
            {
                var e = t.GetEntry(tableEntryReference);
                if (e != null && e.Value != null) return e.Value;
            }
            // Only the literal texts {key} and {table.TableCollectionName} are replaced, unlike
            // the package, which formats this message as a Smart String. Any other placeholder in
            // a custom message stays in the text as written.
            return NoTranslationFoundMessage.Replace("{key}", tableEntryReference).Replace("{table.TableCollectionName}", tableReference);
        }
        public string GetLocalizedString(string tableReference, string tableEntryReference, object[] arguments, Locale locale = null)
        {
            string s = GetLocalizedString(tableReference, tableEntryReference, locale);
            return arguments != null && arguments.Length > 0 ? string.Format(s, arguments) : s;
        }
    }

    /// <summary>The project's locales (English until the host adds others), the selected one and its change event, and the string tables.</summary>
    public class LocalizationSettings : ScriptableObject
    {
        static LocalizationSettings s_Instance;
        readonly LocalesProvider m_Locales = new LocalesProvider();
        readonly LocalizedStringDatabase m_Strings = new LocalizedStringDatabase();
        Locale m_Selected;

        public static LocalizationSettings Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = CreateInstance<LocalizationSettings>();
                    s_Instance.m_Locales.AddLocale(Locale.CreateLocale("en"));
                }
                return s_Instance;
            }
            set => s_Instance = value;
        }
        public static AsyncOperationHandle<LocalizationSettings> InitializationOperation => new AsyncOperationHandle<LocalizationSettings>(Instance);
        public static ILocalesProvider AvailableLocales => Instance.m_Locales;
        public static LocalizedStringDatabase StringDatabase => Instance.m_Strings;
        public static Locale SelectedLocale { get => Instance.GetSelectedLocale(); set => Instance.SetSelectedLocale(value); }
        public static event Action<Locale> SelectedLocaleChanged;

        /// <summary>
        /// With no locale chosen yet, the first locale in the list is selected. The package instead
        /// asks its startup locale selectors, such as the system language or a command-line
        /// argument.
        /// </summary>
        public Locale GetSelectedLocale() => m_Selected ?? (m_Selected = m_Locales.Locales.FirstOrDefault());
        public void SetSelectedLocale(Locale locale)
        {
            if (locale == GetSelectedLocale()) return;
            m_Selected = locale;
            SelectedLocaleChanged?.Invoke(locale);
        }
        public LocalizedStringDatabase GetStringDatabase() => m_Strings;
    }
}
