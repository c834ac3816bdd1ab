/*
 * Tests check IxvotorUnit's scale factors, conversions between units and to and from each
 * category's base unit, parsing of text that carries a number and a unit, and the lists of
 * supported units and print formats.
 */
using System;
using Xunit;

namespace Ixvotor.Core.Common.Tests
{
    public class IxvotorUnitTests
    {
        [Fact]
        public void ConvertsBetweenUnitsAndToAndFromTheBaseUnit()
        {
            // The third argument is the number of decimal places compared, which allows for
            // rounding in floating point.
            Assert.Equal(2000, IxvotorUnit.Convert(2, IxvotorUnit.V, IxvotorUnit.mV), 9);
            Assert.Equal(1E-3, IxvotorUnit.GetScale(IxvotorUnit.mV, IxvotorUnit.V));
            Assert.Equal(1500, IxvotorUnit.Convert(1.5, IxvotorUnit.Kohm, IxvotorUnit.ohm), 9);
            // ConvertTo turns a base-unit value into the given unit (0.002 V gives 2 mV), and
            // ConvertFrom goes the other way (2 mV gives 0.002 V).
            Assert.Equal(2, IxvotorUnit.ConvertTo(0.002, IxvotorUnit.mV), 9);
            Assert.Equal(0.002, IxvotorUnit.ConvertFrom(2, IxvotorUnit.mV), 12);
            Assert.Equal(IxvotorUnit.V, IxvotorUnit.GetBaseUnit(IxvotorUnit.mV));
        }

        [Fact]
        public void FrequencyUnitsTakeHzAsTheirBase()
        {
            Assert.Equal(IxvotorUnit.Hz, IxvotorUnit.GetBaseUnit(IxvotorUnit.GHz));
            Assert.Equal(1, IxvotorUnit.ConvertTo(1E+9, IxvotorUnit.GHz), 9);
            Assert.Equal(1E+6, IxvotorUnit.ConvertFrom(1, IxvotorUnit.MHz), 3);
        }

        [Fact]
        public void UnknownUnitsLeaveTheValueUnchanged()
        {
            // V and mA belong to different categories, so the scale falls back to 1 and the value
            // is passed through unchanged.
            Assert.Equal(1, IxvotorUnit.GetScale(IxvotorUnit.V, IxvotorUnit.mA));
            Assert.Equal(5, IxvotorUnit.Convert(5, IxvotorUnit.V, IxvotorUnit.mA));
            Assert.Equal(5, IxvotorUnit.ConvertTo(5, "bar"));
            Assert.Equal(5, IxvotorUnit.ConvertFrom(5, "bar"));
            Assert.Equal("bar", IxvotorUnit.GetBaseUnit("bar"));
        }

        [Fact]
        public void ReadsAValueWithItsUnitFromText()
        {
            // Exponent notation with no space is accepted: -1.5e3 mV is -1500 mV, which is -1.5 V.
            Assert.Equal(-1.5, IxvotorUnit.Convert("-1.5e3mV", IxvotorUnit.V), 9);
            // "MS" is read as milliseconds, so unit names are matched without regard to case: 250
            // ms is 0.25 s.
            Assert.Equal(0.25, IxvotorUnit.Convert("250 MS", IxvotorUnit.s), 9);
            Assert.Equal(5000, IxvotorUnit.Convert("5 V", IxvotorUnit.mV), 9);
        }

        [Theory]
        [InlineData("abc V")]
        [InlineData("5 mA")]
        [InlineData("5mV.")]
        public void TextWithoutANumberOrTheTargetUnitThrows(string input)
        {
            // Each case must throw: the number is missing, the unit is in another category, or the
            // text ends with a stray period.
            Assert.Throws<ArgumentException>(() => IxvotorUnit.Convert(input, IxvotorUnit.mV));
        }

        [Fact]
        public void ListsTheSupportedUnitsAndTheirPrintFormats()
        {
            // Eighteen units in total; the voltage list is expected in exactly this order.
            Assert.Equal(18, IxvotorUnit.GetSupportUnits().Count);
            Assert.Equal(new[] { "V", "mV", "uV", "nV" }, IxvotorUnit.GetSupportUnits(IxvotorUnitCategory.Voltage));
            Assert.True(IxvotorUnit.IsSupport("kOHM"));
            Assert.False(IxvotorUnit.IsSupport("bar"));
            Assert.True(IxvotorUnit.IsSupport(IxvotorUnit.ns, IxvotorUnit.s));
            Assert.False(IxvotorUnit.IsSupport(IxvotorUnit.ns, IxvotorUnit.V));
            Assert.Equal("%.6f", IxvotorUnit.GetPrintFormat(IxvotorUnit.mV));
            // Milliseconds print as integers, and an unknown unit falls back to the default
            // format.
            Assert.Equal("%d", IxvotorUnit.GetPrintFormat(IxvotorUnit.ms));
            Assert.Equal(IxvotorUnit.DFEAULT_PRINT_FORMAT, IxvotorUnit.GetPrintFormat("bar"));
        }
    }
}
