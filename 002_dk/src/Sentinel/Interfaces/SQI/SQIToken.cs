using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using dk.dalvilix.Util;

namespace Sentinel.Interfaces.SQI
{
	/// <summary>
	/// A query or command token of the journal interface, as text <c>Name</c> or
	/// <c>Name?key=value&amp;key=value</c>: the name is letters, digits and '_'; keys and values are
	/// percent-escaped (Uri.EscapeDataString) and keys are matched without regard to case.
	/// </summary>
	public class SQIToken
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		public string TokenName { get; private set; }

		/// <exception cref="FormatException">name is not a token name</exception>
		public SQIToken(string name)
		{
			if (name == null || !Regex.IsMatch(name, @"^\w+$"))
				throw new FormatException("Ugyldigt SQI-navn: " + name);
			TokenName = name;
		}

		SQIToken() { }

		/// <summary>Null, empty or blank text is a token with no name and no parameters.</summary>
		/// <exception cref="FormatException">other text that is no token</exception>
		public static SQIToken Parse(string text)
		{
			text = (text ?? "").Trim();
			if (text == "")
				return new SQIToken();
			int q = text.IndexOf('?');
			SQIToken t = new SQIToken(q < 0 ? text : text.Substring(0, q));
			if (q >= 0)
				foreach (string p in text.Substring(q + 1).Split('&'))
				{
					int eq = p.IndexOf('=');
					if (eq <= 0)
						throw new FormatException("Ugyldig SQI-parameter: " + p);
					t.parameters[Uri.UnescapeDataString(p.Substring(0, eq))] = Uri.UnescapeDataString(p.Substring(eq + 1));
				}
			return t;
		}

		/// <summary>The parameter's value as T (see ComUtil); def when it is missing, empty or unreadable.</summary>
		public T ParamValue<T>(string name, T def)
		{
			string v;
			return parameters.TryGetValue(name, out v) ? ComUtil.Parse(v, def) : def;
		}
	}
}
