namespace SentinelLib.Script
{
    /// <summary>
    /// Marks a writer of script code.
    /// </summary>
    interface ICodeWriter
    {
    }
}
