/*
 * Checks text lookup by key, token substitution through registered delegates, and language
 * persistence across a simulated reboot, where the stored language, the tweak-driven list of
 * languages on offer and culture-aware formatting are read back. The finally block stores the
 * default language again so later tests start in it.
 */
using UnityEngine;
using Xunit;

public class TextAndLanguageTests : EngineReset
{
	[Fact]
	public void MessagesComeFromTheGameTextByKey()
	{
		Assert.Equal("Change language?", TextManager.Msg("LANGUAGE_Change_Prompt"));
		Assert.True(TextManager.GetHasMessage("LANGUAGE_Change_Prompt"));
		// A missing key returns the key itself, not null or empty.
		Assert.Equal("NO_SUCH_KEY", TextManager.Msg("NO_SUCH_KEY"));
		Assert.False(TextManager.GetHasMessage("NO_SUCH_KEY"));
	}

	[Fact]
	public void TokensAreReplacedByTheirDelegates()
	{
		string askedKey = null;
		// The delegate gets the token and the key of the message being expanded. A message without
		// the token comes back unchanged.
		TextManager.RegisterTokenDelegate("<LEVEL>", (token, key) => { askedKey = key; return "5"; });

		Assert.Equal("Not playable 5", TextManager.TokenisedMsg("CANADA_BODY_NotPlayable"));
		Assert.Equal("CANADA_BODY_NotPlayable", askedKey);
		Assert.Equal("Change language?", TextManager.TokenisedMsg("LANGUAGE_Change_Prompt"));
	}

	[Fact]
	public void TheStoredLanguageIsReadBackAtTheNextBoot()
	{
		LanguageManager.Instance.SetLanguageAndStore("French", true);
		// Reset stands in for a reboot. LoadData1 must then restore French from storage alone.
		PlayerLoop.Reset();
		try
		{
			LanguageManager lm = LanguageManager.Instance;
			lm.LoadData1();
			Assert.Equal("French", lm.GameLanguage);
			Assert.Equal("Changer de langue ?", TextManager.Msg("LANGUAGE_Change_Prompt"));
			Assert.Equal("ÉTÉ", lm.ToUpperForGameCulture("été"));

			// the tweak file (NewHeistTweak.JSON, through MetaConstsManager's own delegate) lists the languages on offer
			CardCatalogueTests.FeedTweak();
			lm.LoadData2();
			Assert.True(lm.LanguageDic["French"].isSupported);
			Assert.False(lm.LanguageDic.ContainsKey("Japanese"));

			string iso, symbol;
			// French formatting puts a comma in the decimal and whitespace before the euro sign;
			// \s accepts whichever space character the culture uses.
			Assert.Matches(@"^1,99\s€$", lm.FormatPrice("EUR", 1.99f, "€1.99", out iso, out symbol));
			Assert.Equal("€", symbol);
		}
		finally
		{
			LanguageManager.Instance.SetLanguageAndStore(ProjectGlobals.defaultLanguage, true);
		}
	}
}
