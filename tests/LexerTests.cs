using System.Collections.Generic;
using System.IO;
using System.Linq;
using JavaScript;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LexerTests
{
    private static List<Antlr.Runtime.IToken> lex(string text)
    {
        Antlr.Runtime.CommonTokenStream tokens = new Antlr.Runtime.CommonTokenStream(new JavaScriptLexer(new Antlr.Runtime.ANTLRStringStream(text)));
        tokens.Fill();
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
        Assert.Equal(new[] { 23, 7, 25, 7, 66, 4, 68, 5, 67, 5, 18, 7, 25, 6, 66, 6, 66, 6, 18,
            26, 27, 7, 51, 4, 59, 4, 61, 4, 28, 35, 36, 80 }, types(script));
        Assert.Equal(new[] { 15, 16, 17 }, lex(script).Where(t => t.Channel == Antlr.Runtime.TokenChannels.Hidden)
            .Select(t => t.Type).Distinct().OrderBy(t => t));
    }

    [Fact]
    public void SlashDividesAfterAValueAndStartsARegexpElsewhere()
    {
        Assert.Equal(new[] { 7, 69, 7, 69, 7 }, types("a / b / c"));
        Assert.Equal(new[] { 28, 48, 4, 77, 69, 4 }, types(") /= 2 ] / 2"));
        Assert.Equal(new[] { 7, 25, 8, 18 }, types("x = /ab+/g;"));
        Assert.Equal("/a\\/b/gi", lex("f(/a\\/b/gi)")[2].Text);
    }

    [Fact]
    public void UnknownCharacterIsReportedAndSkipped()
    {
        string error = errorOutput(() =>
        {
            Assert.Equal(new[] { 7, 66, 7 }, types("a # + b"));
            types("'a\\q'");
        });
        Assert.Contains("line 1:3 no viable alternative at character '#'", error);
        Assert.Contains("line 1:4 mismatched character 'q'", error);
    }

    // what the action writes to standard error
    internal static string errorOutput(System.Action action)
    {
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
