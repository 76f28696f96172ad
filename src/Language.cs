using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using UnityEngine;

// The game's texts. data/Language.json maps each language code to a table of key -> text,
// e.g. {"EN": {"Level_needed": "Level {0} needed"}}. A key with no text, in the current language
// or in English, is returned as it is.
public static class Language
{
	private const string FileName = "Language.json";
	private const string PrefsKey = "language";

	private static Dictionary<string, Dictionary<string, string>> tables;
	private static LanguageCode? current;

	public static event Action<LanguageCode> OnLanguageChanged;

	public static LanguageCode CurrentLanguage
	{
		get
		{
			if (!current.HasValue)
			{
				LanguageCode saved;
				current = Enum.TryParse(PlayerPrefs.GetString(PrefsKey, LanguageCode.EN.ToString()), out saved) ? saved : LanguageCode.EN;
			}
			return current.Value;
		}
	}

	public static void SwitchLanguage(LanguageCode _code)
	{
		current = _code;
		PlayerPrefs.SetString(PrefsKey, _code.ToString());
		PlayerPrefs.Save();
		if (OnLanguageChanged != null)
			OnLanguageChanged(_code);
	}

	public static string Get(string _key)
	{
		if (string.IsNullOrEmpty(_key))
			return string.Empty;
		string text;
		if (Find(CurrentLanguage.ToString(), _key, out text) || Find(LanguageCode.EN.ToString(), _key, out text))
			return text;
		return _key;
	}

	public static string Get(string _key, params object[] _args)
	{
		string text = Get(_key);
		if (_args == null || _args.Length == 0)
			return text;
		try
		{
			return string.Format(CultureInfo.InvariantCulture, text, _args);
		}
		catch (FormatException)
		{
			// A text without matching placeholders keeps its arguments after it.
			return text + " " + string.Join(" ", _args);
		}
	}

	private static bool Find(string _language, string _key, out string _text)
	{
		Dictionary<string, string> table;
		_text = null;
		return Tables.TryGetValue(_language, out table) && table.TryGetValue(_key, out _text) && _text != null;
	}

	private static Dictionary<string, Dictionary<string, string>> Tables
	{
		get
		{
			if (tables == null)
				tables = Load();
			return tables;
		}
	}

	private static Dictionary<string, Dictionary<string, string>> Load()
	{
		string path = FindFile();
		if (path == null)
			return new Dictionary<string, Dictionary<string, string>>();
		try
		{
			return JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(path))
			       ?? new Dictionary<string, Dictionary<string, string>>();
		}
		catch (Exception e)
		{
			Debug.LogError("Language table " + path + " is broken: " + e.Message);
			return new Dictionary<string, Dictionary<string, string>>();
		}
	}

	// The table ships with the game's data, the streaming assets.
	private static string FindFile()
	{
		string path = Path.Combine(Application.streamingAssetsPath, FileName);
		return File.Exists(path) ? path : null;
	}
}
