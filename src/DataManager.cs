using UnityEngine;

/// <summary>
/// Applies and saves level progress: which level buttons are unlocked and each level's best stars.
/// </summary>
public class DataManager
{
    // Child 1 of each level button is the lock that OnLevelSelect checks. Levels up to the reached
    // one are unlocked.
    public static void OnStart(int reachedLevel)
    {
        for (int i = 0; i < UIManager.instance.Levels.Length; i++)
        {
            UIManager.instance.Levels[i].transform.GetChild(1).gameObject.SetActive(i + 1 > reachedLevel);
        }
    }

    // The best stars are kept under the level's name. Completing the reached level moves it on by
    // one, saved as "LevelCompleted" for Awake to read.
    public static int OnLevelComplete(int reachedLevel, string levelName, int stars)
    {
        if (stars > PlayerPrefs.GetInt(levelName))
        {
            PlayerPrefs.SetInt(levelName, stars);
        }
        if (levelName == "Level" + reachedLevel)
        {
            reachedLevel++;
            PlayerPrefs.SetInt("LevelCompleted", reachedLevel);
        }
        return reachedLevel;
    }
}
