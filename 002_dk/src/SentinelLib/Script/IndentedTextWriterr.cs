namespace SentinelLib.Script
{
    /// <summary>
    /// An empty placeholder type.
    /// </summary>
    class IndentedTextWriterr
    {
    }
}
