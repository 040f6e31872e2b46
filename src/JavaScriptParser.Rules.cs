/*
 * Recursive-descent rules that turn the token stream into a tree of Program, Statement and
 * Expression nodes, one public method per grammar rule. Each method reads upcoming token types
 * through input.LA, consumes tokens with Match and calls the rules below it; token types appear as
 * the numbers that index tokenNames, e.g. 18 ';', 19 '{', 20 '}', 27 '(' and 28 ')'. Expressions
 * descend a precedence chain from assignment through ternary, ||, &&, equality, relational,
 * additive, multiplicative and unary forms down to primaryExpression, value and selector. Only
 * statement catches RecognitionException, so an error anywhere inside a statement unwinds to the
 * nearest enclosing statement call.
 */
namespace JavaScript;

using System.Collections.Generic;

public partial class JavaScriptParser
{
    // program : statement* EOF ;
    public Program program()
    {
        List<Statement> statements = new List<Statement>();
        // Stops only at EOF, so a stray '}' at top level is handed to statement and reported
        // there.
        while (input.LA(1) != EOF)
            statements.Add(statement());
        Match(input, EOF, null);
        return new Program(statements);
    }

    // statement : emptyStatement | expressionStatement | blockStatement | variableDeclaration | ifStatement
    //           | functionDeclarationStatement | returnStatement | iterationStatement | continueStatement
    //           | breakStatement | switchStatement | throwStatement | tryStatement ;
    public Statement statement()
    {
        try
        {
            // DFA2 looks up to three tokens ahead without consuming; each number it returns maps
            // to one rule below.
            switch (dfa2.Predict(input))
            {
            case 1: return emptyStatement();
            case 2: return expressionStatement();
            case 3: return blockStatement();
            case 4: return variableDeclaration();
            case 5: return ifStatement();
            case 6: return functionDeclarationStatement();
            case 7: return returnStatement();
            case 8: return iterationStatement();
            case 9: return continueStatement();
            case 10: return breakStatement();
            case 11: return switchStatement();
            case 12: return throwStatement();
            case 13: return tryStatement();
            }
        }
        catch (Antlr.Runtime.RecognitionException re)
        {
            ReportError(re);
            Recover(input, re);
        }
        return null;
    }

    // emptyStatement : ';' ;
    public EmptyStatement emptyStatement()
    {
        Match(input, 18, null);
        return new EmptyStatement();
    }

    // blockStatement : '{' statement* '}' ;
    public BlockStatement blockStatement()
    {
        Match(input, 19, null);
        List<Statement> statements = new List<Statement>();
        // EOF also ends the loop, so a missing '}' is reported by the Match below.
        while (input.LA(1) != 20 && input.LA(1) != EOF)
            statements.Add(statement());
        Match(input, 20, null);
        return new BlockStatement(statements);
    }

    // continueStatement : 'continue' ';' ;
    public ContinueStatement continueStatement()
    {
        Match(input, 21, null);
        Match(input, 18, null);
        return new ContinueStatement();
    }

    // breakStatement : 'break' ';' ;
    public BreakStatement breakStatement()
    {
        Match(input, 22, null);
        Match(input, 18, null);
        return new BreakStatement();
    }

    // expressionStatement : expression ';' ;
    public Expression expressionStatement()
    {
        // No wrapper node: the expression itself serves as the statement.
        Expression expression = this.expression();
        Match(input, 18, null);
        return expression;
    }

    // variableDeclaration : 'var' variableDeclarationStatement (',' variableDeclarationStatement)* ';' ;
    public VariableDeclaration variableDeclaration()
    {
        Match(input, 23, null);
        List<VariableDeclarationStatement> declarations = new List<VariableDeclarationStatement>();
        declarations.Add(variableDeclarationStatement());
        // 24 is ','; each further declarator follows a comma, so var a = 1, b; gives two entries,
        // the second with a null value.
        while (input.LA(1) == 24)
        {
            Match(input, 24, null);
            declarations.Add(variableDeclarationStatement());
        }
        Match(input, 18, null);
        return new VariableDeclaration(declarations);
    }

