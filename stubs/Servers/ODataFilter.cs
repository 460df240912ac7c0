// Stand-in for the mobile app tables backend (not reachable here): the OData $filter subset the app's
// client sends — eq ne gt ge lt le, and or not, parentheses, member names, strings, numbers, booleans,
// null, datetime'...' and datetimeoffset'...' — evaluated against a row's JSON.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Servers
{
    public sealed class ODataFilter
    {
        private readonly Func<JsonObject, object> _evaluate;

        private ODataFilter(Func<JsonObject, object> evaluate)
        {
            _evaluate = evaluate;
        }

        public bool Matches(JsonObject row)
        {
            return _evaluate(row) is bool b && b;
        }

        /// <summary>Throws FormatException on text outside the subset.</summary>
        public static ODataFilter Parse(string text)
        {
            var parser = new Parser(Tokenize(text));
            var expression = parser.Or();
            parser.ExpectEnd();
            return new ODataFilter(expression);
        }

        #region Values

        /// <summary>A JSON value as null, string, decimal or bool.</summary>
        public static object ValueOf(JsonNode node)
        {
            if (node is not JsonValue value) return null;
            switch (value.GetValueKind())
            {
                case JsonValueKind.String: return value.GetValue<string>();
                case JsonValueKind.Number: return value.GetValue<decimal>();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }

        /// <summary>Orders two values of one kind; a date compares with a string holding a date. Null when they do not compare.</summary>
        public static int? Compare(object a, object b)
        {
            if (a == null || b == null) return a == null && b == null ? 0 : (int?)null;
            if (a is DateTimeOffset || b is DateTimeOffset)
            {
                var x = AsDate(a);
                var y = AsDate(b);
                return x.HasValue && y.HasValue ? x.Value.CompareTo(y.Value) : (int?)null;
            }
            if (a is string sa && b is string sb) return Math.Sign(string.CompareOrdinal(sa, sb));
            if (a is decimal da && b is decimal db) return da.CompareTo(db);
            if (a is bool ba && b is bool bb) return ba.CompareTo(bb);
            return null;
        }

        private static DateTimeOffset? AsDate(object value)
        {
            if (value is DateTimeOffset d) return d;
            if (value is string s && DateTimeOffset.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var parsed)) return parsed;
            return null;
        }

        private static object Comparison(string op, object left, object right)
        {
            var result = Compare(left, right);
            switch (op)
            {
                case "eq": return result == 0;
                case "ne": return result != 0;
                case "gt": return result > 0;
                case "ge": return result >= 0;
                case "lt": return result < 0;
                default: return result <= 0;
            }
        }

        #endregion Values

        #region Tokens

        private enum Kind { Name, Literal, Open, Close, End }

        private sealed class Token
        {
            public Kind Kind;
            public string Text;
            public object Value;
        }

        private static List<Token> Tokenize(string text)
        {
            var tokens = new List<Token>();
            var i = 0;
            while (i < text.Length)
            {
                var c = text[i];
                if (char.IsWhiteSpace(c)) { i++; continue; }
                if (c == '(') { tokens.Add(new Token { Kind = Kind.Open }); i++; continue; }
                if (c == ')') { tokens.Add(new Token { Kind = Kind.Close }); i++; continue; }
                if (c == '\'')
                {
                    tokens.Add(new Token { Kind = Kind.Literal, Value = ReadString(text, ref i) });
                    continue;
                }
                if (char.IsDigit(c) || (c == '-' && i + 1 < text.Length && char.IsDigit(text[i + 1])))
                {
                    var start = i++;
                    while (i < text.Length && (char.IsDigit(text[i]) || text[i] == '.' || text[i] == 'E' || text[i] == 'e'
                                               || ((text[i] == '+' || text[i] == '-') && (text[i - 1] == 'E' || text[i - 1] == 'e')))) i++;
                    var number = text.Substring(start, i - start);
                    if (i < text.Length && "mMdDfFlL".IndexOf(text[i]) >= 0) i++;
                    if (!decimal.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
                        throw new FormatException($"'{number}' is not a number.");
                    tokens.Add(new Token { Kind = Kind.Literal, Value = value });
                    continue;
                }
                if (char.IsLetter(c) || c == '_' || c == '$')
                {
                    var start = i;
                    while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_' || text[i] == '$' || text[i] == '.')) i++;
                    var word = text.Substring(start, i - start);
                    if (i < text.Length && text[i] == '\'')
                    {
                        tokens.Add(new Token { Kind = Kind.Literal, Value = TypedLiteral(word, ReadString(text, ref i)) });
                    }
                    else if (word == "true" || word == "false")
                    {
                        tokens.Add(new Token { Kind = Kind.Literal, Value = word == "true" });
                    }
                    else if (word == "null")
                    {
                        tokens.Add(new Token { Kind = Kind.Literal, Value = null });
                    }
                    else
                    {
                        tokens.Add(new Token { Kind = Kind.Name, Text = word });
                    }
                    continue;
                }
                throw new FormatException($"Unexpected '{c}' at {i} in the filter.");
            }
            tokens.Add(new Token { Kind = Kind.End });
            return tokens;
        }

        private static string ReadString(string text, ref int i)
        {
            var result = new StringBuilder();
            i++;
            while (true)
            {
                if (i >= text.Length) throw new FormatException("A string in the filter is not closed.");
                if (text[i] == '\'')
                {
                    if (i + 1 < text.Length && text[i + 1] == '\'') { result.Append('\''); i += 2; continue; }
                    i++;
                    return result.ToString();
                }
                result.Append(text[i++]);
            }
        }

        private static object TypedLiteral(string type, string text)
        {
            switch (type)
            {
                case "datetime":
                case "datetimeoffset":
                    if (DateTimeOffset.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var date)) return date;
                    throw new FormatException($"'{text}' is not a date.");
                case "guid":
                    return text;
            }
            throw new FormatException($"Literals of type '{type}' are not supported.");
        }

        #endregion Tokens

        #region Parser

        private sealed class Parser
        {
            private static readonly HashSet<string> ComparisonOperators = new HashSet<string> { "eq", "ne", "gt", "ge", "lt", "le" };

            private readonly List<Token> _tokens;
            private int _position;

            public Parser(List<Token> tokens)
            {
                _tokens = tokens;
            }

            private Token Current => _tokens[_position];

            private bool IsWord(string word) => Current.Kind == Kind.Name && Current.Text == word;

            public Func<JsonObject, object> Or()
            {
                var left = And();
                while (IsWord("or"))
                {
                    _position++;
                    var l = left;
                    var r = And();
                    left = row => Truth(l(row)) || Truth(r(row));
                }
                return left;
            }

            private Func<JsonObject, object> And()
            {
                var left = Unary();
                while (IsWord("and"))
                {
                    _position++;
                    var l = left;
                    var r = Unary();
                    left = row => Truth(l(row)) && Truth(r(row));
                }
                return left;
            }

            private Func<JsonObject, object> Unary()
            {
                if (IsWord("not"))
                {
                    _position++;
                    var operand = Unary();
                    return row => !Truth(operand(row));
                }
                var left = Primary();
                // Arithmetic operators such as add or mul are not read, where OData evaluates
                // them. A filter using one fails at ExpectEnd with a FormatException.
                if (Current.Kind == Kind.Name && ComparisonOperators.Contains(Current.Text))
                {
                    var op = Current.Text;
                    _position++;
                    var right = Primary();
                    return row => Comparison(op, left(row), right(row));
                }
                return left;
            }

            private Func<JsonObject, object> Primary()
            {
                var token = Current;
                _position++;
                switch (token.Kind)
                {
                    case Kind.Open:
                        var inner = Or();
                        if (Current.Kind != Kind.Close) throw new FormatException("A ')' is missing in the filter.");
                        _position++;
                        return inner;
                    case Kind.Literal:
                        var value = token.Value;
                        return row => value;
                    case Kind.Name when Current.Kind != Kind.Open:
                        var name = token.Text;
                        return row => ValueOf(row[name]);
                    case Kind.Name:
                        // Any name followed by '(' is a function call and is refused. The real
                        // backend supports OData functions such as startswith, substringof or
                        // year.
                        throw new FormatException($"The function '{token.Text}' is not supported.");
                }
                throw new FormatException("The filter ends too early or has a stray ')'.");
            }

            public void ExpectEnd()
            {
                if (Current.Kind != Kind.End) throw new FormatException("The filter has text after its end.");
            }

            private static bool Truth(object value)
            {
                return value is bool b && b;
            }
        }

        #endregion Parser
    }
}
