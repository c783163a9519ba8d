/*
 * Provides a key-value settings store with the same get/set calls as PlayerPrefs. When
 * isSaveMemory is true, values live in two static in-memory dictionaries: one for strings, and one
 * for ints kept as their decimal text. When it is false, every call is passed straight to
 * PlayerPrefs. isSaveMemory starts true and no method here changes it. Setters overwrite existing
 * keys, and getters fall back to a default for missing keys.
 */
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// <para>PlayerPrefs 模拟</para>
/// </summary>

public class Config
{
    /// <summary>
    /// String settings by key. This is separate from intList, so one key can hold both a string
    /// value and an int value.
    /// </summary>
    static Dictionary<string , string> stringList = new Dictionary<string, string>();
    /// <summary>
    /// Int settings are stored as text, so 42 is kept as "42", and GetInt turns them back into
    /// numbers with int.Parse.
    /// </summary>
    static Dictionary<string, string> intList = new Dictionary<string, string>();

    /// <summary>
    /// Shared out-target for every TryGetValue call. It keeps the last value looked up across
    /// calls.
    /// </summary>
    static string tempStr = null;
    /// <summary>
    /// Picks the backend for every getter and setter: the dictionaries when true, PlayerPrefs when
    /// false.
    /// </summary>
    static bool isSaveMemory = true;
    
    /// <summary>
    /// Empties only the in-memory dictionaries; anything already written to PlayerPrefs is left
    /// alone.
    /// </summary>
    public static void Clear()
    {
        stringList.Clear();
        intList.Clear();
    }
    /// <summary>
    /// 设置字符串参数
    /// </summary>
    public static void SetString (string key , string value)
    {
        if (!isSaveMemory)
        {
            PlayerPrefs.SetString(key , value);
            return;
        }
        
        // An existing key is overwritten with the new value.
        if (stringList.TryGetValue(key , out tempStr))
        {
            stringList[key] = value;
            return;
        }
        stringList.Add(key , value);

    }
    /// <summary>
    /// 设置整形参数
    /// </summary>
    public static void SetInt (string key , int value)
    {
        if (!isSaveMemory)
        {
            PlayerPrefs.SetInt(key , value);
            return;
        }
        // Same overwrite rule as SetString.
        if (intList.TryGetValue(key , out tempStr))
        {
            // Stored as text, so GetInt's int.Parse always gets a string that round-trips.
            intList[key] = value.ToString();
            return;
        }
        intList.Add(key , value.ToString());
    }

    /// <summary>
    /// 获取指定字符串
    /// <para>如果不存在 , 则返回空串</para>
    /// </summary>
    public static string GetString (string key)
    {
        if (!isSaveMemory)
        {
            return PlayerPrefs.GetString(key);
        }
        if (stringList.TryGetValue(key , out tempStr))
        {
            return tempStr;
        }
        // A missing key logs a warning and returns string.Empty, not null.
        Debug.LogWarning("key : " + key + " is < not find > in Config.stringList !");
        return string.Empty;
    }
    
    /// <summary>
    /// 获取字符串
    /// <para>如果不存在 , 则返回一个指定值</para>
    /// </summary>
    public static string GetString (string key , string defaultValue)
    {
        if (!isSaveMemory)
        {
            return PlayerPrefs.GetString(key , defaultValue);
        }
        if (stringList.TryGetValue(key , out tempStr))
        {
            return tempStr;
        }
        // Unlike the one-argument overload, a missing key here is not logged.
        return defaultValue;
    }

    public static int GetInt (string key)
    {
        if (!isSaveMemory)
        {
            return PlayerPrefs.GetInt(key);
        }
        if (intList.TryGetValue(key , out tempStr))
        {
            // The text was written by SetInt through value.ToString(), so parsing gives back the
            // same int.
            return int.Parse(tempStr);
        }
        Debug.LogWarning("key : " + key + " is < not find > in Config.intList !");
        // A missing key logs a warning and returns 0, so it can't be told apart from a stored 0.
        return 0;
    }
    
    /// <summary>
    /// 获取整形
    /// <para>如果不存在 , 则返回一个指定值</para>
    /// </summary>
    public static int GetInt (string key , int defaultValue)
    {
        if (!isSaveMemory)
        {
            return PlayerPrefs.GetInt(key , defaultValue);
        }
        if (intList.TryGetValue(key , out tempStr))
        {
            return int.Parse(tempStr);
        }
        return defaultValue;
    }

    /// <summary>
    /// 单位 M
    /// </summary>
    public static float GetMemoryCapacity()
    {
        // Counts characters, not bytes, over keys and values in both dictionaries. For example,
        // key "lv" with int 12 adds 2 + 2 = 4, and the total is divided by 1,000,000.
        int length = 0;
        foreach (string iter in stringList.Keys)
        {
            length += stringList[iter].Length + iter.Length;
        }
        foreach (string iter in intList.Keys)
        {
            length += intList[iter].Length + iter.Length;
        }
        Debug.LogWarning("Method : GetMemoryCapacity() | length : " + length);
        return length / 1000000f;
    }
}