    // variableDeclarationStatement : identifier ('=' expression)? ;
    public VariableDeclarationStatement variableDeclarationStatement()
    {
        string name = identifier();
        Expression value = null;
        // 25 is '='; without it the value stays null.
        if (input.LA(1) == 25)
        {
            Match(input, 25, null);
            value = expression();
        }
        return new VariableDeclarationStatement(name, value);
    }

    // ifStatement : 'if' '(' expression ')' statement ('else' statement)? ;
    public IfStatement ifStatement()
    {
        Match(input, 26, null);
        Match(input, 27, null);
        Expression condition = expression();
        Match(input, 28, null);
        Statement then = statement();
        Statement otherwise = null;
        // The nested statement has already been parsed, so an else belongs to the nearest if: in
        // if (a) if (b) x; else y; the inner if takes it.
        if (input.LA(1) == 29)
        {
            Match(input, 29, null);
            otherwise = statement();
        }
        return new IfStatement(condition, then, otherwise);
    }

    // functionDeclarationStatement : 'function' identifier formalParameterList blockStatement ;
    public FunctionDeclarationStatement functionDeclarationStatement()
    {
        Match(input, 30, null);
        string name = identifier();
        List<string> parameters = formalParameterList();
        return new FunctionDeclarationStatement(name, parameters, blockStatement());
    }

    // formalParameterList : '(' (identifier (',' identifier)*)? ')' ;
    public List<string> formalParameterList()
    {
        Match(input, 27, null);
        List<string> parameters = new List<string>();
        // Parameters are read only when an ID comes first; () gives an empty list.
        if (input.LA(1) == ID)
        {
            parameters.Add(identifier());
            while (input.LA(1) == 24)
            {
                Match(input, 24, null);
                parameters.Add(identifier());
            }
        }
        Match(input, 28, null);
        return parameters;
    }

    // returnStatement : 'return' expression ';' ;
    public ReturnStatement returnStatement()
    {
        Match(input, 31, null);
        Expression value = expression();
        Match(input, 18, null);
        return new ReturnStatement(value);
    }

    // iterationStatement : doWhileStatement | whileStatement | forStatement | forEachInStatement ;
    public Statement iterationStatement()
    {
        if (input.LA(1) == 32)
            return doWhileStatement();
        if (input.LA(1) == 33)
            return whileStatement();
        // LA(1) is 'for' here. The for-in form is chosen for for each, for (var and for (x in; for
        // (i = 0; ...) has '=' at LA(4) and takes forStatement.
        if (input.LA(2) == 35 || input.LA(2) == 27 && (input.LA(3) == 23 || input.LA(3) == ID && input.LA(4) == 36))
            return forEachInStatement();
        return forStatement();
    }

    // doWhileStatement : 'do' statement 'while' '(' expression ')' ;
    public DoWhileStatement doWhileStatement()
    {
        Match(input, 32, null);
        Statement body = statement();
        Match(input, 33, null);
        Match(input, 27, null);
        Expression condition = expression();
        Match(input, 28, null);
        return new DoWhileStatement(body, condition);
    }

    // whileStatement : 'while' '(' expression ')' statement ;
    public WhileStatement whileStatement()
    {
        Match(input, 33, null);
        Match(input, 27, null);
        Expression condition = expression();
        Match(input, 28, null);
        return new WhileStatement(condition, statement());
    }

    // forStatement : 'for' '(' forStatementInitialiserPart? ';' expression? ';' expression? ')' statement ;
    public ForStatement forStatement()
    {
        Match(input, 34, null);
        Match(input, 27, null);
        // Each part is optional and detected by the token that would follow it: for (;;) x; gives
        // a null initialiser, condition and increment.
        Statement initialiser = input.LA(1) != 18 ? forStatementInitialiserPart() : null;
        Match(input, 18, null);
        Expression condition = input.LA(1) != 18 ? expression() : null;
        Match(input, 18, null);
        Expression increment = input.LA(1) != 28 ? expression() : null;
        Match(input, 28, null);
        return new ForStatement(initialiser, condition, increment, statement());
    }

    // forStatementInitialiserPart : variableDeclarationStatement | expression ;
    public Statement forStatementInitialiserPart()
    {
        // An ID followed by '=' or ';' becomes a VariableDeclarationStatement, so i = 0 in for (i
        // = 0; ...) is a declaration node rather than an AssignmentExpression, while i < n goes to
        // expression.
        if (input.LA(1) == ID && (input.LA(2) == 25 || input.LA(2) == 18))
            return variableDeclarationStatement();
        return expression();
    }

