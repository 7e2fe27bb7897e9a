/*
 * On-screen keyboard editing of one text: BeginEdit opens it with the callbacks for each change,
 * the final text, a rejected text and a cancel; Finish closes it.
 */
using System;
using UnityEngine;

public class OSKHelper : MonoSingletonAuto<OSKHelper>
{
	public delegate void OSKDelegate(string text);

	private bool isActive;
	private string editText;
	private bool editAllowBlank;
	private int editMaxChars;
	private OSKDelegate onFinalise;
	private OSKDelegate onReject;
	private OSKDelegate onCancel;

	public void BeginEdit(string text, bool allowBlank, bool launcherMode, int maxTotalChars, int maxChars, OSKDelegate cbDisplayText, OSKDelegate cbFinalise, OSKDelegate cbReject, OSKDelegate cbCancel)
	{
		editText = (text.Length > maxTotalChars) ? text.Substring(0, maxTotalChars) : text;
		editAllowBlank = allowBlank;
		editMaxChars = maxChars;
		onFinalise = cbFinalise;
		onReject = cbReject;
		onCancel = cbCancel;
		isActive = true;
		cbDisplayText(editText);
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
