using dk.welvelio.Log;
using dk.welvelio.Property;

namespace dk.welvelio.Communication
{
	/// <summary>
	/// The local server. Payloads are CryptUtils.Encrypt(Zip.ToZippedBase64Command(xml, ...)).
	/// sendCommand answers with its return value; postCommand returns 0 when accepted and any
	/// answer comes later through the sender's reply.
	/// </summary>
	public interface IServerInterface
	{
		object sendCommand(AsyncReply sender, string payload);
		object postCommand(AsyncReply sender, string payload);
		ILog getLog();
		IProperties getProperties();
	}
}
