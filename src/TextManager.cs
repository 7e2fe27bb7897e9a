/*
 * Localised game text: messages by key, tokens in messages replaced by registered delegates, and
 * a check that the game text has loaded.
 */
using System;
using System.Collections.Generic;

public class TextManager : MonoSingletonAuto<TextManager>
{
	/// <summary>
	/// Replacement delegates by token (for example "&lt;GUNTYPE&gt;"), called with the token and
	/// the message key.
	/// </summary>
	private static readonly Dictionary<string, Func<string, string, string>> tokenDelegates = new Dictionary<string, Func<string, string, string>>();

	public static string Msg(string key)
	{
		throw new NotImplementedException();
	}

	public static bool GetHasMessage(string key)
	{
		throw new NotImplementedException();
	}

	public static string TokenisedMsg(string key)
	{
		throw new NotImplementedException();
	}

	public static void RegisterTokenDelegate(string token, Func<string, string, string> tokenDelegate)
	{
		tokenDelegates[token] = tokenDelegate;
	}

	public static void ValidateGameText(string textAssetName)
	{
		throw new NotImplementedException();
	}
}
