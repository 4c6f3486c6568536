// Stands in for the add-on host's SDK: builds a command line from switches, in call order.
namespace RemoteDesktopManager.AddOn
{
    using System.Collections.Generic;

    public class ProcessArgumentBuilder
    {
        private readonly List<string> arguments = new List<string>();
        private readonly string prefix;

        public ProcessArgumentBuilder(string prefix)
        {
            this.prefix = prefix;
        }

        public static string QuoteString(string value)
        {
            return "\"" + value + "\"";
        }

        public void AddSwitch(string name)
        {
            this.arguments.Add(this.prefix + name);
        }

        public void AddSwitchAndValue(string name, string value)
        {
            this.arguments.Add(this.prefix + name + " " + value);
        }

        public override string ToString()
        {
            return string.Join(" ", this.arguments);
        }
    }
}
