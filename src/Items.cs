/*
 * Static wrappers over PlayerPrefs: each get reads the stored value and each set writes it.
 */
using UnityEngine;

public class Items
{
    public static string userNickName
    {
        get
        {
            return PlayerPrefs.GetString("userNickName", string.Empty);
        }
        set
        {
            PlayerPrefs.SetString("userNickName", value);
        }
    }
    public static int bestScore
    {
        get
        {
            // Returns 0 when no best score has been saved.
            return PlayerPrefs.GetInt("bestScore", 0);
        }
        set
        {
            PlayerPrefs.SetInt("bestScore", value);
        }
    }
}
