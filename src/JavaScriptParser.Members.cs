/*
 * Fills the parser's token name table and a culture-independent number format once, and supplies
 * the look-ahead predictors used by the rule methods. A literal token's type is the index of its
 * name in tokenNames; the rule methods compare against these as plain numbers and the lexer reads
 * the same table to build its keyword and operator lookup. DFA2 chooses the kind of statement,
 * while DFA44 and DFA49 decide whether a call follows a member name or a plain identifier. Parser
 * messages are printed to standard error.
 */
namespace JavaScript;

public partial class JavaScriptParser
{
    static JavaScriptParser()
    {
        tokenNames = new string[]
        {
            "<invalid>", "<EOR>", "<DOWN>", "<UP>", "INTEGER", "FLOAT", "STRING", "ID", "REGEXP", "LETTER",
            "DIGIT", "EscapeSequenceSingle", "EscapeSequenceDouble", "UnicodeEscape", "HexDigit", "WS",
            "COMMENT", "LINE_COMMENT", "';'", "'{'", "'}'", "'continue'", "'break'", "'var'", "','", "'='",
            "'if'", "'('", "')'", "'else'", "'function'", "'return'", "'do'", "'while'", "'for'", "'each'",
            "'in'", "'case'", "':'", "'switch'", "'default'", "'throw'", "'try'", "'catch'", "'finally'",
            "'+='", "'-='", "'*='", "'/='", "'%='", "'<<='", "'>>='", "'&='", "'|='", "'^='", "'?'", "'||'",
            "'&&'", "'=='", "'==='", "'!='", "'!=='", "'<'", "'<='", "'>'", "'>='", "'+'", "'-'", "'*'",
            "'/'", "'%'", "'--'", "'++'", "'!'", "'~'", "'typeof'", "'['", "']'", "'.'", "'new'", "'true'",
            "'false'"
        };
        // A NumberFormatInfo made without a culture uses '.' as decimal separator, so value()
        // parses 3.25 the same under any current culture.
        numberFormatInfo = new System.Globalization.NumberFormatInfo();
    }

    public JavaScriptParser(Antlr.Runtime.ITokenStream input, Antlr.Runtime.RecognizerSharedState state)
        : base(input, state)
    {
        // statement, selector and methodCall call Predict on these fields, so they must be set
        // before any rule runs.
        dfa2 = new DFA2(this);
        dfa44 = new DFA44(this);
        dfa49 = new DFA49(this);
    }

    public override string[] TokenNames
    {
        get { return tokenNames; }
    }

    public override void EmitErrorMessage(string msg)
    {
        System.Console.Error.WriteLine(msg);
    }

    protected class DFA2 : Antlr.Runtime.DFA
    {
        public DFA2(Antlr.Runtime.BaseRecognizer recognizer)
        {
            this.recognizer = recognizer;
            this.decisionNumber = 2;
        }

        // statement: 1 empty, 2 expression, 3 block, 4 var, 5 if, 6 function, 7 return,
        // 8 iteration, 9 continue, 10 break, 11 switch, 12 throw, 13 try
        public override int Predict(Antlr.Runtime.IIntStream input)
        {
            switch (input.LA(1))
            {
            case 18: return 1;
            // '{' opens an object literal in an expression statement only when a key and ':'
            // follow, as in {a: 1}; {} and { a = 1; } are blocks.
            case 19: return (input.LA(2) == STRING || input.LA(2) == ID) && input.LA(3) == 38 ? 2 : 3;
            case 23: return 4;
            case 26: return 5;
            // function followed by a name is a declaration; function ( ... ) is a function
            // expression.
            case 30: return input.LA(2) == ID ? 6 : 2;
            case 31: return 7;
            case 32:
            case 33:
            case 34: return 8;
            case 21: return 9;
            case 22: return 10;
            case 39: return 11;
            case 41: return 12;
            case 42: return 13;
            }
            // Any other token, such as an identifier, literal, '(' or '-', starts an expression
            // statement.
            return 2;
        }
    }

    // selector, after '.' identifier: 1 when a call follows, else 2
    protected class DFA44 : Antlr.Runtime.DFA
    {
        public DFA44(Antlr.Runtime.BaseRecognizer recognizer)
        {
            this.recognizer = recognizer;
            this.decisionNumber = 44;
        }

        public override int Predict(Antlr.Runtime.IIntStream input)
        {
            // Only peeks at the next token, consuming nothing; 27 is '('.
            return input.LA(1) == 27 ? 1 : 2;
        }
    }

    // methodCall, after the identifier: the same decision as in selector
    protected class DFA49 : DFA44
    {
        public DFA49(Antlr.Runtime.BaseRecognizer recognizer)
            : base(recognizer)
        {
            // Inherits the prediction and changes only the decision number.
            this.decisionNumber = 49;
        }
    }
}
