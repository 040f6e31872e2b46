/*
 * xUnit tests that run JavaScriptLexer over short scripts and compare token types with the
 * parser's named constants and literal type numbers. lex fills a token stream and keeps every
 * token except EOF, hidden ones included, while types keeps only the default-channel types.
 * errorOutput captures what the lexer writes to standard error by swapping Console.Error around an
 * action.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JavaScript;
using static JavaScript.JavaScriptParser;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LexerTests
{
    private static List<Antlr.Runtime.IToken> lex(string text)
    {
        Antlr.Runtime.CommonTokenStream tokens = new Antlr.Runtime.CommonTokenStream(new JavaScriptLexer(new Antlr.Runtime.ANTLRStringStream(text)));
        tokens.Fill();
        // GetTokens also returns hidden tokens; only the end-of-file token is dropped.
        return tokens.GetTokens().Where(t => t.Type != JavaScriptParser.EOF).ToList();
    }

    private static int[] types(string text)
    {
        return lex(text).Where(t => t.Channel == Antlr.Runtime.TokenChannels.Default).Select(t => t.Type).ToArray();
    }

    [Fact]
    public void EachKindOfTokenHasItsType()
    {
        string script = "var $x = _y1 + 42 * 3.25 - .5; /* c */ s = 'it\\'s' + \"a\\\"b\" + \"\\u0041\"; // line\n"
            + "if (eachItem >>= 1 === 2 !== 3) each in true";
        Assert.Equal(new[] { 23, ID, 25, ID, 66, INTEGER, 68, FLOAT, 67, FLOAT, 18, ID, 25, STRING, 66, STRING, 66, STRING, 18,
            26, 27, ID, 51, INTEGER, 59, INTEGER, 61, INTEGER, 28, 35, 36, 80 }, types(script));
        Assert.Equal(new[] { WS, COMMENT, LINE_COMMENT }, lex(script).Where(t => t.Channel == Antlr.Runtime.TokenChannels.Hidden)
            .Select(t => t.Type).Distinct().OrderBy(t => t));
    }

    [Fact]
    public void SlashDividesAfterAValueAndStartsARegexpElsewhere()
    {
        Assert.Equal(new[] { ID, 69, ID, 69, ID }, types("a / b / c"));
        // ')' and ']' count as values, so /= and / after them lex as operators.
        Assert.Equal(new[] { 28, 48, INTEGER, 77, 69, INTEGER }, types(") /= 2 ] / 2"));
        Assert.Equal(new[] { ID, 25, REGEXP, 18 }, types("x = /ab+/g;"));
        // Index 2 follows f and '(': the whole regexp, escaped slash and flags included, is one
        // token.
        Assert.Equal("/a\\/b/gi", lex("f(/a\\/b/gi)")[2].Text);
    }

    [Fact]
    public void UnknownCharacterIsReportedAndSkipped()
    {
        string error = errorOutput(() =>
        {
            // '#' matches no operator; it is reported and the tokens after it still come out.
            Assert.Equal(new[] { ID, 66, ID }, types("a # + b"));
            // \q is not a valid escape, so escapeSequence raises the mismatch checked below.
            types("'a\\q'");
        });
        Assert.Contains("line 1:3 no viable alternative at character '#'", error);
        Assert.Contains("line 1:4 mismatched character 'q'", error);
    }

    // what the action writes to standard error
    internal static string errorOutput(System.Action action)
    {
        // Console.Error is process-wide, which is why the assembly turns off parallel tests; the
        // previous writer is restored in finally even when the action throws.
        TextWriter standardError = System.Console.Error;
        StringWriter error = new StringWriter();
        System.Console.SetError(error);
        try
        {
            action();
        }
        finally
        {
            System.Console.SetError(standardError);
        }
        return error.ToString();
    }
}
