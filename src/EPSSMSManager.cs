/*
 * Static wrappers that check for and open the Android SMS composer with a prefilled message
 * through EtceteraAndroid.
 */
using UnityEngine;
using ZALVATIA;

public sealed class EPSSMSManager : MonoSingletonAuto<EPSSMSManager> {

	public static bool IsSMSAvailable() {
		return EtceteraAndroid.isSMSComposerAvailable();
	}

	public static void ShowComposer(string message) {
		EtceteraAndroid.showSMSComposer(message);
	}
}
