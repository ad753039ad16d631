// Sentinel Client

using System;
using System.Windows.Forms;


namespace Sentinel
{
	class SentinelClient
	{
		/// <summary>
		/// Windows Forms and shell calls such as the mailto start need a single-threaded apartment.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			Application.Run(new SentinelApplicationContext());
		}

	} // class SentinelClient
} // Namespace
