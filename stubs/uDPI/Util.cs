// Stand-in for the maker's framework: uDPI.Util and uDPI.DataTypes.DataValues (data types, typed values, comparing, formatting, include-if).
using System;
using System.Globalization;
using System.Linq;
using uDPI.DataTypes.DataValues;
using uDPI.Log;

namespace uDPI.DataTypes.DataValues
{
    /// <summary>A value converted to a variable's data type; a value that does not convert stays as it is.</summary>
    [Serializable]
    public class DataValue
    {
        public DataValue() { }
        public DataValue(object value) { Value = value; }

        public object Value { get; set; }

        public static DataValue GetDataValue(Type dataType, object value)
        {
            if (value == null || dataType == null || dataType.IsInstanceOfType(value)) return new DataValue(value);
            try {
                return new DataValue(Convert.ChangeType(value, dataType, CultureInfo.InvariantCulture));
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException) {
                return new DataValue(value);
            }
        }

        public override string ToString() { return Convert.ToString(Value, CultureInfo.InvariantCulture); }
    }
}

namespace uDPI.Util
{
    public static class DPIUtility
    {
        /// <summary>The .NET type of a package data type ("Int16", "Float", ...); an unknown one is text.</summary>
        public static Type GetDataType(string dataType)
        {
            switch (dataType) {
                case "Bool": return typeof(bool);
                case "Int8": return typeof(sbyte);
                case "Int16": return typeof(short);
                case "Int24":
                case "Int32": return typeof(int);
                case "Byte": return typeof(byte);
                case "UInt16": return typeof(ushort);
                case "UInt24":
                case "UInt32": return typeof(uint);
                case "Float": return typeof(float);
                case "Date": return typeof(DateTime);
                default: return typeof(string);
            }
        }

        /// <summary>
        /// Formats a value with a .NET format: a composite one ("{0:F2} mA") or a plain one ("F2",
        /// a date pattern). Text that reads as a number or a date is formatted as one.
        /// </summary>
        public static string Format(object value, string format)
        {
            if (value == null) return null;
            if (string.IsNullOrEmpty(format)) return value.ToString();
            var text = value as string;
            double number;
            DateTime date;
            if (text != null && double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number)) value = number;
            else if (text != null && DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out date)) value = date;
            if (format.Contains("{0")) return string.Format(CultureInfo.CurrentCulture, format, value);
            var formattable = value as IFormattable;
            return formattable != null ? formattable.ToString(format, CultureInfo.CurrentCulture) : value.ToString();
        }

        /// <summary>
        /// Evaluates an include-if against values read: terms "Name==Value" or "Name!=Value",
        /// joined by "&amp;&amp;" (all) and "||" (any, binding looser). Empty includes.
        /// </summary>
        public static bool IsFeatureSetMatch(string includeIf, Func<string, object> read)
        {
            if (string.IsNullOrWhiteSpace(includeIf)) return true;
            return includeIf.Split(new[] { "||" }, StringSplitOptions.None).Any(any =>
                any.Split(new[] { "&&" }, StringSplitOptions.None).All(term => {
                    var negate = term.Contains("!=");
                    var parts = term.Split(new[] { negate ? "!=" : "==" }, 2, StringSplitOptions.None);
                    if (parts.Length < 2) return false;
                    var equal = string.Equals(Convert.ToString(read(parts[0].Trim()), CultureInfo.InvariantCulture), parts[1].Trim());
                    return equal != negate;
                }));
        }
    }

    /// <summary>Compares two values as the given data type; values that do not convert compare as text.</summary>
    public class ValueComparer
    {
        private readonly Type _DataType;
        private readonly ILogger _Log;

        public ValueComparer(string dataType, ILogger logger)
        {
            _DataType = DPIUtility.GetDataType(dataType);
            _Log = logger;
        }

        public int Comapre(object first, object second)
        {
            if (first == null || second == null) return first == null ? (second == null ? 0 : -1) : 1;
            var a = DataValue.GetDataValue(_DataType, first).Value;
            var b = DataValue.GetDataValue(_DataType, second).Value;
            if (a.GetType() == b.GetType() && a is IComparable) return ((IComparable)a).CompareTo(b);
            if (_DataType != typeof(string)) _Log?.Debug("ValueComparer::Comapre: values that are not of type " + _DataType.Name + " compared as text");
            return string.CompareOrdinal(Convert.ToString(a, CultureInfo.InvariantCulture), Convert.ToString(b, CultureInfo.InvariantCulture));
        }
    }
}
