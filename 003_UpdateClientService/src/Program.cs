using System.ServiceProcess;

namespace UpdateClientService 
{
	/// <summary>
	/// Program class
	/// </summary>
	internal static class Program
	{
		/// <summary>
		/// Start up
		/// </summary>
		static void Main() 
		{
			ServiceBase[] ServicesToRun;

			ServicesToRun = new ServiceBase[] { new ClientService() };
			// Blocks until the service control manager stops the service.
			ServiceBase.Run(ServicesToRun);
		}
	}
}
