// Parses the JavaScript file named by the argument (standard input when there is none)
// and prints its tree as JSON; syntax errors go to standard error and give exit code 1.
using System;
using System.IO;
using JavaScript;
using Newtonsoft.Json;

string text = args.Length > 0 ? File.ReadAllText(args[0]) : Console.In.ReadToEnd();
var tokens = new Antlr.Runtime.CommonTokenStream(new JavaScriptLexer(new Antlr.Runtime.ANTLRStringStream(text)));
var parser = new JavaScriptParser(tokens);
var tree = parser.program();
var settings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Objects, Formatting = Formatting.Indented };
Console.WriteLine(JsonConvert.SerializeObject(tree, settings));
return parser.NumberOfSyntaxErrors > 0 ? 1 : 0;
