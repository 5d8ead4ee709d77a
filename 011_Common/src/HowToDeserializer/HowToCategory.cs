using System.Collections.Generic;

namespace Common.HowToDeserializer
{
    public class HowToCategory
    {
        public string Name { get; set; }

        public List<HowToItem> Items { get; set; } = new List<HowToItem>();
    }
}
