namespace SentinelLib.ToolPanel
{
	/// <summary>A tool told of the patient whose journal is open (null when none).</summary>
	public interface IPatientAware
	{
		void PatientChanged(string cpr);
	}
}
