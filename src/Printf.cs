using System;
using System.Collections.Concurrent;
using System.Text;
using System.Text.RegularExpressions;

namespace Ixvotor.Core.Common
{
    /// <summary>
    /// Turns a C printf-style conversion such as "%+08.3f" into .NET composite formats. Only the
    /// conversions f, e, E, g, G and % are recognised, and only the first match in the format
    /// string is used.
    /// </summary>
    public static class Printf
    {
        private class FormatParameters
        {
            public string LengthFormat { get; set; }
            public string NumberFormat { get; set; }
            public bool Alternate { get; set; }
            public int FieldLength { get; set; }
            public bool Left2Right { get; set; }
            public bool PositiveSign { get; set; }
            public bool PositiveSpace { get; set; }
            public char Padding { get; set; }
        }

        /// <summary>
        /// Groups: 1 is a positional "n$", 2 is the flags ' # - + and space, 3 is the width, 4 is
        /// the precision, 5 is the h/l length and 6 is the conversion. Groups 1 and 5 are matched
        /// but never read.
        /// </summary>
        private static Regex _Regex = new Regex(@"\%(\d*\$)?([\'\#\-\+ ]*)(\d*)(?:\.(\d+))?([hl])?([feEgG%])");
        /// <summary>
        /// Parsed parameters are keyed by the exact format string with ordinal comparison. The
        /// double and float overloads share this cache.
        /// </summary>
        private static ConcurrentDictionary<string, FormatParameters> _CachedFormatParametersDict = new ConcurrentDictionary<string, FormatParameters>(StringComparer.Ordinal);

        // similarly for http://msdn.microsoft.com/en-us/library/0c899ak8(v=vs.80).aspx
        private const string DEFAULT_FLOAT_FORMAT = "F9";

