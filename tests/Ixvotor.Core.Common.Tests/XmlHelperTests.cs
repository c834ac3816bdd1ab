/*
 * Tests read a list of Item objects from XML files written to temporary paths and check the
 * exceptions for a missing file, an empty root name and bad XML.
 */
using System;
using System.IO;
using Xunit;

namespace Ixvotor.Core.Common.Tests
{
    /// <summary>
    /// The element names in the test XML match this class's property names.
    /// </summary>
    public class Item
    {
        public string Name { get; set; }

        public int Count { get; set; }
    }

    public class XmlHelperTests
    {
        /// <summary>
        /// Writes the content to a new temporary file, passes its path to the test, and deletes the
        /// file even if the test fails.
        /// </summary>
        private static void WithFile(string content, Action<string> test)
        {
            string path = Path.GetTempFileName();
            try
            {
                File.WriteAllText(path, content);
                test(path);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void ReadsTheItemsUnderTheRoot()
        {
            WithFile("<Items><Item><Name>a</Name><Count>1</Count></Item><Item><Name>b</Name><Count>2</Count></Item></Items>", path =>
            {
                var items = XmlHelper.ReadXmlToList<Item>(path, "Items");
                Assert.Equal(new[] { "a", "b" }, items.ConvertAll(t => t.Name));
                Assert.Equal(2, items[1].Count);
            });
        }

        [Fact]
        public void MissingFileOrBadXmlThrows()
        {
            // A missing file gives FileNotFoundException, and an empty root name gives
            // ArgumentNullException.
            Assert.Throws<FileNotFoundException>(() => XmlHelper.ReadXmlToList<Item>(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")), "Items"));
            Assert.Throws<ArgumentNullException>(() => XmlHelper.ReadXmlToList<Item>("items.xml", ""));
            // Truncated XML and a root element with the wrong name are both expected to give
            // FormatException.
            WithFile("<Items><Item>", path => Assert.Throws<FormatException>(() => XmlHelper.ReadXmlToList<Item>(path, "Items")));
            WithFile("<Other />", path => Assert.Throws<FormatException>(() => XmlHelper.ReadXmlToList<Item>(path, "Items")));
        }
    }
}
