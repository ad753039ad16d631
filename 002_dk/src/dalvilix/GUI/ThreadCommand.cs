/*
 * Packs work as a ThreadCommand whose del() yields a delegate GuiExecuter can invoke;
 * XmlThreadCommand applies a stored delegate to a stored XmlNode.
 */
using System.Xml;

namespace dk.dalvilix.GUI
{
    public abstract class ThreadCommand
    {
        protected abstract object command();

        public ThreadCommandDelegate del()
        {
            return command;
        }
    }
    public class XmlThreadCommand : ThreadCommand
    {
        XmlThreadDelegate cmd;
        XmlNode node;

        XmlThreadCommand(XmlThreadDelegate cmd, XmlNode node)
        {
            this.cmd = cmd;
            this.node = node;
        }

        protected override object command()
        {
            return cmd(node);
        }
    }
}
