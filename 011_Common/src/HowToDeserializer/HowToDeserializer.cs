using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Common.HowToDeserializer
{
    /// <summary>
    /// Reads the program's how-to categories from "&lt;program&gt;.HowTo.json" in the resource folder;
    /// no file gives no categories.
    /// </summary>
    public class HowToDeserializer : IHowToDeserializer
    {
        public IEnumerable<HowToCategory> GetCategories(DravotoAboutProgram program, string resourceFolder)
        {
            string path = Path.Combine(resourceFolder, program + ".HowTo.json");
            if (!File.Exists(path))
                return new HowToCategory[0];
            return JsonConvert.DeserializeObject<List<HowToCategory>>(File.ReadAllText(path)) ?? new List<HowToCategory>();
        }
    }
}