        public static string Exec(string format, double value)
        {
            //
            // 檢查Cache
            //
            FormatParameters parameters = null;
            // A cache hit skips parsing altogether. Any format stored here has a non-null
            // NumberFormat.
            if (_CachedFormatParametersDict.TryGetValue(format, out parameters))
                return FormatDouble(parameters, value);

            //
            // Parse Format String
            //

            // l for Long Integer (%ld) , z for Boolean (%zd), c for Character (%c) , s for String (%s)
            // d for Integer (%d), f for Floating-point (%f), b for Byte (%b) , h for Short (%h)
            // o for Octal (%o), x for Hexadecimal (%x)

            Match m = _Regex.Match(format);
            // If there is no conversion at all, for example "%d" or plain text, the value falls
            // back to nine fixed decimals.
            if (!m.Success)
                return value.ToString(DEFAULT_FLOAT_FORMAT);

            // some default behavior
            // see http://msdn.microsoft.com/en-us/library/56e442dc(v=VS.100).aspx#FormatString
            FormatParameters _parameters = new FormatParameters()
            {
                Alternate = false,
                Left2Right = false,
                PositiveSign = false,
                PositiveSpace = false,
                FieldLength = System.Int32.MinValue, // only right 2 left : padleft
                Padding = ' '
            };

            // complement0 is true when the width starts with '0', as in "%08f", which asks for
            // zero padding.
            bool complement0 = false;
            bool ShowDigitSeparator = false;
            string strFieldPrecision = null;
            char nativeFormat = '\0';

            if (m.Groups[2] != null && m.Groups[2].Value.Length > 0)
            {
                // the flags
                string strFormatFlags = m.Groups[2].Value;
                _parameters.Alternate = strFormatFlags.IndexOf('#') >= 0;
                _parameters.Left2Right = strFormatFlags.IndexOf('-') >= 0;
                _parameters.PositiveSign = strFormatFlags.IndexOf('+') >= 0;
                _parameters.PositiveSpace = strFormatFlags.IndexOf(' ') >= 0;
                ShowDigitSeparator = strFormatFlags.IndexOf('\'') >= 0;

                // C gives '+' precedence over ' ' when both flags are present.
                if (_parameters.PositiveSign && _parameters.PositiveSpace)
                    _parameters.PositiveSpace = false;
            }

            if (m.Groups[3] != null && m.Groups[3].Value.Length > 0)
            {
                // the min. field length
                _parameters.FieldLength = System.Convert.ToInt32(m.Groups[3].Value);

                // starts with 0 for complement
                complement0 = m.Groups[3].Value[0] == '0';
            }

            if (complement0)
            {
                // complement by space or 0
                _parameters.Padding = '0';
            }

            // Left justification and zero padding conflict, so left-justified fields always pad
            // with spaces.
            if (_parameters.Left2Right & complement0)
            {
                // allow only space (default) when complement 2 right
                complement0 = false;
                _parameters.Padding = ' ';
            }

            if (m.Groups[4] != null && m.Groups[4].Value.Length > 0)
            {
                // floating point precision
                strFieldPrecision = m.Groups[4].Value;
            }

            if (m.Groups[6] != null && m.Groups[6].Value.Length > 0)
            {
                // native format type , eEfg
                // other formats are ignore
                nativeFormat = m.Groups[6].Value[0];
            }

            // With no precision given, the precision becomes 6, the printf default; an explicit
            // ".0" stays, so "%.0f" of 3.7 prints 4.
            if (strFieldPrecision == null && nativeFormat != 's' && nativeFormat != 'c' && char.ToUpper(nativeFormat) != 'X' && nativeFormat != 'o')
            {
                // make sure element is enough , but no worry about overflow number of precisions
                strFieldPrecision = "6";
            }

            string strResult = string.Empty;

            switch (nativeFormat)
            {
                case '%':
                    strResult = "%"; // just print "%"
                    break;
                case 'f':
                    // With the ' flag, 'n' is used instead of 'f' so that .NET inserts group
                    // separators. For example, 1234.5 with "%'.1f" gives "1,234.5" under an
                    // invariant-style culture.
                    _parameters.LengthFormat = GetLengthFormat(_parameters.FieldLength, _parameters.Left2Right);
                    // Specifies fixed-point notation. The precision specifier indicates the number of decimal digits desired in the result string. If no precision is specified, a default of n is used.
                    _parameters.NumberFormat = GetNumberFormat(ShowDigitSeparator ? 'n' : 'f', strFieldPrecision);
                    strResult = FormatDouble(_parameters, value);
                    break;
                case 'E':
                case 'G':
                case 'e':
                case 'g':
                    _parameters.LengthFormat = GetLengthFormat(_parameters.FieldLength, _parameters.Left2Right);
                    _parameters.NumberFormat = GetNumberFormat(nativeFormat, strFieldPrecision);
                    strResult = FormatDouble(_parameters, value);
                    break;
                default:
                    // Only the '%' conversion reaches this point, and it leaves NumberFormat null.
                    // That format is never cached, so each call with it parses again.
                    strResult = value.ToString();
                    break;
            }

            //
            // 加入Cache
            //
            if (_parameters.NumberFormat != null)
                _CachedFormatParametersDict.TryAdd(format, _parameters);

            return strResult;
        }

