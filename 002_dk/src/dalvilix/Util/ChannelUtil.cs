using System.Collections;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using System.Runtime.Serialization.Formatters;

namespace dk.dalvilix.Util
{
	public static class ChannelUtil
	{
		/// <summary>
		/// An HttpChannel listening on port (bound to bindTo when given) with SOAP formatters; the
		/// server side accepts any type (TypeFilterLevel.Full), as calls carry the client's reply proxy.
		/// Unless useMachineName, object references name the channel's IP address.
		/// </summary>
		public static HttpChannel createHttpSoapChannel(string name, int port, string bindTo, bool useMachineName, IDictionary extraProperties)
		{
			Hashtable props = new Hashtable { { "port", port }, { "useIpAddress", !useMachineName } };
			if(name != null) props["name"] = name;
			if(bindTo != null) props["bindTo"] = bindTo;
			if(extraProperties != null) foreach(DictionaryEntry e in extraProperties) props[e.Key] = e.Value;
			return new HttpChannel(props, new SoapClientFormatterSinkProvider(), new SoapServerFormatterSinkProvider { TypeFilterLevel = TypeFilterLevel.Full });
		}
	}
}
