/*
 * Reads and writes stored strings through PlayerPrefs.
 */
using UnityEngine;

public class PlayerPrefsController
{
    public static string GetStringData(string key, string defaultValue)
    {
        return PlayerPrefs.GetString(key, defaultValue);
    }

    public static void SetStringData(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
    }
}
