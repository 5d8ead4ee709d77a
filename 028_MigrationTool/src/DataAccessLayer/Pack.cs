/*
 * A pack name paired with its license key; two packs are equal when both the name and the key
 * match exactly.
 */
namespace MigrationTool.DataAccessLayer
{
    public class Pack
    {
        public Pack(string packName, string licenseKey)
        {
            PackName = packName;
            Key = licenseKey;
        }

        public string PackName { get; set; }
        public string Key { get; set; }

        public override bool Equals(object obj)
        {
            var anotherPack = obj as Pack;
            return anotherPack != null && PackName.Equals(anotherPack.PackName) && Key.Equals(anotherPack.Key);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Mixes the two hashes with the multiplier 397 so that equal packs hash alike; a
                // null part counts as 0.
                return ((PackName != null ? PackName.GetHashCode() : 0) * 397) ^ (Key != null ? Key.GetHashCode() : 0);
            }
        }
    }
}
