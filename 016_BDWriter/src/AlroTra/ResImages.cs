namespace AlroTra
{
    /// <summary>
    /// The menu background images (blank placeholders).
    /// </summary>
    internal class ResImages
    {
        private static System.Resources.ResourceManager resourceMan;

        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new System.Resources.ResourceManager("AlroTra.ResImages", typeof(ResImages).Assembly);
                return resourceMan;
            }
        }
    }
}
