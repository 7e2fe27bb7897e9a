/*
 * On-screen keyboard editing of one text: BeginEdit opens the device's keyboard on it with the
 * callbacks for each change, the final text, a rejected text and a cancel; each frame follows the
 * keyboard's text and its end; Finish closes it.
 */
using System;
using UnityEngine;

public class OSKHelper : MonoSingletonAuto<OSKHelper>
{
	public delegate void OSKDelegate(string text);

	private bool isActive;
	private string editText;
	private bool editAllowBlank;
	private int editMaxTotalChars;
	private int editMaxChars;
	private TouchScreenKeyboard keyboard;
	private OSKDelegate onDisplayText;
	private OSKDelegate onFinalise;
	private OSKDelegate onReject;
	private OSKDelegate onCancel;

	public void BeginEdit(string text, bool allowBlank, bool launcherMode, int maxTotalChars, int maxChars, OSKDelegate cbDisplayText, OSKDelegate cbFinalise, OSKDelegate cbReject, OSKDelegate cbCancel)
	{
		editMaxTotalChars = maxTotalChars;
		editText = Cut(text);
		editAllowBlank = allowBlank;
		editMaxChars = maxChars;
		onDisplayText = cbDisplayText;
		onFinalise = cbFinalise;
		onReject = cbReject;
		onCancel = cbCancel;
		isActive = true;
		keyboard = TouchScreenKeyboard.Open(editText);
		cbDisplayText(editText);
	}

	private string Cut(string text)
	{
		return (text.Length > editMaxTotalChars) ? text.Substring(0, editMaxTotalChars) : text;
	}

	/// <summary>
	/// Each change of the keyboard's text is shown, cut to the length allowed; the player's end of
	/// the keyboard finishes the edit, accepted unless cancelled.
	/// </summary>
	void Update()
	{
		if (!isActive)
		{
			return;
		}
		if (keyboard.text != editText)
		{
			editText = Cut(keyboard.text);
			keyboard.text = editText;
			onDisplayText(editText);
		}
		if (keyboard.done)
		{
			Finish(!keyboard.wasCanceled);
		}
	}

	public bool GetIsActive()
	{
		return isActive;
	}

	public void Finish(bool accept)
	{
		if (!isActive)
		{
			return;
		}
		isActive = false;
		keyboard.active = false;
		if (!accept)
		{
			onCancel(editText);
		}
		else if ((!editAllowBlank && editText.Trim().Length == 0) || Array.Exists(editText.Split(' '), word => word.Length > editMaxChars))
		{
			onReject(editText);
		}
		else
		{
			onFinalise(editText);
		}
	}
}
