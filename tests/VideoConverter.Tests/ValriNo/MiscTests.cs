using System.Collections;
using System.Collections.Generic;
using GlobalSettings;
using ValriNo;
using VideoConverter.Tests.Helpers;
using Xunit;

namespace VideoConverter.Tests.ValriNo
{
    [Collection("Serial")]
    public class MiscTests
    {
        private const string SavedPage =
            "<html><head><title>Sunset over the bay</title></head>" +
            "<body><div class=\"player\" data-id=\"a1B2c3D4e5F\"></div></body></html>";

        private const string SavedInfo =
            "<?xml version=\"1.0\"?><video id=\"a1B2c3D4e5F\" length=\"90\"><title>Sunset</title><author>Ann</author></video>";

        [Fact]
        public void HtmlElementsAreCutFromASavedPage()
        {
            string title = null, id = null;
            int end = 0;

            Assert.True(Misc.GetHtmlElement(SavedPage, "<title>", "</title>", ref title));
            Assert.True(Misc.GetHtmlElement(SavedPage, "data-id=\"", "\"", ref id, ref end));
            string absent = "";
            Assert.False(Misc.GetHtmlElement(SavedPage, "<video>", "</video>", ref absent));

            Assert.Equal("Sunset over the bay", title);
            Assert.Equal("a1B2c3D4e5F", id);
            Assert.Equal('"', SavedPage[end]);
        }

        [Fact]
        public void XmlAttributesAndValuesAreReadFromASavedDocument()
        {
            global::GlobalSettings.GlobalSettings.Init(new GlobalInfo());
            using (var server = new LocalHttpServer(r => (200, SavedInfo)))
            {
                var attributes = new Hashtable();
                Assert.True(Misc.ParseXml(server.Address, "video", new List<string> { "id", "length" }, ref attributes));
                Assert.Equal("90", attributes["length"]);

                Hashtable values = null;
                Assert.True(Misc.ParseXmlValues(server.Address, new List<string> { "title", "author" }, ref values));
                Assert.Equal("Ann", values["author"]);

                Hashtable missing = null;
                Assert.False(Misc.ParseXmlValues(server.Address, new List<string> { "title", "rating" }, ref missing));
            }
        }
    }
}
