using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml;

namespace dk.dalvilix.Job
{
	/// <summary>
	/// Request/response over a post that answers later. MakeRequest tags the request's root element
	/// with the attribute requestid (a number unique in this process; the root name is unchanged),
	/// posts it and keeps its result pending. The server copies the attribute unchanged onto the
	/// root of its reply; HandleResponse settles the pending request with the whole reply document.
	/// A failed post fails the request.
	/// </summary>
	public class XmlRequestResponse
	{
		public const string RequestIdAttribute = "requestid";

		class Pending
		{
			public object Context;
			public AsyncRes<XmlDocument> Result;
		}

		readonly Func<XmlDocument, IAsyncRes<int>> post;
		readonly Dictionary<string, Pending> pending = new Dictionary<string, Pending>();
		long lastId;

		public XmlRequestResponse(Func<XmlDocument, IAsyncRes<int>> post)
		{
			this.post = post;
		}

		public IAsyncRes<XmlDocument> MakeRequest(XmlDocument request, object context)
		{
			string id = Interlocked.Increment(ref lastId).ToString();
			request.DocumentElement.SetAttribute(RequestIdAttribute, id);
			Pending p = new Pending { Context = context, Result = new AsyncRes<XmlDocument>() };
			lock(pending) pending[id] = p;
			post(request).OnError((s, e) => Settle(id, null, e));
			return p.Result;
		}

		/// <summary>
		/// True when the reply carries a request id, i.e. it is a reply and not a message; a reply to
		/// a request no longer pending (cancelled) is dropped.
		/// </summary>
		public bool HandleResponse(XmlDocument reply)
		{
			string id = reply.DocumentElement == null ? "" : reply.DocumentElement.GetAttribute(RequestIdAttribute);
			if(id.Length == 0) return false;
			Settle(id, reply, null);
			return true;
		}

		/// <summary>
		/// Ends every pending request made with this context: with an error, they fail with it; with
		/// none, they are dropped and none of their callbacks runs (a later reply is dropped too).
		/// </summary>
		public void CancelAllRequests(object context, Exception error)
		{
			List<string> ids;
			lock(pending)
			{
				ids = pending.Where(kv => Equals(kv.Value.Context, context)).Select(kv => kv.Key).ToList();
				if(error == null) { ids.ForEach(id => pending.Remove(id)); return; }
			}
			foreach(string id in ids) Settle(id, null, error);
		}

		void Settle(string id, XmlDocument reply, Exception error)
		{
			Pending p;
			lock(pending)
			{
				if(!pending.TryGetValue(id, out p)) return;
				pending.Remove(id);
			}
			p.Result.SetResult(reply, error);
		}
	}
}
