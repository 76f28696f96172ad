/*
 * Parses a formula string once into a tree of closures and runs that tree against argument values
 * gathered at each call. Evaluate merges the saved arguments and the given lists into one
 * dictionary, asks Compile for the closure, and passes in a lookup that reads that dictionary.
 * Compile keeps the closure until Formula changes, so editing Formula at run time causes a new
 * parse on the next Evaluate. The Parser turns each grammar rule into a function of the lookup, so
 * names are resolved only when the formula runs, never at parse time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Mimenia.SDK
{
	// A balance formula over named arguments: numbers, + - * /, ^ (power, right to left), parentheses and the
	// functions min, max, abs, floor, ceil, round, sqrt and pow. Names are case-sensitive ("l" and "L" differ).
	// The saved arguments come first and the lists given to Evaluate follow in order; a name given again takes
	// the later value. An unknown name counts as 0 and is reported once.
	[Serializable]
	public class Expression
	{
		[Serializable]
		public class Arg
		{
			public string Name;
			public double Value;

			public Arg()
			{
			}

			public Arg(string _name, double _value)
			{
				Name = _name;
				Value = _value;
			}
		}

		public string Formula;
		[SerializeField]
		private List<Arg> arguments = new List<Arg>();

		/// <summary>
		/// The parsed formula, or null when Formula is blank or failed to parse; compiledFormula
		/// records the text it was built from.
		/// </summary>
		[NonSerialized]
		private Func<Func<string, double>, double> compiled;
		[NonSerialized]
		private string compiledFormula;
		/// <summary>
		/// Names already logged as missing. The set lives for the whole instance and is not cleared
		/// when Formula changes, so each name is logged at most once.
		/// </summary>
		[NonSerialized]
		private HashSet<string> reported;

		public Expression()
		{
		}

		public Expression(string _formula)
		{
			Formula = _formula;
		}

		public IList<Arg> SavedArguments
		{
			get { return arguments; }
		}

		public bool IsDefined()
		{
			return !string.IsNullOrWhiteSpace(Formula);
		}

		public float Evaluate(params Arg[] _arguments)
		{
			return Evaluate(new IList<Arg>[] { _arguments });
		}

		public float Evaluate(params IList<Arg>[] _argumentLists)
		{
			var values = new Dictionary<string, double>();
			// Saved arguments go in first so every later list overrides them: a saved l = 1 and a
			// given l = 5 make the formula see 5.
			Collect(values, arguments);
			if (_argumentLists != null)
				foreach (var list in _argumentLists)
					Collect(values, list);

			var formula = Compile();
			// A blank or unparseable formula evaluates to 0 without ever calling the lookup.
			if (formula == null)
				return 0f;
			// The result is narrowed from double to float here. A division by zero gives infinity
			// or NaN, as double arithmetic does, rather than an exception.
			return (float)formula(_name =>
			{
				double value;
				if (values.TryGetValue(_name, out value))
					return value;
				// HashSet.Add returns false for a name already present, which keeps the log to one
				// entry per name.
				if ((reported ?? (reported = new HashSet<string>())).Add(_name))
					Debug.LogError("Expression \"" + Formula + "\": no value for argument " + _name);
				return 0;
			});
		}

		public int EvaluateToInt(params Arg[] _arguments)
		{
			// Rounds half away from zero: 2.5 gives 3 and -2.5 gives -3, where the default
			// banker's rounding would give 2 and -2.
			return (int)Math.Round(Evaluate(_arguments), MidpointRounding.AwayFromZero);
		}

		public override string ToString()
		{
			return Formula;
		}

		private static void Collect(Dictionary<string, double> _values, IList<Arg> _list)
		{
			if (_list == null)
				return;
			foreach (var arg in _list)
				if (arg != null && arg.Name != null)
					_values[arg.Name] = arg.Value;
		}

		private Func<Func<string, double>, double> Compile()
		{
			// Comparing strings catches any edit to Formula. Both fields start null, so a Formula
			// left null is never parsed and yields null at once.
			if (compiledFormula == Formula)
				return compiled;
			// The text is recorded before parsing, so a formula that fails is not parsed again,
			// and its error is logged once until Formula changes.
			compiledFormula = Formula;
			compiled = null;
			if (!IsDefined())
				return null;
			try
			{
				compiled = new Parser(Formula).Parse();
			}
			catch (FormatException e)
			{
				Debug.LogError("Expression \"" + Formula + "\": " + e.Message);
			}
			return compiled;
		}

		// Recursive descent: sum := product (+|- product)*, product := unary (*|/ unary)*,
		// unary := -unary | power, power := atom (^ unary)?, atom := number | name | name(args) | (sum).
		private class Parser
		{
			private readonly string text;
			private int pos;

			public Parser(string _text)
			{
				text = _text;
			}

			public Func<Func<string, double>, double> Parse()
			{
				// Anything left over after a full sum is an error: "2 3" parses 2, then fails with
				// "unexpected '3' at 2".
				var result = Sum();
				Skip();
				if (pos < text.Length)
					throw Error("unexpected '" + text[pos] + "'");
				return result;
			}

			private Func<Func<string, double>, double> Sum()
			{
				var left = Product();
				while (true)
				{
					// The left side is copied to a local each round, because a lambda that
					// captured left itself would see its own reassignment and call itself forever.
					// The loop makes operators left-associative: 10 - 3 - 2 is (10 - 3) - 2 = 5.
					var a = left;
					if (Take('+'))
					{
						var b = Product();
						left = v => a(v) + b(v);
					}
					else if (Take('-'))
					{
						var b = Product();
						left = v => a(v) - b(v);
					}
					else
						return left;
				}
			}

			private Func<Func<string, double>, double> Product()
			{
				var left = Unary();
				while (true)
				{
					var a = left;
					if (Take('*'))
					{
						var b = Unary();
						left = v => a(v) * b(v);
					}
					else if (Take('/'))
					{
						var b = Unary();
						left = v => a(v) / b(v);
					}
					else
						return left;
				}
			}

			private Func<Func<string, double>, double> Unary()
			{
				// Minus binds more loosely than ^ because it applies to a whole Unary: -2^2 is
				// -(2^2) = -4.
				if (Take('-'))
				{
					var a = Unary();
					return v => -a(v);
				}
				if (Take('+'))
					return Unary();
				var left = Atom();
				if (!Take('^'))
					return left;
				// The exponent is parsed as Unary, which makes ^ right-associative and allows a
				// sign: 2^3^2 is 2^9 = 512, and 2^-1 is 0.5.
				var right = Unary();
				return v => Math.Pow(left(v), right(v));
			}

			private Func<Func<string, double>, double> Atom()
			{
				Skip();
				if (Take('('))
				{
					var inner = Sum();
					Expect(')');
					return inner;
				}
				// Only digits and dots are read, and with the invariant culture, so '.' is always
				// the decimal point. "1.2.3" fails TryParse, and "1e3" stops at 'e', which is then
				// rejected.
				if (pos < text.Length && (char.IsDigit(text[pos]) || text[pos] == '.'))
				{
					int start = pos;
					while (pos < text.Length && (char.IsDigit(text[pos]) || text[pos] == '.'))
						pos++;
					double number;
					if (!double.TryParse(text.Substring(start, pos - start), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
						throw Error("bad number " + text.Substring(start, pos - start));
					return v => number;
				}
				if (pos < text.Length && (char.IsLetter(text[pos]) || text[pos] == '_'))
				{
					int start = pos;
					while (pos < text.Length && (char.IsLetterOrDigit(text[pos]) || text[pos] == '_'))
						pos++;
					string name = text.Substring(start, pos - start);
					// A name not followed by '(' is a variable, read through the lookup at run
					// time. Whitespace may sit between a function name and its '(' because Take
					// skips it.
					if (!Take('('))
						return v => v(name);
					var args = new List<Func<Func<string, double>, double>>();
					if (!Take(')'))
					{
						// Each argument is a full sum, so min(a + 1, b * 2) works. An empty ()
						// leaves args empty, and Function then rejects the call.
						do
							args.Add(Sum());
						while (Take(','));
						Expect(')');
					}
					return Function(name, args.ToArray());
				}
				throw Error(pos < text.Length ? "unexpected '" + text[pos] + "'" : "unexpected end");
			}

			private Func<Func<string, double>, double> Function(string _name, Func<Func<string, double>, double>[] _args)
			{
				Func<double[], double> f;
				// count is the exact number of arguments the function needs, or -1 for min and
				// max, which take one or more.
				int count = 1;
				switch (_name)
				{
					case "min": f = a => { double r = a[0]; foreach (var x in a) r = Math.Min(r, x); return r; }; count = -1; break;
					case "max": f = a => { double r = a[0]; foreach (var x in a) r = Math.Max(r, x); return r; }; count = -1; break;
					case "abs": f = a => Math.Abs(a[0]); break;
					case "floor": f = a => Math.Floor(a[0]); break;
					case "ceil": f = a => Math.Ceiling(a[0]); break;
					case "round": f = a => Math.Round(a[0], MidpointRounding.AwayFromZero); break;
					case "sqrt": f = a => Math.Sqrt(a[0]); break;
					case "pow": f = a => Math.Pow(a[0], a[1]); count = 2; break;
					default: throw Error("unknown function " + _name);
				}
				if (count < 0 ? _args.Length == 0 : _args.Length != count)
					throw Error("wrong number of arguments for " + _name);
				// Arguments are evaluated into a fresh array on every call, so the closure keeps
				// no state between runs.
				return v =>
				{
					var values = new double[_args.Length];
					for (int i = 0; i < values.Length; i++)
						values[i] = _args[i](v);
					return f(values);
				};
			}

			private void Skip()
			{
				while (pos < text.Length && char.IsWhiteSpace(text[pos]))
					pos++;
			}

			private bool Take(char _c)
			{
				Skip();
				if (pos < text.Length && text[pos] == _c)
				{
					pos++;
					return true;
				}
				return false;
			}

			private void Expect(char _c)
			{
				if (!Take(_c))
					throw Error("'" + _c + "' expected");
			}

			private FormatException Error(string _message)
			{
				return new FormatException(_message + " at " + pos);
			}
		}
	}

	// Documents an argument a formula field may use, with a sample value, for the editor.
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class ExpressionArgumentAttribute : Attribute
	{
		public readonly string Name;
		public readonly double Sample;
		public readonly string Description;

		public ExpressionArgumentAttribute(string _name, double _sample, string _description)
		{
			Name = _name;
			Sample = _sample;
			Description = _description;
		}
	}
}
