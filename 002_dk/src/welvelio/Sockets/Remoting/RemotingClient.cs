using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Runtime.Serialization;
using dk.welvelio.Sockets.Remoting.Tlgs;

namespace dk.welvelio.Sockets.Remoting
{
	/// <summary>
	/// Reaches objects a RemotingServer publishes. A call travels as a telegram { object name, method, arguments }
	/// and comes back as { return value, exception }; Binder binds the types of the answers.
	/// </summary>
	public class RemotingClient : BaseTlgClient, IDisposable
	{
		public SerializationBinder Binder { get; set; }

		public RemotingClient(IPEndPoint remote, IClientService service) : base(remote, service)
		{
			Binder = new RemotingBaseSeializationBinder();
		}

		/// <summary>
		/// Opens the connection; if the server cannot be reached yet, the first call connects.
		/// </summary>
		public void Start()
		{
			lock(this)
			{
				try { Connect(10000); }
				catch (Exception) { }
			}
		}

		/// <summary>
		/// A proxy of type for the object published as name; each call waits at most timeoutMs. With connectNow
		/// the connection is opened here, else at the first call.
		/// </summary>
		public object GetObject(Type type, string name, int timeoutMs, bool connectNow)
		{
			if (connectNow) lock(this) Connect(timeoutMs);
			return new CallProxy(type, this, name, timeoutMs).GetTransparentProxy();
		}

		public void Dispose()
		{
			lock(this) Disconnect();
			service.Closed(this);
		}

		class CallProxy : RealProxy
		{
			readonly RemotingClient client;
			readonly string name;
			readonly int timeoutMs;

			public CallProxy(Type type, RemotingClient client, string name, int timeoutMs) : base(type)
			{
				this.client = client;
				this.name = name;
				this.timeoutMs = timeoutMs;
			}

			public override IMessage Invoke(IMessage msg)
			{
				IMethodCallMessage call = (IMethodCallMessage)msg;
				try
				{
					object[] answer = (object[])client.Exchange(Tlg.Of(new object[] { name, call.MethodBase, call.Args }), timeoutMs).Value(client.Binder);
					if (answer[1] != null) return new ReturnMessage((Exception)answer[1], call);
					return new ReturnMessage(answer[0], null, 0, call.LogicalCallContext, call);
				}
				catch (Exception e)
				{
					return new ReturnMessage(e, call);
				}
			}
		}
	}
}
