/// <summary>
/// Languages by two-letter code, numbered in declared order from EN = 0.
/// </summary>
public enum LanguageCode
{
	EN,
	RU,
	ES,
	DE,
	KO,
	FR,
	JA,
	PT,
	ZH,
	IT,
	TH
}
