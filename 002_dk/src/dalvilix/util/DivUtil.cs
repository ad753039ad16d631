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
	}
}
