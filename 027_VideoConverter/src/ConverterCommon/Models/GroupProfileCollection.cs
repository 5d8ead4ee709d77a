using System.Collections.Generic;
using System.Linq;

namespace ConverterCommon.Models
{
    /// <summary>
    /// The preset groups' codec lists.
    /// </summary>
    public class GroupProfileCollection
    {
        private readonly List<GroupProfile> _groups;

        public GroupProfileCollection(List<GroupProfile> groups)
        {
            _groups = groups;
        }

        public GroupProfile GroupProfile(string groupName)
        {
            return _groups.FirstOrDefault(g => g.Name == groupName);
        }
    }
}
