using System.Globalization;
using LitJson;

/// <summary>
/// Reads a JSON value as a number or a flag, whichever kind the server sent it as (number, string or
/// boolean).
/// </summary>
public static class JsonDataExtension
{
    public static int ToInt(this JsonData data)
    {
        return (int)data.ToLong();
    }

    public static long ToLong(this JsonData data)
    {
        if (data.IsInt)
        {
            return (int)data;
        }
        if (data.IsLong)
        {
            return (long)data;
        }
        if (data.IsDouble)
        {
            return (long)(double)data;
        }
        if (data.IsBoolean)
        {
            return (bool)data ? 1 : 0;
        }
        return long.Parse((string)data, CultureInfo.InvariantCulture);
    }

    public static double ToDouble(this JsonData data)
    {
        if (data.IsDouble)
        {
            return (double)data;
        }
        if (data.IsString)
        {
            return double.Parse((string)data, CultureInfo.InvariantCulture);
        }
        return data.ToLong();
    }

    public static bool ToBoolean(this JsonData data)
    {
        if (data.IsBoolean)
        {
            return (bool)data;
        }
        if (data.IsString)
        {
            string text = (string)data;
            bool flag;
            return bool.TryParse(text, out flag) ? flag : long.Parse(text, CultureInfo.InvariantCulture) != 0;
        }
        return data.ToLong() != 0;
    }
}
