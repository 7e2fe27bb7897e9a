/*
 * Localised game text: messages by key, tokens in messages replaced by registered delegates, and
 * a check that the game text has loaded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TextManager : MonoSingletonAuto<TextManager>
{
	/// <summary>
	/// The game text shipped with the game (Resources): messages by key, for each language.
	/// </summary>
	public const string GameTextAsset = "HeistMinimalTextJSON";

	/// <summary>
	/// Replacement delegates by token (for example "&lt;GUNTYPE&gt;"), called with the token and
	/// the message key.
	/// </summary>
	private static readonly Dictionary<string, Func<string, string, string>> tokenDelegates = new Dictionary<string, Func<string, string, string>>();

	private static Dictionary<string, Dictionary<string, string>> gameText;

	/// <summary>
	/// The message in the game's language; the key itself when the text lacks it.
	/// </summary>
	public static string Msg(string key)
	{
		string text;
		return Messages().TryGetValue(key, out text) ? text : key;
	}

	public static bool GetHasMessage(string key)
	{
		return Messages().ContainsKey(key);
	}

	/// <summary>
	/// The message with each registered token in it replaced by what its delegate returns.
	/// </summary>
	public static string TokenisedMsg(string key)
	{
		string text = Msg(key);
		foreach (KeyValuePair<string, Func<string, string, string>> token in tokenDelegates)
		{
			if (text.Contains(token.Key))
			{
				text = text.Replace(token.Key, token.Value(token.Key, key));
			}
		}
		return text;
	}

	public static void RegisterTokenDelegate(string token, Func<string, string, string> tokenDelegate)
	{
		tokenDelegates[token] = tokenDelegate;
	}

	/// <summary>
	/// Loads the game text from the named text asset unless it has loaded already.
	/// </summary>
	public static void ValidateGameText(string textAssetName)
	{
		if (gameText != null)
		{
			return;
		}
		TextAsset asset = Resources.Load(textAssetName) as TextAsset;
		gameText = ZalleLix.ToObject<Dictionary<string, Dictionary<string, string>>>(asset.text, ZalleLix.JsonLib.FastJson);
	}

	/// <summary>
	/// The languages the game text has.
	/// </summary>
	public static IEnumerable<string> Languages()
	{
		ValidateGameText(GameTextAsset);
		return gameText.Keys;
	}

	private static Dictionary<string, string> Messages()
	{
		ValidateGameText(GameTextAsset);
		string language = MonoSingletonAuto<LanguageManager>.ValidInstance() ? MonoSingletonAuto<LanguageManager>.Instance.GameLanguage : null;
		language = language ?? ProjectGlobals.defaultLanguage;
		Dictionary<string, string> messages;
		return gameText.TryGetValue(language, out messages) ? messages : new Dictionary<string, string>();
	}
}
