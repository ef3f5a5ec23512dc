using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SimpleJSON;

/// <summary>
/// Localisation: the phrase table of the current language and the list of languages.
/// </summary>
public class TextController : MonoBehaviour
{
	public static TextController Instance;

	public enum InputWarning { None = 0, TooShort = 1, TooLong = 2, WrongSymbols = 3 }

	/// <summary>
	/// Language code -> (locale key, display name). Built in, because the locale key is needed
	/// before static data arrives; "locale_languages" of the static data refines it.
	/// </summary>
	static SortedDictionary<int, string[]> Languages = new SortedDictionary<int, string[]>
	{
		{ 1, new[] { "ru", "Русский" } }, { 2, new[] { "en", "English" } }, { 3, new[] { "de", "Deutsch" } },
		{ 4, new[] { "fr", "Français" } }, { 5, new[] { "es", "Español" } }, { 6, new[] { "ko", "한국어" } },
		{ 7, new[] { "zh", "中文" } }, { 8, new[] { "ja", "日本語" } }, { 12, new[] { "pl", "Polski" } }
	};

	Dictionary<string, string> Phrases = new Dictionary<string, string>();

	void Awake()
	{
		if (Instance == null)
			Instance = this;
	}

	/// <summary>
	/// Phrase for the key; the key itself when the phrase is missing (never null).
	/// </summary>
	public string getText(string key)
	{
		if (key == null)
			return string.Empty;
		string text;
		return Phrases.TryGetValue(key, out text) ? text : key;
	}

	/// <summary>
	/// Typed lookup: the name of a subclass by its id; null when the id is unknown.
	/// </summary>
	public string getText(Enums.TextType type, int id)
	{
		SubClass sub = BalanceController.Instance.FindSubClass(id);
		return sub == null ? null : getText(sub.ClassName);
	}

	public string getRarityText(int rarity)
	{
		return getText("Label_Rarity" + rarity);
	}

	public string getReputationText(int reputation)
	{
		return getText("Label_Reputation" + reputation);
	}

	public string GetLanguageName(int code)
	{
		string[] lang;
		return Languages.TryGetValue(code, out lang) ? lang[1] : string.Empty;
	}

	public static string GetLanguageKey(int code)
	{
		string[] lang;
		return Languages.TryGetValue(code, out lang) ? lang[0] : Languages[2][0];
	}

	/// <summary>
	/// Languages that the picker lists: codes 1..N without a gap.
	/// </summary>
	public static int GetLanguageCount()
	{
		int n = 0;
		while (Languages.ContainsKey(n + 1))
			n++;
		return n;
	}

	/// <summary>
	/// node = "phrases" of a locale file: { "key": "phrase", ... }.
	/// </summary>
	public void ParseLanguageFile(JSONNode node)
	{
		Dictionary<string, string> phrases = new Dictionary<string, string>();
		foreach (string key in node.Keys)
			phrases[key] = node[key];
		Phrases = phrases;
		foreach (Hero hero in Player.Instance.AllHeroes)
			hero.UpdateName();
	}

	/// <summary>
	/// node = "locale_languages" of the static data: [ { "id", "key", "name" }, ... ].
	/// </summary>
	public void ParseLocales(JSONNode node)
	{
		for (int i = 0; i < node.Count; i++)
		{
			JSONNode l = node[i];
			int id = l["id"].AsInt;
			string key = l["key"];
			if (id > 0 && !string.IsNullOrEmpty(key))
				Languages[id] = new[] { key, l["name"] != null ? (string)l["name"] : key };
		}
	}

	/// <summary>
	/// Breaks a two-word label into two lines at its first space.
	/// </summary>
	public static string MakeEnter(string text)
	{
		if (string.IsNullOrEmpty(text) || text.Contains("\n"))
			return text;
		int pos = text.IndexOf(' ');
		return pos < 0 ? text : text.Substring(0, pos) + "\n" + text.Substring(pos + 1);
	}

	public static string MakeEnterByTag(string text)
	{
		return text == null ? string.Empty : text.Replace("<n>", "\n");
	}

	/// <summary>
	/// A user name: minLen..maxLen letters, digits, spaces, '_' or '-'.
	/// </summary>
	public static bool checkValidInput(string text, int minLen, int maxLen, out int code)
	{
		text = text == null ? string.Empty : text.Trim();
		if (text.Length < minLen)
			code = (int)InputWarning.TooShort;
		else if (text.Length > maxLen)
			code = (int)InputWarning.TooLong;
		else if (!text.All(c => char.IsLetterOrDigit(c) || c == ' ' || c == '_' || c == '-'))
			code = (int)InputWarning.WrongSymbols;
		else
			code = (int)InputWarning.None;
		return code == (int)InputWarning.None;
	}
}
