/*
 * Tests cover text extraction between markers, creation of a profile folder, one Singleton
 * instance per type, and the Stream read and write extensions. File system and stream tests clean
 * up in finally or using blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Xunit;

namespace Ixvotor.Core.Common.Tests
{
    public class HelperTests
    {
        [Fact]
        public void RegexHelperFindsTheTextBetweenMarkers()
        {
            // The second match spans a newline, so a match must be allowed to cross line breaks.
            const string source = "<a>1</a> <a>two\nlines</a>";
            Assert.Equal(new[] { "1", "two\nlines" }, RegexHelper.GetItemsBetween(source, "<a>", "</a>"));
            Assert.Equal("1", RegexHelper.GetItemBetween(source, "<a>", "</a>"));
            // With no match, the list form is expected to be empty and the single form to return
            // string.Empty.
            Assert.Empty(RegexHelper.GetItemsBetween(source, "<b>", "</b>"));
            Assert.Equal(string.Empty, RegexHelper.GetItemBetween(source, "<b>", "</b>"));
        }

        [Fact]
        public void RuntimeOptimizationCreatesTheProfileFolder()
        {
            // A fresh GUID folder keeps runs apart; the "N" format gives 32 hex digits with no
            // hyphens.
            string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            try
            {
                RuntimeOptimization.Profile(root, "tests.profile");
                // Profile is expected to create a "Profile" subfolder under the given root.
                Assert.True(Directory.Exists(Path.Combine(root, "Profile")));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void SingletonKeepsOneInstanceForEachType()
        {
            Assert.NotNull(Singleton<List<int>>.Instance);
            Assert.Same(Singleton<List<int>>.Instance, Singleton<List<int>>.Instance);
            // List<int> and List<string> close the generic type differently, so each gets its own
            // static instance.
            Assert.NotSame(Singleton<List<int>>.Instance, Singleton<List<string>>.Instance);
        }

        [Fact]
        public void StreamWritesAndReadsBackEachValue()
        {
            using (var stream = new MemoryStream())
            {
                // Values are read back in the order they were written; the stream carries no type
                // tags, so the reads must follow the same order.
                stream.WriteInt16(-2);
                stream.WriteUInt16(ushort.MaxValue);
                stream.WriteInt32(-3);
                stream.WriteUInt32(uint.MaxValue);
                stream.WriteInt64(-4);
                stream.WriteUInt64(ulong.MaxValue);
                stream.WriteSingle(1.5f);
                stream.WriteDouble(-2.25);
                // The µ character checks that non-ASCII text survives the encoding round trip.
                stream.WriteText("µV text", Encoding.UTF8);
                // Written without a prefix; ReadBytes is expected to return these last two bytes.
                stream.Write(new byte[] { 7, 8 }, 0, 2);
                stream.Position = 0;

                Assert.Equal(-2, stream.ReadInt16());
                Assert.Equal(ushort.MaxValue, stream.ReadUInt16());
                Assert.Equal(-3, stream.ReadInt32());
                Assert.Equal(uint.MaxValue, stream.ReadUInt32());
                Assert.Equal(-4, stream.ReadInt64());
                Assert.Equal(ulong.MaxValue, stream.ReadUInt64());
                Assert.Equal(1.5f, stream.ReadSingle());
                Assert.Equal(-2.25, stream.ReadDouble());
                Assert.Equal("µV text", stream.ReadText(Encoding.UTF8));
                Assert.Equal(new byte[] { 7, 8 }, stream.ReadBytes());
                // Reading at the end of the stream must throw rather than return a default value.
                Assert.Throws<EndOfStreamException>(() => stream.ReadInt32());
            }
        }

        [Theory]
        [InlineData(-1)]
        [InlineData(5)]
        public void ReadTextRefusesABadLength(int length)
        {
            using (var stream = new MemoryStream())
            {
                // The Int32 acts as the text length; -1 is negative and 5 is longer than the four
                // bytes that follow, so both are expected to be refused.
                stream.WriteInt32(length);
                stream.Write(new byte[] { 1, 2, 3, 4 }, 0, 4);
                stream.Position = 0;
                Assert.Throws<InvalidDataException>(() => stream.ReadText(Encoding.UTF8));
            }
        }
    }
}
