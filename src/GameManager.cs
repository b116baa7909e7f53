using UnityEngine;

public class GameManager : MonoBehaviour
{
    public static GameManager instance;

    void Awake()
    {
        instance = this;
    }

    // Puts the bike back at the position UIManager keeps for it after a crash.
    public void GenrateNewBike()
    {
        BikeController.instance.transform.localPosition = UIManager.instance.newBikePos;
        UIManager.instance.isRepositionedBike = true;
    }
}
