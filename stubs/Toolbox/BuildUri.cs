// Stand-in for the Toolbox library's fluent uri builder (Toolbox.UriTools), which is not served.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Toolbox.UriTools
{
    public class BuildUri
    {
        private readonly UriBuilder _builder;
        private readonly List<KeyValuePair<string, string>> _parameters;

        private BuildUri(Uri uri)
        {
            _builder = new UriBuilder(uri);
            _parameters = _builder.Query.TrimStart('?')
                .Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(x => x.Split(new[] { '=' }, 2))
                .Select(x => new KeyValuePair<string, string>(Uri.UnescapeDataString(x[0]), x.Length > 1 ? Uri.UnescapeDataString(x[1]) : string.Empty))
                .ToList();
        }

        public static BuildUri FromString(string uri)
        {
            return new BuildUri(new Uri(uri));
        }

        public BuildUri AddOrReplaceParam(string name, string value)
        {
            _parameters.RemoveAll(x => x.Key == name);
            _parameters.Add(new KeyValuePair<string, string>(name, value));
            return this;
        }

        public Uri Please()
        {
            _builder.Query = string.Join("&", _parameters.Select(x => $"{Uri.EscapeDataString(x.Key)}={Uri.EscapeDataString(x.Value ?? string.Empty)}"));
            return _builder.Uri;
        }
    }
}
