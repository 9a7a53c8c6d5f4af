/*
 * Evaluates an inspector-set formula string against named values with a small recursive-descent
 * parser that is built fresh for each call, so no state carries from one evaluation to the next.
 * Each precedence level calls the next tighter one: Comparison, then Additive, then Term, then
 * Unary, then Primary. Primary goes back to Comparison for parentheses and function arguments. All
 * levels share one cursor, pos, into the text. Every parse or argument error is raised as a
 * FormatException that quotes the whole formula and the position where reading stopped.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Mimenia.SDK
{
    /// <summary>
    /// A formula set in the inspector, e.g. "min(9, 2 + L * 0.25)", evaluated with named arguments.
    /// Numbers, + - * / % ^, parentheses, unary minus, comparisons (1 or 0) and the functions
    /// min, max, abs, floor, ceil, round, sqrt, pow, clamp, log, exp, sign.
    /// </summary>
    [Serializable]
    public class Expression
    {
        /// <summary>
        /// A named value for one evaluation. Names are matched exactly and case-sensitively, and
        /// when two args share a name the first one in the array wins.
        /// </summary>
        public struct Arg
        {
            public string Name;
            public double Value;

            public Arg(string _name, double _value)
            {
                Name = _name;
                Value = _value;
            }
        }

        /// <summary>
        /// Formula text as stored by Unity serialization, which is also what ToString returns. It
        /// may be null when built through the string constructor, and Evaluate treats that like an
        /// empty formula.
        /// </summary>
        [SerializeField]
        private string expression;

        public Expression() : this(string.Empty) { }

        public Expression(string _expression)
        {
            expression = _expression;
        }

        /// <summary>
        /// An empty formula gives 0.
        /// </summary>
        public double Evaluate(params Arg[] _args)
        {
            // A formula of only spaces also gives 0, so it never reaches the parser.
            if (string.IsNullOrWhiteSpace(expression))
                return 0;
            return new Parser(expression, _args).Run();
        }

        public int EvaluateToInt(params Arg[] _args)
        {
            // The cast truncates toward zero: 2.9 gives 2 and -2.9 gives -2.
            return (int)Evaluate(_args);
        }

        public override string ToString()
        {
            return expression;
        }

        private class Parser
        {
            readonly string text;
            readonly Arg[] args;
            /// <summary>
            /// Index of the next unread character. Every parsing method advances it past what it
            /// consumed, and Error reports it.
            /// </summary>
            int pos;

            public Parser(string _text, Arg[] _args)
            {
                text = _text;
                // Passing a null array is the same as passing no arguments, so Variable can always
                // iterate.
                args = _args ?? new Arg[0];
            }

            public double Run()
            {
                double value = Comparison();
                Skip();
                // Anything left after a complete expression is an error. For example, "2 3" reads
                // 2, then stops at index 2 and throws "unexpected '3'".
                if (pos < text.Length)
                    throw Error("unexpected '" + text[pos] + "'");
                return value;
            }

            double Comparison()
            {
                double left = Additive();
                Skip();
                // Two-character operators are tried before "<" and ">", so "<=" is not read as "<"
                // followed by a stray "=". Only one comparison is read per level, so "1 < 2 < 3"
                // leaves "< 3" unread and throws, unless the first part is parenthesised.
                foreach (var op in new[] { "<=", ">=", "==", "!=", "<", ">" })
                {
                    if (string.CompareOrdinal(text, pos, op, 0, op.Length) != 0)
                        continue;
                    pos += op.Length;
                    double right = Additive();
                    switch (op)
                    {
                        case "<=": return left <= right ? 1 : 0;
                        case ">=": return left >= right ? 1 : 0;
                        // Exact double equality, so "0.1 + 0.2 == 0.3" gives 0.
                        case "==": return left == right ? 1 : 0;
                        case "!=": return left != right ? 1 : 0;
                        case "<": return left < right ? 1 : 0;
                        default: return left > right ? 1 : 0;
                    }
                }
                return left;
            }

            double Additive()
            {
                double value = Term();
                while (true)
                {
                    // Left-associative: 10 - 4 - 3 reads as (10 - 4) - 3, which is 3.
                    if (Accept('+')) value += Term();
                    else if (Accept('-')) value -= Term();
                    else return value;
                }
            }

            double Term()
            {
                double value = Unary();
                while (true)
                {
                    if (Accept('*')) value *= Unary();
                    else if (Accept('/')) value /= Unary();
                    else if (Accept('%')) value %= Unary();
                    else return value;
                }
            }

            double Unary()
            {
                // Operators such as "2 * -3" and "--2" work because Term and Unary both call back
                // into Unary.
                if (Accept('-')) return -Unary();
                if (Accept('+')) return Unary();
                double value = Primary();
                // Right-associative: 2^3^2 is 2^9; -2^2 is -(2^2).
                if (Accept('^')) value = Math.Pow(value, Unary());
                return value;
            }

            double Primary()
            {
                Skip();
                if (Accept('('))
                {
                    // The inner level is Comparison, so comparisons may appear inside parentheses,
                    // for example "(L > 3) * 2".
                    double value = Comparison();
                    Expect(')');
                    return value;
                }
                // A number is any run of digits and dots, with an optional exponent. Text such as
                // "1.2.3" or "2e" is still cut out and then rejected by double.Parse with its own
                // FormatException, which carries no position. The invariant culture makes '.' the
                // decimal point on every device locale.
                if (pos < text.Length && (char.IsDigit(text[pos]) || text[pos] == '.'))
                {
                    int start = pos;
                    while (pos < text.Length && (char.IsDigit(text[pos]) || text[pos] == '.'))
                        pos++;
                    if (pos < text.Length && (text[pos] == 'e' || text[pos] == 'E'))
                    {
                        pos++;
                        if (pos < text.Length && (text[pos] == '+' || text[pos] == '-')) pos++;
                        while (pos < text.Length && char.IsDigit(text[pos])) pos++;
                    }
                    return double.Parse(text.Substring(start, pos - start), NumberStyles.Float, CultureInfo.InvariantCulture);
                }
                // A name starts with a letter or underscore and goes on with letters, digits and
                // underscores. Because Accept skips whitespace, "min (1, 2)" is still read as a
                // call.
                if (pos < text.Length && (char.IsLetter(text[pos]) || text[pos] == '_'))
                {
                    int start = pos;
                    while (pos < text.Length && (char.IsLetterOrDigit(text[pos]) || text[pos] == '_'))
                        pos++;
                    string name = text.Substring(start, pos - start);
                    if (Accept('('))
                        return Call(name, Arguments());
                    return Variable(name);
                }
                throw Error(pos < text.Length ? "unexpected '" + text[pos] + "'" : "unexpected end");
            }

            List<double> Arguments()
            {
                var list = new List<double>();
                // "f()" gives an empty list, which Need then rejects for every known function.
                if (Accept(')'))
                    return list;
                do list.Add(Comparison());
                while (Accept(','));
                Expect(')');
                return list;
            }

            double Variable(string _name)
            {
                // Arguments are searched before the constants, so an argument named "e" or "pi"
                // hides the constant. Case matters, so "PI" is an unknown argument.
                foreach (var arg in args)
                    if (arg.Name == _name)
                        return arg.Value;
                switch (_name)
                {
                    case "pi": return Math.PI;
                    case "e": return Math.E;
                }
                throw Error("unknown argument " + _name);
            }

            double Call(string _name, List<double> _a)
            {
                switch (_name)
                {
                    // min and max take one or more values, for example min(9, 2 + 4 * 0.25) is 3.
                    case "min": Need(_name, _a, 1, int.MaxValue); { double m = _a[0]; foreach (var v in _a) m = Math.Min(m, v); return m; }
                    case "max": Need(_name, _a, 1, int.MaxValue); { double m = _a[0]; foreach (var v in _a) m = Math.Max(m, v); return m; }
                    case "abs": Need(_name, _a, 1, 1); return Math.Abs(_a[0]);
                    case "floor": Need(_name, _a, 1, 1); return Math.Floor(_a[0]);
                    case "ceil": Need(_name, _a, 1, 1); return Math.Ceiling(_a[0]);
                    // Halves round away from zero: round(2.5) is 3 and round(-2.5) is -3, where
                    // the default .NET rounding would give 2 and -2.
                    case "round": Need(_name, _a, 1, 1); return Math.Round(_a[0], MidpointRounding.AwayFromZero);
                    case "sqrt": Need(_name, _a, 1, 1); return Math.Sqrt(_a[0]);
                    case "pow": Need(_name, _a, 2, 2); return Math.Pow(_a[0], _a[1]);
                    // The order is clamp(value, low, high): clamp(5, 0, 3) is 3. When low is
                    // greater than high, the result is low.
                    case "clamp": Need(_name, _a, 3, 3); return Math.Max(_a[1], Math.Min(_a[2], _a[0]));
                    // With two arguments the second is the base: log(8, 2) is 3. With one argument
                    // it is the natural logarithm.
                    case "log": Need(_name, _a, 1, 2); return _a.Count == 1 ? Math.Log(_a[0]) : Math.Log(_a[0], _a[1]);
                    case "exp": Need(_name, _a, 1, 1); return Math.Exp(_a[0]);
                    // Math.Sign returns -1, 0 or 1, and throws ArithmeticException for NaN, for
                    // example sign(0/0).
                    case "sign": Need(_name, _a, 1, 1); return Math.Sign(_a[0]);
                }
                throw Error("unknown function " + _name);
            }

            void Need(string _name, List<double> _a, int _min, int _max)
            {
                // Messages read "clamp takes 3 arguments", "log takes 1..2 arguments" or "min
                // takes 1..n arguments".
                if (_a.Count < _min || _a.Count > _max)
                    throw Error(_name + " takes " + (_min == _max ? _min.ToString() : _min + ".." + (_max == int.MaxValue ? "n" : _max.ToString())) + " arguments");
            }

            void Skip()
            {
                while (pos < text.Length && char.IsWhiteSpace(text[pos]))
                    pos++;
            }

            /// <summary>
            /// Skips whitespace first, so spaces are allowed between any two tokens but never
            /// inside a number or a name.
            /// </summary>
            bool Accept(char _c)
            {
                Skip();
                if (pos < text.Length && text[pos] == _c)
                {
                    pos++;
                    return true;
                }
                return false;
            }

            void Expect(char _c)
            {
                if (!Accept(_c))
                    throw Error("'" + _c + "' expected");
            }

            /// <summary>
            /// Returns the exception rather than throwing it, so callers write "throw Error(...)"
            /// and the compiler sees that the path ends.
            /// </summary>
            FormatException Error(string _message)
            {
                return new FormatException("Expression \"" + text + "\": " + _message + " at " + pos);
            }
        }
    }

    /// <summary>
    /// Names an argument that an Expression field is evaluated with, its default (for previews) and meaning.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class ExpressionArgumentAttribute : Attribute
    {
        public ExpressionArgumentAttribute(string _name, double _default, string _description)
        {
        }
    }
}
