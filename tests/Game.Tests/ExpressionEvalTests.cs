/*
 * Checks ExpressionEval on arithmetic with precedence, powers and parentheses, on comparisons and
 * logic that give 1 or 0, and on unbalanced parentheses, which give 0 unless the second argument
 * true has the error thrown.
 */
using Xunit;

public class ExpressionEvalTests : EngineReset
{
	[Fact]
	public void FormulasFollowOperatorPrecedenceAndParentheses()
	{
		var eval = new ExpressionEval();
		Assert.Equal(5f, eval.Eval("2*3-1"));
		Assert.Equal(14f, eval.Eval("2 + 3 * 4"));
		Assert.Equal(9f, eval.Eval("(1+2)*3"));
		Assert.Equal(8f, eval.Eval("2^3"));
		// 10-2+3 is 11, so operators of equal rank apply left to right.
		Assert.Equal(11f, eval.Eval("10-2+3"));
		Assert.Equal(2.5f, eval.Eval("1.5+1"));
	}

	[Fact]
	public void ComparisonsAndLogicGiveOneOrZero()
	{
		var eval = new ExpressionEval();
		Assert.Equal(1f, eval.Eval("(3 >= 2) && (1 < 2)"));
		Assert.Equal(0f, eval.Eval("(3 <= 2) || (2 != 2)"));
		Assert.Equal(1f, eval.Eval("4 == 4"));
	}

	[Fact]
	public void BadFormulaGivesZeroOrThrowsWhenAskedDirectly()
	{
		var eval = new ExpressionEval();
		Assert.Equal(0f, eval.Eval("(1+2"));
		Assert.Throws<System.ArgumentException>(() => eval.Eval("1+2)", true));
	}
}
