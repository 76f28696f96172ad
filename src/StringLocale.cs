using System;

// A locale key kept in data; converts to the key's text in the current language.
[Serializable]
public class StringLocale
{
	public string Tag;

	public StringLocale(string _tag)
	{
		Tag = _tag;
	}

	public bool IsAssigned()
	{
		return !string.IsNullOrEmpty(Tag);
	}

	public override string ToString()
	{
		return Language.Get(Tag);
	}

	public static implicit operator StringLocale(string _tag)
	{
		return new StringLocale(_tag);
	}

	public static implicit operator string(StringLocale _locale)
	{
		return _locale != null ? _locale.ToString() : string.Empty;
	}
}

public static class _StringLocale
{
	public static bool IsAssigned(StringLocale _locale)
	{
		return _locale != null && _locale.IsAssigned();
	}
}
