/*
 * Runs an accept loop on a background thread and gives each connection its own background thread,
 * which reads call telegrams until the peer closes or the stream fails. Each call names a
 * published object, a MethodBase and its arguments, and is invoked by reflection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using dk.welvelio.Sockets.Remoting.Tlgs;

namespace dk.welvelio.Sockets.Remoting
{
	/// <summary>
	/// The server's side of RemotingClient: publishes objects by name on a TCP port and answers each call
	/// telegram with { return value, exception }.
	/// </summary>
	public class RemotingServer : IDisposable
	{
		private readonly TcpListener listener;
		private readonly Dictionary<string, object> objects = new Dictionary<string, object>();

		public RemotingServer(IPEndPoint local)
		{
			listener = new TcpListener(local);
		}

		public void Publish(object obj, string name)
		{
			lock(objects) objects[name] = obj;
		}

		public void Start()
		{
			listener.Start();
			new Thread(() =>
			{
				try
				{
					while (true)
					{
						TcpClient c = listener.AcceptTcpClient();
						new Thread(() => Serve(c)) { IsBackground = true }.Start();
					}
				}
				catch (SocketException) { }
				catch (ObjectDisposedException) { }
			}) { IsBackground = true }.Start();
		}

		private void Serve(TcpClient c)
		{
			using (c)
			{
				try
				{
					Stream s = c.GetStream();
					for (Tlg tlg; (tlg = Tlg.Read(s)) != null; )
					{
						object ret = null;
						Exception error = null;
						try
						{
							object[] call = (object[])tlg.Value(null);
							object target;
							// An unpublished name throws KeyNotFoundException, which goes back to
							// the caller as the answer's exception.
							lock(objects) target = objects[(string)call[0]];
							// A TargetInvocationException is unwrapped, so the caller gets the
							// exception the method itself threw.
							ret = ((MethodBase)call[1]).Invoke(target, (object[])call[2]);
						}
						catch (TargetInvocationException e) { error = e.InnerException; }
						catch (Exception e) { error = e; }
						Tlg.Of(new object[] { ret, error }).Write(s);
					}
				}
				catch (IOException) { }
			}
		}

		public void Dispose()
		{
			// Stopping the listener makes AcceptTcpClient throw, which ends the accept thread;
			// connections already open keep being served.
			listener.Stop();
		}
	}
}
