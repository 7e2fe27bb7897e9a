/*
 * The game's language: the languages on offer, the one chosen and stored, the device's language
 * and country, and culture-aware text and price formatting.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public class LanguageManager : MonoSingletonAuto<LanguageManager>
{
	public class LanguageInfo
	{
		public string languageType;
		public bool isSupported;
	}

	private const string LanguagePrefsKey = "GameLanguage";

	private readonly Dictionary<string, LanguageInfo> languageDic = new Dictionary<string, LanguageInfo>();

	/// <summary>
	/// Languages by key.
	/// </summary>
	public Dictionary<string, LanguageInfo> LanguageDic
	{
		get
		{
			return languageDic;
		}
	}

	/// <summary>
	/// Name of the chosen language, for example "Japanese".
	/// </summary>
	public string GameLanguage { get; private set; }

	/// <summary>
	/// English name of the device's language, for example "Japanese"; "Unknown" when the device
	/// names none.
	/// </summary>
	public string SystemLanguage
	{
		get
		{
			CultureInfo culture = CultureInfo.CurrentUICulture;
			if (culture.Equals(CultureInfo.InvariantCulture))
			{
				return "Unknown";
			}
			return culture.IsNeutralCulture ? culture.EnglishName : culture.Parent.EnglishName;
		}
	}

	public string SystemCountryCode
	{
		get
		{
			return RegionInfo.CurrentRegion.TwoLetterISORegionName;
		}
	}

	/// <summary>
	/// First boot wave: the languages of the game text, and the game's language: the stored one,
	/// else the device's, else the default, whichever the game text has first.
	/// </summary>
	public void LoadData1()
	{
		languageDic.Clear();
		foreach (string language in TextManager.Languages())
		{
			LanguageInfo info = new LanguageInfo();
			info.languageType = language;
			info.isSupported = true;
			languageDic[language] = info;
		}
		string chosen = PlayerPrefs.GetString(LanguagePrefsKey, SystemLanguage);
		GameLanguage = languageDic.ContainsKey(chosen) ? chosen : ProjectGlobals.defaultLanguage;
	}

	/// <summary>
	/// Second boot wave, after the tweak file: a language is on offer only when the tweak lists it.
	/// </summary>
	public void LoadData2()
	{
		foreach (LanguageInfo info in languageDic.Values)
		{
			info.isSupported = Array.IndexOf(MetaConstsManager.metaConsts.languageSortedAvailableList, info.languageType) >= 0;
		}
	}

	public void SetLanguageAndStore(string language, bool store)
	{
		GameLanguage = language;
		if (store)
		{
			PlayerPrefs.SetString(LanguagePrefsKey, language);
			PlayerPrefs.Save();
		}
	}

	public string ToUpperForGameCulture(string text)
	{
		return text.ToUpper(GameCulture());
	}

	/// <summary>
	/// The store's price in the game language's number format, with the symbol of the store's
	/// currency (ISO code, for example "EUR"); the store's own text when it names no currency.
	/// </summary>
	public string FormatPrice(string currency, float price, string formattedPrice, out string currencyIso, out string currencySymbol)
	{
		currencyIso = currency;
		currencySymbol = string.Empty;
		if (string.IsNullOrEmpty(currency))
		{
			return formattedPrice;
		}
		RegionInfo region = CultureInfo.GetCultures(CultureTypes.SpecificCultures).Select(x => new RegionInfo(x.Name)).FirstOrDefault(x => x.ISOCurrencySymbol == currency);
		currencySymbol = (region == null) ? currency : region.CurrencySymbol;
		NumberFormatInfo format = (NumberFormatInfo)GameCulture().NumberFormat.Clone();
		format.CurrencySymbol = currencySymbol;
		return price.ToString("C", format);
	}

	/// <summary>
	/// The culture whose English name is the game language, else the invariant culture.
	/// </summary>
	private CultureInfo GameCulture()
	{
		return CultureInfo.GetCultures(CultureTypes.NeutralCultures).FirstOrDefault(x => x.EnglishName == GameLanguage) ?? CultureInfo.InvariantCulture;
	}
}
