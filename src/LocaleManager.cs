using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's strings by key, in the chosen language, and the font and line spacing that go with it.
/// The English table is Resources/Locale/strings.json, one object of key to text; each other language
/// has its own table beside it (strings_ko.json …), and a key missing there shows the English text.
/// A key no table has is shown as the key itself.
/// </summary>
public class LocaleManager : Singleton<LocaleManager>
{
	protected LocaleManager() { }

	public enum LOCALE_CODE
	{
		en,
		ko,
		ja,
		zh_TW,
		zh_CN,
		de,
		fr,
		es,
		pt,
		it,
		ru,
		th,
		id,
	}

	const string KEY_LOCALE_CODE = "LocaleCode";
	const string STRINGS_PATH = "Locale/strings";

	public bool Loaded { get; private set; }
	public bool InProgress { get; private set; }
	public LOCALE_CODE LocaleCode { get; private set; }

	private Dictionary<string, string> strings = new Dictionary<string, string>();
	private Font localeFont;
	private event Action onLocaleChange;

	/// <summary>
	/// Loads the strings of the saved language, or of the device's language on first run.
	/// </summary>
	public void Initialize()
	{
		if (InProgress)
		{
			return;
		}
		InProgress = true;
		ChangeLocale(LoadLocaleCode(), true);
		InProgress = false;
	}

	/// <summary>
	/// Switches the language, keeps it for later runs unless it is the start-up choice, and tells the
	/// subscribers.
	/// </summary>
	public void ChangeLocale(LOCALE_CODE code, bool isInitialize)
	{
		strings = LoadTable(STRINGS_PATH);
		foreach (KeyValuePair<string, string> pair in LoadTable(STRINGS_PATH + "_" + code))
		{
			strings[pair.Key] = pair.Value;
		}
		localeFont = Resources.Load<Font>("Locale/Font_" + code);
		// The mascot's lines of each mood are numbered from 1 (GameUtils.GetWelrolinFeelingDescKey).
		for (int i = 0; i < GameConstant.WELROLIN_MENTS.Length; i++)
		{
			int count = 0;
			while (strings.ContainsKey(GameConstant.WELROLIN_MENTS[i] + (count + 1)))
			{
				count++;
			}
			GameGlobalData.welrolinFeelingDescCount[i] = count;
		}
		LocaleCode = code;
		Loaded = true;

		if (!isInitialize)
		{
			PlayerPrefs.SetString(KEY_LOCALE_CODE, code.ToString());
		}
		if (onLocaleChange != null)
		{
			onLocaleChange();
		}
	}

	static Dictionary<string, string> LoadTable(string path)
	{
		TextAsset table = Resources.Load<TextAsset>(path);
		return table != null ? JsonConvert.DeserializeObject<Dictionary<string, string>>(table.text) : new Dictionary<string, string>();
	}

	public LOCALE_CODE LoadLocaleCode()
	{
		LOCALE_CODE code;
		if (Enum.TryParse(PlayerPrefs.GetString(KEY_LOCALE_CODE, string.Empty), out code))
		{
			return code;
		}
		return GetSystemLanguageCode();
	}

	public LOCALE_CODE GetSystemLanguageCode()
	{
		switch (Application.systemLanguage)
		{
			case SystemLanguage.Korean: return LOCALE_CODE.ko;
			case SystemLanguage.Japanese: return LOCALE_CODE.ja;
			case SystemLanguage.Chinese:
			case SystemLanguage.ChineseTraditional: return LOCALE_CODE.zh_TW;
			case SystemLanguage.ChineseSimplified: return LOCALE_CODE.zh_CN;
			case SystemLanguage.German: return LOCALE_CODE.de;
			case SystemLanguage.French: return LOCALE_CODE.fr;
			case SystemLanguage.Spanish: return LOCALE_CODE.es;
			case SystemLanguage.Portuguese: return LOCALE_CODE.pt;
			case SystemLanguage.Italian: return LOCALE_CODE.it;
			case SystemLanguage.Russian: return LOCALE_CODE.ru;
			case SystemLanguage.Thai: return LOCALE_CODE.th;
			case SystemLanguage.Indonesian: return LOCALE_CODE.id;
			default: return LOCALE_CODE.en;
		}
	}

	public string GetStr(string key)
	{
		string value;
		if (key != null && strings.TryGetValue(key, out value))
		{
			return value;
		}
		return key;
	}

	/// <summary>
	/// Whether the table has the text of a local push message.
	/// </summary>
	public bool ContainLocalPushKey(string key)
	{
		return key != null && strings.ContainsKey(key);
	}

	public void SetString(Text uiText, string key)
	{
		uiText.text = GetStr(key);
		UpdateFont(uiText);
	}

	public void UpdateFont(Text uiText)
	{
		if (uiText != null && localeFont != null)
		{
			uiText.font = localeFont;
		}
	}

	/// <summary>
	/// Thai's tall marks need the wide spacing; other languages take the normal one.
	/// </summary>
	public void UpdateLineSpacing(Text uiText, float normalSpacing = 0.75f, float wideSpacing = 1.0f)
	{
		if (uiText != null)
		{
			uiText.lineSpacing = LocaleCode == LOCALE_CODE.th ? wideSpacing : normalSpacing;
		}
	}

	public void SubscribeLocaleChange(Action callback)
	{
		onLocaleChange += callback;
	}

	public void UnsubscribeLocaleChange(Action callback)
	{
		onLocaleChange -= callback;
	}
}
