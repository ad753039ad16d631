/*
 * Passes through the runtime's check for a 64-bit operating system.
 */
namespace Sentinel
{
    public static class EnvironmentEx
    {
        public static bool Is64BitOperatingSystem { get { return System.Environment.Is64BitOperatingSystem; } }
    }
}
