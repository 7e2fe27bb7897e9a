/*
 * Static wrappers that open the Android email composer through EtceteraAndroid. Availability is
 * reported as true without querying the device.
 */
using UnityEngine;
using ZALVATIA;

public sealed class ZALVATIAEmailManager : MonoSingletonAuto<ZALVATIAEmailManager> {

	public static bool IsEmailAvailable() {
		return true;
	}

	public static void ShowComposer(string subject, string body) {
		ShowComposer(string.Empty, subject, body);
	}

	public static void ShowComposer(string toaddress, string subject, string body) {
		EtceteraAndroid.showEmailComposer(toaddress, subject, body, true);
	}
}
