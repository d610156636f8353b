/*
 * Static helpers that read typed values from LINQ to XML elements. The attribute readers return a
 * default (0, null, false or a given value) when the attribute is absent, and the number readers
 * also do so when it cannot be parsed. Numbers are parsed with the en-US culture, and integers may
 * also be written as percentages. The param readers look in a named child element's value
 * attribute, and OpenXML loads an XML asset through IOHelper.OpenStream.
 */
using System;
using System.Xml.Linq;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Dugen
{
/*
Перекодировка XMLParser'а в формат LINQ.
*/
	public struct ValueMultiplierPair
	{
		public int value;
		public float multiplier;
	}
	
    public class XMLParser
    {
		/// <summary>
		/// A fixed culture, so "1.5" parses with a dot whatever the device's locale is.
		/// </summary>
		static CultureInfo culture = new CultureInfo("en-US");
		/// <summary>
		/// Captures the signed digits before a percent sign: "-25%" gives -25, and "+10%" gives 10
		/// after int.Parse.
		/// </summary>
		static Regex percentExp = new Regex("([\\-\\+\\d]+)%");
		
        /// <summary>
        /// Returns 0 when the attribute is missing or unparsable. NumberStyles.Float also accepts
        /// an exponent such as "1e2".
        /// </summary>
        public static float GetFloatValue(XElement elem, string attribute)
        {
			float result = 0;

            var attr = elem.Attribute(attribute);
            if (attr == null)
                return 0;

            string strVal = attr.Value;
			if (float.TryParse(strVal, NumberStyles.Float, culture, out result))
				return result;
            return 0;
        }
		public static float GetFloatValue(XElement elem, string attribute, float defaultValue)
		{
			float result;

			var attr = elem.Attribute(attribute);
			if (attr == null)
				return defaultValue;

			string strVal = attr.Value;
			if (float.TryParse(strVal, NumberStyles.Float, culture, out result))
				return result;
			return defaultValue;
		}
		
        /// <summary>
        /// Reads a plain integer first; otherwise a percentage such as "30%" yields 30. Anything
        /// else, or a missing attribute, gives 0.
        /// </summary>
        public static int GetIntValue(XElement elem, string attribute)
        {
			int result = 0;

            var attr = elem.Attribute(attribute);
            if (attr == null)
                return 0;

            string strVal = attr.Value;
			if (int.TryParse(strVal, out result))
				return result;
			else
			{
				var m = percentExp.Match(strVal);
				if (m.Success)
					result = int.Parse(m.Groups[1].Value);
			}
            return result;
        }
		public static string GetStringValue(XElement elem, string attribute)
		{
			var attr = elem.Attribute(attribute);
			if (attr == null)
				return null;

			return attr.Value;
		}
		
		public static string GetStringValue(XElement elem, string attribute, string defaultValue)
		{
			var attr = elem.Attribute(attribute);
			if (attr == null)
				return defaultValue;

			return attr.Value;
		}
		
		/// <summary>
		/// Works like the two-argument version, except that the given default replaces 0 both for a
		/// missing attribute and for text that is neither an integer nor a percentage.
		/// </summary>
		public static int GetIntValue(XElement elem, string attribute, int defaultValue)
		{
			int result;

			var attr = elem.Attribute(attribute);
			if (attr == null)
				return defaultValue;

			string strVal = attr.Value;
			if (int.TryParse(strVal, out result))
				return result;
			else
			{
				var m = percentExp.Match(strVal);
				if (m.Success)
					result = int.Parse(m.Groups[1].Value);
				else
					return defaultValue;
			}
			return result;
		}

		public static bool GetBoolValue(XElement elem, string attribute)
		{
			return GetBoolValue(elem, attribute, false);
		}

		/// <summary>
		/// The check is case-sensitive: only the exact text "true" is true, so "True" or "1" read
		/// as false. The default applies only when the attribute is absent.
		/// </summary>
		public static bool GetBoolValue(XElement elem, string attribute, bool defaultValue)
		{
			var attr = elem.Attribute(attribute);
			if (attr == null)
				return defaultValue;

			return attr.Value == "true";
		}

		/// <summary>
		/// mul is given in tenths: mul="15" gives a multiplier of about 1.5 (0.1f * 15). Without
		/// the child element both parts come from the defaults; inside it, each missing attribute
		/// falls back on its own default.
		/// </summary>
		public static ValueMultiplierPair GetParamValueMultiplier(XElement elem, string paramName, int defaultValue, int defaultMulInt)
		{
			var p1 = elem.Element(paramName);
			ValueMultiplierPair result;
			result.multiplier = 0.1f * defaultMulInt;
			result.value = defaultValue;
			if (p1 != null)
			{
				result.multiplier = 0.1f * GetIntValue(p1, "mul", defaultMulInt);
				result.value = GetIntValue(p1, "value", defaultValue);
			}
			return result;
		}
		/// <summary>
		/// Reads the value attribute of the named child element, or returns the default when that
		/// element is absent.
		/// </summary>
		public static int GetIntParamValue(XElement elem, string paramName, int defaultValue)
		{
			var p1 = elem.Element(paramName);
			if (p1 != null)
			{
				return GetIntValue(p1, "value", defaultValue);
			}
			return defaultValue;
		}
		public static float GetFloatParamValue(XElement elem, string paramName, float defaultValue)
		{
			var p1 = elem.Element(paramName);
			if (p1 != null)
			{
				return GetFloatValue(p1, "value", defaultValue);
			}

			return defaultValue;
		}
		
		public static string GetStringParamValue(XElement elem, string paramName, string defaultValue)
		{
			var p1 = elem.Element(paramName);
			if (p1 != null)
				return GetStringValue(p1, "value", defaultValue);
			return defaultValue;
		}
		
		/// <summary>
		/// Reads the asset stream into an XDocument; disposing the reader also closes the stream.
		/// If the stream is null, the StreamReader constructor throws ArgumentNullException.
		/// </summary>
		public static XDocument OpenXML(string name)
		{
			var stream = IOHelper.OpenStream(name);
			using (var reader = new System.IO.StreamReader(stream))
				return XDocument.Load(reader);
		}
    }
}
