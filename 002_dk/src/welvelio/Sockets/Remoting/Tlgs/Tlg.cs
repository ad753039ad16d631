using System;
using System.IO;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace dk.welvelio.Sockets.Remoting.Tlgs
{
	/// <summary>
	/// One telegram on the socket: a 4-byte length and a binary-serialized object graph. MarshalByRefObjects
	/// in the graph travel as ObjRefs (reached back over the process's registered remoting channels).
	/// </summary>
	public class Tlg
	{
		public byte[] Data;

		public static Tlg Of(object graph)
		{
			MemoryStream ms = new MemoryStream();
			new BinaryFormatter { SurrogateSelector = new RemotingSurrogateSelector() }.Serialize(ms, graph);
			return new Tlg { Data = ms.ToArray() };
		}

		public object Value(SerializationBinder binder)
		{
			return new BinaryFormatter { Binder = binder }.Deserialize(new MemoryStream(Data));
		}

		public void Write(Stream s)
		{
			s.Write(BitConverter.GetBytes(Data.Length), 0, 4);
			s.Write(Data, 0, Data.Length);
		}

		/// <summary>
		/// The next telegram, or null when the other side has closed.
		/// </summary>
		public static Tlg Read(Stream s)
		{
			byte[] len = ReadBytes(s, 4);
			return len == null ? null : new Tlg { Data = ReadBytes(s, BitConverter.ToInt32(len, 0)) };
		}

		static byte[] ReadBytes(Stream s, int count)
		{
			byte[] buf = new byte[count];
			for (int n = 0, r; n < count; n += r)
				if ((r = s.Read(buf, n, count - n)) == 0)
					if (n == 0) return null;
					else throw new EndOfStreamException();
			return buf;
		}
	}
}
