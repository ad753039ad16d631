using System;

namespace dk.welvelio.Communication
{
	/// <summary>
	/// Passed by value with every server call. Carries the client's callback (a MarshalByRefObject,
	/// so it travels as an ObjRef), a unique id made at construction and the client identifier.
	/// The server answers through reply, which forwards to the callback.
	/// </summary>
	[Serializable]
	public class AsyncReply : IAsyncReply
	{
		IAsyncReply asyncReply;
		string uniqueId = Guid.NewGuid().ToString();
		string senderIdentifier;

		public AsyncReply(IAsyncReply reply) { asyncReply = reply; }

		public string getUniqueId() { return uniqueId; }
		public void setUniqueId(string id) { uniqueId = id; }
		public void setAsyncReply(IAsyncReply reply) { asyncReply = reply; }
		public void setSenderIdentifier(string clientIdentifier) { senderIdentifier = clientIdentifier; }
		public string getSenderIdentifier() { return senderIdentifier; }

		public int reply(string xml) { return asyncReply.reply(xml); }
	}
}