    // forEachInStatement : 'for' 'each'? '(' 'var'? identifier 'in' expression ')' statement ;
    public ForEachInStatement forEachInStatement()
    {
        Match(input, 34, null);
        // 35 is 'each'; the flag records the for each form on the node.
        bool each = input.LA(1) == 35;
        if (each)
            Match(input, 35, null);
        Match(input, 27, null);
        // 23 is 'var', accepted and dropped: for (var k in o) and for (k in o) give the same node.
        if (input.LA(1) == 23)
            Match(input, 23, null);
        string name = identifier();
        Match(input, 36, null);
        Expression collection = expression();
        Match(input, 28, null);
        return new ForEachInStatement(each, name, collection, statement());
    }

    // caseClause : 'case' expression ':' statement* ;
    public CaseClause caseClause()
    {
        Match(input, 37, null);
        Expression value = expression();
        Match(input, 38, null);
        return new CaseClause(value, clauseStatements());
    }

    // switchStatement : 'switch' '(' expression ')' '{' caseClause* (defaultClause caseClause*)? '}' ;
    public SwitchStatement switchStatement()
    {
        Match(input, 39, null);
        Match(input, 27, null);
        Expression value = expression();
        Match(input, 28, null);
        Match(input, 19, null);
        List<CaseClause> clauses = new List<CaseClause>();
        // Cases may come before and after a single default; a second default reaches the Match for
        // '}' and fails there.
        while (input.LA(1) == 37)
            clauses.Add(caseClause());
        if (input.LA(1) == 40)
        {
            clauses.Add(defaultClause());
            while (input.LA(1) == 37)
                clauses.Add(caseClause());
        }
        Match(input, 20, null);
        return new SwitchStatement(value, clauses);
    }

    // defaultClause : 'default' ':' statement* ;
    public CaseClause defaultClause()
    {
        Match(input, 40, null);
        Match(input, 38, null);
        // A default clause is a CaseClause whose value is null.
        return new CaseClause(null, clauseStatements());
    }

    // the statement* of a case or default clause, up to the next clause or the switch's '}'
    private List<Statement> clauseStatements()
    {
        List<Statement> statements = new List<Statement>();
        // 37 'case', 40 'default' and 20 '}' end the clause, as does EOF.
        while (input.LA(1) != 37 && input.LA(1) != 40 && input.LA(1) != 20 && input.LA(1) != EOF)
            statements.Add(statement());
        return statements;
    }

    // throwStatement : 'throw' expression ';' ;
    public ThrowStatement throwStatement()
    {
        Match(input, 41, null);
        Expression value = expression();
        Match(input, 18, null);
        return new ThrowStatement(value);
    }

    // tryStatement : 'try' blockStatement (finallyClause | catchClause finallyClause?) ;
    public TryStatement tryStatement()
    {
        Match(input, 42, null);
        BlockStatement body = blockStatement();
        // 44 is 'finally'. Any other token makes a catch clause required: try {} finally {} gives
        // a null handler, try {} catch (e) {} a null finalizer, and a try with neither fails in
        // catchClause.
        CatchClause handler = input.LA(1) != 44 ? catchClause() : null;
        BlockStatement finalizer = input.LA(1) == 44 ? finallyClause() : null;
        return new TryStatement(body, handler, finalizer);
    }

    // catchClause : 'catch' '(' identifier ')' blockStatement ;
    public CatchClause catchClause()
    {
        Match(input, 43, null);
        Match(input, 27, null);
        string name = identifier();
        Match(input, 28, null);
        return new CatchClause(name, blockStatement());
    }

    // finallyClause : 'finally' blockStatement ;
    public BlockStatement finallyClause()
    {
        Match(input, 44, null);
        return blockStatement();
    }

    // arguments : '(' (expression (',' expression)*)? ')' ;
    public List<Expression> arguments()
    {
        Match(input, 27, null);
        // () gives an empty list; otherwise expressionList reads the comma-separated expressions.
        List<Expression> values = input.LA(1) != 28 ? expressionList() : new List<Expression>();
        Match(input, 28, null);
        return values;
    }

