using System;
using System.Xml;
using global::dk.dalvilix.Util;

namespace SentinelLib.Messages
{
	/// <summary>
	/// A practice's options, from the hentydernroptioner reply. Each property is read from the
	/// reply root's child of the same name in lower case (&lt;ydernr&gt;, &lt;benyttersentinel&gt;,
	/// &lt;reduceretdatasidstaendret&gt;, … &lt;praksissamtykke&gt;); a missing or empty element
	/// leaves it null. Values are XML values (true/false, dates, numbers).
	/// </summary>
	public class YdernrOptioner
	{
		public string Ydernr { get; private set; }
		public bool? BenytterSentinel { get; private set; }
		public bool? ReduceretData { get; private set; }
		public DateTime? ReduceretDataSidstAendret { get; private set; }
		public string ReduceretDataSidstAendretAf { get; private set; }
		public DateTime? LokalDatabaseSidstSlettet { get; private set; }
		public string LokalDatabaseSidstSlettetAf { get; private set; }
		public bool? LokalDatabaseSidstSlettetUdfoert { get; private set; }
		public bool? LokalDatabaseSidstSlettetIgang { get; private set; }
		public bool? LokalDatabaseSidstSlettetFejl { get; private set; }
		public double? LokalDatabaseSidstSlettetProgress { get; private set; }
		public bool? PraksisSamtykke { get; private set; }

		public void Read(XmlElement reply)
		{
			Ydernr = ComUtil.Value<string>(reply, "ydernr", null);
			BenytterSentinel = ComUtil.Value<bool?>(reply, "benyttersentinel", null);
			ReduceretData = ComUtil.Value<bool?>(reply, "reduceretdata", null);
			ReduceretDataSidstAendret = ComUtil.Value<DateTime?>(reply, "reduceretdatasidstaendret", null);
			ReduceretDataSidstAendretAf = ComUtil.Value<string>(reply, "reduceretdatasidstaendretaf", null);
			LokalDatabaseSidstSlettet = ComUtil.Value<DateTime?>(reply, "lokaldatabasesidstslettet", null);
			LokalDatabaseSidstSlettetAf = ComUtil.Value<string>(reply, "lokaldatabasesidstslettetaf", null);
			LokalDatabaseSidstSlettetUdfoert = ComUtil.Value<bool?>(reply, "lokaldatabasesidstslettetudfoert", null);
			LokalDatabaseSidstSlettetIgang = ComUtil.Value<bool?>(reply, "lokaldatabasesidstslettetigang", null);
			LokalDatabaseSidstSlettetFejl = ComUtil.Value<bool?>(reply, "lokaldatabasesidstslettetfejl", null);
			LokalDatabaseSidstSlettetProgress = ComUtil.Value<double?>(reply, "lokaldatabasesidstslettetprogress", null);
			PraksisSamtykke = ComUtil.Value<bool?>(reply, "praksissamtykke", null);
		}
	}
}
