using System;
using Xunit;

namespace Ixvotor.Core.Common.Tests
{
    public class RangeTests
    {
        [Fact]
        public void RangeIntParsesAndChecksBothEnds()
        {
            RangeInt range = " [ -1 , 5 ] ";
            Assert.True(range.IsInRange(-1));
            Assert.True(range.IsInRange(5));
            Assert.False(range.IsInRange(-2));
            Assert.False(range.IsInRange(6));
            Assert.Equal(new RangeInt { Min = -1, Max = 5 }, range);
            Assert.NotEqual(RangeInt.Parse("[-1,4]"), range);
            Assert.Equal("[-1,5]", range.ToString());
        }

        [Fact]
        public void RangeFloatParsesAndChecksBothEnds()
        {
            RangeFloat range = "[-1.5,2.5E+1]";
            Assert.True(range.IsInRange(-1.5f));
            Assert.True(range.IsInRange(25f));
            Assert.False(range.IsInRange(-1.6f));
            Assert.False(range.IsInRange(25.1f));
            Assert.False(range.IsInRange(float.NaN));
            Assert.Equal(new RangeFloat { Min = -1.5f, Max = 25f }, range);
            Assert.Equal("[-1.5,25]", range.ToString());
        }

        [Fact]
        public void RangeDoubleParsesAndChecksBothEnds()
        {
            RangeDouble range = "[.5, 1E3]";
            Assert.True(range.IsInRange(0.5));
            Assert.True(range.IsInRange(1000));
            Assert.False(range.IsInRange(0.4));
            Assert.False(range.IsInRange(1000.1));
            Assert.False(range.IsInRange(double.NaN));
            Assert.Equal(new RangeDouble { Min = 0.5, Max = 1000 }, range);
            Assert.NotEqual(RangeDouble.Parse("[0.5,999]"), range);
            Assert.Equal("[0.5,1000]", range.ToString());
        }

        [Theory]
        [InlineData("[1,a]")]
        [InlineData("1,5")]
        [InlineData("[1.5,2]")]
        [InlineData("[1;2]")]
        public void RangeIntRefusesBadText(string text)
        {
            Assert.Throws<FormatException>(() => RangeInt.Parse(text));
        }

        [Theory]
        [InlineData("[1.5]")]
        [InlineData("[1e3,2]")]
        [InlineData("(1,2)")]
        public void RangeFloatAndDoubleRefuseBadText(string text)
        {
            Assert.Throws<FormatException>(() => RangeFloat.Parse(text));
            Assert.Throws<FormatException>(() => RangeDouble.Parse(text));
        }

        [Fact]
        public void EmptyTextThrowsArgumentNullException()
        {
            Assert.Throws<ArgumentNullException>(() => RangeInt.Parse(" "));
            Assert.Throws<ArgumentNullException>(() => RangeFloat.Parse(null));
            Assert.Throws<ArgumentNullException>(() => RangeDouble.Parse(""));
        }
    }
}
