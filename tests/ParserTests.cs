/*
 * Checks that a JavaScript parser built on the ANTLR runtime turns source text into the expected
 * syntax tree records and reports syntax errors. The parser helper sends a string through the
 * lexer and a token stream. parseExpression requires exactly one statement, no errors, and an
 * expression. show prints expressions fully parenthesised, so precedence and nesting can be
 * compared as plain strings, and list joins argument and element lists with it.
 */
using System.Collections.Generic;
using System.Linq;
using JavaScript;
using Xunit;

public class ParserTests
{
    /// <summary>
    /// Each call builds a new lexer, token stream and parser, so error counts and state are never
    /// shared between inputs.
    /// </summary>
    private static JavaScriptParser parser(string text)
    {
        return new JavaScriptParser(new Antlr.Runtime.CommonTokenStream(new JavaScriptLexer(new Antlr.Runtime.ANTLRStringStream(text))));
    }

    private static Expression parseExpression(string text)
    {
        JavaScriptParser javaScriptParser = parser(text);
        // program() must run before NumberOfSyntaxErrors is read, because errors are counted while
        // parsing. Single fails if the text yields no statement or more than one.
        Statement statement = Assert.Single(javaScriptParser.program().Statements);
        Assert.Equal(0, javaScriptParser.NumberOfSyntaxErrors);
        // An expression statement sits in the statement list as the expression record itself,
        // which is why the statement is cast straight to Expression.
        return Assert.IsAssignableFrom<Expression>(statement);
    }

    // the expression, fully parenthesised
    private static string show(Expression e) => e switch
    {
        AssignmentExpression a => $"({show(a.Left)} {a.Operator} {show(a.Right)})",
        BinaryExpression b => $"({show(b.Left)} {b.Operator} {show(b.Right)})",
        TernaryExpression t => $"({show(t.Condition)} ? {show(t.Then)} : {show(t.Else)})",
        UnaryExpression u => u.Postfix ? $"({show(u.Operand)}{u.Operator})" : $"({u.Operator} {show(u.Operand)})",
        ValueExpression v => v.Value.ToString(),
        Identifier i => i.Name,
        MemberExpression m => $"{show(m.Target)}.{m.Name}",
        IndexerExpression x => $"{show(x.Target)}[{show(x.Index)}]",
        MethodCall c => $"{show(c.Target)}({list(c.Arguments)})",
        NewExpression n => $"new {n.Type}({list(n.Arguments)})",
        ArrayDeclaration a => $"[{list(a.Elements)}]",
        JsonExpression j => "{" + string.Join(", ", j.Values.Select(p => $"{p.Key}: {show(p.Value)}")) + "}",
        FunctionExpression f => $"function({string.Join(", ", f.Parameters)}) {{{f.Body.Statements.Count}}}",
        _ => e.ToString()
    };

    /// <summary>
    /// An empty list gives an empty string, so a call with no arguments prints as "f()" and an
    /// empty array as "[]".
    /// </summary>
    private static string list(List<Expression> expressions)
    {
        return string.Join(", ", expressions.Select(show));
    }

