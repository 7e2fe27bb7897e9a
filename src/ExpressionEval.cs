/*
 * Evaluates a formula string to a float in three stages. First, two-character operators such as <=
 * or && are rewritten to single symbols. Next, the text is split into number and operator tokens.
 * Last, a two-stack loop applies each operator by its rank in _precedence. Parenthesised
 * groups are cut out, joined back into text and evaluated recursively. The one-argument Eval logs
 * any exception and returns 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Text;

public class ExpressionEval
{
    /// <summary>
    /// Scratch buffer reused by getTokens and getSubExpression; it is static, so all instances
    /// share it, and each call clears it before use.
    /// </summary>
    static StringBuilder subExprShared = new StringBuilder();

    /// <summary>
    /// Keys pack an operator's two characters as first &lt;&lt; 8 | second; each value is the
    /// single symbol from _operatorsString that the pair becomes, e.g. &gt;= becomes #.
    /// </summary>
    private static Dictionary<int, char> _operatorRemap = new Dictionary<int, char>() {
        { (int)'<' << 8 | (int)'=', '\'' },
        { (int)'>' << 8 | (int)'=', '#' },
        { (int)'&' << 8 | (int)'&', '&' },
        { (int)'|' << 8 | (int)'|', '|' },
        { (int)'=' << 8 | (int)'=', '=' },
        { (int)'!' << 8 | (int)'=', '!' },
    };

    /// <summary>
    /// Position here is the index into _operations and _precedence: a stacked operator is applied
    /// when an incoming one has a lower or equal rank (only lower for ^). Parentheses sit last and
    /// have no operation.
    /// </summary>
    static string _operatorsString = "-+/*^%<>=!'#&|(" + ')';
    static int[] _precedence = { 4, 4, 5, 5, 6, 5, 3, 3, 2, 2, 3, 3, 1, 0 };
    static string[] _operators = _operatorsString.Select(s => new string(s, 1)).ToArray();
    /// <summary>
    /// Comparisons and logic give 1 or 0; &amp;&amp; and || treat only exactly 1 as true, so 2
    /// &amp;&amp; 1 gives 0.
    /// </summary>
    static Func<float, float, float>[] _operations = {
        (a1,a2)=>a1-a2,
        (a1,a2)=>a1+a2,
        (a1,a2)=>a1/a2,
        (a1,a2)=>a1*a2,
        (a1,a2)=>Mathf.Pow(a1,a2),
        (a1,a2)=>a1%a2,
        (a1,a2)=>a1<a2? 1f:0f,
        (a1,a2)=>a1>a2? 1f:0f,
        (a1,a2)=>a1==a2? 1f:0f,
        (a1,a2)=>a1!=a2? 1f:0f,
        (a1,a2)=>a1<=a2? 1f:0f,
        (a1,a2)=>a1>=a2? 1f:0f,
        (a1,a2)=>a1==1f && a2==1f? 1f:0f,
        (a1,a2)=>a1==1f || a2==1f? 1f:0f,
    };

    public float Eval(string expression)
    {
        try
        {
            return Eval(expression, true);
        }
        catch (Exception e)
        {
            Debug.LogError("ExpressionEval exception: " + expression + " :" + e.ToString());
            return 0;
        }
    }

    public float Eval(string expression, bool convertExpression)
    {
        if (convertExpression)
        {
            var chars = expression.ToCharArray();
            var l = chars.Length;
            var expr = new StringBuilder(l);
            // Each character is paired with the next non-space one; a pair found in _operatorRemap
            // emits its symbol and consumes both, otherwise only the first is emitted. Spaces are
            // dropped, so "3 >= 2" becomes "3#2".
            for (int i = 0; i < l;)
            {
                char c1;
                while ((c1 = chars[i]) == ' ' ) //extend this to other white-chars if needed
                {
                    ++i;
                }
                ++i;
                char c2 = ' ';
                while (i < l && (c2 = chars[i]) == ' ') //extend this to other white-chars if needed
                {
                    ++i;
                }
                var val = c1 << 8 | c2;
                char remap;
                if (_operatorRemap.TryGetValue(val, out remap))
                {
                    expr.Append(remap);
                    // i was left on c2, so this step consumes it.
                    ++i;
                }
                else
                {
                    expr.Append(c1);
                }
            }

            expression = expr.ToString();
        }

        var tokens = getTokens(expression);

        Stack<float> operandStack = new Stack<float>();
        Stack<char> operatorStack = new Stack<char>();
        int tokenIndex = 0;

        while (tokenIndex < tokens.Count)
        {
            var token = tokens[tokenIndex];
            var tokenChar = token[0];
            if (tokenChar == '(')
            {
                // Leaves tokenIndex just past the matching ')', hence continue without advancing;
                // false skips rewriting text that is already rewritten.
                string subExpr = getSubExpression(tokens, ref tokenIndex);
                operandStack.Push(Eval(subExpr, false));
                continue;
            }
            // Matched ')' tokens are consumed by getSubExpression, so one reaching here has no
            // opening '('.
            if (tokenChar == ')')
            {
                throw new ArgumentException("Mis-matched parentheses in expression");
            }
            //If this is an operator  
            if (_operatorsString.IndexOf(tokenChar) >= 0)
            {
                // Example 2*3-1: '-' (rank 4) finds '*' (rank 5) stacked, so 6 is pushed before
                // '-' is stacked; equal ranks are popped too, except for ^.
                while (operatorStack.Count > 0 && (_precedence[_operatorsString.IndexOf(tokenChar)] < _precedence[_operatorsString.IndexOf(operatorStack.Peek())]
                    || (tokenChar != '^' && _precedence[_operatorsString.IndexOf(tokenChar)] == _precedence[_operatorsString.IndexOf(operatorStack.Peek())])))
                {
                    char op = operatorStack.Pop();
                    float arg2 = operandStack.Pop();
                    float arg1 = operandStack.Pop();
                    operandStack.Push(_operations[_operatorsString.IndexOf(op)](arg1, arg2));
                }
                operatorStack.Push(tokenChar);
            }
            else
            {
                operandStack.Push(float.Parse(token));
            }
            tokenIndex += 1;
        }

        // Applies the remaining operators from the top down; the last value left is the result.
        while (operatorStack.Count > 0)
        {
            char op = operatorStack.Pop();
            float arg2 = operandStack.Pop();
            float arg1 = operandStack.Pop();
            operandStack.Push(_operations[_operatorsString.IndexOf(op)](arg1, arg2));
        }

        return operandStack.Pop();
    }

    /// <summary>
    /// Joins the tokens after the '(' at index, tracking depth so inner pairs stay in the text
    /// while the closing ')' is left out. Throws if the tokens run out before depth reaches zero.
    /// </summary>
    string getSubExpression(List<string> tokens, ref int index)
    {
        var subExpr = subExprShared; 
        subExpr.Length=0;

        var parenlevels = 1;
        ++index;
        var tokensCount = tokens.Count;
        while (index < tokensCount && parenlevels > 0)
        {
            var token = tokens[index];
            var tokenChar = token[0];

            if (tokenChar == '(') parenlevels += 1;
            if (tokenChar == ')') parenlevels -= 1;

            if (parenlevels > 0) subExpr.Append(token);
            ++index;
        }

        if (parenlevels > 0)
        {
            throw new ArgumentException("Mis-matched parentheses in expression");
        }

        // Copied out now because the recursive Eval's getTokens clears the shared buffer.
        return subExpr.ToString();
    }

    /// <summary>
    /// Each operator character becomes its own cached token and ends any pending run of other
    /// characters, which forms a number token. "12*(3+4)" gives 12, *, (, 3, +, 4, ).
    /// </summary>
    List<string> getTokens(string expression)
    {
        var eValue = new List<string>(expression.Length);
        var tokenChars = subExprShared; 
        tokenChars.Length=0;

        foreach (var _c in expression)
        {
            var c = _c;

            if (c == ' ') continue;

            int index = _operatorsString.IndexOf(c);
            if (index >= 0)
            {
                if (tokenChars.Length > 0)
                {
                    eValue.Add(tokenChars.ToString());
                    tokenChars.Length=0;
                }
                eValue.Add(_operators[index]);
                continue;
            }
            else
            {
                tokenChars.Append(c);
                continue;
            }
        }

        // Flushes a trailing number.
        if (tokenChars.Length > 0)
        {
            eValue.Add(tokenChars.ToString());
        }

        return eValue;
    }

}
