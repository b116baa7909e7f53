/*
 * Unity component whose loadlevel1 method loads the scene named Level1.
 */
using UnityEngine;

[System.Serializable]
public class Functions : MonoBehaviour
{
    public virtual void loadlevel1()
    {
        Application.LoadLevel("Level1");
    }

    public virtual void Main()
    {
    }
}
