/*
 * Holds a closed interval of doubles. It tests membership, compares and hashes by both bounds, and
 * converts to and from the text form "[min,max]" in the invariant culture, so ToString output
 * parses back through Parse or the implicit string conversion.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Ixvotor.Core.Common
{
    public struct RangeDouble : IRange<double>
    {
        public double Min { get; set; }

        public double Max { get; set; }

        public bool IsInRange(double value)
        {
            // Both bounds are inclusive. Because the tests are negated, a NaN value fails them, so
            // NaN is never in range; when Min exceeds Max, every value is out of range.
            if (!(value >= Min) || !(value <= Max))
                return false;

            return true;
        }

        public override bool Equals(object obj)
        {
            bool isEqual = false;
            if (obj is RangeDouble)
            {
                RangeDouble objDouble = (RangeDouble)obj;
                // The comparison is an exact ==, so a range with a NaN bound is not equal even to
                // itself.
                if(this.Min == objDouble.Min && this.Max == objDouble.Max)
                {
                    isEqual = true;
                }
            }

            return isEqual;
        }

        public override int GetHashCode()
        {
            int hash = this.Min.GetHashCode();
            // Weighting the two bounds differently means [1,2] and [2,1] are not forced to the
            // same hash.
            hash = (this.Max.GetHashCode() * 17) + (hash * 11);
            return hash;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "[{0},{1}]", this.Min, this.Max);
        }

        public static implicit operator RangeDouble(string value)
        {
            return Parse(value);
        }

        public static RangeDouble Parse(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                throw new ArgumentNullException();

            // Whitespace is stripped only for this check, and the exponent must use an uppercase
            // E; "[-1.5, 2E3]" passes and yields Min -1.5 and Max 2000.
            if (!Regex.IsMatch(Regex.Replace(text, @"\s", ""), @"^\[[-+]?(\d*\.)?\d+(E[\+|\-|\d]\d*)?,[-+]?(\d*\.)?\d+(E[\+|\-|\d]\d*)?\]$"))
                throw new FormatException("Invalid text: " + text);

            // Trim removes only the leading '[' and trailing ']'. The regex has already ensured
            // there is exactly one comma, so there are two parts. The parts are read with the
            // invariant culture, whose decimal separator is '.', whatever the current culture.
            string[] texts = text.Trim().Trim(new char[] { '[', ']' }).Split(new char[] { ',' });

            return new RangeDouble
            {
                Min = double.Parse(texts[0], CultureInfo.InvariantCulture),
                Max = double.Parse(texts[1], CultureInfo.InvariantCulture),
            };
        }
    }
}