    // expression : ternaryExpression (('=' | '+=' | '-=' | '*=' | '/=' | '%=' | '<<=' | '>>=' | '&=' | '|=' | '^=') expression)? ;
    public Expression expression()
    {
        Expression left = ternaryExpression();
        // 25 is '=' and 45 to 54 the compound assignments. Recursing for the right side makes
        // assignment right-associative: a = b += 1 is a = (b += 1).
        if (input.LA(1) == 25 || input.LA(1) >= 45 && input.LA(1) <= 54)
            return new AssignmentExpression(left, matchAnyText(), expression());
        return left;
    }

    // ternaryExpression : booleanOrExpression ('?' ternaryExpression ':' ternaryExpression)? ;
    public Expression ternaryExpression()
    {
        Expression condition = booleanOrExpression();
        // 55 is '?'. Both branches recurse into ternaryExpression, so a ? b : c ? d : e nests as a
        // ? b : (c ? d : e).
        if (input.LA(1) != 55)
            return condition;
        Match(input, 55, null);
        Expression then = ternaryExpression();
        Match(input, 38, null);
        return new TernaryExpression(condition, then, ternaryExpression());
    }

    // booleanOrExpression : booleanAndExpression ('||' booleanAndExpression)* ;
    public Expression booleanOrExpression()
    {
        Expression left = booleanAndExpression();
        // The loop folds to the left: a || b || c is (a || b) || c.
        while (input.LA(1) == 56)
            left = new BinaryExpression(left, matchAnyText(), booleanAndExpression());
        return left;
    }

    // booleanAndExpression : equalityExpression ('&&' booleanAndExpression)* ;
    public Expression booleanAndExpression()
    {
        Expression left = equalityExpression();
        // The right operand is a whole booleanAndExpression, which takes every following '&&'
        // itself, so this loop runs at most once and a && b && c is a && (b && c).
        while (input.LA(1) == 57)
            left = new BinaryExpression(left, matchAnyText(), booleanAndExpression());
        return left;
    }

    // equalityExpression : relationalExpression (('==' | '===' | '!=' | '!==') relationalExpression)* ;
    public Expression equalityExpression()
    {
        Expression left = relationalExpression();
        // 58 to 61 are ==, ===, != and !==; they fold to the left like ||.
        while (input.LA(1) >= 58 && input.LA(1) <= 61)
            left = new BinaryExpression(left, matchAnyText(), relationalExpression());
        return left;
    }

    // relationalExpression : additiveExpression (('<' | '<=' | '>' | '>=') relationalExpression)? ;
    public Expression relationalExpression()
    {
        Expression left = additiveExpression();
        // 62 to 65 are <, <=, > and >=; the right side recurses, so a < b < c is a < (b < c).
        if (input.LA(1) >= 62 && input.LA(1) <= 65)
            return new BinaryExpression(left, matchAnyText(), relationalExpression());
        return left;
    }

    // additiveExpression : multiplicativeExpression (('+' | '-') multiplicativeExpression)* ;
    public Expression additiveExpression()
    {
        Expression left = multiplicativeExpression();
        // 66 '+' and 67 '-' fold to the left: a - b - c is (a - b) - c.
        while (input.LA(1) == 66 || input.LA(1) == 67)
            left = new BinaryExpression(left, matchAnyText(), multiplicativeExpression());
        return left;
    }

    // multiplicativeExpression : unaryExpression (('*' | '/' | '%') unaryExpression)* ;
    public Expression multiplicativeExpression()
    {
        Expression left = unaryExpression();
        // 68 to 70 are *, / and %.
        while (input.LA(1) >= 68 && input.LA(1) <= 70)
            left = new BinaryExpression(left, matchAnyText(), unaryExpression());
        return left;
    }

    // unaryExpression : '-' unaryExpression | '--' primaryExpression | '++' primaryExpression
    //                 | unaryExpressionNotPlusMinus ;
    public Expression unaryExpression()
    {
        // 67 is '-'; its operand may itself be unary, as in - -x.
        if (input.LA(1) == 67)
            return new UnaryExpression(matchAnyText(), unaryExpression(), false);
        // 71 '--' and 72 '++' as prefixes take a primaryExpression only, with no selectors; false
        // marks the prefix form, against the true passed for the postfix form below.
        if (input.LA(1) == 71 || input.LA(1) == 72)
            return new UnaryExpression(matchAnyText(), primaryExpression(), false);
        return unaryExpressionNotPlusMinus();
    }

