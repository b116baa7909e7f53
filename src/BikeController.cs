using UnityEngine;

public class BikeController : MonoBehaviour
{
    // What the current ride has earned, reset by UIManager when a level starts.
    public static int score;
    public static int coinsCollected;

    public static BikeController instance;

    public GameObject characterRagdoll;

    void Awake()
    {
        instance = this;
    }
}
