using System.Collections.Generic;

namespace Common.HowToDeserializer
{
    public interface IHowToDeserializer
    {
        IEnumerable<HowToCategory> GetCategories(DravotoAboutProgram program, string resourceFolder);
    }
}
