using System;
using System.Net;
using System.Net.Sockets;
using dk.welvelio.Sockets.Remoting.Tlgs;

namespace dk.welvelio.Sockets.Remoting
{
	/// <summary>
	/// A TCP connection exchanging telegrams, reporting its life to the IClientService. Connects on demand to
	/// RemoteEndPoint; a new end point or a failed exchange drops the connection.
	/// </summary>
	public class BaseTlgClient
	{
		protected readonly IClientService service;
		private IPEndPoint remoteEndPoint;
		private TcpClient tcp;

		public BaseTlgClient(IPEndPoint remote, IClientService service)
		{
			remoteEndPoint = remote;
			this.service = service;
			service.Created(this);
		}

		public IPEndPoint RemoteEndPoint
		{
			get { return remoteEndPoint; }
			set { lock(this) { Disconnect(); remoteEndPoint = value; } }
		}

		protected void Connect(int timeoutMs)
		{
			if (tcp != null) return;
			TcpClient c = new TcpClient(remoteEndPoint.AddressFamily);
			if (!c.ConnectAsync(remoteEndPoint.Address, remoteEndPoint.Port).Wait(timeoutMs))
			{
				c.Close();
				throw new TimeoutException("no connection to " + remoteEndPoint);
			}
			tcp = c;
			service.Connected(this);
		}

		/// <summary>
		/// Sends tlg and returns the answer.
		/// </summary>
		protected Tlg Exchange(Tlg tlg, int timeoutMs)
		{
			lock(this)
			{
				try
				{
					Connect(timeoutMs);
					tcp.SendTimeout = tcp.ReceiveTimeout = timeoutMs;
					tlg.Write(tcp.GetStream());
					service.TlgTransferred(this, tlg);
					Tlg answer = Tlg.Read(tcp.GetStream()) ?? throw new SocketException((int)SocketError.ConnectionReset);
					service.TlgReceived(this, answer);
					return answer;
				}
				catch (Exception)
				{
					Disconnect();
					throw;
				}
			}
		}

		protected void Disconnect()
		{
			if (tcp == null) return;
			tcp.Close();
			tcp = null;
			service.Disconnected(this);
		}
	}
}
