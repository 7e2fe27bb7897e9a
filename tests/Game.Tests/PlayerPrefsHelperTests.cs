/*
 * Checks that PlayerPrefsHelper stores values in PlayerPrefs under the profile's UID plus an
 * underscore, reads each back, and returns the caller's default for an unwritten key.
 */
using UnityEngine;
using Xunit;

public class PlayerPrefsHelperTests : EngineReset
{
	[Fact]
	public void ValuesAreKeptUnderTheUserKey()
	{
		string uid = (string)ProfileManager.Instance.GetUID();
		PlayerPrefsHelper.WriteInt("volume", 7);
		PlayerPrefsHelper.WriteBool("tutorialDone", true);
		PlayerPrefsHelper.WriteString("name", "Vinnie");

		// Reading the raw PlayerPrefs key proves the prefix, since "volume" alone is not the
		// stored key.
		Assert.Equal(7, PlayerPrefs.GetInt(uid + "_volume"));
		Assert.Equal(7, PlayerPrefsHelper.ReadInt("volume", 0));
		Assert.True(PlayerPrefsHelper.ReadBool("tutorialDone", false));
		Assert.Equal("Vinnie", PlayerPrefsHelper.ReadString("name", string.Empty));
		Assert.Equal(1.5f, PlayerPrefsHelper.ReadFloat("missing", 1.5f));
		Assert.False(PlayerPrefsHelper.ContainsKey("missing"));
	}
}
