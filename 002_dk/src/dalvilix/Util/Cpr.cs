using System;
using System.Linq;

namespace dk.dalvilix.Util
{
	/// <summary>
	/// Danish CPR numbers: DDMMYY-SSSS. The first serial digit gives the century, the last one the
	/// sex (odd: man, even: woman).
	/// </summary>
	public static class Cpr
	{
		public enum Koen { Ukendt = 0, Mand = 1, Kvinde = 2 }

		/// <summary>
		/// The number without '-' and blanks.
		/// </summary>
		public static string normalizeCPR(this string cpr)
		{
			return cpr == null ? null : new string(cpr.Where(c => c != '-' && !char.IsWhiteSpace(c)).ToArray());
		}

		/// <summary>
		/// Normalises cpr and, when it is ten digits holding a valid date (and, with modulus11, passes
		/// the modulus 11 check), sets birth and sex; otherwise they are left as they are.
		/// </summary>
		public static void decodecpr(ref string cpr, ref DateTime birth, ref Koen sex, bool modulus11)
		{
			cpr = normalizeCPR(cpr);
			if(cpr == null || cpr.Length != 10 || !cpr.All(char.IsDigit)) return;
			int[] d = cpr.Select(c => c - '0').ToArray();
			if(modulus11 && new[] { 4, 3, 2, 7, 6, 5, 4, 3, 2, 1 }.Select((w, i) => w * d[i]).Sum() % 11 != 0) return;
			int yy = d[4] * 10 + d[5];
			int century = d[6] <= 3 ? 1900 : (d[6] == 4 || d[6] == 9) ? (yy <= 36 ? 2000 : 1900) : (yy <= 57 ? 2000 : 1800);
			DateTime date;
			if(!DateTime.TryParseExact(cpr.Substring(0, 4) + (century + yy), "ddMMyyyy", null, System.Globalization.DateTimeStyles.None, out date)) return;
			birth = date;
			sex = d[9] % 2 == 1 ? Koen.Mand : Koen.Kvinde;
		}
	}
}
