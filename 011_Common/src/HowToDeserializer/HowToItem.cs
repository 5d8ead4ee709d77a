namespace Common.HowToDeserializer
{
    public class HowToItem
    {
        public string Name { get; set; }

        public string Url { get; set; }
    }
}
