/*
 * Holds the same interval shape for float values: inclusive membership, equality on both bounds,
 * and invariant-culture "[min,max]" text that Parse and the implicit string conversion read back.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Ixvotor.Core.Common
{
    public struct RangeFloat: IRange<float>
    {
        public float Min { get; set; }

        public float Max { get; set; }

        public bool IsInRange(float value)
        {
            // The negated comparisons make a NaN value fail, and a range whose Min exceeds Max
            // contains nothing.
            if (!(value >= Min) || !(value <= Max))
                return false;

            return true;
        }

        public override bool Equals(object obj)
        {
            bool isEqual = false;
            if (obj is RangeFloat)
            {
                RangeFloat objFloat = (RangeFloat)obj;
                if (this.Min == objFloat.Min && this.Max == objFloat.Max)
                {
                    isEqual = true;
                }
            }

            return isEqual;
        }

        public override int GetHashCode()
        {
            // XOR makes any range with equal bounds hash to zero, and gives [1,2] and [2,1] the
            // same hash; Equals still tells them apart.
            return (this.Min.GetHashCode() ^ this.Max.GetHashCode());
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "[{0},{1}]", this.Min, this.Max);
        }

        public static implicit operator RangeFloat(string value)
        {
            return Parse(value);
        }

        public static RangeFloat Parse(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                throw new ArgumentNullException();

            // Blank text has already thrown ArgumentNullException above. Text such as "[0.5,1e3]"
            // fails here because only an uppercase E is accepted.
            if (!Regex.IsMatch(Regex.Replace(text, @"\s", ""), @"^\[[-+]?(\d*\.)?\d+(E[\+|\-|\d]\d*)?,[-+]?(\d*\.)?\d+(E[\+|\-|\d]\d*)?\]$"))
                throw new FormatException("Invalid text: " + text);

            // The regex ensures one comma and two parts. float.Parse reads them in the invariant
            // culture.
            string[] texts = text.Trim().Trim(new char[] { '[', ']' }).Split(new char[] { ',' });

            return new RangeFloat
            {
                Min = float.Parse(texts[0], CultureInfo.InvariantCulture),
                Max = float.Parse(texts[1], CultureInfo.InvariantCulture),
            };
        }
    }
}