    [Fact]
    public void EveryStatementKindGivesItsRecord()
    {
        // The count of 17 below needs each of these to parse as exactly one statement, including
        // the do-while without a trailing semicolon, the lone function expression and the empty
        // "case 2:".
        JavaScriptParser javaScriptParser = parser(@";
            f(1);
            { x; }
            var a = 1, b;
            if (a) if (b) c; else d;
            function g(p, q) { return p; }
            function (r) { };
            do x--; while (x > 0)
            while (x) break;
            for (i = 0; i < 3; i++) continue;
            for (i++;;) ;
            for (k in o) ;
            for each (var v in o) ;
            switch (x) { case 1: y; break; default: z; case 2: }
            throw e;
            try { a; } catch (e) { b; } finally { c; }
            try { } finally { }");
        List<Statement> s = javaScriptParser.program().Statements;
        Assert.Equal(0, javaScriptParser.NumberOfSyntaxErrors);
        Assert.Equal(17, s.Count);
        Assert.IsType<EmptyStatement>(s[0]);
        Assert.Equal("f(1)", show(Assert.IsAssignableFrom<Expression>(s[1])));
        Assert.Equal("x", show((Expression)Assert.Single(Assert.IsType<BlockStatement>(s[2]).Statements)));
        Assert.Equal(new[] { "a", "b" }, Assert.IsType<VariableDeclaration>(s[3]).Declarations.Select(d => d.Identifier));
        // A declarator with no initialiser, like b, keeps a null Expression.
        Assert.Null(Assert.IsType<VariableDeclaration>(s[3]).Declarations[1].Expression);
        // The else binds to the nearer if, so the outer if has no Else and the inner one holds d.
        IfStatement outer = Assert.IsType<IfStatement>(s[4]);
        Assert.Null(outer.Else);
        Assert.Equal("d", show((Expression)Assert.IsType<IfStatement>(outer.Then).Else));
        FunctionDeclarationStatement g = Assert.IsType<FunctionDeclarationStatement>(s[5]);
        Assert.Equal(new[] { "p", "q" }, g.Parameters);
        Assert.Equal("p", show(Assert.IsType<ReturnStatement>(Assert.Single(g.Body.Statements)).Expression));
        Assert.Equal("function(r) {0}", show(Assert.IsType<FunctionExpression>(s[6])));
        Assert.Equal("(x > 0)", show(Assert.IsType<DoWhileStatement>(s[7]).Condition));
        Assert.IsType<BreakStatement>(Assert.IsType<WhileStatement>(s[8]).Body);
        ForStatement counting = Assert.IsType<ForStatement>(s[9]);
        // Without "var", the initialiser "i = 0" is still given as a VariableDeclarationStatement
        // named i.
        Assert.Equal("i", Assert.IsType<VariableDeclarationStatement>(counting.Initialiser).Identifier);
        Assert.Equal("(i++)", show(counting.Increment));
        Assert.IsType<ContinueStatement>(counting.Body);
        ForStatement bare = Assert.IsType<ForStatement>(s[10]);
        // "i++" stays a plain expression as the initialiser, and an empty condition is null.
        Assert.IsType<UnaryExpression>(bare.Initialiser);
        Assert.Null(bare.Condition);
        // A plain for-in has Each false, while "for each" sets it and keeps the declared name v.
        Assert.False(Assert.IsType<ForEachInStatement>(s[11]).Each);
        Assert.Equal("v", Assert.IsType<ForEachInStatement>(s[12]).Identifier);
        Assert.True(((ForEachInStatement)s[12]).Each);
        List<CaseClause> clauses = Assert.IsType<SwitchStatement>(s[13]).Clauses;
        // default has a null Expression. The counts are 2 for y and break, 1 for z, and 0 for the
        // empty case 2.
        Assert.Equal(new[] { "1", null, "2" }, clauses.Select(c => c.Expression == null ? null : show(c.Expression)));
        Assert.Equal(new[] { 2, 1, 0 }, clauses.Select(c => c.Statements.Count));
        Assert.Equal("e", show(Assert.IsType<ThrowStatement>(s[14]).Expression));
        TryStatement full = Assert.IsType<TryStatement>(s[15]);
        Assert.Equal("e", full.Catch.Identifier);
        Assert.Single(full.Finally.Statements);
        // A try with only finally has a null Catch but a non-null Finally, even when the block is
        // empty.
        Assert.Null(Assert.IsType<TryStatement>(s[16]).Catch);
        Assert.NotNull(((TryStatement)s[16]).Finally);
    }

    [Fact]
    public void OperatorsNestByPrecedenceAndAssociativity()
    {
        // Assignment nests to the right, while + and - group to the left: 1 + 2 * 3 - 4 - 5
        // becomes ((1 + (2 * 3)) - 4) - 5.
        Assert.Equal("(a = (b = (((1 + (2 * 3)) - 4) - 5)))", show(parseExpression("a = b = 1 + 2 * 3 - 4 - 5;")));
        // The postfix ++ applies to the whole call and index chain.
        Assert.Equal("(a.b(1)[2](3)++)", show(parseExpression("a.b(1)[2](3)++;")));
        // These expected strings nest the && chain and the < <= chain to the right, and group d ==
        // e before !==.
        Assert.Equal("(x += (a || (b && (c && ((d == e) !== (f < (g <= h)))))))",
            show(parseExpression("x += a || b && c && d == e !== f < g <= h;")));
        // The nested conditional goes in the else branch. Prefix operators bind tighter than * and
        // %, so typeof h % 2 becomes ((typeof h) % 2).
        Assert.Equal("(c ? ((- d) * (! e)) : (f ? (++ g) : ((typeof h) % 2)))",
            show(parseExpression("c ? -d * !e : f ? ++g : typeof h % 2;")));
    }

    [Fact]
    public void SelectorsCallsNewArraysObjectsAndFunctions()
    {
        Assert.Equal("new a.b.C(1, x).d", show(parseExpression("new a.b.C(1, x).d;")));
        Assert.Equal("f()(2)[i].g.h(3)", show(parseExpression("f()(2)[i].g.h(3);")));
        // The quoted key 'b c' is stored without its quotes. Function bodies print only their
        // statement count, here 1.
        Assert.Equal("{a: [1, [2], []], b c: {}, d: function(p, q) {1}}",
            show(parseExpression("{a: [1, [2], []], 'b c': {}, d: function (p, q) { return p; }};")));
        // The parentheses around the function leave no node of their own, so the call targets the
        // FunctionExpression directly.
        Assert.Equal("function() {0}()", show(parseExpression("(function () { })();")));
    }

    [Fact]
    public void LiteralsGiveTheirValues()
    {
        List<Expression> values = Assert.IsType<ArrayDeclaration>(parseExpression(@"[1.5, .5, 7, 'a\tb\u0041\'\\', ""\""\/"", true, false, /x+/g];")).Elements;
        Assert.Equal(new object[] { 1.5, 0.5, 7.0, "a\tbA'\\", "\"/", true, false },
            values.Take(7).Select(v => Assert.IsType<ValueExpression>(v).Value));
        // The regex literal is a separate record holding the pattern and flags, compared by value.
        Assert.Equal(new RegexpExpression("x+", "g"), values[7]);
    }

    [Fact]
    public void SyntaxErrorsAreReportedAndCounted()
    {
        JavaScriptParser missingValue = parser("var a = ;");
        JavaScriptParser missingSemicolon = parser("{ x = 1");
        // Both parses run inside the capture, so their messages come out in call order, one per
        // line. Blank entries are dropped when splitting.
        string error = LexerTests.errorOutput(() =>
        {
            missingValue.program();
            missingSemicolon.program();
        });
        Assert.Equal(1, missingValue.NumberOfSyntaxErrors);
        Assert.Equal(1, missingSemicolon.NumberOfSyntaxErrors);
        Assert.Equal(new[] { "line 1:9 no viable alternative at input ';'", "line 1:8 mismatched input '<EOF>' expecting ';'" },
            error.Split(System.Environment.NewLine, System.StringSplitOptions.RemoveEmptyEntries));
    }
}
