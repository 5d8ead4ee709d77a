using System;
using System.Collections.Generic;
using System.IO;

namespace ProductUpdater.Tools
{
    /// <summary>
    /// Reads "[section]" headers and "name=value" lines; names and sections are compared trimmed
    /// and case-insensitively.
    /// </summary>
    public class Ini
    {
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public void Load(string text)
        {
            var section = string.Empty;
            using (var reader = new StringReader(text))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line.StartsWith("[") && line.EndsWith("]"))
                        section = line.Substring(1, line.Length - 2).Trim();
                    else if (line.Contains("=") && !line.StartsWith(";"))
                    {
                        var index = line.IndexOf('=');
                        _values[Key(section, line.Substring(0, index))] = line.Substring(index + 1).Trim();
                    }
                }
            }
        }

        public string GetValue(string name, string section)
        {
            return _values.TryGetValue(Key(section, name), out var value) ? value : string.Empty;
        }

        private static string Key(string section, string name)
        {
            return section.Trim() + "\n" + name.Trim();
        }
    }
}
