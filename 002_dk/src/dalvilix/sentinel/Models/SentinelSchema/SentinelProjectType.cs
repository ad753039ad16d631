using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using dk.dalvilix.Util;

namespace dk.dalvilix.sentinel.Models.SentinelSchema
{
	/// <summary>
	/// A project definition read from a &lt;SentinelProject&gt; element of a project list. Layout
	/// (ProjectDefinition/ProjectName and ProjectVisibleName are also read by the admin window's
	/// waiting lists; dates are XML dates):
	/// <code>
	/// &lt;SentinelProject&gt;
	///   &lt;ProjectDefinition&gt;&lt;ProjectName/&gt;&lt;ProjectVisibleName/&gt;&lt;ProjectDescription/&gt;&lt;ProjectStart/&gt;&lt;ProjectEnd/&gt;&lt;/ProjectDefinition&gt;
	///   &lt;SynchRules&gt;&lt;SynchRule&gt;&lt;S_Id/&gt;&lt;Description/&gt;&lt;/SynchRule&gt;…&lt;/SynchRules&gt;
	///   &lt;ClientExt&gt;&lt;Tools&gt;&lt;Tool&gt;&lt;Name/&gt;&lt;/Tool&gt;…&lt;/Tools&gt;&lt;/ClientExt&gt;
	/// &lt;/SentinelProject&gt;
	/// </code>
	/// A missing SynchRules, ClientExt or Tools element makes its Get() give null.
	/// </summary>
	public class SentinelProjectType
	{
		public string ProjectName { get; private set; }
		/// <summary>ProjectVisibleName, or ProjectName when that is missing or empty.</summary>
		public string ProjectNameToShow { get; private set; }
		public string ProjectDescription { get; private set; }
		public DateTime ProjectStart { get; private set; }
		public DateTime ProjectEnd { get; private set; }
		public SchemaPart<IEnumerable<SynchRuleType>> SynchRules { get; private set; }
		public SchemaPart<ClientExtType> ClientExt { get; private set; }

		/// <summary>
		/// ctx is the client's read context; the layout above needs nothing from it.
		/// </summary>
		public static SentinelProjectType Create(XmlElement sentinelProject, IDictionary ctx)
		{
			SentinelProjectType p = new SentinelProjectType();
			XmlNode def = sentinelProject["ProjectDefinition"];
			p.ProjectName = ComUtil.Value<string>(def, "ProjectName", null);
			p.ProjectNameToShow = ComUtil.Value(def, "ProjectVisibleName", p.ProjectName);
			p.ProjectDescription = ComUtil.Value<string>(def, "ProjectDescription", null);
			p.ProjectStart = ComUtil.Value(def, "ProjectStart", DateTime.MinValue);
			p.ProjectEnd = ComUtil.Value(def, "ProjectEnd", DateTime.MinValue);
			p.SynchRules = SchemaPart.List(sentinelProject["SynchRules"], "SynchRule", r => new SynchRuleType
				{ S_Id = ComUtil.Value(r, "S_Id", 0), Description = ComUtil.Value<string>(r, "Description", null) });
			XmlElement ext = sentinelProject["ClientExt"];
			p.ClientExt = new SchemaPart<ClientExtType>(() => ext == null ? null : new ClientExtType
				{ Tools = SchemaPart.List(ext["Tools"], "Tool", t => new XToolType { Name = ComUtil.Value<string>(t, "Name", null) }) });
			return p;
		}
	}

	/// <summary>A part of a project definition, read when first asked for.</summary>
	public class SchemaPart<T>
	{
		Lazy<T> value;
		internal SchemaPart(Func<T> read) { value = new Lazy<T>(read); }
		public T Get() { return value.Value; }
	}

	static class SchemaPart
	{
		/// <summary>The child elements named item of list, each read by read; null without list.</summary>
		internal static SchemaPart<IEnumerable<T>> List<T>(XmlElement list, string item, Func<XmlElement, T> read)
		{
			return new SchemaPart<IEnumerable<T>>(() => list == null ? null : list.ChildNodes.OfType<XmlElement>().Where(e => e.Name == item).Select(read).ToList());
		}
	}

	/// <summary>A synchronisation rule the practice accepts by enrolling in the project.</summary>
	public class SynchRuleType
	{
		public int S_Id { get; internal set; }
		public string Description { get; internal set; }
	}

	/// <summary>What the project adds to the client.</summary>
	public class ClientExtType
	{
		public SchemaPart<IEnumerable<XToolType>> Tools { get; internal set; }
	}
}
