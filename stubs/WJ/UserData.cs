// Stand-in for the maker's SDK (WJ/LB library): Singleton, UserData kept in PlayerPrefs, DataValue.
using System;
using System.Globalization;
using UnityEngine;

public class Singleton<T> where T : class
{
    private static T s_instance;

    public static T Instance
    {
        get { return s_instance ?? (s_instance = (T)Activator.CreateInstance(typeof(T), true)); }
    }
}

public struct DataValue
{
    public readonly object Value;

    public DataValue(object value) { Value = value; }

    public static implicit operator DataValue(bool value) { return new DataValue(value); }
    public static implicit operator DataValue(int value) { return new DataValue(value); }
    public static implicit operator DataValue(string value) { return new DataValue(value); }
}

// Each value is kept in PlayerPrefs under its own key with its type, so it comes back as it was written.
public class UserData : Singleton<UserData>
{
    public void SetValue(string key, bool value) { Write(key, "b:" + (value ? "1" : "0")); }
    public void SetValue(string key, int value) { Write(key, "i:" + value.ToString(CultureInfo.InvariantCulture)); }
    public void SetValue(string key, string value) { Write(key, "s:" + value); }

    public void SetValue(string key, DataValue value)
    {
        if (value.Value is bool) SetValue(key, (bool)value.Value);
        else if (value.Value is int) SetValue(key, (int)value.Value);
        else SetValue(key, (string)value.Value);
    }

    public object GetValue(string key, object defaultValue)
    {
        string raw = PlayerPrefs.GetString(key, null);
        if (raw == null || raw.Length < 2 || raw[1] != ':') return defaultValue;
        string text = raw.Substring(2);
        switch (raw[0])
        {
            case 'b': return text == "1";
            case 'i': return int.Parse(text, CultureInfo.InvariantCulture);
            default: return text;
        }
    }

    private static void Write(string key, string raw)
    {
        PlayerPrefs.SetString(key, raw);
        PlayerPrefs.Save();
    }
}
