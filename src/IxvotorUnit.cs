/*
 * Provides a fixed catalog of voltage, current, resistance, frequency and time units, each a
 * string constant carrying its conversion factors and a printf-style print format as attributes.
 * The static constructor reflects over these public fields once and builds a case-insensitive map
 * from each unit name to its converters. Each unit's converters are keyed by the source unit they
 * accept. Lookups are keyed by the target unit: GetScale finds the target's converter for the
 * source and returns its factor, which Convert multiplies in. ConvertTo, ConvertFrom and
 * GetBaseUnit instead use the target's converter marked default. Unknown units fall back to factor
 * 1, an unchanged value or the default format, except in the string-parsing Convert, which throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

namespace Ixvotor.Core.Common
{
    public static class IxvotorUnit
    {
        public const string PRINT_FORMAT_KEY_PREFIX = "PRINT_FORMAT_";
        /// <summary>
        /// Formatting this pattern with a unit name gives a key such as PRINT_FORMAT_mV.
        /// </summary>
        public const string PRINT_FORMAT_KEY_PATTERN = PRINT_FORMAT_KEY_PREFIX + "{0}";
        /// <summary>
        /// Printf-style format used by V, A and Hz, and returned by GetPrintFormat for any unit not
        /// in the catalog.
        /// </summary>
        public const string DFEAULT_PRINT_FORMAT = "%.9f";

        /// <summary>
        /// Supported Units
        /// </summary>
        #region Voltage
        [UnitProperty(IxvotorUnitCategory.Voltage, DFEAULT_PRINT_FORMAT)]
        [UnitConverter("V", 1, true)]
        [UnitConverter("mV", 1E-3)]
        [UnitConverter("uV", 1E-6)]
        [UnitConverter("nV", 1E-9)]
        public const string V = "V";

        /// <summary>
        /// Each UnitConverter names a source unit and the factor that turns a value in it into this
        /// field's unit: 1 V becomes 1E+3 mV and 1 uV becomes 1E-3 mV. The entry marked true is the
        /// base used by ConvertTo, ConvertFrom and GetBaseUnit.
        /// </summary>
        [UnitProperty(IxvotorUnitCategory.Voltage, "%.6f")]
        [UnitConverter("V", 1E+3, true)]
        [UnitConverter("mV", 1)]
        [UnitConverter("uV", 1E-3)]
        [UnitConverter("nV", 1E-6)]
        public const string mV = "mV";

        [UnitProperty(IxvotorUnitCategory.Voltage, "%.6f")]
        [UnitConverter("V", 1E+6, true)]
        [UnitConverter("mV", 1E+3)]
        [UnitConverter("uV", 1)]
        [UnitConverter("nV", 1E-3)]
        public const string uV = "uV";

        [UnitProperty(IxvotorUnitCategory.Voltage, "%.6f")]
        [UnitConverter("V", 1E+9, true)]
        [UnitConverter("mV", 1E+6)]
        [UnitConverter("uV", 1E+3)]
        [UnitConverter("nV", 1)]
        public const string nV = "nV";
        #endregion

        #region Current
        /// <summary>
        /// Current units repeat the voltage factors, with A as the default base for every current
        /// field.
        /// </summary>
        [UnitProperty(IxvotorUnitCategory.Current, DFEAULT_PRINT_FORMAT)]
        [UnitConverter("A", 1, true)]
        [UnitConverter("mA", 1E-3)]
        [UnitConverter("uA", 1E-6)]
        [UnitConverter("nA", 1E-9)]
        public const string A = "A";

        [UnitProperty(IxvotorUnitCategory.Current, "%.6f")]
        [UnitConverter("A", 1E+3, true)]
        [UnitConverter("mA", 1)]
        [UnitConverter("uA", 1E-3)]
        [UnitConverter("nA", 1E-6)]
        public const string mA = "mA";

        [UnitProperty(IxvotorUnitCategory.Current, "%.6f")]
        [UnitConverter("A", 1E+6, true)]
        [UnitConverter("mA", 1E+3)]
        [UnitConverter("uA", 1)]
        [UnitConverter("nA", 1E-3)]
        public const string uA = "uA";

        [UnitProperty(IxvotorUnitCategory.Current, "%.6f")]
        [UnitConverter("A", 1E+9, true)]
        [UnitConverter("mA", 1E+6)]
        [UnitConverter("uA", 1E+3)]
        [UnitConverter("nA", 1)]
        public const string nA = "nA";
        #endregion

        #region Resistance
        /// <summary>
        /// With Kohm as the source, 1 Kohm converts to 1E+3 ohm; in the Kohm field below, 1 ohm
        /// converts to 1E-3 Kohm.
        /// </summary>
        [UnitProperty(IxvotorUnitCategory.Resistance, "%.6f")]
        [UnitConverter("ohm", 1, true)]
        [UnitConverter("Kohm", 1E+3)]
        public const string ohm = "ohm";

        [UnitProperty(IxvotorUnitCategory.Resistance, "%.6f")]
        [UnitConverter("ohm", 1E-3, true)]
        [UnitConverter("Kohm", 1)]
        public const string Kohm = "Kohm";
        #endregion

        #region Frequency
        /// <summary>
        /// Every frequency field takes Hz as its default base, even GHz, so GetBaseUnit("GHz")
        /// gives "Hz" and ConvertTo(2E9, "GHz") gives 2 (2E9 × 1E-9).
        /// </summary>
        [UnitProperty(IxvotorUnitCategory.Frequency, "%.6f")]
        [UnitConverter("GHz", 1)]
        [UnitConverter("MHz", 1E-3)]
        [UnitConverter("KHz", 1E-6)]
        [UnitConverter("Hz", 1E-9, true)]
        public const string GHz = "GHz";

        [UnitProperty(IxvotorUnitCategory.Frequency, "%.6f")]
        [UnitConverter("GHz", 1E+3)]
        [UnitConverter("MHz", 1)]
        [UnitConverter("KHz", 1E-3)]
        [UnitConverter("Hz", 1E-6, true)]
        public const string MHz = "MHz";

        [UnitProperty(IxvotorUnitCategory.Frequency, "%.6f")]
        [UnitConverter("GHz", 1E+6)]
        [UnitConverter("MHz", 1E+3)]
        [UnitConverter("KHz", 1)]
        [UnitConverter("Hz", 1E-3, true)]
        public const string KHz = "KHz";

        [UnitProperty(IxvotorUnitCategory.Frequency, DFEAULT_PRINT_FORMAT)]
        [UnitConverter("GHz", 1E+9)]
        [UnitConverter("MHz", 1E+6)]
        [UnitConverter("KHz", 1E+3)]
        [UnitConverter("Hz", 1, true)]
        public const string Hz = "Hz";
        #endregion

        #region Time
        [UnitProperty(IxvotorUnitCategory.Time, "%.6f")]
        [UnitConverter("s", 1, true)]
        [UnitConverter("ms", 1E-3)]
        [UnitConverter("us", 1E-6)]
        [UnitConverter("ns", 1E-9)]
        public const string s = "s";

        /// <summary>
        /// Millisecond, microsecond and nanosecond fields print with an integer format, while s
        /// keeps six decimals.
        /// </summary>
        [UnitProperty(IxvotorUnitCategory.Time, "%d")]
        [UnitConverter("s", 1E+3, true)]
        [UnitConverter("ms", 1)]
        [UnitConverter("us", 1E-3)]
        [UnitConverter("ns", 1E-6)]
        public const string ms = "ms";

        [UnitProperty(IxvotorUnitCategory.Time, "%d")]
        [UnitConverter("s", 1E+6, true)]
        [UnitConverter("ms", 1E+3)]
        [UnitConverter("us", 1)]
        [UnitConverter("ns", 1E-3)]
        public const string us = "us";

        [UnitProperty(IxvotorUnitCategory.Time, "%d")]
        [UnitConverter("s", 1E+9, true)]
        [UnitConverter("ms", 1E+6)]
        [UnitConverter("us", 1E+3)]
        [UnitConverter("ns", 1)]
        public const string ns = "ns";
        #endregion

        /// <summary>
        /// Matches the first signed decimal number anywhere in the input, with optional fraction
        /// and exponent: in "-1.5e-3mV" it takes "-1.5e-3".
        /// </summary>
        private static readonly Regex numericRegex = new Regex(@"[-+]?\d*\.?\d+(?:[eE][-+]?\d+)?");
        /// <summary>
        /// Matches only a run of letters (µ and Ω included) at the very end of the input. "5 mV"
        /// yields "mV", but any whitespace after the unit leaves an empty match.
        /// </summary>
        private static readonly Regex unitRegex = new Regex(@"[a-zA-ZµΩ]+$");
        /// <summary>
        /// Keyed by the constant's field name, which equals its value for every unit here; like the
        /// per-unit maps, it compares without regard to case.
        /// </summary>
        private static readonly Dictionary<string, UnitConvertMap> _UnitConvertMapByNameDictionary = new Dictionary<string, UnitConvertMap>(StringComparer.OrdinalIgnoreCase);

        static IxvotorUnit()
        {
            // GetFields returns only public fields, so the private regexes and map are never seen;
            // the PRINT_FORMAT constants lack UnitProperty and are skipped below.
            foreach (FieldInfo item in typeof(IxvotorUnit).GetFields())
            {
                UnitPropertyAttribute property = item.GetCustomAttribute<UnitPropertyAttribute>();
                IEnumerable<UnitConverterAttribute> converters = item.GetCustomAttributes<UnitConverterAttribute>();
                if (property == null)
                    continue;
                if (converters == null || !converters.Any())
                    continue;
                // Add throws on a repeated name, and building the map throws if a field repeats a
                // converter base or marks none as default. Either failure surfaces as a type
                // initialization error on first use of the class.
                var map = new UnitConvertMap(item.Name, property, converters);
                _UnitConvertMapByNameDictionary.Add(item.Name, map);
            }
        }

        public static List<string> GetSupportUnits()
        {
            // Every catalogued unit name, across all categories.
            return _UnitConvertMapByNameDictionary.Keys.ToList();
        }

        public static List<string> GetSupportUnits(IxvotorUnitCategory category)
        {
            // Takes the converter bases of the first map found in the category rather than merging
            // maps. Every field of a category here lists the same units, so this yields the
            // category's units; a category with no fields gives an empty list.
            var map = _UnitConvertMapByNameDictionary.Values.FirstOrDefault(t => t.Property.Category == category);
            return map?.Map?.Keys?.ToList() ?? new List<string>();
        }

        public static bool IsSupport(string target) => _UnitConvertMapByNameDictionary.ContainsKey(target);

        public static bool IsSupport(string source, string target)
        {
            // Looks in the target's converters for the source, so both must share a category:
            // IsSupport("V", "mA") is false.
            if (_UnitConvertMapByNameDictionary.TryGetValue(target, out var map) && map.TryGetConverter(source, out _))
                return true;
            return false;
        }

        /// <summary>
        /// 取得倍率
        /// </summary>
        /// <param name="source">來源單位(EX:"V"、"nA")</param>
        /// <param name="target">目標單位(EX:"V"、"nA")</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double GetScale(string source, string target)
        {
            // Example: GetScale("uV", "mV") finds the mV map, then its uV converter, and returns
            // 1E-3. An unknown target, or a source from another category, returns 1, so the
            // conversion keeps the value.
            if (_UnitConvertMapByNameDictionary.TryGetValue(target, out var map) && map.TryGetConverter(source, out var converter))
                return converter.Scale;
            return 1;
        }

        /// <summary>
        /// 轉換成 Base
        /// </summary>
        /// <param name="value"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double ConvertTo(double value, string target)
        {

            // Multiplies by the target's default factor, turning a value in the base unit into the
            // target. ConvertTo(2, "mV") gives 2000 and ConvertTo(2, "V") gives 2; an unknown
            // target returns the value as is.
            if (_UnitConvertMapByNameDictionary.TryGetValue(target, out var map))
                return value * map.Default.Scale;
            return value;
        }

        /// <summary>
        /// 從 Base 轉換成目標單位
        /// </summary>
        /// <param name="value"></param>
        /// <param name="unit"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double ConvertFrom(double value, string unit)
        {
            // Inverse of ConvertTo: it divides by the same default factor, so ConvertFrom(2000,
            // "mV") gives 2, in V.
            if (_UnitConvertMapByNameDictionary.TryGetValue(unit, out var map))
                return value / map.Default.Scale;
            return value;
        }

        /// <summary>
        /// Equals value times GetScale: Convert(3, "V", "mV") gives 3000, while an unsupported pair
        /// returns the value unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double Convert(double value, string source, string target)
        {
            double scale = GetScale(source, target);
            return value * scale;
        }

        public static double Convert(string input, string target)
        {
            // Input with no digits leaves an empty match, which fails TryParse below.
            var numeric = numericRegex.Match(input).Value;
            var unit = unitRegex.Match(input).Value.ToLower();
            // The unit is lowercased and the target must have a converter for it, so for target
            // "mV" the input may be in "V", "mV", "uV" or "nV".
            if (!double.TryParse(numeric, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double value) || !IsSupport(unit, target))
                throw new ArgumentException("Invalid numeric value in input: " + input + " targetUnit=" + target);
            // Example: Convert("1.5V", "mV") parses 1.5 with unit "v", finds the V converter of mV
            // and returns 1500.
            return Convert(value, unit, target);
        }

        public static string GetPrintFormat(string unit)
        {
            // Returns the field's own format, e.g. "%d" for "ms"; unknown units get the
            // nine-decimal default.
            if (_UnitConvertMapByNameDictionary.TryGetValue(unit, out var map))
                return map.Property.PrintFormat;
            return DFEAULT_PRINT_FORMAT;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetBaseUnit(string unit)
        {
            // The base is the source named by the default converter, e.g. "V" for "nV" and "Hz"
            // for "MHz"; unknown units come back unchanged.
            if (_UnitConvertMapByNameDictionary.TryGetValue(unit, out var map))
                return map.Default.Base;
            return unit;
        }

        /// <summary>
        /// Per-unit lookup built once by the static constructor and only read afterwards; Map keys
        /// are the source units this unit accepts.
        /// </summary>
        private class UnitConvertMap
        {
            public string Name { get; }

            public UnitPropertyAttribute Property { get; }

            public UnitConverterAttribute Default { get; }

            public Dictionary<string, UnitConverterAttribute> Map { get; }

            public UnitConvertMap(string name, UnitPropertyAttribute property, IEnumerable<UnitConverterAttribute> converters)
            {
                Name = name;
                Property = property;
                // ToDictionary throws when two converters share a base, compared ignoring case.
                Map = converters.ToDictionary(t => t.Base, t => t, StringComparer.OrdinalIgnoreCase);
                // First throws InvalidOperationException when no converter is marked default.
                Default = converters.First(t => t.Default);
            }

            public bool TryGetConverter(string name, out UnitConverterAttribute converter) => Map.TryGetValue(name, out converter);
        }

        /// <summary>
        /// Applied once per source unit on a field; Scale is the factor from Base to the field's
        /// unit.
        /// </summary>
        [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
        private sealed class UnitConverterAttribute : Attribute
        {
            public string Base { get; }

            public double Scale { get; }

            public bool Default { get; }

            public UnitConverterAttribute(string @base, double scale, bool @default = false)
            {
                Base = @base;
                Scale = scale;
                Default = @default;
            }
        }

        /// <summary>
        /// At most one per field; a field without it is left out of the catalog.
        /// </summary>
        [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
        private sealed class UnitPropertyAttribute : Attribute
        {
            public IxvotorUnitCategory Category { get; }

            public string PrintFormat { get; }

            public UnitPropertyAttribute(IxvotorUnitCategory category, string format)
            {
                Category = category;
                PrintFormat = format;
            }
        }
    }
}
