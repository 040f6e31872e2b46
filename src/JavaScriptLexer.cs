/*
 * Turns characters into tokens for JavaScriptParser, one token per mTokens call, with types taken
 * from the parser's token table. mTokens picks a branch from the first one or two characters:
 * whitespace, block and line comments, numbers, quoted strings, regular expressions, words, and
 * otherwise the longest known operator. Whitespace and comments go on the hidden channel. Every
 * other token updates lastType, which decides whether the next '/' divides or opens a regular
 * expression. Messages from lexing are written to standard error.
 */
namespace JavaScript;

using System.Collections.Generic;

public class JavaScriptLexer : Antlr.Runtime.Lexer
{
    private const int EOF = Antlr.Runtime.CharStreamConstants.EndOfFile;
    private const char Backslash = '\\';
    // keywords and operators by their text, from the parser's token names ("'if'" is 26)
    private static readonly Dictionary<string, int> literals = new Dictionary<string, int>();
    // after one of these a '/' divides; elsewhere it starts a REGEXP
    private static readonly int[] valueTypes =
    {
        JavaScriptParser.ID, JavaScriptParser.INTEGER, JavaScriptParser.FLOAT, JavaScriptParser.STRING,
        JavaScriptParser.REGEXP, JavaScriptParser.T__28, JavaScriptParser.T__77, JavaScriptParser.T__80,
        JavaScriptParser.T__81
    };
    /// <summary>
    /// Type of the last token put on the default channel. It starts at 0, which is not in
    /// valueTypes, so a '/' at the very start of input opens a regexp.
    /// </summary>
    private int lastType;

    static JavaScriptLexer()
    {
        // Reading JavaScriptParser.tokenNames runs the parser's static constructor first, which
        // fills the array. Each name read here loses its first and last character, so "'if'" gives
        // the key if and "'>>='" the key >>=.
        for (int type = JavaScriptParser.T__18; type < JavaScriptParser.tokenNames.Length; type++)
        {
            string name = JavaScriptParser.tokenNames[type];
            literals[name.Substring(1, name.Length - 2)] = type;
        }
    }

    public JavaScriptLexer(Antlr.Runtime.ICharStream input)
        : base(input)
    {
    }

    public override void EmitErrorMessage(string msg)
    {
        System.Console.Error.WriteLine(msg);
    }

    public override void mTokens()
    {
        int type;
        int c = input.LA(1);
        // A run of whitespace, newlines included, becomes one WS token.
        if (char.IsWhiteSpace((char)c))
        {
            while (char.IsWhiteSpace((char)input.LA(1)))
                MatchAny();
            type = JavaScriptParser.WS;
        }
        else if (c == '/' && input.LA(2) == '*')
        {
            Match("/*");
            while (input.LA(1) != EOF && (input.LA(1) != '*' || input.LA(2) != '/'))
                MatchAny();
            Match("*/");
            type = JavaScriptParser.COMMENT;
        }
        else if (c == '/' && input.LA(2) == '/')
        {
            // The newline itself is left for the whitespace branch.
            while (input.LA(1) != EOF && input.LA(1) != '\n')
                MatchAny();
            type = JavaScriptParser.LINE_COMMENT;
        }
        else if (digit(c) || c == '.' && digit(input.LA(2)))
        {
            type = JavaScriptParser.INTEGER;
            while (digit(input.LA(1)))
                MatchAny();
            // A fraction needs a digit after the '.': 3.25 is one FLOAT, but 1. gives INTEGER 1
            // followed by a '.' token.
            if (input.LA(1) == '.' && digit(input.LA(2)))
            {
                MatchAny();
                while (digit(input.LA(1)))
                    MatchAny();
                type = JavaScriptParser.FLOAT;
            }
        }
        else if (c == '\'' || c == '"')
        {
            MatchAny();
            // Ends at the matching quote; a newline or end of input also stops the loop, and
            // Match(c) then reports the unterminated string.
            while (input.LA(1) != c && input.LA(1) != '\n' && input.LA(1) != EOF)
            {
                if (input.LA(1) == Backslash)
                {
                    // The backslash is consumed here and escapeSequence checks what follows, so \'
                    // does not close the string.
                    MatchAny();
                    escapeSequence();
                }
                else
                    MatchAny();
            }
            Match(c);
            type = JavaScriptParser.STRING;
        }
        else if (c == '/' && System.Array.IndexOf(valueTypes, lastType) < 0)
        {
            MatchAny();
            while (input.LA(1) != '/' && input.LA(1) != '\n' && input.LA(1) != EOF)
            {
                // An escaped character, such as \/ in /a\/b/, is consumed without ending the
                // pattern.
                if (input.LA(1) == Backslash)
                    MatchAny();
                MatchAny();
            }
            Match('/');
            // Trailing letters are the flags, as gi in /ab+/gi.
            while (letter(input.LA(1)))
                MatchAny();
            type = JavaScriptParser.REGEXP;
        }
        else if (letter(c))
        {
            while (letter(input.LA(1)) || digit(input.LA(1)))
                MatchAny();
            // Words that are keys of literals get their keyword type, so each is 35 while eachItem
            // is ID.
            if (!literals.TryGetValue(Text, out type))
                type = JavaScriptParser.ID;
        }
        else
        {
            // the longest operator that the next characters spell
            string text = "";
            // Takes up to three characters and shortens them until the text is a literal: for <<x
            // the candidates are <<x, << and <, giving '<' (62); for >>=1 the first, >>=, already
            // matches.
            for (int k = 1; k <= 3 && input.LA(k) != EOF; k++)
                text += (char)input.LA(k);
            while (text.Length > 0 && !literals.ContainsKey(text))
                text = text.Substring(0, text.Length - 1);
            // No operator starts here; the tests show the base lexer reporting no viable
            // alternative and lexing on.
            if (text.Length == 0)
                throw new Antlr.Runtime.NoViableAltException("", 0, 0, input);
            Match(text);
            type = literals[text];
        }
        state.type = type;
        // Hidden tokens skip the lastType update so they cannot change how a following '/' is
        // read.
        if (type == JavaScriptParser.WS || type == JavaScriptParser.COMMENT || type == JavaScriptParser.LINE_COMMENT)
            state.channel = Antlr.Runtime.TokenChannels.Hidden;
        else
            lastType = type;
    }

    // after the backslash: one of b f n r t ' " \ / or uXXXX
    private void escapeSequence()
    {
        // Any character other than u must be one of the listed escapes.
        if (input.LA(1) != 'u')
        {
            matchIf("bfnrt'\"\\/".IndexOf((char)input.LA(1)) >= 0);
            return;
        }
        MatchAny();
        for (int i = 0; i < 4; i++)
            matchIf(System.Uri.IsHexDigit((char)input.LA(1)));
    }

    /// <summary>
    /// Consumes one character when expected holds, else throws MismatchedSetException, which the
    /// tests show reported as a mismatched character.
    /// </summary>
    private void matchIf(bool expected)
    {
        if (!expected)
            throw new Antlr.Runtime.MismatchedSetException(null, input);
        MatchAny();
    }

    private static bool digit(int c)
    {
        return c >= '0' && c <= '9';
    }

    private static bool letter(int c)
    {
        // Only ASCII letters, '_' and '$' start or continue a word; digits may follow but not
        // lead.
        return c >= 'a' && c <= 'z' || c >= 'A' && c <= 'Z' || c == '_' || c == '$';
    }
}