        public static string Exec(string format, float value)
        {
            //
            // 檢查Cache
            //
            FormatParameters parameters = null;
            if (_CachedFormatParametersDict.TryGetValue(format, out parameters))
                return FormatFloat(parameters, value);

            //
            // Parse Format String
            //

            // l for Long Integer (%ld) , z for Boolean (%zd), c for Character (%c) , s for String (%s)
            // d for Integer (%d), f for Floating-point (%f), b for Byte (%b) , h for Short (%h)
            // o for Octal (%o), x for Hexadecimal (%x)

            Match m = _Regex.Match(format);
            if (!m.Success)
                return value.ToString(DEFAULT_FLOAT_FORMAT);

            // some default behavior
            // see http://msdn.microsoft.com/en-us/library/56e442dc(v=VS.100).aspx#FormatString
            FormatParameters _parameters = new FormatParameters()
            {
                Alternate = false,
                Left2Right = false,
                PositiveSign = false,
                PositiveSpace = false,
                FieldLength = System.Int32.MinValue, // only right 2 left : padleft
                Padding = ' '
            };

            bool complement0 = false;
            bool ShowDigitSeparator = false;
            string strFieldPrecision = null;
            char nativeFormat = '\0';

            if (m.Groups[2] != null && m.Groups[2].Value.Length > 0)
            {
                // the flags
                string strFormatFlags = m.Groups[2].Value;
                _parameters.Alternate = strFormatFlags.IndexOf('#') >= 0;
                _parameters.Left2Right = strFormatFlags.IndexOf('-') >= 0;
                _parameters.PositiveSign = strFormatFlags.IndexOf('+') >= 0;
                _parameters.PositiveSpace = strFormatFlags.IndexOf(' ') >= 0;
                ShowDigitSeparator = strFormatFlags.IndexOf('\'') >= 0;

                if (_parameters.PositiveSign && _parameters.PositiveSpace)
                    _parameters.PositiveSpace = false;
            }

            if (m.Groups[3] != null && m.Groups[3].Value.Length > 0)
            {
                // the min. field length
                _parameters.FieldLength = System.Convert.ToInt32(m.Groups[3].Value);

                // starts with 0 for complement
                complement0 = m.Groups[3].Value[0] == '0';
            }

            if (complement0)
            {
                // complement by space or 0
                _parameters.Padding = '0';
            }

            if (_parameters.Left2Right & complement0)
            {
                // allow only space (default) when complement 2 right
                complement0 = false;
                _parameters.Padding = ' ';
            }

            if (m.Groups[4] != null && m.Groups[4].Value.Length > 0)
            {
                // floating point precision
                strFieldPrecision = m.Groups[4].Value;
            }

            if (m.Groups[6] != null && m.Groups[6].Value.Length > 0)
            {
                // native format type , eEfg
                // other formats are ignore
                nativeFormat = m.Groups[6].Value[0];
            }

            if (strFieldPrecision == null && nativeFormat != 's' && nativeFormat != 'c' && char.ToUpper(nativeFormat) != 'X' && nativeFormat != 'o')
            {
                // make sure element is enough , but no worry about overflow number of precisions
                strFieldPrecision = "6";
            }

            string strResult = string.Empty;

            switch (nativeFormat)
            {
                case '%':
                    strResult = "%"; // just print "%"
                    break;
                case 'f':
                    _parameters.LengthFormat = GetLengthFormat(_parameters.FieldLength, _parameters.Left2Right);
                    // Specifies fixed-point notation. The precision specifier indicates the number of decimal digits desired in the result string. If no precision is specified, a default of n is used.
                    _parameters.NumberFormat = GetNumberFormat(ShowDigitSeparator ? 'n' : 'f', strFieldPrecision);
                    strResult = FormatFloat(_parameters, value);
                    break;
                case 'E':
                case 'G':
                case 'e':
                case 'g':
                    _parameters.LengthFormat = GetLengthFormat(_parameters.FieldLength, _parameters.Left2Right);
                    _parameters.NumberFormat = GetNumberFormat(nativeFormat, strFieldPrecision);
                    strResult = FormatFloat(_parameters, value);
                    break;
                default:
                    strResult = value.ToString();
                    break;
            }

            //
            // 加入Cache
            //
            if (_parameters.NumberFormat != null)
                _CachedFormatParametersDict.TryAdd(format, _parameters);

            return strResult;
        }

