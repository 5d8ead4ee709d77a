using System;
using System.Collections.Generic;
using System.Linq;

namespace Toggling
{
    /// <summary>
    /// On when the program was started with "--" followed by the feature's name, e.g. "--GiftFeature".
    /// </summary>
    public abstract class CommandLineBasedIncompleteFeature
    {
        readonly string _name;

        protected CommandLineBasedIncompleteFeature(string name)
        {
            _name = name;
        }

        public bool IsEnabled => IsEnabledFor(Environment.GetCommandLineArgs());

        public bool IsEnabledFor(IEnumerable<string> arguments)
        {
            return arguments.Any(x => x == "--" + _name);
        }
    }
}
