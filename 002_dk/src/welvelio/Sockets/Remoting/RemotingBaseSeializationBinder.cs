using System;
using System.Runtime.Serialization;

namespace dk.welvelio.Sockets.Remoting
{
	/// <summary>
	/// Binds the types named in incoming telegrams; the base loads the named type from the named assembly.
	/// </summary>
	public class RemotingBaseSeializationBinder : SerializationBinder
	{
		public override Type BindToType(string assemblyName, string typeName)
		{
			return Type.GetType(typeName + ", " + assemblyName, true);
		}
	}
}
