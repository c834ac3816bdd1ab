/*
 * Tests parse, compare and print RangeInt, RangeFloat and RangeDouble, check that both ends are
 * included, that parsing and printing use a '.' decimal point in any culture, and which text must
 * be refused.
 */
using System;
using System.Globalization;
using Xunit;

namespace Ixvotor.Core.Common.Tests
{
    public class RangeTests
    {
        /// <summary>
        /// Both ends must count as in range and the values just outside must not, which makes the
        /// interval closed.
        /// </summary>
        private static void AssertBothEndsIncluded<T>(IRange<T> range, T below, T above)
        {
            Assert.True(range.IsInRange(range.Min));
            Assert.True(range.IsInRange(range.Max));
            Assert.False(range.IsInRange(below));
            Assert.False(range.IsInRange(above));
        }

        [Fact]
        public void RangesParseAndIncludeBothEnds()
        {
            // The string converts to a range implicitly; spaces around the numbers and the
            // brackets are allowed.
            RangeInt rangeInt = " [ -1 , 5 ] ";
            AssertBothEndsIncluded(rangeInt, -2, 6);
            Assert.Equal(new RangeInt { Min = -1, Max = 5 }, rangeInt);
            Assert.NotEqual(RangeInt.Parse("[-1,4]"), rangeInt);
            // Printed without spaces, whatever spacing the input had.
            Assert.Equal("[-1,5]", rangeInt.ToString());

            // An uppercase exponent is accepted; the lowercase "1e3" below is refused by both
            // RangeFloat and RangeDouble.
            RangeFloat rangeFloat = "[-1.5,2.5E+1]";
            AssertBothEndsIncluded(rangeFloat, -1.6f, 25.1f);
            // NaN is expected to be out of range.
            Assert.False(rangeFloat.IsInRange(float.NaN));
            Assert.Equal(new RangeFloat { Min = -1.5f, Max = 25f }, rangeFloat);
            Assert.Equal("[-1.5,25]", rangeFloat.ToString());

            // A leading ".5" without a zero is accepted.
            RangeDouble rangeDouble = "[.5, 1E3]";
            AssertBothEndsIncluded(rangeDouble, 0.4, 1000.1);
            Assert.False(rangeDouble.IsInRange(double.NaN));
            Assert.Equal(new RangeDouble { Min = 0.5, Max = 1000 }, rangeDouble);
            Assert.NotEqual(RangeDouble.Parse("[0.5,999]"), rangeDouble);
            Assert.Equal("[0.5,1000]", rangeDouble.ToString());
        }

        [Fact]
        public void RangesReadAndWriteADecimalPointInAnyCulture()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            var comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            comma.NumberFormat.NumberDecimalSeparator = ",";
            comma.NumberFormat.NumberGroupSeparator = ".";
            // A culture that swaps '.' and ',' checks that parsing and printing do not depend on
            // the current culture; the old culture is restored in finally so other tests are not
            // affected.
            CultureInfo.CurrentCulture = comma;
            try
            {
                Assert.Equal(new RangeFloat { Min = -1.5f, Max = 2.5f }, RangeFloat.Parse("[-1.5,2.5]"));
                Assert.Equal("[0.5,2.5]", RangeDouble.Parse("[0.5,2.5]").ToString());
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Theory]
        [InlineData("[1,a]")]
        [InlineData("1,5")]
        [InlineData("[1.5,2]")]
        [InlineData("[1;2]")]
        public void RangeIntRefusesBadText(string text)
        {
            // Refused: a non-number, missing brackets, a decimal value, and ';' used as the
            // separator.
            Assert.Throws<FormatException>(() => RangeInt.Parse(text));
        }

        [Theory]
        [InlineData("[1.5]")]
        [InlineData("[1e3,2]")]
        [InlineData("(1,2)")]
        public void RangeFloatAndDoubleRefuseBadText(string text)
        {
            // Refused: a single value, a lowercase exponent, and round brackets.
            Assert.Throws<FormatException>(() => RangeFloat.Parse(text));
            Assert.Throws<FormatException>(() => RangeDouble.Parse(text));
        }

        [Fact]
        public void EmptyTextThrowsArgumentNullException()
        {
            // Blank, null and empty text all throw ArgumentNullException, not FormatException.
            Assert.Throws<ArgumentNullException>(() => RangeInt.Parse(" "));
            Assert.Throws<ArgumentNullException>(() => RangeFloat.Parse(null));
            Assert.Throws<ArgumentNullException>(() => RangeDouble.Parse(""));
        }
    }
}
