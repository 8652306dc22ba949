/*
 * Resolves translation keys to localized strings through Unity Localization and caches them per
 * locale. Setup runs once: InitializeLanguage blocks until the localization settings are ready,
 * subscribes to locale changes, starts an asynchronous Addressables lookup of the default locale's
 * tables and fills the control and key lookups. A coroutine then waits until LoadTablesResponse
 * marks the state Initialized before choosing a locale. Get calls read cashedWords first; on a
 * miss the word is searched in the current locale with a fallback to the first locale, control
 * placeholders are substituted, and the result is cached. Each locale change clears that cache and
 * raises ChangeLanguage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Evlemex.OccupyMars.Languages;
using Evlemex.OccupyMars.UI.Tips;
using Sirenix.Utilities;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;
using _01_TelsaRen.Scripts.SDK;

public class Language : AutomatedBehaviour<Language>
{
	/// <summary>
	/// Words already resolved for the current locale, keyed by translation key; cleared whenever
	/// the selected locale changes.
	/// </summary>
	private Dictionary<string, WordObject> cashedWords = new();
	/// <summary>
	/// Maps a control name found inside "{_name_}" placeholders to the text that replaces it,
	/// filled from the controls table.
	/// </summary>
	private Dictionary<string, string> cachedControls = new();
	/// <summary>
	/// Maps a translation key to the one table it should be looked up in, filled from the all-keys
	/// table; keys missing here are searched across every table.
	/// </summary>
	private Dictionary<string, string> cachedKeys = new();
	private List<Locale> availableLocales = new();
	/// <summary>
	/// Table names without their locale suffix, set by LoadTablesResponse; the table searches
	/// iterate them in this order and take the first hit.
	/// </summary>
	private string[] availableTables;
	/// <summary>
	/// Position of the selected locale in availableLocales; index 0 serves as the fallback locale.
	/// </summary>
	private int localeIndex = 0;
	/// <summary>
	/// Prefix that the lookups in this class treat as a missing entry, and the default text of an
	/// empty WordObject.
	/// </summary>
	private const string NO_TRANSLATION_KEY = "No translation found";
	private const string DEBUG_IDENTIFIER = "LANGUAGE SYSTEM";
	private const string ALL_CONTROLS_TABLE = "ControlsKeys";
	private const string TABLE_LANGUAGE_SEPARATOR = "_";
	private const string DEFAULT_LOCALE_CODE = "en";
	private const string ALL_KEYS_TABLE = "AllKeys";
	private const string CONTROLS_KEY_START = "{_";
	private const string CONTROLS_KEY_END = "_}";
	private const int DEFAULT_LOCALE_INDEX = 0;

	/// <summary>
	/// Static, so it is shared by all instances; ChangedLocaleEvent raises it so listeners can
	/// reread their text.
	/// </summary>
	private static Action onChangeLanguage;
	private Coroutine lateLocaleChangeCoroutine;
	/// <summary>
	/// Moves from NotInitialized to Initializing in InitializeLanguage and to Initialized in
	/// LoadTablesResponse; the InitSystem overloads act only in the first state.
	/// </summary>
	public static InitializationState State { get; private set; }

	public static event Action ChangeLanguage
	{
		add => onChangeLanguage += value;
		remove => onChangeLanguage -= value;
	}

	public int LocalIndex => localeIndex;

	/// <summary>
	/// Setup proceeds only when the base class reports Initialized; the object then survives scene
	/// loads and starts the default initialization.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		if (!Initialized)
			return;
		DontDestroyOnLoad(this);
		InitSystem();
	}

	/// <summary>
	/// Without an initialized SDK the code stays at "en"; otherwise the shop language is mapped to
	/// a locale code, and unmapped values also end at "en".
	/// </summary>
	private void LoadLocale()
	{
		string localeCode = DEFAULT_LOCALE_CODE;

		if (!SDKFacade.Instance.Initialized)
			Debug.Log($"{DEBUG_IDENTIFIER}: No Steam Language => use {availableLocales[localeIndex].LocaleName}");
		else
		{
			var languageCode = SDKFacade.Instance.GetShopLanguage();
			localeCode = GetLanguageCode(languageCode);
			Debug.Log($"{DEBUG_IDENTIFIER}: Change language => {languageCode.ToString()}");
		}

		ChangeLocale(localeCode);
	}

	private void InitializeLanguage()
	{
		State = InitializationState.Initializing;
		// Blocks until the settings are ready so that the locale list and string database read
		// below are available.
		LocalizationSettings.InitializationOperation.WaitForCompletion();
		LocalizationSettings.SelectedLocaleChanged += ChangedLocaleEvent;
		// Tables are discovered from the default locale's Addressables label; State stays
		// Initializing until this completes.
		var loadHandle = Addressables.LoadResourceLocationsAsync($"Locale-{DEFAULT_LOCALE_CODE}", null);
		loadHandle.Completed += LoadTablesResponse;
		availableLocales = LocalizationSettings.AvailableLocales.Locales;
		localeIndex = availableLocales.FindIndex(availableLocale =>
			availableLocale.LocaleName == LocalizationSettings.SelectedLocale.LocaleName);
		// Both lookups read key strings from locale 0 and values from locale 1, so at least two
		// locales must be available.
		FillCollection(ALL_CONTROLS_TABLE, DEFAULT_LOCALE_INDEX, DEFAULT_LOCALE_INDEX + 1,cachedControls);
		FillCollection(ALL_KEYS_TABLE, DEFAULT_LOCALE_INDEX, DEFAULT_LOCALE_INDEX + 1, cachedKeys);
		// Passing null notifies listeners without clearing the word cache or recomputing the
		// index.
		ChangedLocaleEvent(null);
	}

	/// <summary>
	/// Raised by Unity Localization when the selected locale changes; the index is re-resolved by
	/// name and cached words are dropped because they hold the previous locale's text.
	/// </summary>
	private void ChangedLocaleEvent(Locale locale)
	{
		print($"{DEBUG_IDENTIFIER}: Changed locale => " +
		      (locale != null ? locale.name : $"{availableLocales[localeIndex].LocaleName}"));
		if (locale != null)
		{
			localeIndex = availableLocales.FindIndex(availableLocale => availableLocale.LocaleName == locale.LocaleName);
			cashedWords.Clear();
		}

		onChangeLanguage?.Invoke();
	}

	/// <summary>
	/// Setting the selection makes Unity Localization raise SelectedLocaleChanged, which updates
	/// localeIndex through ChangedLocaleEvent; asking for the current index does nothing.
	/// </summary>
	private void ChangeLocale(int newLocaleIndex)
	{
		if (newLocaleIndex != localeIndex)
			LocalizationSettings.Instance.SetSelectedLocale(availableLocales[newLocaleIndex]);
	}

	/// <summary>
	/// Finds the locale whose identifier code matches, for example "pt-BR", and selects it unless
	/// it is already current.
	/// </summary>
	private void ChangeLocale(string localeIdentifier)
	{
		Locale newLocale = availableLocales.Find(locale => locale.Identifier.Code == localeIdentifier);
		if (newLocale != availableLocales[localeIndex])
			LocalizationSettings.Instance.SetSelectedLocale(newLocale);
	}

	/// <summary>
	/// Maps a lowercase language name to a locale code; the comparison is case-sensitive, so
	/// "English" is logged as an error and falls back to "en".
	/// </summary>
	private string GetLanguageCode(string languageCode)
	{
		if (languageCode == "english")
			return "en";
		if (languageCode == "schinese" || languageCode == "chinese")
			return "zh";
		if (languageCode == "french")
			return "fr";
		if (languageCode == "german")
			return "de";
		if (languageCode == "italian")
			return "it";
		if (languageCode == "polish")
			return "pl";
		if (languageCode == "brazilian" || languageCode == "portuguese")
			return "pt-BR";
		if (languageCode == "russian")
			return "ru";
		if (languageCode == "spanish")
			return "es";
		if (languageCode == "turkish")
			return "tr";
		if (languageCode == "tchinese" || languageCode == "traditional chinese")
			return "zh-TW";
		if (languageCode == "dutch" || languageCode == "netherlands")
			return "nl";
		if (languageCode == "ukrainian" || languageCode == "ukraine" || languageCode == "ua")
			return "uk";
		if (languageCode == "romanian" || languageCode == "moldavian" || languageCode == "moldovan")
			return "ro";
		Debug.LogError($"{DEBUG_IDENTIFIER}: Exception for " + languageCode);
		return "en";
	}

	/// <summary>
	/// Same mapping for the SDK's shop language enum; NONE and unmapped values give "en".
	/// </summary>
	private string GetLanguageCode(ShopLanguage languageCode)
	{
		if (languageCode == ShopLanguage.NONE)
			return "en";
		if (languageCode == ShopLanguage.CHI)
			return "zh";
		if (languageCode == ShopLanguage.FR)
			return "fr";
		if (languageCode == ShopLanguage.DE)
			return "de";
		if (languageCode == ShopLanguage.IT)
			return "it";
		if (languageCode == ShopLanguage.PL)
			return "pl";
		if (languageCode == ShopLanguage.PtBR)
			return "pt-BR";
		if (languageCode == ShopLanguage.RU)
			return "ru";
		if (languageCode == ShopLanguage.ESP)
			return "es";
		if (languageCode == ShopLanguage.TR)
			return "tr";
		if (languageCode == ShopLanguage.CHT)
			return "zh-TW";
		if (languageCode == ShopLanguage.NL)
			return "nl";
		if (languageCode == ShopLanguage.UK)
			return "uk";
		if (languageCode == ShopLanguage.RO)
			return "ro";
		Debug.LogError($"{DEBUG_IDENTIFIER}: Exception for " + languageCode.ToString());
		return "en";
	}

	/// <summary>
	/// Polls once per frame until the tables are loaded, then runs the deferred locale choice and
	/// clears the coroutine handle.
	/// </summary>
	private IEnumerator RunAfterInitialization(Action localeLoadedAction)
	{
		while (State != InitializationState.Initialized)
			yield return null;
		localeLoadedAction();
		lateLocaleChangeCoroutine = null;
	}

	/// <summary>
	/// Cuts each table's primary key at its last separator, so "UI_Menu_en" becomes "UI_Menu", then
	/// releases the waiting coroutine by setting Initialized.
	/// </summary>
	private void LoadTablesResponse(AsyncOperationHandle<IList<IResourceLocation>> languageTables)
	{
		availableTables = new string[languageTables.Result.Count];
		int i = 0;
		foreach (var table in languageTables.Result)
		{
			var tableCode = table.PrimaryKey.LastIndexOf(TABLE_LANGUAGE_SEPARATOR, StringComparison.Ordinal);
			availableTables[i++] = table.PrimaryKey.Substring(0, tableCode);
		}

		State = InitializationState.Initialized;
	}
	
	/// <summary>
	/// Reads rows "0", "1", "2" and so on from one table in two locales: the string named value
	/// (locale keyIndex) becomes the dictionary key and the string named key (locale valueIndex)
	/// its value. A row missing in only one locale is skipped, a repeated key keeps the later row,
	/// and the first row missing in both ends the scan.
	/// </summary>
	private void FillCollection(string tableName, int keyIndex, int valueIndex, Dictionary<string, string> cachedCollection)
	{
		string key = string.Empty, value = string.Empty;
		int index = 0;

		while (true)
		{
			value = LocalizationSettings.Instance
				.GetStringDatabase()
				.GetLocalizedString(tableName, index.ToString(), availableLocales[keyIndex]);

			key = LocalizationSettings.Instance
				.GetStringDatabase()
				.GetLocalizedString(tableName, index.ToString(), availableLocales[valueIndex]);

			if (value.StartsWith(NO_TRANSLATION_KEY) && key.StartsWith(NO_TRANSLATION_KEY))
				break;

			if (value.StartsWith(NO_TRANSLATION_KEY) || key.StartsWith(NO_TRANSLATION_KEY))
				index++;
			else
			{
				if (cachedCollection.ContainsKey(value))
					cachedCollection[value] = key;
				else
					cachedCollection.Add(value, key);

				index++;
			}
		}
	}

	private List<string> GetLocalesList()
	{
		return availableLocales.Select(locale => locale.LocaleName).ToList();
	}

	/// <summary>
	/// Resolves a word on a cache miss and stores it. A key listed in cachedKeys is looked up in
	/// that table only; any other key is searched across all tables.
	/// </summary>
	private WordObject CacheWordObject(string key)
	{
		WordObject wordObject = cachedKeys.TryGetValue(key, out var keyAssigned)
			? GetWordObject(key, keyAssigned)
			: GetWordObject(key);

		int index = 0;
		// Replaces each "{_name_}" whose name is in cachedControls. For "Press {_Jump_} now" the
		// start is 6 and the end 12, giving the name "Jump"; bound to "Space", the word becomes
		// "Press Space now" and scanning resumes at 11, just after the inserted text. Unknown
		// names stay in place and are skipped.
		while (true)
		{
			var controlKeyStart = wordObject.Word.IndexOf(CONTROLS_KEY_START, index, StringComparison.OrdinalIgnoreCase);
			var controlKeyEnd = wordObject.Word.IndexOf(CONTROLS_KEY_END, index, StringComparison.OrdinalIgnoreCase);

			if (controlKeyStart == -1 || controlKeyEnd == -1)
				break;
			index = controlKeyEnd + CONTROLS_KEY_END.Length;
			var controlKey =
				wordObject.Word.Substring(controlKeyStart + CONTROLS_KEY_START.Length,
					controlKeyEnd - controlKeyStart - CONTROLS_KEY_START.Length);

			if (cachedControls.TryGetValue(controlKey, out var boundKey))
			{
				index = controlKeyStart + boundKey.Length;
				wordObject.Word =
					$"{wordObject.Word.Substring(0, controlKeyStart)}{boundKey}{wordObject.Word.Substring(controlKeyEnd + CONTROLS_KEY_END.Length)}";
			}
		}

		// Reached only after a failed TryGetValue, so the key is not yet present.
		cashedWords.Add(key, wordObject);
		return wordObject;
	}

	/// <summary>
	/// Searches every table in the selected locale; if nothing matches and the selected locale is
	/// not the first one, the search is repeated in the first locale, otherwise the shared empty
	/// word is returned.
	/// </summary>
	private WordObject GetWordObject(string wordKey)
	{
		foreach (var tableName in availableTables)
		{
			string translation =
				LocalizationSettings.Instance.GetStringDatabase()
					.GetLocalizedString(tableName, wordKey);
			if (!translation.StartsWith(NO_TRANSLATION_KEY))
				return new WordObject() { Table = tableName, Word = translation };
		}

		return localeIndex != DEFAULT_LOCALE_INDEX ? GetWordObject(wordKey, availableLocales[DEFAULT_LOCALE_INDEX]) : WordObject.Empty;
	}

	private WordObject GetWordObject(string wordKey, Locale locale)
	{
		foreach (var tableName in availableTables)
		{
			string translation =
				LocalizationSettings.Instance.GetStringDatabase()
					.GetLocalizedString(tableName, wordKey, locale);
			if (!translation.StartsWith(NO_TRANSLATION_KEY))
				return new WordObject() { Table = tableName, Word = translation };
		}

		return WordObject.Empty;
	}
	
	/// <summary>
	/// Looks in one table in the selected locale, falling back to the same table in the first
	/// locale whichever locale is selected.
	/// </summary>
	private WordObject GetWordObject(string wordKey, string tableName)
	{
		var translation =
			LocalizationSettings.Instance.GetStringDatabase()
				.GetLocalizedString(tableName, wordKey);
		if (translation.StartsWith(NO_TRANSLATION_KEY))
			return GetWordObject(wordKey, tableName, availableLocales[DEFAULT_LOCALE_INDEX]);
		return new WordObject() { Table = tableName, Word = translation };
	}

	private WordObject GetWordObject(string wordKey, string tableName, Locale locale)
	{
		var translation =
			LocalizationSettings.Instance.GetStringDatabase()
				.GetLocalizedString(tableName, wordKey, locale);
		if (!translation.StartsWith(NO_TRANSLATION_KEY))
			return new WordObject() { Table = tableName, Word = translation };
		return WordObject.Empty;
	}

	/// <summary>
	/// Words containing "#" are handed to ControlsKeys.GetKeyName; others convert to their text
	/// through the implicit operator, so a missing key yields the missing-entry text.
	/// </summary>
	private string GetWord(string key)
	{
		WordObject wordObject = WordObject.Empty;
		if (!cashedWords.TryGetValue(key, out wordObject))
			wordObject = CacheWordObject(key);
		return wordObject.Word.Contains("#") ? ControlsKeys.GetKeyName(wordObject) : wordObject;
	}

	private string GetWord(KeyTranslation translate)
	{
		WordObject wordObject = WordObject.Empty;
		var wordKey = translate.ToString();
		if (!cashedWords.TryGetValue(wordKey, out wordObject))
			wordObject = CacheWordObject(wordKey);

		return wordObject.Word.Contains("#") ? ControlsKeys.GetKeyName(wordObject) : wordObject;
	}

	private string GetWord(QuestTranslation wordKey)
	{
		WordObject wordObject = WordObject.Empty;
		string key = wordKey.ToString();
		if (!cashedWords.TryGetValue(key, out wordObject))
			wordObject = CacheWordObject(key);

		return wordObject.Word.Contains("#") ? ControlsKeys.GetKeyName(wordObject) : wordObject;
	}

	/// <summary>
	/// Replaces every "%v" with the number; unlike the single-key overloads, words containing "#"
	/// are not passed to ControlsKeys.
	/// </summary>
	private string GetWord(KeyTranslation wordKey, int val)
	{
		WordObject wordObject = WordObject.Empty;
		var key = wordKey.ToString();
		if (!cashedWords.TryGetValue(key, out wordObject))
			wordObject = CacheWordObject(key);

		return wordObject.Word.Replace("%v", val.ToString());
	}

	/// <summary>
	/// Replaces "%v1" first, then "%v2".
	/// </summary>
	private string GetWord(KeyTranslation wordKey, int val1, int val2)
	{
		WordObject wordObject = WordObject.Empty;
		var key = wordKey.ToString();
		if (!cashedWords.TryGetValue(key, out wordObject))
			wordObject = CacheWordObject(key);

		return wordObject.Word.Replace("%v1", val1.ToString()).Replace("%v2", val2.ToString());
	}

	/// <summary>
	/// Whichever of Awake or an Init overload reaches here first does the setup; later calls return
	/// at the state check and do not change the locale.
	/// </summary>
	private void InitSystem()
	{
		if (State != InitializationState.NotInitialized)
			return;
		InitializeLanguage();
		lateLocaleChangeCoroutine = StartCoroutine(RunAfterInitialization(LoadLocale));
	}

	private void InitSystem(string language)
	{
		if (State != InitializationState.NotInitialized)
			return;
		InitializeLanguage();
		lateLocaleChangeCoroutine = StartCoroutine(RunAfterInitialization(() =>
		{
			Debug.Log($"{DEBUG_IDENTIFIER}: Change language => {language}");
			var localeCode = GetLanguageCode(language);
			ChangeLocale(localeCode);
		}));
	}

	/// <summary>
	/// The index is checked only when the deferred action runs; an out-of-range index leaves the
	/// locale chosen by the settings.
	/// </summary>
	private void InitSystem(int newLocaleIndex)
	{
		if (State != InitializationState.NotInitialized)
			return;
		InitializeLanguage();
		lateLocaleChangeCoroutine = StartCoroutine(RunAfterInitialization(() =>
		{
			if (newLocaleIndex < 0 || newLocaleIndex >= availableLocales.Count)
				return;
			Debug.Log($"{DEBUG_IDENTIFIER}: Change language => {availableLocales[newLocaleIndex].LocaleName}");
			ChangeLocale(newLocaleIndex);
		}));
	}

	public static void Init() => Instance.InitSystem();
	public static void Init(string language) => Instance.InitSystem(language);
	public static void Init(int localeIndex) => Instance.InitSystem(localeIndex);
	public static List<string> GetLocales() => Instance.GetLocalesList();

	public static string Get(string key) => Instance.GetWord(key);

	/// <summary>
	/// Chooses the tip or the quest tip depending on the tip's translation type.
	/// </summary>
	public static string Get(SingleTips wordKey) =>
		wordKey.transaltionType == TransaltionType.System
			? Instance.GetWord(wordKey.tip)
			: Instance.GetWord(wordKey.questTip);

	/// <summary>
	/// The id is cast straight to the chosen enum; an id the enum does not define becomes its plain
	/// number as the lookup key.
	/// </summary>
	public static string Get(int id, TransaltionType type) =>
		type == TransaltionType.System ? Instance.GetWord((KeyTranslation)id) : Instance.GetWord((QuestTranslation)id);
	public static string Get(KeyTranslation wordKey) => Instance.GetWord(wordKey);

	public static string Get(QuestTranslation wordKey) => Instance.GetWord(wordKey);

	public static string Get(KeyTranslation wordKey, int val) => Instance.GetWord(wordKey, val);

	public static string Get(KeyTranslation wordKey, int val1, int val2) => Instance.GetWord(wordKey, val1, val2);

	public enum InitializationState
	{
		NotInitialized,
		Initializing,
		Initialized
	}

	/// <summary>
	/// Result of a lookup: the text and the table it came from. Its default text is the
	/// missing-entry marker, so Empty reads like a failed lookup.
	/// </summary>
	private class WordObject
	{
		public static readonly WordObject Empty = new();

		public static implicit operator string(WordObject wordObject) => wordObject.Word;

		public string Word = NO_TRANSLATION_KEY;
		public string Table = string.Empty;
	}
}
