using System.Collections;
using dk.dalvilix.sentinel.Models.SentinelSchema.Runtime;

namespace dk.dalvilix.sentinel.Models.SentinelSchema
{
	/// <summary>
	/// A client tool of a project (&lt;Tool&gt;&lt;Name/&gt;&lt;/Tool&gt; under ClientExt/Tools).
	/// </summary>
	public class XToolType
	{
		public string Name { get; internal set; }

		/// <summary>
		/// A new tool named Name, for the tool panel. runtimeContext is the client's runtime
		/// context; the tool needs nothing from it.
		/// </summary>
		public RuntimeTool CreateTool(IDictionary runtimeContext)
		{
			return new RuntimeTool(Name);
		}
	}
}
