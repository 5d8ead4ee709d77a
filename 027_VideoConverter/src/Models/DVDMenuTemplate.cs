using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace VideoConverter.Models
{
    public enum DVDMenuTemplateType
    {
        No,
        Standard,
        Custom
    }

    /// <summary>
    /// A DVD menu template: its images and whether the user's own background is used. The list is kept in
    /// DVDMenuTemplates.xml beside the menu images.
    /// </summary>
    public class DVDMenuTemplate
    {
        private const string TemplatesFileName = "DVDMenuTemplates.xml";
        private static NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();

        public static string DVDMenuImagesPath { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DVDMenu");

        public DVDMenuTemplateType Type { get; set; }
        public string TemplateBackgroungPath { get; set; }
        public string BackgroundImagePath { get; set; }
        public string BackgroundImagePath4To3 { get; set; }
        public bool UserBackgroundEnable { get; set; }
        public string UserBackgroungImagePath { get; set; }
        public bool IsDemoVersion { get; set; }
        [XmlIgnore]
        public DVDMenuTitle Title { get; set; } = new DVDMenuTitle();

        public static List<DVDMenuTemplate> LoadDVDMenuTemplates()
        {
            var path = Path.Combine(DVDMenuImagesPath, TemplatesFileName);
            if (!File.Exists(path))
                return new List<DVDMenuTemplate>();
            try
            {
                using (var stream = File.OpenRead(path))
                    return (List<DVDMenuTemplate>)new XmlSerializer(typeof(List<DVDMenuTemplate>)).Deserialize(stream);
            }
            catch (Exception ex)
            {
                _logger.ErrorException("LoadDVDMenuTemplates", ex);
                return new List<DVDMenuTemplate>();
            }
        }

        public static void UdpateDVDMenuTemplate(int index, DVDMenuTemplate template)
        {
            var templates = LoadDVDMenuTemplates();
            if (index < 0 || index >= templates.Count)
                return;
            templates[index] = template;
            using (var stream = File.Create(Path.Combine(DVDMenuImagesPath, TemplatesFileName)))
                new XmlSerializer(typeof(List<DVDMenuTemplate>)).Serialize(stream, templates);
        }
    }
}
