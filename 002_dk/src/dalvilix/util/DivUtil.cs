using System;

namespace dk.dalvilix.Util
{
	public static class DivUtil
	{
		/// <summary>
		/// The enum member named by value, or def when value names none.
		/// </summary>
		public static T EnumParse<T>(string value, T def, bool ignoreCase) where T : struct
		{
			T result;
			return Enum.TryParse(value, ignoreCase, out result) ? result : def;
		}

		/// <summary>
		/// Accepts both ',' and '.' as the decimal separator, whatever the current culture.
		/// </summary>
		public static float FloatParse(this string s)
		{
			return float.Parse(s.Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Major.Minor.Build of the program (the entry assembly), not of dk.dll.
		/// </summary>
		public static Version getAssembly3Version()
		{
			Version v = (System.Reflection.Assembly.GetEntryAssembly() ?? System.Reflection.Assembly.GetExecutingAssembly()).GetName().Version;
			return new Version(v.Major, v.Minor, Math.Max(0, v.Build));
		}
	}
}
