/*
 * Declares AdminContext, a closed set of eight named values.
 */
namespace Sentinel
{
    public enum AdminContext { ventende, udfyldte, editering, tilmelding, regeltilmelding, klinikopsaetning, opsaetning, praksissamtykke }
}
