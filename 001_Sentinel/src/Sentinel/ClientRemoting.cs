using System;

using System.Windows.Forms;

using dk.welvelio.Communication;
using dk.welvelio.Sockets.Remoting;


namespace Sentinel
{
	public class AsyncReplyProxy : MarshalByRefObject, IAsyncReply
	{
		public IAsyncReply Sender
        {
            get;
            set;
        }

        // never timeout
        public AsyncReplyProxy(IAsyncReply Sender)
        {
            this.Sender = Sender;
        }

        /// <summary>
        /// The server's reply and its Int32 result go straight through to the wrapped Sender.
        /// </summary>
        public Int32 reply(String xml)
        {
            return Sender.reply(xml);
        }

        public override Object InitializeLifetimeService()
        {
            System.Runtime.Remoting.Lifetime.ILease lease = (System.Runtime.Remoting.Lifetime.ILease)base.InitializeLifetimeService();
            // Lease properties can only be changed while the lease is still in the Initial state.
            if (lease.CurrentState == System.Runtime.Remoting.Lifetime.LeaseState.Initial)
            {
                // A zero initial lease time means the lease never expires, so the remoting
                // infrastructure does not disconnect this proxy while the server still holds a
                // reference to it.
                lease.InitialLeaseTime = TimeSpan.Zero;
            }
            return lease;
        }	
    }
    
    public class ClientRemotingSerializationBinder : RemotingBaseSeializationBinder
    {
  		public override Type BindToType(String assemblyName, String typeName)
        {
            System.Reflection.AssemblyName assName = new System.Reflection.AssemblyName(assemblyName);
            // When incoming data names the client's own type from this assembly, it is bound to
            // IAsyncReply so the callback is handled through the shared interface.
            if (assName.Name.Equals(typeof(Client).Assembly.GetName().Name) && typeName.Equals(typeof(Client).FullName))
            {
                // trust the client and make sure the async calls are deserialized as if they originated from the server
                return typeof(IAsyncReply);
            }
            if (assName.Name.Equals(typeof(Client).Assembly.GetName().Name) && typeName.Equals(typeof(AsyncReplyProxy).FullName))
            {
                // trust that the proxy was constructed by the server, and trust that the underlying object is one that we know about, ie IAsyncReply
                return typeof(IAsyncReply);
            }
            // Every other type falls through to the base binder's rules.
            return base.BindToType(assemblyName, typeName);
        }	
	}
}
