/*
 * Tests check that Printf.Exec formats doubles and floats the way C printf does, and that Format
 * removes only trailing decimal zeros.
 */
using Xunit;

namespace Ixvotor.Core.Common.Tests
{
    public class PrintfTests
    {
        /// <summary>
        /// The cases cover the sign, zero, left, space and grouping flags, width, precision, %g and
        /// %G, and a literal percent sign; %d applied to 1.5 is expected to print nine decimals
        /// rather than an integer.
        /// </summary>
        [Theory]
        [InlineData("%+08.3f", 3.5, "+003.500")]
        [InlineData("%08.2f", -3.5, "-0003.50")]
        [InlineData("%06.1f", 3.5, "0003.5")]
        [InlineData("%-08.2f", 3.5, "3.50    ")]
        [InlineData("%8.2f", -3.5, "   -3.50")]
        [InlineData("%+ .1f", 3.5, "+3.5")]
        [InlineData("% .1f", 3.5, " 3.5")]
        [InlineData("%'.1f", 1234.5, "1,234.5")]
        [InlineData("%f", 3.5, "3.500000")]
        [InlineData("%g", 0.0001234, "0.0001234")]
        [InlineData("%G", 1234567, "1.23457E+06")]
        [InlineData("%%", 1, "%")]
        [InlineData("%d", 1.5, "1.500000000")]
        public void FormatsADoubleLikeC(string format, double value, string expected)
        {
            Assert.Equal(expected, Printf.Exec(format, value));
            // A second call takes the cached parameters.
            Assert.Equal(expected, Printf.Exec(format, value));
        }

        [Fact]
        public void FormatsAFloatLikeC()
        {
            // The float overload is expected to match the double results for the same format.
            Assert.Equal("+003.500", Printf.Exec("%+08.3f", 3.5f));
            Assert.Equal("   -3.50", Printf.Exec("%8.2f", -3.5f));
            Assert.StartsWith("1.250000E+", Printf.Exec("%E", 12.5f));
        }

        [Fact]
        public void AnExplicitZeroPrecisionGivesNoDecimals()
        {
            // A precision of zero rounds 3.7 up to 4 and prints no decimal point.
            Assert.Equal("4", Printf.Exec("%.0f", 3.7));
            Assert.Equal("4", Printf.Exec("%.0f", 3.7f));
            Assert.StartsWith("4e+", Printf.Exec("%.0e", 3.7));
            Assert.StartsWith("4e+", Printf.Exec("%.0e", 3.7f));
        }

        [Fact]
        public void FormatTrimsOnlyTrailingDecimalZeros()
        {
            // Only zeros after the decimal point are removed: 100 and 1000 keep theirs, the
            // exponent digits stay, and NaN and infinity print as their own ToString.
            Assert.Equal("1.5", 1.500.Format("F3"));
            Assert.Equal("2", 2.0.Format("F2"));
            Assert.Equal("100", Printf.Format(100.0, "F0"));
            Assert.Equal("1000", Printf.Format(1000f, "F0"));
            Assert.Equal("2.5", 2.5f.Format("F3"));
            Assert.Equal("1.000000E+010", 1E10.Format("E6"));
            Assert.Equal(double.NaN.ToString(), double.NaN.Format("F2"));
            Assert.Equal(float.PositiveInfinity.ToString(), float.PositiveInfinity.Format("F2"));
        }
    }
}
