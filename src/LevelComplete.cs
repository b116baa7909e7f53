using UnityEngine;

public class LevelComplete : MonoBehaviour
{
    public static LevelComplete instance;

    // Each star's child 0 is the fill that lights up.
    public GameObject[] stars;
    public UILabel score;

    void Awake()
    {
        instance = this;
    }
}
