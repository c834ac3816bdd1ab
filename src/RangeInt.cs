/*
 * Holds an integer interval with inclusive bounds and equality on both bounds, plus "[min,max]"
 * text that Parse and the implicit string conversion read back.
 */
using System;
using System.Text.RegularExpressions;

namespace Ixvotor.Core.Common
{
    public struct RangeInt: IRange<int>
    {
        public int Min { get; set; }

        public int Max { get; set; }

        public bool IsInRange(int value)
        {
            // Both ends count as inside, so [1,3] contains 1, 2 and 3.
            if (value < Min || value > Max)
                return false;

            return true;
        }

        public override bool Equals(object obj)
        {
            bool isEqual = false;
            if (obj is RangeInt)
            {
                RangeInt objInt = (RangeInt)obj;
                isEqual = (objInt.Max == this.Max) && (objInt.Min == this.Min);
            }

            return isEqual;
        }

        public override int GetHashCode()
        {
            // An int hashes to its own value, so [5,5] hashes to 0, and [1,2] and [2,1] both hash
            // to 3.
            return (this.Max.GetHashCode() ^ this.Min.GetHashCode());
        }

        public override string ToString()
        {
            return string.Format("[{0},{1}]", this.Min, this.Max);
        }

        public static implicit operator RangeInt(string value)
        {
            return Parse(value);
        }

        public static RangeInt Parse(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                throw new ArgumentNullException();

            // Only plain digits with an optional sign pass, with no decimal point or exponent. A
            // digit string beyond the int range passes here, but int.Parse then throws
            // OverflowException.
            if (!Regex.IsMatch(Regex.Replace(text, @"\s", ""), @"^\[[-+]?[0-9]+,[-+]?[0-9]+\]$"))
                throw new FormatException("Invalid text: " + text);

            string[] texts = text.Trim().Trim(new char[] { '[', ']' }).Split(new char[] { ',' });

            return new RangeInt
            {
                Min = int.Parse(texts[0]),
                Max = int.Parse(texts[1]),
            };
        }
    }
}
