/*
 * An empty internal class that implements ICodeWriter and adds no members of its own.
 */
using System.CodeDom;



namespace SentinelLib.Script
{
    class JavaScriptCodeWriter : ICodeWriter
    {

    }
}
