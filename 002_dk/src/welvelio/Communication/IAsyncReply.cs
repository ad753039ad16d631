namespace dk.welvelio.Communication
{
	/// <summary>
	/// The client's callback: the server pushes an (encrypted) message with reply.
	/// </summary>
	public interface IAsyncReply
	{
		int reply(string xml);
	}
}
