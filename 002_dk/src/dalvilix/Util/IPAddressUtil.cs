using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace dk.dalvilix.Util
{
	public static class IPAddressUtil
	{
		/// <summary>
		/// The local address the system routes through to reach host (a UDP connect, which sends
		/// nothing); null when host cannot be resolved.
		/// </summary>
		public static IPAddress GetLocalAddressForBestInterfaceTo(string host, bool ipv6)
		{
			IPAddress remote = GetServerIPAddresses(host, ipv6).FirstOrDefault();
			if(remote == null) return null;
			using(Socket s = new Socket(remote.AddressFamily, SocketType.Dgram, ProtocolType.Udp))
			{
				s.Connect(remote, 9);
				return ((IPEndPoint)s.LocalEndPoint).Address;
			}
		}

		/// <summary>
		/// The first local unicast address within [min, max] (compared byte by byte); null when none.
		/// </summary>
		public static IPAddress getLocalIPAddress(string min, string max, bool ipv6)
		{
			byte[] lo = IPAddress.Parse(min).GetAddressBytes(), hi = IPAddress.Parse(max).GetAddressBytes();
			return NetworkInterface.GetAllNetworkInterfaces()
				.SelectMany(ni => ni.GetIPProperties().UnicastAddresses).Select(u => u.Address)
				.FirstOrDefault(a => Family(a, ipv6) && Compare(a.GetAddressBytes(), lo) >= 0 && Compare(a.GetAddressBytes(), hi) <= 0);
		}

		public static IEnumerable<IPAddress> GetServerIPAddresses(string host, bool ipv6)
		{
			return Dns.GetHostAddresses(host).Where(a => Family(a, ipv6));
		}

		static bool Family(IPAddress a, bool ipv6)
		{
			return a.AddressFamily == AddressFamily.InterNetwork || (ipv6 && a.AddressFamily == AddressFamily.InterNetworkV6);
		}

		static int Compare(byte[] a, byte[] b)
		{
			if(a.Length != b.Length) return a.Length - b.Length;
			for(int i = 0; i < a.Length; i++)
				if(a[i] != b[i]) return a[i] - b[i];
			return 0;
		}
	}
}
