/*
 * Holds the logged-in user's JSON and the language code for the whole app. Every UserData
 * assignment is written to PlayerPrefs, so a login survives restarts. Null is stored as an empty
 * string, which the static constructor reads as no user.
 */
using UnityEngine;
using JsonData = LitJson.JsonData;
using JsonMapper = LitJson.JsonMapper;

public static class GlobalVariable
{
    static JsonData _UserData;

    public static JsonData UserData
    {
        get { return _UserData; }
        set
        {
            if (value != null)
            {
                PlayerPrefs.SetString("UserData", JsonMapper.ToJson(value));
                PlayerPrefs.Save();
            }
            else
            {
                PlayerPrefs.SetString("UserData", string.Empty);
                PlayerPrefs.Save();
            }

            _UserData = value;
        }
    }

    public static string LanguageCode { get; set; }

    static GlobalVariable()
    {
        string savedUserData = PlayerPrefs.GetString("UserData", string.Empty);
        if (savedUserData != string.Empty)
        {
            // Goes through the setter, so the loaded JSON is written back to PlayerPrefs once.
            UserData = JsonMapper.ToObject(savedUserData);
        }
        // Defaults to "vi"; the setter does not save a new value.
        LanguageCode = PlayerPrefs.GetString("LanguageCode", "vi");
    }
}
