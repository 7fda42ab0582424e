/*
 * Static helpers that turn loosely typed values, such as entries read from definition
 * dictionaries, into numbers or booleans. They also format a count of seconds as short text.
 */
using System;
using UnityEngine;


public class syUtils : MonoBehaviour
{
    /// <summary>
    /// Each converter returns a value of the exact type unchanged and otherwise parses its
    /// ToString. So a boxed long in GetAsInt goes through "5" to 5, while a boxed 5.5 throws
    /// FormatException. A null item throws at ToString.
    /// </summary>
    public static float GetAsFloat(object item)
    {
        if (item is float)
        {
            return (float)item;
        }
        else
        {
            return float.Parse(item.ToString());
        }
    }

    public static double GetAsDouble(object item)
    {
        if (item is double)
        {
            return (double)item;
        }
        else
        {
            return double.Parse(item.ToString());
        }
    }

    public static int GetAsInt(object item)
    {
        if (item is int)
        {
            return (int)item;
        }
        else
        {
            return int.Parse(item.ToString());
        }
    }

    public static ulong GetAsLong(object item)
    {
        if (item is ulong)
        {
            return (ulong)item;
        }
        else
        {
            return ulong.Parse(item.ToString());
        }
    }

    /// <summary>
    /// Strings go through Boolean.Parse, which accepts "true" or "False" in any case. Any other
    /// type is read as an integer where only 0 is false, so 2 gives true.
    /// </summary>
    public static bool GetAsBool(object item)
    {
        if (item is bool)
        {
            return (bool)item;
        }
        else if (item is string)
        {
            string sItem = item.ToString();
            return Boolean.Parse(sItem);
        }
        else
        {
            int nItem = int.Parse(item.ToString());
            return nItem == 0 ? false : true;
        }
    }

    /// <summary>
    /// Example: 3725 seconds is 1 h 2 m 5 s and prints "1h2m", dropping the seconds. 125 prints
    /// "2m5s", and 45 prints "45s".
    /// </summary>
    public static string FormatSecondsToTimeString(int secondsRemaining)
    {
        int minutesRemaining = secondsRemaining / 60;
        int hoursRemaining = minutesRemaining / 60;
        minutesRemaining = minutesRemaining % 60;
        secondsRemaining = secondsRemaining % 60;

        if (hoursRemaining > 0)
        {
            return String.Format("{0}h{1}m", hoursRemaining, minutesRemaining);
        }
        else
        {
            if (minutesRemaining > 0)
            {
                return String.Format("{0}m{1}s", minutesRemaining, secondsRemaining);
            }
            else
            {
                return String.Format("{0}s", secondsRemaining);
            }
        }
    }
}