    // unaryExpressionNotPlusMinus : '!' unaryExpression | '~' unaryExpression | 'typeof' unaryExpression
    //                             | primaryExpression selector* ('++' | '--')? ;
    public Expression unaryExpressionNotPlusMinus()
    {
        // 73 to 75 are '!', '~' and 'typeof'.
        if (input.LA(1) >= 73 && input.LA(1) <= 75)
            return new UnaryExpression(matchAnyText(), unaryExpression(), false);
        Expression operand = primaryExpression();
        // 76 '[', 27 '(' and 78 '.' each start a selector that wraps the result so far: a.b(1)[0]
        // becomes Identifier a, then MemberExpression b, then a MethodCall with argument 1, then
        // an IndexerExpression with 0.
        while (input.LA(1) == 76 || input.LA(1) == 27 || input.LA(1) == 78)
            operand = selector(operand);
        if (input.LA(1) == 71 || input.LA(1) == 72)
            return new UnaryExpression(matchAnyText(), operand, true);
        return operand;
    }

    // primaryExpression : '(' expression ')' | value ;
    public Expression primaryExpression()
    {
        // Parentheses leave no node; the inner expression is returned as is.
        if (input.LA(1) != 27)
            return value();
        Match(input, 27, null);
        Expression inner = expression();
        Match(input, 28, null);
        return inner;
    }

    // value : INTEGER | FLOAT | STRING | boolean | functionExpression | json | regexp
    //       | newExpression | methodCall | arrayDeclaration ;
    public Expression value()
    {
        switch (input.LA(1))
        {
        case INTEGER:
        // Integers and floats alike become doubles, so 42 gives 42.0.
        case FLOAT: return new ValueExpression(double.Parse(matchAnyText(), numberFormatInfo));
        case STRING: return new ValueExpression(stringValue());
        // 80 is 'true' and 81 'false'.
        case 80:
        case 81: return boolean();
        case 30: return functionExpression();
        // '{' in expression position is always read as an object literal.
        case 19: return json();
        case REGEXP: return regexp();
        case 79: return newExpression();
        // An identifier, with or without a call, is read by methodCall.
        case ID: return methodCall();
        case 76: return arrayDeclaration();
        }
        // Any other token, such as ')' or '+', has no value; the exception unwinds to statement.
        throw new Antlr.Runtime.NoViableAltException("value", 0, 0, input);
    }

    // selector : '[' expression ']' | arguments | '.' identifier arguments? ;
    public Expression selector(Expression target)
    {
        if (input.LA(1) == 76)
        {
            Match(input, 76, null);
            Expression index = expression();
            Match(input, 77, null);
            return new IndexerExpression(target, index);
        }
        // A call straight on the previous result, as in f(1)(2).
        if (input.LA(1) == 27)
            return new MethodCall(target, arguments());
        Match(input, 78, null);
        Expression member = new MemberExpression(target, identifier());
        // After '.' and a name, a following '(' makes the member the callee, so a.b(1) is one
        // MethodCall on MemberExpression a.b.
        return dfa44.Predict(input) == 1 ? new MethodCall(member, arguments()) : member;
    }

    // identifier : ID ;
    public string identifier()
    {
        // Match returns the consumed token; its text is the name.
        return ((Antlr.Runtime.IToken)Match(input, ID, null)).Text;
    }

    // newExpression : 'new' identifier ('.' identifier)* arguments ;
    public NewExpression newExpression()
    {
        Match(input, 79, null);
        string type = identifier();
        while (input.LA(1) == 78)
        {
            Match(input, 78, null);
            // A dotted type is joined into one string: new a.b.C(1) gives the type a.b.C. The
            // arguments are required.
            type += "." + identifier();
        }
        return new NewExpression(type, arguments());
    }

