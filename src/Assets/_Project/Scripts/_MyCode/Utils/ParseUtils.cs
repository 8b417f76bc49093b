// Reads model values from text, falling back to a default when the text can't be read.
using System;
using System.Globalization;

public static class ParseUtils
{
    /// <summary>
    /// With no default given, unreadable text yields default(T), the enum's zero value.
    /// </summary>
    public static T parseEnum<T>(string value) where T : struct
    {
        return parseEnum<T>(value, default(T));
    }

    /// <summary>
    /// The default comes as text and is parsed case-insensitively first; if it can't be read
    /// either, the result is default(T).
    /// </summary>
    public static T parseEnum<T>(string value, string defaultValue) where T : struct
    {
        T result;
        if (Enum.TryParse<T>(defaultValue, true, out result))
        {
            return parseEnum<T>(value, result);
        }
        return parseEnum<T>(value, default(T));
    }

    /// <summary>
    /// Null or empty text goes straight to the default. Otherwise the trimmed text is matched
    /// ignoring case, so " red " reads the same as "Red".
    /// </summary>
    public static T parseEnum<T>(string value, T defaultValue) where T : struct
    {
        T result;
        if (!string.IsNullOrEmpty(value) && Enum.TryParse<T>(value.Trim(), true, out result))
        {
            return result;
        }
        return defaultValue;
    }

    /// <summary>
    /// For an enum type known only at runtime: value is tried first, then defaultValue. If neither
    /// parses, Activator.CreateInstance gives the boxed zero value of the enum.
    /// </summary>
    public static object parseEnum(Type enumType, string value, string defaultValue)
    {
        object result;
        if (!string.IsNullOrEmpty(value) && Enum.TryParse(enumType, value.Trim(), true, out result))
        {
            return result;
        }
        if (!string.IsNullOrEmpty(defaultValue) && Enum.TryParse(enumType, defaultValue.Trim(), true, out result))
        {
            return result;
        }
        return Activator.CreateInstance(enumType);
    }

    /// <summary>
    /// Parsing uses the invariant culture and NumberStyles.Integer (sign and surrounding spaces
    /// only), so "1,000" fails on every device; if both strings fail, the result is 0.
    /// </summary>
    public static int parseInt(string value, string defaultValue)
    {
        int result;
        if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
        {
            return result;
        }
        return int.TryParse(defaultValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : 0;
    }

    /// <summary>
    /// With the invariant culture the decimal separator is a point: "1.5" reads 1.5, while "1,5"
    /// falls back to the default.
    /// </summary>
    public static float parseFloat(string value, string defaultValue)
    {
        float result;
        if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
        {
            return result;
        }
        return float.TryParse(defaultValue, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : 0f;
    }

    public static bool parseBool(string value, string defaultValue)
    {
        bool result;
        if (tryParseBool(value, out result))
        {
            return result;
        }
        // If the default can't be read either, the result is false.
        return tryParseBool(defaultValue, out result) && result;
    }

    /// <summary>
    /// Only null or empty counts as missing; text made only of spaces is returned as it is.
    /// </summary>
    public static string parseString(string value, string defaultValue)
    {
        return string.IsNullOrEmpty(value) ? defaultValue : value;
    }

    /// <summary>
    /// Accepts "1" and "0" after trimming, then falls back to bool.TryParse, which takes "true" and
    /// "false" in any case.
    /// </summary>
    private static bool tryParseBool(string value, out bool result)
    {
        if (value != null && (value.Trim() == "1" || value.Trim() == "0"))
        {
            result = value.Trim() == "1";
            return true;
        }
        return bool.TryParse(value, out result);
    }
}
