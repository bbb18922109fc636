using UnityEngine;

/// <summary>
/// Objects kept in PlayerPrefs as JSON, under their class name unless a key is given.
/// </summary>
public static class PlayerPrefsUtility
{
    /// <summary>
    /// The object stored under InKey (default: the class name), or null when there is none.
    /// </summary>
    public static T GetT<T>(string InKey = null) where T : class
    {
        string json = PlayerPrefs.GetString(InKey ?? typeof(T).Name, string.Empty);
        return string.IsNullOrEmpty(json) ? null : JsonUtility.FromJson<T>(json);
    }

    /// <summary>
    /// Stores InValue under InKey (default: the class name).
    /// </summary>
    public static void SetT<T>(T InValue, string InKey = null) where T : class
    {
        PlayerPrefs.SetString(InKey ?? typeof(T).Name, JsonUtility.ToJson(InValue));
        PlayerPrefs.Save();
    }

    public static void DeleteKey(string InKey)
    {
        PlayerPrefs.DeleteKey(InKey);
    }
}