    // arrayDeclaration : '[' (expression (',' expression)*)? ']' ;
    public ArrayDeclaration arrayDeclaration()
    {
        Match(input, 76, null);
        List<Expression> elements = input.LA(1) != 77 ? expressionList() : new List<Expression>();
        Match(input, 77, null);
        return new ArrayDeclaration(elements);
    }

    // methodCall : identifier arguments? ;
    public Expression methodCall()
    {
        Expression target = new Identifier(identifier());
        // f(x) becomes a MethodCall on Identifier f; a bare f stays an Identifier.
        return dfa49.Predict(input) == 1 ? new MethodCall(target, arguments()) : target;
    }

    // functionExpression : 'function' formalParameterList blockStatement ;
    public FunctionExpression functionExpression()
    {
        Match(input, 30, null);
        List<string> parameters = formalParameterList();
        return new FunctionExpression(parameters, blockStatement());
    }

    // expressionList : expression (',' expression)* ;
    public List<Expression> expressionList()
    {
        List<Expression> values = new List<Expression>();
        values.Add(expression());
        // At least one expression is read; callers handle the empty case before calling.
        while (input.LA(1) == 24)
        {
            Match(input, 24, null);
            values.Add(expression());
        }
        return values;
    }

    // json : '{' (jsonPair (',' jsonPair)*)? '}' ;
    public JsonExpression json()
    {
        Match(input, 19, null);
        List<KeyValuePair<string, Expression>> values = new List<KeyValuePair<string, Expression>>();
        // {} gives an empty list.
        if (input.LA(1) != 20)
        {
            values.Add(jsonPair());
            while (input.LA(1) == 24)
            {
                Match(input, 24, null);
                values.Add(jsonPair());
            }
        }
        Match(input, 20, null);
        return new JsonExpression(values);
    }

    // jsonPair : (STRING | identifier) ':' expression ;
    public KeyValuePair<string, Expression> jsonPair()
    {
        // Keys are identifiers or strings, the latter decoded by stringValue, so {'a b': 1} has
        // the key a b.
        string key = input.LA(1) == STRING ? stringValue() : identifier();
        Match(input, 38, null);
        return new KeyValuePair<string, Expression>(key, expression());
    }

    // regexp : REGEXP ;
    public RegexpExpression regexp()
    {
        string text = ((Antlr.Runtime.IToken)Match(input, REGEXP, null)).Text;
        // The flags follow the last '/', so for /a\/b/gi the pattern is a\/b with its escape kept
        // and the flags are gi; with no flags the second part is empty.
        int end = text.LastIndexOf('/');
        return new RegexpExpression(text.Substring(1, end - 1), text.Substring(end + 1));
    }

    // boolean : 'true' | 'false' ;
    public ValueExpression boolean()
    {
        // The token is already known to be 'true' or 'false'; its text decides the value.
        return new ValueExpression(matchAnyText() == "true");
    }

    // matches the next token, whichever it is, and gives its text
    private string matchAnyText()
    {
        // Passing the current look-ahead type as the expected one makes Match accept whatever
        // token is next; callers check the type beforehand.
        return ((Antlr.Runtime.IToken)Match(input, input.LA(1), null)).Text;
    }

    // a STRING's value: without its quotes, escapes decoded
    private string stringValue()
    {
        string text = ((Antlr.Runtime.IToken)Match(input, STRING, null)).Text;
        System.Text.StringBuilder value = new System.Text.StringBuilder();
        // Starts after the opening quote and stops before the closing one.
        for (int i = 1; i < text.Length - 1; i++)
        {
            char c = text[i];
            if (c == Backslash)
            {
                // The lexer has checked every escape, so a character follows each backslash and a
                // u is followed by four hex digits.
                c = text[++i];
                // b, f, n, r and t map to their control characters; any other escaped character,
                // such as a quote, backslash or /, stands for itself, so 'it\'s' gives it's.
                if ("bfnrt".IndexOf(c) >= 0)
                    c = "\b\f\n\r\t"["bfnrt".IndexOf(c)];
                else if (c == 'u')
                {
                    // The four hex digits after u give the character code, and i then skips past
                    // them.
                    c = (char)System.Convert.ToInt32(text.Substring(i + 1, 4), 16);
                    i += 4;
                }
            }
            value.Append(c);
        }
        return value.ToString();
    }
}
