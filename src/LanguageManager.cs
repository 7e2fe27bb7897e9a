/*
 * The game's language: the languages on offer, the one chosen and stored, the device's language
 * and country, and culture-aware text and price formatting.
 */
using System;
using System.Collections.Generic;

public class LanguageManager : MonoSingletonAuto<LanguageManager>
{
	public class LanguageInfo
	{
		public string languageType;
		public bool isSupported;
	}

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

	public string SystemLanguage
	{
		get
		{
			throw new NotImplementedException();
		}
	}

	public string SystemCountryCode
	{
		get
		{
			throw new NotImplementedException();
		}
	}

	public void LoadData1()
	{
		throw new NotImplementedException();
	}

	public void LoadData2()
	{
		throw new NotImplementedException();
	}

	public void SetLanguageAndStore(string language, bool store)
	{
		throw new NotImplementedException();
	}

	public string ToUpperForGameCulture(string text)
	{
		throw new NotImplementedException();
	}

	public string FormatPrice(string currency, float price, string formattedPrice, out string currencyIso, out string currencySymbol)
	{
		throw new NotImplementedException();
	}
}
