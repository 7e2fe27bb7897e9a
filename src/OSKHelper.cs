/*
 * On-screen keyboard editing of one text: BeginEdit opens it with the callbacks for each change,
 * the final text, a rejected text and a cancel; Finish closes it.
 */
using System;
using UnityEngine;

public class OSKHelper : MonoSingletonAuto<OSKHelper>
{
	public delegate void OSKDelegate(string text);

	public void BeginEdit(string text, bool allowBlank, bool launcherMode, int maxTotalChars, int maxChars, OSKDelegate cbDisplayText, OSKDelegate cbFinalise, OSKDelegate cbReject, OSKDelegate cbCancel)
	{
		throw new NotImplementedException();
	}

	public bool GetIsActive()
	{
		throw new NotImplementedException();
	}

	public void Finish(bool accept)
	{
		throw new NotImplementedException();
	}
}