        private static string FormatDouble(FormatParameters parameters, double value)
        {
            // Formatting uses the current culture, so decimal and group separators follow the
            // thread culture.
            string result = string.Format(parameters.NumberFormat, value);

            // The space-padded path lets composite alignment do the padding. For example, width 8
            // with right justification becomes "{0,8}".
            if (parameters.Left2Right || parameters.Padding == ' ')
            {
                if (IsPositive(value, true))
                    result = ((parameters.PositiveSign) ? "+" : (parameters.PositiveSpace) ? " " : string.Empty) + result;

                result = string.Format(parameters.LengthFormat, result);
            }
            else //2 right => Padleft
            {
                // For zero padding, the sign is removed first so that the zeros can go between the
                // sign and the digits. For example, "%08.2f" of -3.5 gives "-0003.50".
                if (result.StartsWith("-"))
                    result = result.Substring(1);

                // One column is kept back for the sign, which is added afterwards.
                if (parameters.FieldLength != System.Int32.MinValue)
                    result = result.PadLeft(parameters.FieldLength - 1, parameters.Padding);

                if (IsPositive(value, true))
                    result = ((parameters.PositiveSign) ? "+" : (parameters.PositiveSpace) ? " " : ((parameters.FieldLength != System.Int32.MinValue) ? parameters.Padding.ToString() : string.Empty)) + result;
                else
                    result = "-" + result;
            }

            return result;
        }

        /// <summary>
        /// This has the same logic as FormatDouble, for float values.
        /// </summary>
        private static string FormatFloat(FormatParameters parameters, float value)
        {
            string result = string.Format(parameters.NumberFormat, value);

            if (parameters.Left2Right || parameters.Padding == ' ')
            {
                if (IsPositive(value, true))
                    result = ((parameters.PositiveSign) ? "+" : (parameters.PositiveSpace) ? " " : string.Empty) + result;

                result = string.Format(parameters.LengthFormat, result);
            }
            else //2 right => Padleft
            {
                if (result.StartsWith("-"))
                    result = result.Substring(1);

                if (parameters.FieldLength != System.Int32.MinValue)
                    result = result.PadLeft(parameters.FieldLength - 1, parameters.Padding);

                if (IsPositive(value, true))
                    result = ((parameters.PositiveSign) ? "+" : (parameters.PositiveSpace) ? " " : ((parameters.FieldLength != System.Int32.MinValue) ? parameters.Padding.ToString() : string.Empty)) + result;
                else
                    result = "-" + result;
            }

            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        private static string GetLengthFormat(int fieldLength, bool left2Right)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("{0");

            // Int32.MinValue marks "no width given". In that case the alignment component is
            // omitted entirely.
            if (fieldLength != System.Int32.MinValue)
            {
                builder.Append(',');
                builder.Append(left2Right ? "-" : string.Empty);
                builder.Append(fieldLength.ToString());
            }

            builder.Append("}");
            return builder.ToString();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        private static string GetNumberFormat(char nativeFormat, string fieldPrecision)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("{0:");
            builder.Append(nativeFormat);
            builder.Append(fieldPrecision);
            builder.Append("}");
            return builder.ToString();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        private static bool IsPositive(double value, bool zeroIsPositive)
        {
            // Negative zero compares equal to zero, so -0.0 counts as positive here.
            if (!zeroIsPositive)
                return value > 0;

            return value >= 0;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
        private static bool IsPositive(float value, bool zeroIsPositive)
        {
            if (!zeroIsPositive)
                return value > 0;

            return value >= 0;
        }

        /// <summary>
        /// Trailing zeros, and then a dangling '.', are trimmed, so 1.500 with "F3" becomes "1.5".
        /// A result without a decimal point, or with an exponent, is kept, for example 100 with
        /// "F0" gives "100".
        /// NaN and Infinity are returned unchanged.
        /// </summary>
        public static string Format(this float value, string format)
        {
            if (float.IsNaN(value) || float.IsInfinity(value))
                return value.ToString();

            string text = value.ToString(format);
            return text.Contains('.') && text.IndexOfAny(new[] { 'E', 'e' }) < 0 ? text.TrimEnd('0').TrimEnd('.') : text;
        }

        public static string Format(this double value, string format)
        {
            if (double.IsNaN(value) || double.IsInfinity(value))
                return value.ToString();

            string text = value.ToString(format);
            return text.Contains('.') && text.IndexOfAny(new[] { 'E', 'e' }) < 0 ? text.TrimEnd('0').TrimEnd('.') : text;
        }
    }
}
