// Time conversions and the short texts that show a duration ("1d 4h", "5m 30s").
using System;
using System.Text;

public static class TimeUtils
{
    /// <summary>
    /// Each value is the most units getTimeString shows; ALL (4) shows days down to seconds.
    /// </summary>
    public enum ETimeFormatOneLine
    {
        ONE = 1,
        TWO = 2,
        THREE = 3,
        ALL = 4
    }

    private const int SEC_PER_MIN = 60;
    private const int SEC_PER_HOUR = 3600;
    private const int SEC_PER_DAY = 86400;
    /// <summary>
    /// Unit sizes run from largest to smallest, and UNIT_NAMES is indexed in step with them.
    /// </summary>
    private static readonly int[] UNIT_SECS = { SEC_PER_DAY, SEC_PER_HOUR, SEC_PER_MIN, 1 };
    private static readonly string[] UNIT_NAMES = { "d", "h", "m", "s" };

    public static double day2Sec(double days)
    {
        return days * SEC_PER_DAY;
    }

    public static double hour2Sec(double hours)
    {
        return hours * SEC_PER_HOUR;
    }

    public static double min2Sec(double minutes)
    {
        return minutes * SEC_PER_MIN;
    }

    public static string getTimeString(double sec, bool withSpaces, ETimeFormatOneLine format)
    {
        return getTimeString(sec, withSpaces, (int)format);
    }

    // The largest non-zero units, at most maxUnits of them; withSpaces puts a space between number and unit.
    public static string getTimeString(double sec, bool withSpaces = false, int maxUnits = (int)ETimeFormatOneLine.ALL)
    {
        // Fractions round up and negative values become 0, so 0.2 s shows as "1s".
        long total = (long)Math.Max(0, Math.Ceiling(sec));
        StringBuilder sb = new StringBuilder();
        int shown = 0;
        // Leading zero units are skipped, but a zero after the first shown unit still counts
        // toward maxUnits. Example: 93784 s with two units gives "1d 2h", and 3605 s with two
        // units gives "1h 0m".
        for (int i = 0; i < UNIT_SECS.Length && shown < Math.Max(1, maxUnits); i++)
        {
            long value = total / UNIT_SECS[i];
            total %= UNIT_SECS[i];
            // A zero seconds field never prints, so 60 s gives "1m" and 3600 s gives "1h 0m".
            if (value == 0 && (shown == 0 || i == UNIT_SECS.Length - 1))
            {
                continue;
            }
            appendUnit(sb, value, i, withSpaces);
            shown++;
        }
        // Reached only when the total is 0, which gives "0s".
        if (sb.Length == 0)
        {
            appendUnit(sb, 0, UNIT_SECS.Length - 1, withSpaces);
        }
        return sb.ToString();
    }

    // Every unit from the largest non-zero one down to seconds, zeros included.
    public static string getFullTimeString(double sec)
    {
        long total = (long)Math.Max(0, Math.Ceiling(sec));
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < UNIT_SECS.Length; i++)
        {
            long value = total / UNIT_SECS[i];
            total %= UNIT_SECS[i];
            // Leading zero units are dropped but seconds always print, so 65 s gives "1m 5s" and
            // 3600 s gives "1h 0m 0s".
            if (value == 0 && sb.Length == 0 && i < UNIT_SECS.Length - 1)
            {
                continue;
            }
            appendUnit(sb, value, i, false);
        }
        return sb.ToString();
    }

    /// <summary>
    /// Puts a space between units; withSpaces also puts one between the number and its letter, as
    /// in "5 m" instead of "5m".
    /// </summary>
    private static void appendUnit(StringBuilder sb, long value, int unit, bool withSpaces)
    {
        if (sb.Length > 0)
        {
            sb.Append(' ');
        }
        sb.Append(value);
        if (withSpaces)
        {
            sb.Append(' ');
        }
        sb.Append(UNIT_NAMES[unit]);
    }
}
