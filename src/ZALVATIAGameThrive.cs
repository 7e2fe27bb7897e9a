using UnityEngine;
using System.Collections.Generic;
#if UNITY_ANDROID && !UNITY_EDITOR

public sealed class ZALVATIAGameThrive : MonoSingletonAuto<ZALVATIAGameThrive> 
{
    static bool initialised = false;
    static string extraMessage = null;
    static bool disabled = false;

    private void Start() 
	{
    }

    public void Init()
    {
        extraMessage = null;
        if (!initialised)
        {
            initialised = true;
            disabled = !MetaConstsManager.metaConsts.enableGameThriveAndroid;
            if(!disabled)
                GameThrive.Init("YOUR_GAMETHRIVE_APP_ID", "YOUR_GOOGLE_PROJECT_NUMBER", HandleNotification);
        }
    }


	static void HandleNotification(string message, Dictionary<string, object> additionalData, bool isActive) 
	{
		print("GameControllerExample:HandleNotification");
		print(message);
	}

	public static void SendTag(string name, string value)
	{
		if(!disabled)
			GameThrive.SendTag(name, value);
		else
			Debug.LogWarning ("ZALVATIAGameThrive : SendTag called before Init");
	}
}
#else
public sealed class ZALVATIAGameThrive : MonoSingletonAuto<ZALVATIAGameThrive> 
{
    private void Start() 
	{
    }
}
#endif //UNITY_ANDROID
